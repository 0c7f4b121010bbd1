/*
 * Runs each level by its build index. At Start it hides the end screens and the bosses and gets
 * the door's animator. Each frame it checks whether a "Player" exists and any "baseEnemy" remains,
 * then applies that scene's win rule. In scenes 2 to 4 a win first reveals the boss or bosses, and
 * the level counts as won only once they are destroyed; scenes 3 and 4 also need the helicopter
 * near a fixed point. A win records progress in PlayerPrefs and sets the door's "isLevelWon".
 * LevelWin and GameOver show their screens and destroy almost everything else.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class GameManager : MonoBehaviour
{
    public GameObject gameOverObject;
    public GameObject levelWinObject;
    public GameObject mirai;
    public GameObject fang;
    public GameObject helico;
    public GameObject nextButton;
    public GameObject restartButton;
    public GameObject heartPanel;
    public GameObject shurikenPanel;
    public GameObject door;
    private Animator doorAnimator;
    private bool isGameOver = false;
    public bool hasWon = false;
    private bool playerAlive;
    private bool enemiesAlive;
    private int currentSceneIndex;
    /// <summary>
    /// Allowed distance, in units on each axis, between the helicopter and its target point.
    /// </summary>
    private float tolerance = 1f;
    /// <summary>
    /// The same key that LevelLockManager reads to unlock menu buttons.
    /// </summary>
    private const string KEY = "LastCompletedLevel";
    /// <summary>
    /// Build index 1 is level 0, so the stored level is the build index minus 1.
    /// </summary>
    private const int FIRST_LEVEL_SCENE_INDEX = 1;

    void Start()
    {
        if (gameOverObject != null)
            gameOverObject.SetActive(false);
        if (restartButton != null)
            restartButton.SetActive(false);
        if (nextButton != null)
            nextButton.SetActive(false);
        if (levelWinObject != null)
            levelWinObject.SetActive(false);
        if (mirai != null)
            mirai.SetActive(false);
        if (fang != null)
            fang.SetActive(false);
        if (door != null)
            doorAnimator = door.GetComponent<Animator>();

        currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

        if (doorAnimator != null)
        {
            doorAnimator.SetBool("ignoreTimeToSpawn", true);
            if(currentSceneIndex == 4)
            {
                // Scene 4 is the only scene where the door's spawn timing is not skipped;
                // "timeToSpawn" is set there once the helicopter reaches its point.
                doorAnimator.SetBool("ignoreTimeToSpawn", false);
            }
        }
    }

    void Update()
    {
        playerAlive = GameObject.FindGameObjectWithTag("Player") != null;
        enemiesAlive = GameObject.FindGameObjectsWithTag("baseEnemy").Length > 0;

        if (currentSceneIndex == 1)
        {
            // hasWon keeps the win from being recorded again on every later frame.
            if (playerAlive && !enemiesAlive && !hasWon)
            {
                hasWon = true;
                MarkLevelCompleted();
                if (doorAnimator != null)
                    doorAnimator.SetBool("isLevelWon", true);
            }
        }
        else if (currentSceneIndex == 2)
        {
            if (playerAlive && !enemiesAlive)
            {
                // The boss stays inactive until the enemies are gone. Once active, this branch
                // waits until the boss is destroyed, at which point mirai compares equal to null.
                if (mirai != null && !mirai.activeInHierarchy)
                {
                    mirai.SetActive(true);
                }
                else if (mirai == null && !hasWon)
                {
                    hasWon = true;
                    MarkLevelCompleted();
                    if (doorAnimator != null)
                        doorAnimator.SetBool("isLevelWon", true);
                }
            }
        }
        else if (currentSceneIndex == 3)
        {
            // helico is read without a null check, so it must be assigned in scenes 3 and 4.
            Vector2 helicoPos = helico.transform.position;
            // A helicopter at (-1.2, 13.5) passes the check: the gaps are 0.49 and 0.76, both
            // under 1.
            if (playerAlive && !enemiesAlive &&
                Mathf.Abs(helicoPos.x - (-1.693925f)) < tolerance &&
                Mathf.Abs(helicoPos.y - (12.73633f)) < tolerance)
            {
                if (fang != null && !fang.activeInHierarchy)
                {
                    fang.SetActive(true);
                }
                else if (fang == null && !hasWon)
                {
                    hasWon = true;
                    MarkLevelCompleted();
                    if (doorAnimator != null)
                        doorAnimator.SetBool("isLevelWon", true);
                }
            }
        }
        else if (currentSceneIndex == 4)
        {
            Vector2 helicoPos = helico.transform.position;
            if (playerAlive &&
                Mathf.Abs(helicoPos.x - (-1.693925f)) < tolerance &&
                Mathf.Abs(helicoPos.y - (12.73633f)) < tolerance)
            {
                doorAnimator.SetBool("timeToSpawn", true);
                if (mirai != null && !mirai.activeInHierarchy && fang != null && !fang.activeInHierarchy)
                {
                    // Both bosses are activated together after half a second.
                    StartCoroutine(ActivateCharactersWithDelay(0.5f));
                }
                else if (fang == null && mirai == null && !hasWon)
                {
                    hasWon = true;
                    MarkLevelCompleted();
                    if (doorAnimator != null)
                        doorAnimator.SetBool("isLevelWon", true);
                }
            }
        }
    }

    public void LevelWin()
    {
        MarkLevelCompleted();
        if (nextButton != null)
            nextButton.SetActive(true);
        if (levelWinObject != null)
            levelWinObject.SetActive(true);
        if (heartPanel != null)
            Destroy(heartPanel);
        if (shurikenPanel != null)
            Destroy(shurikenPanel);

        // FindObjectsOfType returns only active objects. Each one is checked on its own, so
        // children of a kept parent such as Canvas are destroyed unless they sit under the win
        // screen or the next button.
        GameObject[] allObjects = FindObjectsOfType<GameObject>();
        foreach (GameObject obj in allObjects)
        {
            if (obj == gameOverObject ||
                obj == nextButton ||
                obj.name == "Main Camera" ||
                obj.name == "Canvas" ||
                obj.name == "GameManager" ||
                obj.name == "EventSystem" ||
                obj.name == "Audio")
                continue;

            if (nextButton != null && obj.transform.IsChildOf(nextButton.transform))
                continue;

            if (levelWinObject != null && obj.transform.IsChildOf(levelWinObject.transform))
                continue;

            Destroy(obj);
        }
        // Clears the flag after the level has been recorded and the screen shown.
        hasWon = false;
    }

    public void GameOver()
    {
        // HealthUI can call this on each hit taken at zero health, so repeated calls return early.
        if (isGameOver)
            return;
        isGameOver = true;

        if (gameOverObject != null)
            gameOverObject.SetActive(true);
        if (restartButton != null)
            restartButton.SetActive(true);
        if (heartPanel != null)
            Destroy(heartPanel);
        if (shurikenPanel != null)
            Destroy(shurikenPanel);

        GameObject[] allObjects = FindObjectsOfType<GameObject>();
        foreach (GameObject obj in allObjects)
        {
            if (obj == gameOverObject ||
                obj == restartButton ||
                obj.name == "Main Camera" ||
                obj.name == "Canvas" ||
                obj.name == "GameManager" ||
                obj.name == "EventSystem" ||
                obj.name == "Audio")
                continue;

            if (restartButton != null && obj.transform.IsChildOf(restartButton.transform))
                continue;
            if (gameOverObject != null && obj.transform.IsChildOf(gameOverObject.transform))
                continue;

            Destroy(obj);
        }
    }

    public void RestartGame()
    {
        // Reloads the scene by name, which resets every field of this manager, including
        // isGameOver.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void NextLevel()
    {
        int nextIndex = currentSceneIndex + 1;

        // After the last level scene, 4, play goes back to scene 0.
        if (nextIndex == 5)
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            SceneManager.LoadScene(nextIndex);
        }
    }

    private IEnumerator ActivateCharactersWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        fang.SetActive(true);
        mirai.SetActive(true);
    }
    private void MarkLevelCompleted()
    {
        // Scene 3 gives level 2. Scene 0 gives -1 and is never stored.
        int completedLevel = currentSceneIndex - FIRST_LEVEL_SCENE_INDEX;

        if(completedLevel >= 0)
        {
            int currentValue = PlayerPrefs.GetInt(KEY, -1);

            // Progress only rises, so replaying an earlier level never lowers the stored value.
            if (completedLevel > currentValue)
            {
                PlayerPrefs.SetInt(KEY, completedLevel);
                PlayerPrefs.Save();
                Debug.Log($"[LevelLock] Nouveau dernier niveau fini: {completedLevel}");
            }
        }
    }
}
