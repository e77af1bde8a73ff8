/*
 * Sprite button: a highlight shows while it is pressed, and a release over the same collider sends
 * a named message to the target and plays the chosen button sound. Dragging off the button clears
 * the highlight, and since OnMouseUpAsButton then does not fire, nothing is sent.
 */
using UnityEngine;

public class ClickButton : MonoBehaviour
{
    public GameObject target;
    public GameObject pressedSpriteLight;
    public ButtonSounds buttonSound;
    public AudioSource clickAudioSource;
    public string message = "OnClick";

	void Start ()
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
    }

    public void OnMouseUpAsButton ()
    {
        Debug.Log("I'm clicked!: " + message);
        
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
        if (target)
        {
            target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
        // The sound plays even with no target set, but only when both an audio source and a sound
        // asset are present.
        SoundAsset clickSound = GameStaticData.GetStaticSound(buttonSound);
        if (clickAudioSource != null && clickSound != null)
        {
            clickAudioSource.PlayOneShot(clickSound.clip, clickSound.volume);
        }
    }

    public void OnMouseExit()
    {
        if (pressedSpriteLight != null)
        {
            pressedSpriteLight.SetActive(false);
        }
    }
}
