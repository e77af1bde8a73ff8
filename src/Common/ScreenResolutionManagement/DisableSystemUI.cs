// DisableSystemUI: hides the device's navigation bar (Android immersive mode); there is no system UI on this platform.
using UnityEngine;

public static class DisableSystemUI
{
    public static bool navUIDisabled { get; private set; }

    public static void DisableNavUI()
    {
        if (!navUIDisabled)
        {
            Debug.Log("DisableSystemUI: no system navigation bar to hide on this platform");
        }
        navUIDisabled = true;
    }
}
