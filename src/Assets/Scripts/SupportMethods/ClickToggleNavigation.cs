// The game's toggle button: toggle (set by its target after the click) shows toggleSprite instead of buttonSprite.
using UnityEngine;

public class ClickToggleNavigation : ClickButtonNavigation
{
    public SpriteRenderer toggleSprite;

    private bool _toggle;
    public bool toggle
    {
        get { return _toggle; }
        set
        {
            _toggle = value;
            UpdateButtonState();
        }
    }

    protected override void UpdateButtonState()
    {
        base.UpdateButtonState();
        if (toggle)
        {
            ShowSprite(buttonSprite, false);
        }
        ShowSprite(toggleSprite, toggle);
    }
}
