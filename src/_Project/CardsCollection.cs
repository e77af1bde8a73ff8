// CardsCollection and DeckCollection: the card library and deck lists that PlayerDataManager and the menus read.
using System.Collections.Generic;
using UnityEngine;

public class CardsCollection : ScriptableObject
{
    public List<RawCardScript> cardLibrary = new List<RawCardScript>();

    public RawCardScript GetCard(string cardId)
    {
        if (string.IsNullOrEmpty(cardId) || cardLibrary == null)
        {
            return null;
        }
        return cardLibrary.Find(x => x != null && x.uniqueId == cardId);
    }
}

public class DeckCollection : ScriptableObject
{
    public List<PrebuiltDeck> deckCollection = new List<PrebuiltDeck>();
}
