// PrizeData: a prize notification's message, sprite and quantity, shown by the main menu's prize popup.
using UnityEngine;

public class PrizeData
{
    public string textMsg;
    public Sprite prizeSprite;
    public int prizeQuantity;

    public PrizeData(string textMsg, Sprite prizeSprite, int prizeQuantity)
    {
        this.textMsg = textMsg;
        this.prizeSprite = prizeSprite;
        this.prizeQuantity = prizeQuantity;
    }
}
