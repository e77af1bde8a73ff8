/*
 * Adds to ClickButton a light that fades in and out in a loop while flashing is on; the light
 * stays hidden until FlashButton is called.
 */
using UnityEngine;
using DG.Tweening;


public class ClickButtonFlashing : ClickButton
{
    public float flashPeriod;
    public SpriteRenderer flashLight;
    Tween flashAnim;
    
    void Awake ()
    {
        flashLight.gameObject.SetActive(false);
    }

    public void FlashButton ()
    {
        Debug.Log("Trying to start flashing button");
        flashAnim.Kill(false);
        SupportMethods.SetSpriteAlpha(flashLight, 0f);
        Debug.Log("Alpha before starting anim " + flashLight.color.a);
        flashLight.gameObject.SetActive(true);
        // Yoyo looping fades from 0 to 1 over flashPeriod seconds and back, so a period of 0.5
        // gives one full flash per second.
        flashAnim = flashLight.DOFade(1f, flashPeriod).SetLoops(-1, LoopType.Yoyo).OnKill(ResetFlashAlpha);
    }

    /// <summary>
    /// Runs whenever the flash tween is killed, setting the pressed-state light's sprite back to
    /// full opacity.
    /// </summary>
    void ResetFlashAlpha ()
    {
        SpriteRenderer spriteRenderer = pressedSpriteLight.gameObject.GetComponent<SpriteRenderer>();
        SupportMethods.SetSpriteAlpha(spriteRenderer, 1f);
    }

    public void StopFlashButton()
    {
        flashAnim.Kill(false);
        flashLight.gameObject.SetActive(false);
    }
}
