/*
 * Drives a 2D player from the keyboard: walking with wall checks, a double jump with stronger
 * gravity on the way down, limited shuriken throws, and a dash that kills enemies or hurts bosses
 * in its path. Update runs movement, jump, attack and the gravity changes in that order. Touching
 * the ground refills the jump count. Shurikens that kill an enemy call RestoreShuriken to refill
 * ammo, and every ammo change is pushed to the shurikenUI found in Start.
 */
using UnityEngine;
using UnityEngine.UI; 

public class PlayerController : MonoBehaviour
{
    private int strafeSpeed = 10;
    private int jumpSpeed = 8;   
    /// <summary>
    /// These are the jumps left. OnCollisionEnter2D sets the count to 2 on Ground contact, and it
    /// starts at 0, so there is no jump before the first landing.
    /// </summary>
    private int jumpCount = 0;
    private float fallMultiplier = 2.5f;
    private int lowJumpMultiplier = 2;
    private int dashCooldown = 2;
    private float nextDashTime = 0f;
    public ParticleSystem dashParticles; 
    public GameObject shurikenPrefab; 
    public Transform shurikenSpawnPoint; 
    private int shurikenSpeed = 15;
    private float nextShootTime = 0f;   
    private float shootCooldown = 0.3f;
    private int maxShurikens = 4;
    private int currentShurikens;
    private Rigidbody2D rigidBody;
    private Animator animator;
    public GameManager gameManager;
    public HealthUI healthUI; 
    public GameObject slashParticlePrefab; 
    public GameObject bloodParticlePrefab;
    public shurikenUI shurikenUI;

    void Start()
    {
        rigidBody = GetComponent<Rigidbody2D>(); 
        animator = GetComponent<Animator>();
        gameManager = FindObjectOfType<GameManager>();
        // Ammo starts full and is shown at once, so the UI matches from the first frame.
        currentShurikens = maxShurikens;
        this.shurikenUI = FindObjectOfType<shurikenUI>();
        this.shurikenUI.UpdateShuriken(currentShurikens);

    }

    void Update()
    {
        // The pause menu sets timeScale to 0; no key acts on the player until it resumes.
        if (Time.timeScale == 0f)
            return;
        HandleMovement();
        HandleJump();      
        HandleAttack();
        ApplyBetterJumpPhysics(); 
    }

    void HandleMovement()
    {
        Quaternion targetRotation = transform.rotation;
        // A or Q moves left and turns the player to 180 degrees on Y, which Shoot and PerformDash
        // read to pick their direction. With both keys held the moves cancel, and the D branch,
        // running second, sets the facing.
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.Q))
        {
            if (!IsWallInDirection(Vector2.left))
            {
                transform.position += Vector3.left * strafeSpeed * Time.deltaTime;
                targetRotation = Quaternion.Euler(0f, 180f, 0f);
            }
        }
        if (Input.GetKey(KeyCode.D))
        {
            if (!IsWallInDirection(Vector2.right))  
            {
                transform.position += Vector3.right * strafeSpeed * Time.deltaTime;
                targetRotation = Quaternion.Euler(0f, 0f, 0f); 
            }
        }


        transform.rotation = targetRotation;
    }
    void HandleJump()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Jump(); 
        }

        // Releasing Space while still rising halves the upward speed, which gives a shorter hop.
        if (Input.GetKeyUp(KeyCode.Space) && rigidBody.velocity.y > 0f)
        {
            rigidBody.velocity = new Vector2(rigidBody.velocity.x, rigidBody.velocity.y * 0.5f);
        }
    }

    void ApplyBetterJumpPhysics()
    {
        // With the default gravity of -9.81, falling adds 1.5 times that, about -14.7 per second.
        // Rising without Space held adds 1 times that, so short presses peak lower.
        if (rigidBody.velocity.y < 0f)
        {
            rigidBody.velocity += Vector2.up * Physics2D.gravity.y * (fallMultiplier - 1f) * Time.deltaTime;
        }
        else if (rigidBody.velocity.y > 0f && !Input.GetKey(KeyCode.Space))
        {
            rigidBody.velocity += Vector2.up * Physics2D.gravity.y * (lowJumpMultiplier - 1) * Time.deltaTime;
        }
    }
    void HandleAttack()
    {
        // A throw needs J pressed, the 0.3 second cooldown passed and at least one shuriken left.
        // The counter drops after Shoot and the UI is refreshed.
        if (Input.GetKeyDown(KeyCode.J) && Time.time >= nextShootTime && currentShurikens > 0 )
        {
            nextShootTime = Time.time + shootCooldown;
            Shoot();
            currentShurikens--;
            this.shurikenUI.UpdateShuriken(currentShurikens);
        }
        if (Input.GetKeyDown(KeyCode.K) && Time.time >= nextDashTime )
        {
            if (animator != null)
            {
                animator.SetTrigger("Attaque");
            }

            nextDashTime = Time.time + dashCooldown;
            PerformDash();
        }
    }
    public void Jump()
    {
        // The new vertical speed replaces the current one rather than adding to it, so a second
        // jump made while falling still rises at 8.
        if (jumpCount > 0)
        {
            Vector2 velocity = rigidBody.velocity;
            velocity.y = jumpSpeed;
            rigidBody.velocity = velocity;
            jumpCount--;
        }
    }
    public void Shoot()
    {
        if (shurikenPrefab != null && shurikenSpawnPoint != null)
        {
            Vector3 spawnPos = shurikenSpawnPoint.position; 

            Collider2D col = GetComponent<Collider2D>();
            if (col != null)
            {
                float sizeY = col.bounds.size.y;

                // The spawn point's X is kept, but Y is set 14% of the collider height above the
                // player's pivot, and Z is set to 1.
                spawnPos.y = transform.position.y + (sizeY * 0.14f);
                spawnPos.z = 1f;
            }
            GameObject shuriken = Instantiate(shurikenPrefab, spawnPos, Quaternion.identity);

            // rotation.y is the quaternion's Y component, not an angle. It is 0 for Euler (0,0,0)
            // and 1 for Euler (0,180,0), so facing left gives -1.
            float shootDirection = (transform.rotation.y == 0) ? 1f : -1f;

            Rigidbody2D rb = shuriken.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.velocity = new Vector2(shootDirection * shurikenSpeed, 0f);
            }

            Collider2D shurikenCollider = shuriken.GetComponent<Collider2D>();

            if (col != null && shurikenCollider != null)
            {
                // Keeps the new shuriken from colliding with the player who threw it.
                Physics2D.IgnoreCollision(shurikenCollider, col);
            }

            if (shootDirection < 0)
            {
                Vector3 scale = shuriken.transform.localScale;

                scale.x *= -1;

                shuriken.transform.localScale = scale;
            }

            
        }
    }
    public void RestoreShuriken()
    {
        // The count is capped at maxShurikens (4), so extra restores are ignored.
        if (currentShurikens < maxShurikens)
        {
            currentShurikens++;
            this.shurikenUI.UpdateShuriken(currentShurikens);
        }
    }

    void PerformDash()
    {
        
        if (dashParticles != null)
        {
            dashParticles.Play(); 
        }

        float dashDistance = 5f; 
        // Here facing comes from eulerAngles.y: a value of about 0 means right (+1), and anything
        // else means left (-1).
        float dashDirection = Mathf.Approximately(transform.eulerAngles.y, 0) ? 1 : -1;


        Vector3 startPosition = transform.position;

        Vector3 endPosition = startPosition + new Vector3(dashDirection * dashDistance, 0, 0);

        // With no wall the dash goes 5 units and X is clamped to ±8.4, so a dash from X = 6 facing
        // right stops at 8.4.
        endPosition.x = Mathf.Clamp(endPosition.x, -8.4f, 8.4f);

        RaycastHit2D[] hits = Physics2D.RaycastAll(startPosition, Vector2.right * dashDirection, dashDistance);

        foreach (RaycastHit2D hit in hits)
        {
            // The dash ends against the first wall on its way, and nothing behind it is reached.
            if (hit.collider != null && hit.collider.CompareTag("Wall"))
            {
                // Stops half the player's width short of the wall: a wall 3 units ahead and a
                // collider 1 unit wide give a 2.5 unit dash.
                float halfWidth = GetComponent<Collider2D>().bounds.size.x * 0.5f;
                endPosition.x = Mathf.Clamp(startPosition.x + dashDirection * (hit.distance - halfWidth), -8.4f, 8.4f);
                break;
            }

            if (hit.collider != null && hit.collider.CompareTag("baseEnemy"))
            {

                // Destroy takes effect at the end of the frame, so the enemy's position can still
                // be read for the blood effect below.
                Destroy(hit.collider.gameObject);
                Instantiate(slashParticlePrefab, transform.position, Quaternion.identity);
                Instantiate(bloodParticlePrefab, hit.collider.gameObject.transform.position, Quaternion.identity);

            }
            if (hit.collider != null && hit.collider.CompareTag("Boss"))
            {
                IBossDamageable boss = hit.collider.GetComponent<IBossDamageable>();
                if (boss != null)
                {

                // A dash deals 2 damage, four times the 0.5 that a shuriken hit deals in
                // miraiBehaviour.
                boss.TakeDamage(2f);
                    Instantiate(slashParticlePrefab, transform.position, Quaternion.identity);
                    Instantiate(bloodParticlePrefab, hit.collider.gameObject.transform.position, Quaternion.identity);

                }

            }
        }

        transform.position = endPosition;

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Any Ground contact restores both jumps, from whatever side it is touched.
        if (collision.gameObject.CompareTag("Ground")) 
        {
                jumpCount = 2;
        }
        if (collision.gameObject.CompareTag("Door") && gameManager.hasWon == true)
        {
            gameManager.LevelWin();
        }
    }
    bool IsWallInDirection(Vector2 dir, float checkDistance = 0.6f)
    {
        // Probes a circle of radius 0.2 centred 0.6 units from the player in dir. Colliders on the
        // player's own object are skipped even if tagged Wall.
        Vector2 origin = (Vector2)transform.position + dir * checkDistance;
        float radius = 0.2f; 

        Collider2D[] hits = Physics2D.OverlapCircleAll(origin, radius);

        foreach (Collider2D col in hits)
        {
            if (col.gameObject.CompareTag("Wall"))
            {
                if (col.gameObject != this.gameObject)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
