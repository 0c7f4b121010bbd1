/*
 * Spins a thrown shuriken and destroys it once it is more than 5 units vertically or 9
 * horizontally from the main camera. It reacts to each collision by tag. Only killing a baseEnemy
 * returns ammo to the player through RestoreShuriken.
 */
using UnityEngine;

public class shurikenBehaviour : MonoBehaviour
{
    private GameObject cameraGO;
    private PlayerController player;
    private Rigidbody2D shurikenRB;
    public GameObject bloodParticlePrefab;

    void Start()
    {
        cameraGO = GameObject.Find("Main Camera");
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        shurikenRB = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if (player != null)
        {
            // The spin follows the player's current facing, read every frame, rather than the
            // shuriken's own direction of travel.
            float yRot = player.transform.rotation.eulerAngles.y;

            if (Mathf.Abs(yRot - 180f) < 1f)
            {
                transform.Rotate(0, 0, 500f * Time.deltaTime);
            }
            else
            {
                transform.Rotate(0, 0, -500 * Time.deltaTime);
            }
        }

        if (transform.position.y > cameraGO.transform.position.y+5  || transform.position.y < cameraGO.transform.position.y-5)
        {
            Destroy(this.gameObject);
        }
        if (transform.position.x > cameraGO.transform.position.x + 9 || transform.position.x < cameraGO.transform.position.x - 9)
        {
            Destroy(this.gameObject);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("baseEnemy"))
        {
            player.RestoreShuriken();
            Destroy(this.gameObject);
            Destroy(collision.gameObject);
            Instantiate(bloodParticlePrefab, transform.position, Quaternion.identity);
        }
        // Damage to the boss comes from the boss's own collision handler, so only the blood effect
        // is spawned here.
        if (collision.gameObject.CompareTag("Boss"))
        {
            Instantiate(bloodParticlePrefab, transform.position, Quaternion.identity);

        }

        if (collision.gameObject.CompareTag("Projectile")) 
            {
            // The rebound impulses are fixed world vectors, the same whichever way the shuriken
            // was flying.
            Vector2 reboundForce = new Vector2(-6f, 9f);
            shurikenRB.AddForce(reboundForce, ForceMode2D.Impulse);
            Destroy(collision.gameObject);
        }
        if (collision.gameObject.CompareTag("helicoMissile"))
        {
            Vector2 reboundForce = new Vector2(12f, -5f);
            // This pushes the missile, not the shuriken.
            collision.rigidbody.AddForce(reboundForce, ForceMode2D.Impulse);
        }
        if (collision.gameObject.CompareTag("Ground"))
        {
            Vector2 reboundForce = new Vector2(-2f, 3f);
            shurikenRB.AddForce(reboundForce, ForceMode2D.Impulse);
        }
        if (collision.gameObject.CompareTag("Wall"))
        {
            // Walls destroy the shuriken without returning ammo.
            Destroy(this.gameObject);

        }
    }
}
