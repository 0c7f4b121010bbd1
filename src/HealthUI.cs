/*
 * Holds the player's health and shows it as heart images. TakeDamage subtracts, clamps the value
 * between 0 and maxHealth, redraws, and tells the GameManager the game is over at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthUI : MonoBehaviour
{
    public Image[] hearts;
    public Sprite fullHeart;
    public Sprite emptyHeart;
    public GameManager gameManager;

    public int currentHealth = 3;
    public int maxHealth = 3;

    void Start()
    {
        UpdateHearts();
    }

    public void UpdateHearts()
    {
        for (int i = 0; i < hearts.Length; i++)
        {
            // With health 2 and three hearts, the hearts show full, full, empty.
            if (i < currentHealth)
            {
                hearts[i].sprite = fullHeart;
            }
            else
            {
                hearts[i].sprite = emptyHeart;
            }
        }
    }

    public void TakeDamage(int damage)
    {
        currentHealth -= damage;
        // Negative damage heals, but never above maxHealth; health never goes below 0.
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);
        UpdateHearts();
        if (currentHealth <= 0 && gameManager != null)
        {
            gameManager.GameOver();
        }
    }

}
