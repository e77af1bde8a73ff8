/*
 * Sets which of two GameObject lists is active for a platform. Start always selects android, which
 * activates the android list and deactivates the iOS one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformBasedComponents : MonoBehaviour
{
    public enum PlatformDisplay { android = 0, iOS = 10 };
    public List<GameObject> iosComponents;
    public List<GameObject> androidComponents;
    public PlatformDisplay defaultPlatform;
    
    void Start()
    {
        DisplayAndroid(PlatformDisplay.android);
    }

    void DisplayAndroid(PlatformDisplay platform)
    {
        // A null list is skipped. Each object is activated only when its list matches the platform
        // passed in.
        if (iosComponents != null)
        {
            for (int i = 0; i < iosComponents.Count; i++)
            {
                iosComponents[i].SetActive(platform == PlatformDisplay.iOS);    // android is just a base platform
            }
        }
        if (androidComponents != null)
        {
            for (int i = 0; i < androidComponents.Count; i++)
            {
                androidComponents[i].SetActive(platform == PlatformDisplay.android);    // android is just a base platform
            }
        }
    }
}
