using UnityEngine;

/// <summary>
/// Prize asset; itemQuantity defaults to one and showQuantity to false.
/// </summary>
public class PrizeItem : ScriptableObject {
	// presents for box opening
    public string itemName;
    public string itemDesc;
	public Sprite itemSprite;

    public ShopItemCategory itemCategory;

	//Cards does not necessarly have "category cards"
	public bool showQuantity = false;

    public RawCardScript individualCard;
	public CardArmy armyColor;
    public int itemQuantity = 1;
}
