/*
 * Shows a button as locked or unlocked. Refresh sets the icon sprite, the highlighted and pressed
 * sprites, and interactability from the unlocked flag. Awake applies the serialized state, and
 * SetUnlocked applies later changes, logging each step.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class UnlockableButton : MonoBehaviour
{


    [SerializeField] Button button;
    [SerializeField] Image icon;

    [Header("Sprites")]
    [SerializeField] Sprite lockedSprite;

    [Header("Sprites")]
    [SerializeField] Sprite unlockedSprite;
    [SerializeField] Sprite lockedHighlighted;
    [SerializeField] Sprite lockedPressed;
    [SerializeField] Sprite unlockedHighlighted;
    [SerializeField] Sprite unlockedPressed;
    [SerializeField] bool unlocked;

    void Awake()
    {
        // Unassigned references fall back to this object's Button and that button's image. Refresh
        // skips whatever is still null.
        if (!button) button = GetComponent<Button>();
        if (!icon) icon = button ? button.image : null;
        Debug.Log($"[UB:Awake] {name} unlocked(serialized)={unlocked}, " +
                  $"btn={(button ? "ok" : "null")}, icon={(icon ? "ok" : "null")}");
        Refresh();
    }


    public void SetUnlocked(bool value)
    {
        unlocked = value;
        Debug.Log($"[UB:SetUnlocked] {name} -> {unlocked}");
        Refresh();
    }



    void Refresh()
    {
        if (icon) icon.sprite = unlocked ? unlockedSprite : lockedSprite;


        if (button) button.interactable = unlocked;
        if (button)
        {
            // spriteState is a struct, so it is copied, edited and assigned back for the change to
            // take effect.
            var st = button.spriteState;
            st.highlightedSprite = unlocked ? unlockedHighlighted : lockedHighlighted;
            st.pressedSprite = unlocked ? unlockedPressed : lockedPressed;
            button.spriteState = st;

            Debug.Log($"[UB:Refresh] {name} interactable={button.interactable}");
        }
        else
        {
            Debug.LogWarning($"[UB:Refresh] {name} NO BUTTON REF");
        }
    }
}
