/*
 * Controls an enemy projectile. At start it finds the main camera and the HealthUI. It destroys
 * itself once it is more than 5 units above or below the camera or 9 units to either side. On
 * hitting the player it costs one heart, and walls and ground destroy it.
 */
using UnityEngine;

public class bulletBehaviour : MonoBehaviour
{
    private GameObject cameraGO;
    private HealthUI healthUI;

    private void Start()
    {
        cameraGO = GameObject.Find("Main Camera");

        healthUI = FindObjectOfType<HealthUI>();
    }
    void Update()
    {
        if (transform.position.y > cameraGO.transform.position.y + 5f ||
            transform.position.y < cameraGO.transform.position.y - 5f ||
            transform.position.x > cameraGO.transform.position.x + 9f ||
            transform.position.x < cameraGO.transform.position.x - 9f)
        {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // Destroy waits until the end of the frame, so the damage below still runs.
            Destroy(gameObject);
            healthUI.TakeDamage(1);
        }

        if (collision.gameObject.CompareTag("Wall") || collision.gameObject.CompareTag("Ground"))
        {
            Destroy(gameObject);
        }
    }
}
