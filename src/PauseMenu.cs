/*
 * Escape toggles a pause menu: pausing shows it and freezes game time with timeScale 0, and
 * resuming hides it and restores timeScale 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public GameObject pauseMenuUI;
    private bool isPaused;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }

    }
    public void Resume()
    {
        pauseMenuUI.SetActive(false);
        Time.timeScale = 1f;
        isPaused = false;
    }
    void Pause()
    {
        pauseMenuUI.SetActive(true);
        Time.timeScale = 0f; 
        isPaused = true;
    }
    public void BackToMenu()
    {
        // Time.timeScale is global and survives scene loads, so it is reset before leaving.
        Resume();
        SceneManager.LoadScene("MenuPrincipal");
    }
}
