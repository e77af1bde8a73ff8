using UnityEngine;

public class ResolutionManager : MonoBehaviour
{
    /// <summary>
    /// With 4 and 3 here, a 1920x1080 screen (ratio 1.778) gets camResAdjust = 1.333 / 1.778 =
    /// 0.75.
    /// </summary>
    public float minRatioX;     // the minimum allowed x:y aspect ratio of the camera - we need the game to be playable on 4:3 iPads, but most mobiles are 16:9 or more
    public float minRatioY;
    public int targetFPSIos;
    public int targetFPSAndroid;

    void Awake()
    {
        DisableSystemUI.DisableNavUI();

        float minRatio = minRatioX/minRatioY;   // the minimum allowed ratio: anything wider and the camera will stop expanding
        float maxRatio = (float)Screen.width / (float)Screen.height;  // the max ratio: this is the max ratio for the phone
        // Always in (0, 1]. Screens at or narrower than the minimum ratio keep 1.
        float resolutionAdjust = (maxRatio > minRatio) ? minRatio/maxRatio : 1; // Use this to adjust the camera so it expands to the min ratio allowed
        GameStaticData.camResAdjust = resolutionAdjust;   // record this globally
        GameStaticData.aspectAdjustNorm = ((resolutionAdjust * GameStaticData.normalCamSize) - 5.0f) / 1.67f; // Record this factor, as by how much the side cards positions are adjusted

        // Every platform other than Android, the editor included, uses the iOS frame rate.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.targetFrameRate = targetFPSAndroid;
        }
        else
        {
            Application.targetFrameRate = targetFPSIos;
        }
    }
}
