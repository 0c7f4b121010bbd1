/*
 * Runs a stationary shooter enemy. Each frame it looks for a player collider within a circle on
 * playerLayer. While one is found, it sets the animator's "playerDetected" flag, turns toward the
 * player and starts a delayed shot. The isWaitingToShoot flag allows only one pending
 * ShootAfterDelay at a time. Shoot spawns a bullet aimed at the player, gives it velocity, stops
 * it from hitting this enemy and rotates it to its heading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseEnemyBehaviour : MonoBehaviour
{
    public LayerMask playerLayer;
    private Animator animator;
    public GameObject bulletsPrefab;
    public Transform bulletsSpawnPoint;
    private float detectionRadius = 7f;
    private float bulletsSpeed = 7.5f;
    /// <summary>
    /// Seconds between detection and the shot. A new delay starts only after the previous one
    /// clears the flag, so a player who stays in range is shot once every 1.9 seconds.
    /// </summary>
    private float animationDuration = 1.9f;
    private bool isWaitingToShoot = false;
    private Transform playerTransform;
    void Start()
    {
        animator = GetComponent<Animator>();

    }
    void Update()
    {
        Collider2D player = Physics2D.OverlapCircle(transform.position, detectionRadius, playerLayer);

        if (player != null)
        {
            playerTransform = player.transform;

            animator.SetBool("playerDetected", true);

            FacePlayer();

            if (!isWaitingToShoot)
            {
                StartCoroutine(ShootAfterDelay(animationDuration));
            }
        }
        else
        {
            animator.SetBool("playerDetected", false);
            // Leaving range stops the pending shot, so a fresh detection starts a new delay.
            StopAllCoroutines();
            isWaitingToShoot = false;
            playerTransform = null;
        }
    }
    void FacePlayer()
    {
        if (playerTransform != null)
        {
            if (playerTransform.position.x > transform.position.x)
            {
                // A 180 degree turn about Y mirrors the enemy. Here the mirrored pose is used when
                // the player is to the right.
                transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            }
        }
    }
    public void Shoot()
    {

        if (bulletsPrefab != null && bulletsSpawnPoint != null && playerTransform != null)
        {
            Vector3 spawnPosition = bulletsSpawnPoint.position;

            Collider2D enemyCollider2D = GetComponent<Collider2D>();

            if (enemyCollider2D != null)
            {
                float enemyHeight = enemyCollider2D.bounds.size.y;
                // The bullet height is the enemy's centre plus 14% of its collider height; a
                // 2-unit-tall collider gives 0.28 above centre. X is still taken from the spawn
                // point.
                spawnPosition.y = transform.position.y + (enemyHeight * 0.14f);
                spawnPosition.z = 1f;
            }

            GameObject bullets = Instantiate(bulletsPrefab, spawnPosition, Quaternion.identity);

            // The direction is measured from the spawn point transform and then normalized, so the
            // bullet's speed is always bulletsSpeed.
            Vector2 shootDirection = (playerTransform.position - bulletsSpawnPoint.position).normalized;

            Rigidbody2D rb = bullets.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.velocity = shootDirection * bulletsSpeed;
            }

            Collider2D bulletsCollider = bullets.GetComponent<Collider2D>();
            if (enemyCollider2D != null && bulletsCollider != null)
            {
                // Stops the new bullet from colliding with the enemy that fired it.
                Physics2D.IgnoreCollision(bulletsCollider, enemyCollider2D);
            }

            // Turns the bullet to its path. A direction of (0, 1) gives 90 degrees and (-1, 0)
            // gives 180.
            float angle = Mathf.Atan2(shootDirection.y, shootDirection.x) * Mathf.Rad2Deg;
            bullets.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }
    IEnumerator ShootAfterDelay(float delay)
    {
        isWaitingToShoot = true;

        yield return new WaitForSeconds(delay);

        // Leaving range during the wait stops this coroutine; a player destroyed meanwhile
        // cancels the shot here.
        if (playerTransform != null)
        {
            Shoot();
        }

        isWaitingToShoot = false;
    }
}
