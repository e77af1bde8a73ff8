/*
 * Clickable new-box button whose light can pulse. StartBlink(true) restarts the pulse from zero
 * alpha, and StartBlink(false) stops it and hides the light.
 */
using DG.Tweening;
using UnityEngine;

public class NewBoxScript : ClickButtonNavigation
{
    public SpriteRenderer blinkLight;
    private Tween blinkAnim;

    private void Awake()
    {
        // The light object is switched on but made transparent, so the fade tween alone controls
        // whether it is seen.
        blinkLight.gameObject.SetActive(true);
        SupportMethods.SetSpriteAlpha(blinkLight, 0);
    }

    public void StartBlink(bool blinkOn)
    {
        Debug.Log("New box StartBlink " + blinkOn);
        if (blinkOn)
        {
            // Any running pulse is killed and the alpha reset first, so repeated calls restart
            // from zero instead of stacking fades.
            blinkAnim.Kill();
            SupportMethods.SetSpriteAlpha(blinkLight, 0);
            blinkAnim = blinkLight.DOFade(1, GameStaticData.buttonBlinkTime).SetEase(Ease.OutCirc).
                SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            Debug.Log("NewBoxScript should stop blinking now");
            Debug.Log("blinkAnim is null? " + (blinkAnim == null));
            if (blinkAnim != null)
            {
                Debug.Log("blinkAnim isn't null. Killing it now");
                blinkAnim.Kill();
            }
            SupportMethods.SetSpriteAlpha(blinkLight, 0);
        }
    }
}
