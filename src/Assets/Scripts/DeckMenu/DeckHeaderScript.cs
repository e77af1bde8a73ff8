/*
 * Header for a deck entry. Assigning DeckData shows the deck's name and hero sprite, while
 * SetAsNew hides the hero and background light and shows the localized new-deck label. Two helpers
 * count or strip the null slots of a card array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeckHeaderScript : MonoBehaviour
{
    public TMPro.TextMeshPro deckNameText;
    public SpriteRenderer heroHeader, bgLight;

    private CardDeck _deckData;
    public CardDeck DeckData
    {
        get { return _deckData;}
        // The setter reads deckName and deckHero, so the assigned deck and its hero must not be
        // null.
        set 
        {
            _deckData = value;
            deckNameText.text = value.deckName; 
            heroHeader.sprite = value.deckHero.cardSprite;
            heroHeader.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves the stored DeckData as it is and only changes what is displayed.
    /// </summary>
    public void SetAsNew()
    {
        heroHeader.gameObject.SetActive(false);
        deckNameText.text = I2.Loc.LocalizationManager.GetTermTranslation("MenuDeck/HUD/NewDeck");
        bgLight.gameObject.SetActive(false);
    }


#region Card List

    private int CountCardsInList(RawCardScript[] cardList)
    {
        int qty = cardList.Where(x => x != null).Count();
        return qty;
    }

    private RawCardScript[] TrimDataList(RawCardScript[] cardList)
    {
        RawCardScript[] listOfNonEmptyCards = cardList.Where(x => x != null).ToArray();
        return listOfNonEmptyCards;
    }

#endregion
}
