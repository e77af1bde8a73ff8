/*
 * Holds the thumbnail renderer and frame renderer of one cemetery slider slot.
 */
using UnityEngine;

public class CemeterySlider : MonoBehaviour {
    public SpriteRenderer cemeteryCardImage;
    public SpriteRenderer cemeterySliderFrame;
}
