/*
 * Switchable selector slot that shows one box as a tinted box sprite, an army icon and an unopened
 * pack count.
 */
using UnityEngine;

public class BoxSelector : ClickButtonSwitchableInt
{
    public ShopManager manager;
    public SpriteRenderer boxImage;
    public SpriteRenderer iconImage;
    public TMPro.TextMeshPro packsUnopenedText;

    public void UpdateBox(Sprite boxIconSprite, Color boxColor, int packsUnopened)
    {
        boxImage.color = boxColor;
        iconImage.sprite = boxIconSprite;
        packsUnopenedText.text = packsUnopened.ToString();
    }
}
