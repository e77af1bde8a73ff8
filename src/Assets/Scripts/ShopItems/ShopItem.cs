/*
 * Asset describing one shop item: display text, gem or real-money price, store product ID, item
 * data and scale factor.
 */
using UnityEngine;

public class ShopItem : ScriptableObject {
    public string      itemName;
    public string      itemDesc;

    public string  inAppPurchaseId;
    public bool    realMoneyFlag;
    public int     gemsPrice;
    public float   moneyPrice;

    public ItemData    itemData;
    public float       sizeFactor = 1;

    public string      triggeredSpecialOffer;
}
