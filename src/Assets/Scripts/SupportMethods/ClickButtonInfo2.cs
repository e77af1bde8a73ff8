/*
 * Button that messages its target when it is pressed and when it is let go, lights a highlight
 * while it is held, and plays the button sound on press. Both message names can be set per button,
 * so one target can handle several buttons differently.
 */
using UnityEngine;

public class ClickButtonInfo2 : MonoBehaviour
{
    public GameObject target;
    public GameObject pressedSpriteLight;
    public ButtonSounds buttonSound;
    public AudioSource clickAudioSource;
    public string clickedMessage = "OnClick";
    public string releasedMessage = "OnRelease";

    void Start()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
    }

    public void OnMouseDown()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(true);
        }
        if (target)
        {
            target.SendMessage(clickedMessage, SendMessageOptions.DontRequireReceiver);
        }
        SoundAsset clickSound = GameStaticData.GetStaticSound(buttonSound);
        if (clickAudioSource != null && clickSound != null)
        {
            clickAudioSource.PlayOneShot(clickSound.clip, clickSound.volume);
        }
    }

    /// <summary>
    /// OnMouseUp fires on release even away from the button, and OnMouseExit fires whenever the
    /// pointer leaves, so the target can get the release message twice or with no press before it;
    /// its handlers must allow for that.
    /// </summary>
    public void OnMouseUp()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
        if (target)
        {
            target.SendMessage(releasedMessage, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnMouseExit()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
        if (target)
        {
            target.SendMessage(releasedMessage, SendMessageOptions.DontRequireReceiver);
        }
    }
}
