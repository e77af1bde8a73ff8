/*
 * Editor-only button that, when clicked, sends its assigned card as the argument of a named
 * message to a target object; outside the Windows and macOS editors it deactivates itself.
 */
using UnityEngine;

public class ClickAddCardButton : MonoBehaviour
{
    public GameObject target;
    public RawCardScript cardToAdd;
    public string message = "OnClick";

    void Awake ()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnMouseUpAsButton()
    {
        if (target)
        {
            target.SendMessage(message, cardToAdd, SendMessageOptions.DontRequireReceiver);
        }
    }
}
