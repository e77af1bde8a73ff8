using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab;

/// <summary>
/// Two decks are equal when their deckId strings match, whatever their cards. So a copy made under
/// a new GUID is a different deck.
/// </summary>
public class CardDeck
{
    public string deckName;
    public string deckId;
    public RawCardScript deckHero;
    public List<RawCardScript> cardLibrary;
    public int deckIndexForHero;
    /// <summary>
    /// Stays at the default DateTime unless a constructor sets it. Only the indexed prebuilt
    /// constructor and the saved-data constructor do.
    /// </summary>
    public DateTime lastEditTime = new DateTime();
    public bool syncedToServer;

    public CardDeck(string pDeckName,RawCardScript pDeckHero, List<RawCardScript> pCardLibrary, int pDeckIndexForHero)
    {
        deckName = pDeckName;
        deckHero = pDeckHero;
        cardLibrary = pCardLibrary;
        deckIndexForHero = pDeckIndexForHero;
        deckId = System.Guid.NewGuid().ToString();
    }

    public CardDeck(PrebuiltDeck prebuiltDeck)
    {
        deckId = System.Guid.NewGuid().ToString();
        deckName = prebuiltDeck.deckName;
        deckHero = prebuiltDeck.deckHero;
        // The list is copied, so adding or removing cards here leaves the prebuilt deck's list
        // unchanged. The card objects themselves are shared.
        cardLibrary = new List<RawCardScript>(prebuiltDeck.cardLibrary);
        deckIndexForHero = 0;
    }

    public CardDeck(PrebuiltDeck prebuiltDeck, int pDeckIndexForHero)
    {
        deckId = System.Guid.NewGuid().ToString();
        deckName = prebuiltDeck.deckName;
        deckHero = prebuiltDeck.deckHero;
        cardLibrary = new List<RawCardScript>(prebuiltDeck.cardLibrary);
        deckIndexForHero = pDeckIndexForHero;
        lastEditTime = DateTime.Now;
    }

    public CardDeck(CustomDeckData deckInfo, List<RawCardScript> fullCardCollection, List<RawCardScript> fullHeroCollection, int deckSize)
    {
        deckId = deckInfo.uniqueId;
        deckName = deckInfo.deckName;
        lastEditTime = deckInfo.lastEditTime;

        // Null when no hero in the collection has the saved heroID.
        deckHero = fullHeroCollection.Where(chosenHero => chosenHero.uniqueId == deckInfo.heroID).FirstOrDefault();

        cardLibrary = new List<RawCardScript>();
        for (int i = 0; i < deckInfo.cardID.Length; i++)
        {
            // A null id is only logged here. It is still looked up below and skipped only if no
            // card matches it.
            if (deckInfo.cardID[i] == null)
            {
                Debug.Log("In deck " + deckName + ", we are missing item in position " + deckInfo.cardID[i]);
            }

            bool cardFound = fullCardCollection.Any(chosenCard => chosenCard.uniqueId == deckInfo.cardID[i]);

            // Unknown ids are dropped, so cardLibrary can end up shorter than cardID.
            if (!cardFound)
            {
                Debug.LogError("Can't find card in fullCollection with id " + deckInfo.cardID[i]);
                continue;
            }

            // A repeated id adds the same card object again, so it counts as a second copy.
            RawCardScript chosenCard = fullCardCollection.Where(chosenCard1 => chosenCard1.uniqueId == deckInfo.cardID[i]).FirstOrDefault();
            cardLibrary.Add(chosenCard);
        }

        deckIndexForHero = deckInfo.deckIndex;
    }

    public CardDeck(string pDeckName, CardDeck deckToCopy, int pDeckIndexForHero)
    {
        deckId = System.Guid.NewGuid().ToString();
        deckName = pDeckName;
        deckHero = deckToCopy.deckHero;
        cardLibrary = new List<RawCardScript>();
        // This is a new list holding the same card objects, so later edits to either deck's list
        // do not affect the other.
        for (int i = 0; i < deckToCopy.cardLibrary.Count; i++)
        {
            cardLibrary.Add(deckToCopy.cardLibrary[i]);
        }

        deckIndexForHero = pDeckIndexForHero;
    }

    public void RemoveCard(RawCardScript card)
    {
        // Removes only the first matching entry. Nothing happens if the card is absent.
        cardLibrary.Remove(card);
    }

    public bool AddCard(RawCardScript card)
    {
        // The full-deck check runs first, so a full deck reports "full" even when the copy limit
        // would also refuse.
        if (EmptySlotsCount() <= 0)
        {
            Debug.Log("Deck is full");
            return false;
        }

        // With a limit of 2, a third add of the same card returns false.
        if (CardCopiesInDeck(card) >= GameStaticData.maxCardsCopiesInDeck)
        {
            Debug.Log("Deck already has " + GameStaticData.maxCardsCopiesInDeck + " copies of that card");
            return false;
        }

        // Deck has enough space and won't break the copies rule.
        cardLibrary.Add(card);
        return true;
    }

    public int CardCopiesInDeck(RawCardScript card)
    {
        int copiesCount = 0;
        for (int j = 0; j < cardLibrary.Count; j++)
        {
            if (cardLibrary[j] == card)
            {
                copiesCount++;
            }
        }
        return copiesCount;
    }

    public int CardCount()
    {
        return cardLibrary.Count;
    }

    public int EmptySlotsCount()
    {
        // This goes negative when a constructor receives more than 30 cards, for example 32 gives
        // -2. AddCard then refuses every add.
        return GameStaticData.deckSize - cardLibrary.Count;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        return this.deckId == (obj as CardDeck).deckId;
    }

    public static bool operator ==(CardDeck obj1, CardDeck obj2)
    {
        // ReferenceEquals avoids calling this operator recursively. It also makes two nulls equal.
        if (ReferenceEquals(obj1, obj2))
        {
            return true;
        }
        if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
        {
            return false;
        }

        return obj1.deckId == obj2.deckId;
    }

    public static bool operator !=(CardDeck obj1, CardDeck obj2)
    {
        return !(obj1 == obj2);
    }
}
