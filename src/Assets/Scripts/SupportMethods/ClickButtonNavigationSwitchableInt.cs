// The game's switchable navigation button that sends its message with an int parameter (an index) to the target.
using UnityEngine;

public class ClickButtonNavigationSwitchableInt : ClickButtonNavigationSwitchable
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
