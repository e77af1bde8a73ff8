/*
 * Serializable description of a shop or prize item; its derived properties classify the category,
 * and boosters and gems count as containers.
 */
using UnityEngine;

[System.Serializable]
public  class ItemData {
	public ShopItemCategory itemCategory;
	public Sprite   itemSprite;
	public int 		itemQuantity = 1;
	public bool 	showQuantity;
	public bool hiddenPrize;
	public RawCardScript 	individualCard;
	public CardArmy itemArmy;

	public string stageString {
		get;
		set;
	}

	public string packBoxId {
		get { 
			// Category and army as ints joined by a colon, e.g. category 2 and army 3 give "2:3".
			return string.Format("{0}:{1}", (int)itemCategory, (int)itemArmy);
		}
	}

	public bool isContainer {
		get { 
			return isBooster || itemCategory == ShopItemCategory.Gems;
		}
	}

	public bool isBooster {
		get {
			return itemCategory == ShopItemCategory.BasicBooster || 
				itemCategory == ShopItemCategory.PremiumBooster;
		}
	}
}
