/*
 * Follows the player vertically only, holding the camera's y between minY and maxY while x and z
 * stay fixed. If no "Player" was found at Start, or it has since been destroyed, the camera is put
 * at the origin every frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private Transform playerTransform;
    /// <summary>
    /// Never assigned, so the lower bound is 0.
    /// </summary>
    private float minY;
    private float maxY = 10f;

    void Start()
    {
        GameObject playerGO = GameObject.FindWithTag("Player");
        if (playerGO != null)
        {
            playerTransform = playerGO.transform;
        }
    }

    void Update()
    {
        if (playerTransform != null)
        {
            // A player at y 12 gives 10, at y -3 gives 0, and at y 4 gives 4.
            float targetY = Mathf.Clamp(playerTransform.position.y, minY, maxY);
            transform.position = new Vector3(transform.position.x, targetY, transform.position.z);
        }
        else
        {
            transform.position = Vector3.zero;
        }
    }
}
