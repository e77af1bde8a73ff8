/*
 * Hold-to-show button: a press shows both the target object and the highlight and plays the button
 * sound, and a release or moving the pointer off hides both again. Start hides both, so the target
 * is visible only while the button is held.
 */
using UnityEngine;

public class ClickButtonInfo : MonoBehaviour
{
    public GameObject target;
    public GameObject pressedSpriteLight;
    public ButtonSounds buttonSound;
    public AudioSource clickAudioSource;

    void Start()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
        if (target != null)
        {
            target.SetActive(false);
        }
    }

    public void OnMouseDown()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(true);
        }
        if (target != null)
        {
            target.SetActive(true);
        }
        // The sound plays on press rather than on release, and only when both an audio source and
        // a sound asset are set.
        SoundAsset clickSound = GameStaticData.GetStaticSound(buttonSound);
        if (clickAudioSource != null && clickSound != null)
        {
            clickAudioSource.PlayOneShot(clickSound.clip, clickSound.volume);
        }
    }

    public void OnMouseUp()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
        if (target != null)
        {
            target.SetActive(false);
        }
    }

    public void OnMouseExit()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
        if (target != null)
        {
            target.SetActive(false);
        }
    }
}
