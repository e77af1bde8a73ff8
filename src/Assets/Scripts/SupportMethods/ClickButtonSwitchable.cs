// The game's two-state button: switchedState (set by its manager) shows switchedSprite instead of buttonSprite; a click always sends the message.
using UnityEngine;

public class ClickButtonSwitchable : ClickButtonNavigation
{
    public SpriteRenderer switchedSprite;

    private bool _switchedState;
    public bool switchedState
    {
        get { return _switchedState; }
        set
        {
            _switchedState = value;
            UpdateButtonState();
        }
    }

    protected override void UpdateButtonState()
    {
        base.UpdateButtonState();
        if (switchedState)
        {
            ShowSprite(buttonSprite, false);
        }
        ShowSprite(switchedSprite, switchedState);
    }

    public override void SetElementAlpha(float targetAlpha, float fadeTime = 0f)
    {
        FadeSprite(switchedSprite, targetAlpha, fadeTime);
        SetBaseElementsAlpha(targetAlpha, fadeTime);
    }
}
