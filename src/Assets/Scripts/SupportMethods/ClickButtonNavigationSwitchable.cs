// The game's navigation button with an inactive (blocked) state: shows inactiveSprite and ignores clicks while inactive.
using UnityEngine;

/// <summary>
/// Adds an inactive state that overrides the pressed state for both display and clicking.
/// </summary>
public class ClickButtonNavigationSwitchable : ClickButtonNavigation
{
    public SpriteRenderer inactiveSprite;

    private bool _inactiveState;
    public bool inactiveState
    {
        get { return _inactiveState; }
        set
        {
            _inactiveState = value;
            UpdateButtonState();
        }
    }

    /// <summary>
    /// Clickable only when the button is neither inactive nor pressed.
    /// </summary>
    protected override bool IsClickable()
    {
        return !inactiveState && base.IsClickable();
    }

    /// <summary>
    /// While inactive, both the normal and pressed sprites are hidden, so only inactiveSprite
    /// shows.
    /// </summary>
    protected override void UpdateButtonState()
    {
        if (inactiveState)
        {
            ShowSprite(buttonSprite, false);
            ShowSprite(pressedSprite, false);
        }
        else
        {
            base.UpdateButtonState();
        }
        ShowSprite(inactiveSprite, inactiveState);
    }

    /// <summary>
    /// Fades inactiveSprite along with the base sprites and text, so every state fades together.
    /// </summary>
    public override void SetElementAlpha(float targetAlpha, float fadeTime = 0f)
    {
        FadeSprite(inactiveSprite, targetAlpha, fadeTime);
        SetBaseElementsAlpha(targetAlpha, fadeTime);
    }
}
