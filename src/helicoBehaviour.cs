/*
 * Flies a helicopter along a fixed looping path and flips its sprite toward its direction of
 * travel. It fires a missile aimed at the player every two seconds. GameManager checks whether its
 * position is near a target point to advance scenes 3 and 4.
 */
using UnityEngine;

public class helicoBehaviour : MonoBehaviour
{
    public GameObject missilsPrefab;
    public Transform missilsSpawnPoint;
    public LayerMask playerLayer;
    private Transform playerTransform;
    private float lastX;
    private float horizontalSpeed = 2f;
    private float verticalSpeed = 1f;
    private Vector3 startPosition;
    private float shootTimer;
    private float shootInterval = 2f;
    private float bulletsSpeed = 15f;

    void Start()
    {
        startPosition = transform.position;
        // Starting at the interval makes the first shot fire on the first Update.
        shootTimer = shootInterval;
        lastX = transform.position.x;
        GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
        if (playerGO != null)
        {
            playerTransform = playerGO.transform;
        }
    }
    void Update()
    {
        float t = Time.time;
        // X swings between -9 and 9 about every 3.14 s, and y between 10 and 15 about every 6.28
        // s. At t = 0 the position is (0, 12.5). Only the starting z is kept.
        float newX = Mathf.Sin(t * horizontalSpeed) * 9f;
        float newY = Mathf.Sin(t * verticalSpeed) * 2.5f + 12.5f;
        transform.position = new Vector3(newX, newY, startPosition.z);
        float deltaX = transform.position.x - lastX;
        // Moves under 0.01 units keep the old facing, so the sprite does not flicker at turning
        // points.
        if (Mathf.Abs(deltaX) > 0.01f)
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Sign(deltaX) * Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
        lastX = transform.position.x;
        shootTimer += Time.deltaTime;
        if (shootTimer >= shootInterval)
        {
            Shoot();
            // Resetting to zero drops any time past the interval, so shots come at least 2 s
            // apart.
            shootTimer = 0f;
        }
    }
    public void Shoot()
    {
        if (missilsPrefab != null && missilsSpawnPoint != null && playerTransform != null)
        {
            Vector3 spawnPosition = missilsSpawnPoint.position;

            Collider2D enemyCollider2D = GetComponent<Collider2D>();

            if (enemyCollider2D != null)
            {
                float enemyHeight = enemyCollider2D.bounds.size.y;
                // The missile height is the helicopter's centre plus 14% of its collider height,
                // with z set to 1.
                spawnPosition.y = transform.position.y + (enemyHeight * 0.14f);
                spawnPosition.z = 1f;
            }

            GameObject missils = Instantiate(missilsPrefab, spawnPosition, Quaternion.identity);

            Vector2 shootDirection = (playerTransform.position - missilsSpawnPoint.position).normalized;

            Rigidbody2D rb = missils.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // The direction is normalized, so every missile moves at 15 units per second.
                rb.velocity = shootDirection * bulletsSpeed;
            }

            Collider2D missilsCollider = missils.GetComponent<Collider2D>();
            if (enemyCollider2D != null && missilsCollider != null)
            {
                // Stops the missile from colliding with the helicopter that fired it.
                Physics2D.IgnoreCollision(missilsCollider, enemyCollider2D);
            }

            float angle = Mathf.Atan2(shootDirection.y, shootDirection.x) * Mathf.Rad2Deg;
            // Rotates the missile to point along its path.
            missils.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }
}
