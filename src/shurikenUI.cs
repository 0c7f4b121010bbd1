/*
 * Shows ammo by giving the first current icons the available sprite and the rest the unavailable
 * one, so 2 of 4 shows two of each.
 */
using UnityEngine;

using UnityEngine.UI; 

public class shurikenUI : MonoBehaviour

{

    public Image[] shurikens; 

    public Sprite availableShuriken;

    public Sprite unavailableShuriken; 

    
 

    public void UpdateShuriken(int current)

    {

        for (int i = 0; i < shurikens.Length; i++)

        {

            shurikens[i].sprite = i < current ? availableShuriken : unavailableShuriken;

        }

    }

}
