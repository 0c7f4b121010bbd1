/*
 * Loads the scene whose name is passed to ChangerScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public void ChangerScene(string nomScene)
    {
        SceneManager.LoadScene(nomScene);
    }
}
