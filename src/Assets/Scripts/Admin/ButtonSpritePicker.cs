/*
 * Shows one of two assigned sprites on the renderer, picked by a single true or false flag.
 */
using UnityEngine;

public class ButtonSpritePicker : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Sprite spriteOn, spriteOff;

    public void SetSpriteOn(bool chooseOn)
    {
        spriteRenderer.sprite = (chooseOn) ? spriteOn : spriteOff;
    }
}
