/*
 * Drives a boss that always faces the player and, once a two-second start delay has passed, dashes
 * at the player while they are within 16 units. Each dash lasts 0.3 seconds with gravity off and
 * can repeat every 2 seconds, unless a wall is just ahead. Collisions decide the damage: shurikens
 * hurt it and knock it back, a dash into the player knocks the player back and costs a heart, and
 * projectiles are ignored from then on. TakeDamage makes it hop and shake, and it destroys itself
 * at zero health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FangBehaviour : MonoBehaviour, IBossDamageable
{
    public LayerMask playerLayer;
    private Transform playerTransform;
    private Animator animator;
    private Rigidbody2D rb;
    /// <summary>
    /// At 0.5 per shuriken hit, 20 hits destroy the boss.
    /// </summary>
    private float hpBosses = 10f;
    private float detectionRadius = 16f;
    private float dashCooldown = 2.0f;
    private float dashForce = 25f;
    private float nextDashTime = 0f;
    private bool isDashing = false;
    private bool canDash = false;
    private float stuckTimer = 0f;

    void Start()
    {
        GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
        if (playerGO != null)
        {
            playerTransform = playerGO.transform;
        }
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        // canDash stays false until this coroutine finishes, so no dash happens in the first two
        // seconds.
        StartCoroutine(EnableDashAfterDelay(2f));
    }
    void Update()
    {
        FacePlayer();

        bool playerDetected = Physics2D.OverlapCircle(transform.position, detectionRadius, playerLayer) != null;
        animator.SetBool("playerDetected", playerDetected);

        if (canDash && playerDetected && Time.time >= nextDashTime && !isDashing)
        {
            StartCoroutine(PerformDashTowardsPlayer());
            // The cooldown counts from the start of a dash. With a 0.3 s dash, the next one can
            // begin 2 s after the previous began.
            nextDashTime = Time.time + dashCooldown;
        }
        if (isDashing && rb.velocity.magnitude < 0.1f)
        {
            stuckTimer += Time.deltaTime;
            if (stuckTimer > 0.4f)
            {
                rb.position += Vector2.up * 0.5f;
                stuckTimer = 0f;
            }
        }
        else
        {
            // Any frame that is not a slow dashing frame clears the count, so only consecutive
            // slow frames add up.
            stuckTimer = 0f;
        }
    }

    IEnumerator EnableDashAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        canDash = true;
    }

    void FacePlayer()
    {
        if (playerTransform.position.x > transform.position.x)
        {
            // The opposite facing convention from the small shooter enemy: no rotation when the
            // player is to the right.
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }
    }
    IEnumerator PerformDashTowardsPlayer()
    {
        isDashing = true;
        // With gravity off the dash travels straight along the aimed direction; the last lines of
        // the coroutine restore gravity to 1.
        rb.gravityScale = 0f;

        Vector2 dir = (playerTransform.position - transform.position).normalized;

        // If a wall sits just ahead, the boss stays still for the dash's 0.3 s but still counts as
        // dashing.
        if (!IsWallInDirection(dir, 0.6f))
        {
            rb.velocity = dir * dashForce;
        }
        else
        {
            rb.velocity = Vector2.zero;
        }

        yield return new WaitForSeconds(0.3f);

        rb.velocity = Vector2.zero;
        rb.gravityScale = 1f;
        isDashing = false;
    }
    bool IsWallInDirection(Vector2 dir, float checkDistance = 0.6f)
    {
        // Probes a 0.2-radius circle placed 0.6 units along dir. Only colliders tagged "Wall"
        // count, and the boss's own object is excluded.
        Collider2D[] hits = Physics2D.OverlapCircleAll((Vector2)transform.position + dir * checkDistance, 0.2f);
        foreach (var hit in hits)
        {
            if (hit.gameObject.CompareTag("Wall") && hit.gameObject != this.gameObject)
                return true;
        }
        return false;
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Shuriken"))
        {
            TakeDamage(0.5f);
            Destroy(collision.gameObject);
            // The impulse is the shuriken's velocity reversed, pushing the boss back along the
            // hit's line. Destroy takes effect at the end of the frame, so the shuriken can still
            // be read here.
            Vector2 knockbackForce = -collision.rigidbody.velocity;
            rb.AddForce(knockbackForce, ForceMode2D.Impulse);
        }

        if (collision.gameObject.CompareTag("Player") && isDashing )
        {
            Rigidbody2D playerRb = collision.gameObject.GetComponent<Rigidbody2D>();
            Vector2 knockbackDirection = (collision.transform.position - transform.position).normalized;
            // An impulse of 10 pushes the player directly away from the boss. The damage goes
            // through the HealthUI that the player's controller holds.
            playerRb.AddForce(knockbackDirection * 10f, ForceMode2D.Impulse);
            collision.gameObject.GetComponent<PlayerController>().healthUI.TakeDamage(1);
        }

        if (collision.gameObject.CompareTag("Projectile"))
        {
            // Contacts with this projectile are ignored from now on; this first contact has
            // already happened.
            Physics2D.IgnoreCollision(collision.collider, GetComponent<Collider2D>());
        }
    }
    public void TakeDamage(float amount)
    {
        hpBosses -= amount;

        // Sets the vertical speed to 10 and keeps the horizontal speed, giving a hop on each hit.
        rb.velocity = new Vector2(rb.velocity.x, 10f);

        StartCoroutine(ShakeEffect(0.15f, 0.1f));

        if (hpBosses <= 0f)
        {
            // GameManager later sees the destroyed boss as null, which is how it detects the win.
            Destroy(gameObject);
        }
    }
    IEnumerator ShakeEffect(float duration, float magnitude)
    {
        // Each offset replaces the last one on top of wherever the body has moved, and the last
        // is taken back when the shake ends, so hops, knockbacks and dashes are kept.
        Vector3 shakeOffset = Vector3.zero;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            float x = Random.Range(-1f, 1f) * magnitude;
            float y = Random.Range(-1f, 1f) * magnitude;

            Vector3 nextOffset = new Vector3(x, y, 0);
            transform.localPosition += nextOffset - shakeOffset;
            shakeOffset = nextOffset;
            elapsed += Time.deltaTime;
            yield return null;
        }
        transform.localPosition -= shakeOffset;
    }

}
