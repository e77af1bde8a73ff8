// The game's two-state button that sends its message with an int parameter (an index) to the target.
using UnityEngine;

public class ClickButtonSwitchableInt : ClickButtonSwitchable
{
    public int param;

    protected override void SendClickMessage()
    {
        if (target)
        {
            target.SendMessage(message, param, SendMessageOptions.DontRequireReceiver);
        }
    }
}
