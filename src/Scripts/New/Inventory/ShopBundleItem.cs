/*
 * Plain data asset describing one shop bundle: its text, price in gems or real money, and
 * contained items.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopBundleItem : ScriptableObject {
	public string itemName;
	public string itemDesc;
	public string inAppPurchaseId;
	public bool realMoneyFlag;
	public int gemsPrice;
	public float moneyPrice;
	public float sizeFactor = 1f;
	public List<ItemData> itemData;
	public string triggeredSpecialOffer;
}
