/*
 * Asset holding three groups of prebuilt decks. GetAllAvailableDecks concatenates them in the
 * order starter, advanced, non-warlord. GetAdvancedDecksExcludingWarlord returns every advanced
 * deck, then each starter deck whose hero differs from the given warlord.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;

public class ClosedDeckSettings : ScriptableObject
{
    public List<PrebuiltDeck> starterWarlordDecks, advancedWarlordDecks, nonWarlordDecks;

    public List<PrebuiltDeck> GetAllAvailableDecks()
    {
        var list = new List<PrebuiltDeck>();
        list.AddRange(starterWarlordDecks);
        list.AddRange(advancedWarlordDecks);
        list.AddRange(nonWarlordDecks);

        return list;
    }
    
    public List<PrebuiltDeck> GetAdvancedDecksExcludingWarlord(RawCardScript warlordExcluded)
    {
        var list = new List<PrebuiltDeck>();
        list.AddRange(advancedWarlordDecks);

        for (int i = 0; i < starterWarlordDecks.Count; i++)
        {
            if (starterWarlordDecks[i].deckHero != warlordExcluded)
            {
                list.Add(starterWarlordDecks[i]);
            }
        }

        return list;
    }
}
