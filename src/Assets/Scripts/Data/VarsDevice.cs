// The game's per-device tuning object (ScriptableObject; one for desktop, one for mobile): offsets and sizes of the battle layout.
using UnityEngine;

public class VarsDevice : ScriptableObject
{
    public float unitYOffsetAdjFactor = 0f;
    public float targetYOffset = 0f;
    public float moveCardYOffset = 0f;
    public float minYtoMove = -4f;
    public float cardInHandShownScale = 1.3f;
    public float displayCardMinX = -7f;
    public float displayCardXOffset = 4f;
    public float displayAbilitiesXOffset = 4f;
    public float displayAbilitiesYOffset = 0f;
    public Vector3 openTraitBoxSize = new Vector3(4f, 1f, 1f);
}
