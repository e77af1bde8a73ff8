/*
 * Like a press-and-release button, but both messages carry the integer param, and merely entering
 * the button with the pointer also activates it, lighting the highlight and sending the click
 * message. The sound plays only on an actual press.
 */
using UnityEngine;

public class ClickButtonInfoInt : MonoBehaviour
{
    public GameObject target;
    /// <summary>
    /// Passed as the argument of both messages, so one handler can tell several buttons apart.
    /// </summary>
    public int param;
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
        Debug.Log("OnMouseDown, target " + target + " param " + param);

        ActivateButton();

        SoundAsset clickSound = GameStaticData.GetStaticSound(buttonSound);
        if (clickAudioSource != null && clickSound != null)
        {
            clickAudioSource.PlayOneShot(clickSound.clip, clickSound.volume);
        }
    }

    /// <summary>
    /// A press after entering sends the click message a second time; with release sent on both
    /// mouse-up and exit, the target sees repeated messages carrying the same param.
    /// </summary>
    public void OnMouseEnter()
    {
        Debug.Log("OnMouseEnter, target " + target + " param " + param);
        ActivateButton();
    }

    public void OnMouseUp()
    {
        ReleaseButton();
    }

    public void OnMouseExit()
    {
        ReleaseButton();
    }

    void ActivateButton()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(true);
        }
        if (target)
        {
            target.SendMessage(clickedMessage, param, SendMessageOptions.DontRequireReceiver);
        }
    }

    void ReleaseButton()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
        if (target)
        {
            target.SendMessage(releasedMessage, param, SendMessageOptions.DontRequireReceiver);
        }
    }
}
