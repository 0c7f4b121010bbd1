/*
 * Runs a boss that turns to face the player and fires aimed bullets every 0.5 seconds while the
 * player is within 18 units. It loses health to shurikens and to dashes through IBossDamageable.
 * TakeDamage lowers hp, makes the boss hop and shake, and destroys it at zero. Start must find an
 * object tagged Player, which Update and Shoot use on every call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class miraiBehaviour : MonoBehaviour, IBossDamageable
{
    public GameObject bulletsPrefab;  
    public Transform bulletsSpawnPoint; 
    public LayerMask playerLayer;  
    private Rigidbody2D rb;
    private Transform playerTransform; 
    private Animator animator;
    private float shootTimer = 0f; 
    private float hpBosses = 5f;

    private float detectionRadius = 18f; 
    private float shootInterval = 0.5f;
    private float bulletsSpeed = 15f;  

    private void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        playerTransform = player.transform;
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();

    }

    private void Update()
    {
        FacePlayer();
        // The player is only detected on playerLayer. Leaving range resets the timer, so the first
        // shot after coming back waits a full 0.5 seconds.
        if (Physics2D.OverlapCircle(transform.position, detectionRadius, playerLayer) != null)
        {
            animator.SetBool("playerDetected", true);
            shootTimer += Time.deltaTime;
            if (shootTimer >= shootInterval)
            {
                Shoot();
                shootTimer = 0f; 
            }
        }
        else
        {
            animator.SetBool("playerDetected", false);

            shootTimer = 0f;
        }
    }


    private void FacePlayer()
    {
        if (playerTransform.position.x > transform.position.x)
        {
            transform.rotation = Quaternion.Euler(0f, 0f, 0f); 
        }
        else
        {
            transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }
    }

    public void Shoot()
    {
        if (bulletsPrefab != null && bulletsSpawnPoint != null && playerTransform != null)
        {
            Vector3 spawnPos = bulletsSpawnPoint.position;

            Collider2D col = GetComponent<Collider2D>();
            float sizeY = col.bounds.size.y;
            // As in the player's throw, Y is set 14% of the collider height above the pivot and Z
            // is set to 1, while X comes from the spawn point.
            spawnPos.y = transform.position.y + sizeY * 0.14f;
            spawnPos.z = 1f;

            GameObject bullet = Instantiate(bulletsPrefab, spawnPos, Quaternion.identity);

            Vector2 direction = (playerTransform.position - bulletsSpawnPoint.position).normalized;

            bullet.GetComponent<Rigidbody2D>().velocity = direction * bulletsSpeed;

            Physics2D.IgnoreCollision(bullet.GetComponent<Collider2D>(), col);

            // Turns the bullet along its flight: a player straight above gives 90 degrees, and one
            // straight left gives 180.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            bullet.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }



    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Door"))
        {
            Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());
        }
        if (collision.gameObject.CompareTag("Shuriken"))
        {
            TakeDamage(0.5f);
            Destroy(collision.gameObject);
            // The impulse is opposite to the shuriken's velocity, pushing the boss back along the
            // line of the hit.
            Vector2 reboundForce = -collision.rigidbody.velocity;

            rb.AddForce(reboundForce, ForceMode2D.Impulse);
        }
    }
    public void TakeDamage(float amount)

    {

        // From 5 hp the boss survives 9 shuriken hits of 0.5 and dies at the tenth, or at the
        // third dash of 2 damage.
        hpBosses -= amount;

        // Each hit sets the upward speed to 10 for a hop and keeps the horizontal speed.
        rb.velocity = new Vector2(rb.velocity.x, 10f);
        StartCoroutine(ShakeEffect(0.15f, 0.1f));

        if (hpBosses <= 0f)
        {
            Destroy(gameObject);

        }

    }
    private IEnumerator ShakeEffect(float duration, float magnitude)
    {
        // Each offset replaces the last one on top of wherever the body has moved, and the last
        // is taken back when the shake ends, so jumps, rebounds and other shakes are kept.
        Vector3 shakeOffset = Vector3.zero;

        float elapsed = 0f;

        while (elapsed < duration)
        {
            // X jitters within ±magnitude while Y stays raised by 0.5. A 0.15 second shake at 60
            // fps lasts about nine frames.
            float offsetX = UnityEngine.Random.Range(-1f, 1f) * magnitude;


            Vector3 nextOffset = new Vector3(offsetX, 0.5f, 0f);
            transform.localPosition += nextOffset - shakeOffset;
            shakeOffset = nextOffset;

            elapsed += Time.deltaTime;
            yield return null;
        }

        transform.localPosition -= shakeOffset;
    }

}
