/*
 * Scales every scene camera's orthographic size, and every perspective camera's field of view, by
 * the shared resolution factor once, in Awake.
 */
using UnityEngine;

public class CamResAdapter : MonoBehaviour
{
    public Camera[] sceneCams, perspectiveCams;

    float perspectiveCamOffset = 4f;

    void Awake()
    {
        for (int i = 0; i < sceneCams.Length; i++)
        {
            sceneCams[i].orthographicSize = GameStaticData.camResAdjust * GameStaticData.normalCamSize;
        }

        if (perspectiveCams != null)
        {
            for (int j = 0; j < perspectiveCams.Length; j++)
            {
                // Only the part of the field above the fixed 4-degree offset is scaled: a factor
                // of 1.2 with a normal field of 60 gives 1.2 × 56 + 4 = 71.2.
                perspectiveCams[j].fieldOfView = GameStaticData.camResAdjust * (GameStaticData.normalPerspectiveCamField - perspectiveCamOffset) + perspectiveCamOffset;
            }
        }
    }
}
