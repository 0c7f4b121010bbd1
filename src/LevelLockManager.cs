/*
 * Unlocks level buttons from the last completed level stored in PlayerPrefs, under the key
 * GameManager writes. Level 0 is always open, and level n opens once level n-1 is done.
 * OnLevelCompleted only raises the stored value; ResetProgress deletes it.
 */
using UnityEngine;

public class LevelLockManager : MonoBehaviour
{
    [SerializeField] private UnlockableButton lvl0;
    [SerializeField] private UnlockableButton lvl1;
    [SerializeField] private UnlockableButton lvl2;
    [SerializeField] private UnlockableButton lvl3;
    private const string KEY = "LastCompletedLevel";

    void Start()
    {
        Refresh();
    }

    private void Refresh()
    {
        // With no saved progress the default is -1, which opens only the first button.
        int lastCompleted = PlayerPrefs.GetInt(KEY, -1);

        lvl0.SetUnlocked(true);
        lvl1.SetUnlocked(lastCompleted >= 0);
        lvl2.SetUnlocked(lastCompleted >= 1);
        lvl3.SetUnlocked(lastCompleted >= 2);

        Debug.Log($"[LevelLock] LastCompleted={lastCompleted}");
    }

    public void OnLevelCompleted(int completedLevel)
    {
        int last = PlayerPrefs.GetInt(KEY, -1);

        if(completedLevel > last)
        {
            PlayerPrefs.SetInt(KEY, completedLevel);
            PlayerPrefs.Save();
            Debug.Log($"[LevelLock] Nouveau dernier niveau fini: {completedLevel}");
            Refresh();
        }
    }

    public void ResetProgress()
    {
        PlayerPrefs.DeleteKey(KEY);
        PlayerPrefs.Save();
        // With the key gone, Refresh reads -1 and locks every button but the first.
        Refresh();
    }
}
