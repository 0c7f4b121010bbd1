/*
 * Destroys its game object one second after the component starts.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    private float lifetime = 1f;

    void Start()
    {
        Destroy(gameObject, lifetime);
    }
}
