// The game's navigation button: sends its message to a target on click, shows a pressed look and ignores clicks while pressedState is set.
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Forwards a click to target with SendMessage and shows the pressed sprite while pressedState is
/// set. Subclasses change what counts as clickable, which sprites show and what is sent.
/// </summary>
public class ClickButtonNavigation : MonoBehaviour
{
    public GameObject target;
    /// <summary>
    /// The method name called on target. A target without that method is not an error, because
    /// DontRequireReceiver is used.
    /// </summary>
    public string message = "OnClick";
    public SpriteRenderer buttonSprite;
    public SpriteRenderer pressedSprite;
    public GameObject pressedSpriteLight;
    public TextMeshPro buttonText;
    public ButtonSounds buttonSound = ButtonSounds.normalButton;
    public AudioSource clickAudioSource;

    private bool _pressedState;
    /// <summary>
    /// The setter refreshes the sprites at once, so assigning it is enough to update the look.
    /// </summary>
    public bool pressedState
    {
        get { return _pressedState; }
        set
        {
            _pressedState = value;
            UpdateButtonState();
        }
    }

    protected virtual void Start()
    {
        ShowLight(false);
        UpdateButtonState();
    }

    /// <summary>
    /// Subclasses add conditions here. The click light and the message both depend on it.
    /// </summary>
    protected virtual bool IsClickable()
    {
        return !pressedState;
    }

    protected virtual void UpdateButtonState()
    {
        ShowSprite(buttonSprite, !pressedState);
        ShowSprite(pressedSprite, pressedState);
    }

    /// <summary>
    /// When the renderer sits on the button's own GameObject, only the renderer is disabled.
    /// Deactivating that GameObject would switch off the button and its mouse events.
    /// </summary>
    protected void ShowSprite(SpriteRenderer sprite, bool show)
    {
        if (sprite == null)
        {
            return;
        }
        if (sprite.gameObject == gameObject)
        {
            sprite.enabled = show;
        }
        else
        {
            sprite.gameObject.SetActive(show);
        }
    }

    protected void ShowLight(bool show)
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(show);
        }
    }

    /// <summary>
    /// Shows the light only on buttons that can be clicked, giving press feedback.
    /// </summary>
    public virtual void OnMouseDown()
    {
        if (IsClickable())
        {
            ShowLight(true);
        }
    }

    /// <summary>
    /// The light is turned off before the clickable check, so it never stays on. The message is
    /// sent before the sound plays, and the sound needs both an audio source and a sound asset.
    /// </summary>
    public virtual void OnMouseUpAsButton()
    {
        ShowLight(false);
        if (!IsClickable())
        {
            return;
        }
        Debug.Log("I'm clicked!: " + message);
        SendClickMessage();
        SoundAsset clickSound = GameStaticData.GetStaticSound(buttonSound);
        if (clickAudioSource != null && clickSound != null)
        {
            clickAudioSource.PlayOneShot(clickSound.clip, clickSound.volume);
        }
    }

    public virtual void OnMouseExit()
    {
        ShowLight(false);
    }

    protected virtual void SendClickMessage()
    {
        if (target)
        {
            target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Virtual so subclasses can fade their extra sprites too. With the default fadeTime of 0 the
    /// alpha changes at once.
    /// </summary>
    public virtual void SetElementAlpha(float targetAlpha, float fadeTime = 0f)
    {
        SetBaseElementsAlpha(targetAlpha, fadeTime);
    }

    /// <summary>
    /// A positive fadeTime starts DOTween fades. Zero or a negative value sets the alpha
    /// immediately.
    /// </summary>
    public void SetBaseElementsAlpha(float targetAlpha, float fadeTime)
    {
        FadeSprite(buttonSprite, targetAlpha, fadeTime);
        FadeSprite(pressedSprite, targetAlpha, fadeTime);
        if (buttonText != null)
        {
            if (fadeTime > 0f)
            {
                buttonText.DOFade(targetAlpha, fadeTime);
            }
            else
            {
                SupportMethods.SetTextAlpha(buttonText, targetAlpha);
            }
        }
    }

    protected static void FadeSprite(SpriteRenderer sprite, float targetAlpha, float fadeTime)
    {
        if (sprite == null)
        {
            return;
        }
        if (fadeTime > 0f)
        {
            sprite.DOFade(targetAlpha, fadeTime);
        }
        else
        {
            SupportMethods.SetSpriteAlpha(sprite, targetAlpha);
        }
    }
}

/// <summary>
/// Lets SetSpriteAlpha be called on a SpriteRenderer as an extension method.
/// </summary>
public static class ClickButtonExtensions
{
    public static void SetSpriteAlpha(this SpriteRenderer sprite, float newAlpha)
    {
        SupportMethods.SetSpriteAlpha(sprite, newAlpha);
    }
}
