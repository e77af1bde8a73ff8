/*
 * Asset for one tutorial tip, holding its screen position, arrows, duration and sound;
 * GetLocalizedText looks up "Tips/" plus uniqueId and passes the result through
 * SupportMethods.ModifyLocalization.
 */
using UnityEngine;

public class TutorialTip : ScriptableObject
{
    [UniqueIdentifierAttribute]
    public string uniqueId;

    public string tipText;
    public Vector2 tipPosition;
    public bool showLeftArrow;
    public bool showRightArrow;
    public float tipDuration;
    public bool scaleVertically;
    public bool scaleVerticallyAsUnit;

    public SoundAsset tipSound;

    public string GetLocalizedText()
    {
        return SupportMethods.ModifyLocalization(I2.Loc.ScriptLocalization.Get("Tips/" + uniqueId));
    }
}
