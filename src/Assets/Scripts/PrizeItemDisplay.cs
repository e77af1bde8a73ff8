/*
 * Fills a prize tile from an ItemData with a stage label, a quantity label, and either a card view
 * or a plain sprite. A hidden prize that is not being revealed returns early, showing "?" and the
 * hidden-prize sprite. Otherwise the item category decides which of the two visuals is shown. For
 * warlord unlocks the card is found by army in the list the caller passes in, so the card view
 * only changes when that list holds a warlord of the prize's army.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class PrizeItemDisplay : MonoBehaviour {
    public SpriteRenderer mainImage;
    public TextMeshPro itemQuantityText;
    public TextMeshPro stageText;

    public BasicCardScript individualCardDisplay;

    public void SetupPrizeItem( ItemData prizeData, CardSprites cardSprites, List<RawCardScript> warlordCollection, bool revealHidden) {
        // A null stage string and an empty one both give empty text.
        stageText.text = string.IsNullOrEmpty(prizeData.stageString) ? string.Empty : prizeData.stageString;

        // The early return means none of the category handling below runs for a hidden prize that
        // is still hidden.
        if (prizeData.hiddenPrize && !revealHidden) {
            itemQuantityText.text = "?";
            itemQuantityText.gameObject.SetActive(true);

            mainImage.sprite = cardSprites.HiddenPrizeSprite;
            mainImage.gameObject.SetActive(true);

            individualCardDisplay.gameObject.SetActive(false);
            return;
        }

        if(prizeData.showQuantity) {
            itemQuantityText.text = prizeData.itemQuantity.ToString();
        }
        // A hidden prize keeps its quantity label visible even once revealed. Its text is
        // rewritten only when showQuantity is set, so otherwise it keeps whatever it last showed,
        // such as the "?" from an earlier hidden display.
        itemQuantityText.gameObject.SetActive(prizeData.hiddenPrize || prizeData.showQuantity);

        switch(prizeData.itemCategory) {
            case ShopItemCategory.IndividualCards:
                individualCardDisplay.SetRawCardData(prizeData.individualCard, cardSprites, 0);
                individualCardDisplay.gameObject.SetActive(true);
                mainImage.gameObject.SetActive(false);
                break;
            case ShopItemCategory.WarlordUnlock:
                RawCardScript warlordCard = GetWarlordFromArmy(prizeData.itemArmy, warlordCollection);
                if (warlordCard != null) {
                    individualCardDisplay.SetRawCardData(warlordCard, cardSprites, 0);
                    individualCardDisplay.gameObject.SetActive(true);
                }
                mainImage.gameObject.SetActive(false);
                break;
            default:
                individualCardDisplay.gameObject.SetActive(false);
                mainImage.sprite = prizeData.itemSprite;
                // Only boosters tied to an army get the army tint. Other categories keep whatever
                // mainImage.color was set before.
                if(prizeData.itemCategory == ShopItemCategory.Boosters && prizeData.itemArmy != CardArmy.None) {
                    mainImage.color = cardSprites.GetCardColor(prizeData.itemArmy);
                }
                mainImage.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// A linear scan returns the first warlord whose army matches. It returns null when none
    /// matches, which includes an empty list.
    /// </summary>
    RawCardScript GetWarlordFromArmy(CardArmy army, List<RawCardScript> warlordCollection) {
        for (int i = 0; i < warlordCollection.Count; i++) {
            if(warlordCollection[i].cardArmy == army) {
                return warlordCollection[i];
            }
        }
        return null;
    }
}
