/*
 * Fades a sprite's alpha either instantly or with a cubic-ease tween. All the public overloads end
 * in one private method, which holds the single live tween. Switching on targets onAlphaLevel,
 * switching off targets zero, and the black variants target full alpha.
 */
using UnityEngine;
using DG.Tweening;

public class Shade : MonoBehaviour
{
    public SpriteRenderer shade;
    public float onAlphaLevel;
    public float defaultTimeToSwitch;

    private Tweener currentTween;

    public void SwitchShade(bool switchOn = false, bool useAnim = true)
    {
        SwitchShade(switchOn, useAnim, defaultTimeToSwitch);
    }

    public void SwitchShadeToAlpha(bool switchOn, bool useAnim, float targetAlpha)
    {
        SwitchShade(switchOn, useAnim, defaultTimeToSwitch, targetAlpha);
    }

    public void SwitchShade(bool switchOn, bool useAnim, float timeToSwitch)
    {
        float targetAlpha = (switchOn) ? onAlphaLevel : 0.0f;
        SwitchShade(switchOn, useAnim, timeToSwitch, targetAlpha);
    }

    public void SwitchBlack()
    {
        SwitchShade(true, false, 0, 1.0f);
    }

    public void SwitchBlackAnim(bool switchOn = true)
    {
        SwitchShade(switchOn, true, defaultTimeToSwitch, 1.0f);
    }

    private void SwitchShade(bool switchOn, bool useAnim, float timeToSwitch, float targetAlpha)
    {
        if (currentTween != null)
        {
            // Kill(false) stops the earlier fade where it is, so a new fade starts from the
            // current alpha instead of jumping to the old target.
            currentTween.Kill(false);
        }

        // The object is activated even when switching off, and nothing here deactivates it
        // afterwards; it just stays active at alpha 0.
        gameObject.SetActive(true);

        if (useAnim)
        {
            currentTween = shade.DOFade(targetAlpha, timeToSwitch).SetEase(Ease.OutCubic);
        }
        else
        {
            SupportMethods.SetSpriteAlpha(shade, targetAlpha);
        }
    }
}
