/*
 * Buy button that shows a price, an optional gem icon and a light that can pulse.
 */
using DG.Tweening;
using UnityEngine;

public class BuyButtonScript : ClickButtonNavigationSwitchable
{
    public SpriteRenderer blinkLight;
    public TMPro.TextMeshPro priceText;
    public GameObject gemIcon;
    private Tweener blinkAnim;

    private void Awake()
    {
        SupportMethods.SetSpriteAlpha(blinkLight, 0);
    }

    public void SetPriceText(string moneyPrice, bool showGemIcon = false)
    {
        priceText.text = moneyPrice;
        gemIcon.SetActive(showGemIcon);
    }

    public void StartBlink(bool blinkOn)
    {
        if(blinkOn)
        {
            // Fades the light up and back down without end (yoyo, -1 loops) until
            // StartBlink(false) kills the tween.
            blinkAnim = blinkLight.DOFade(1, GameStaticData.buttonBlinkTime).SetEase(Ease.OutCirc).
                SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            if(blinkAnim != null)
            {
                blinkAnim.Kill();
            }
            // Alpha is reset after the kill, so the light ends hidden instead of frozen partway
            // through a fade.
            SupportMethods.SetSpriteAlpha(blinkLight, 0);
        }
    }
}
