 /*
  * Shows a message in whichever text component is assigned (world-space TextMeshPro, UI text, or
  * both), optionally with a prize sprite and quantity. It stores a callback that the OK and Cancel
  * handlers call with true or false. The callback from the latest ShowMessage call is the one
  * used. PlayButtonSound looks up the clip for buttonSound and plays it once on audioSource.
  */
 using System;
using UnityEngine.UI;
using TMPro;

public class MessagePopup : PopupMenu
{
    public TextMeshPro messageText;
    public TextMeshProUGUI messageTextUGUI;

    public Image prizeImage;
    public TMP_Text prizeQuantity;

    public ButtonSounds buttonSound;

    Action<bool> result;

    public void ShowMessage(string message, Action<bool> callback)
    {
        result = callback;
        if(messageText)
        {
            messageText.text = message;
        }
        if (messageTextUGUI)
        {
            messageTextUGUI.text = message;
        }
    }


    public void ShowMessage(string message, UnityEngine.Sprite prize, int quantity, Action<bool> callback)
    {
        result = callback;
        if (messageText)
        {
            messageText.text = message;
        }
        if (messageTextUGUI)
        {
            messageTextUGUI.text = message;
        }

        // Unlike the message text, the prize fields are not null-checked, so this overload needs
        // both prizeImage and prizeQuantity assigned.
        prizeImage.sprite = prize;
        prizeQuantity.text = quantity.ToString();
    }

    public void OnOkClick()
    {
        // ShowMessage must run before either button handler so that result holds a callback.
        result(true);
    }

    public void OnCancelClick()
    {
        result(false);
    }

    public void PlayButtonSound()
    {
        var sound = GameStaticData.GetStaticSound(buttonSound);
        if (audioSource && sound!= null)
        {
            audioSource.PlayOneShot(sound.clip, sound.volume);
        }
    }
}
