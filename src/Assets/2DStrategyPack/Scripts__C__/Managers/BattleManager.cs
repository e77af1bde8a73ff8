/*
 * Shuffles decks through a random permutation of indices, maps play modes to match types and
 * switches a match type to its bot variant. DeckAndWarlordData bundles a deck with its warlord,
 * level and chosen skills, filled either from a prebuilt deck or piecewise through SetWarlord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Google2u;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleManager : MonoBehaviour 
{
	/// <summary>
	/// Returns a new list in permuted order and leaves the passed list unchanged; an empty deck
	/// gives an empty list.
	/// </summary>
	public List<CardScript> ReshuffleDeck(List<CardScript> deck)
	{
		List<CardScript> newDeck = new List<CardScript>();
		int[] randomOrder = GetRandomOrder(deck.Count);
		for (int i = 0; i < randomOrder.Length; ++i)
		{
			newDeck.Add(deck[randomOrder[i]]);
		}
		return newDeck;
	}

	/// <summary>
	/// Builds a permutation of 0..numElements-1: each round draws a rank among the still-free slots
	/// and takes the free slot with that rank, so no index repeats.
	/// </summary>
	private int[] GetRandomOrder(int numElements)
	{
		int[] randomOrder = new int[numElements];
		bool[] slotTaken = new bool[numElements];

		for (int n = 0; n < slotTaken.Length; ++n)
		{
			randomOrder[n] = -1;
			slotTaken[n] = false;
		}

		for (int n = 0; n < numElements; n++)
		{
			// The draw must lie below numElements - n, the count of free slots left, or the scan
			// below runs past the end of the array.
			int randomSlot = GetRandomInt(0, numElements - n);
			int index = -1;
			int slot = -1;
			bool newSlot = false;
			// Counts free slots left to right until the count reaches randomSlot; e.g. with slot 1
			// taken and randomSlot 1, slot 0 is rank 0, slot 1 is skipped and slot 2 becomes rank
			// 1 and is chosen.
			while (!newSlot)
			{
				slot++;
				if (!slotTaken[slot]) { index++; }
				if (index == randomSlot) { newSlot = true; }
			}
			randomOrder[n] = slot;
			slotTaken[slot] = true;
		}

		return randomOrder;
	}

	private MatchType GetStartingMatchType(PlayModes playMode)
	{
		switch (playMode)
		{
			case PlayModes.Casual:
				return MatchType.DirectDuel;
			case PlayModes.Ranked:
				return MatchType.Ranked;
			case PlayModes.OfflinePractice:
				return MatchType.PracticeOffline;
			case PlayModes.Practice:
				return MatchType.PracticeOffline;
			case PlayModes.Dungeon:
				return MatchType.EventAI;
			case PlayModes.CutScene:
				return MatchType.EventAI;
			case PlayModes.Tournament:
				return MatchType.Tournament;
			case PlayModes.ClosedDeck:
				return MatchType.ClosedDeck;
			case PlayModes.Tutorial:
				return MatchType.Tutorial;
			// Unknown modes are logged and fall back to Ranked.
			default:
				Debug.LogError("Can't GetMatchType for playMode " + playMode);
				return MatchType.Ranked;
		}
	}

	/// <summary>
	/// Only Ranked, Practice, Tournament and ClosedDeck have bot variants; any other match type is
	/// logged and left as is.
	/// </summary>
	private void AdaptMatchTypeToBot()
	{
		switch (matchType)
		{
			case MatchType.Ranked:
				matchType = MatchType.RankedBot;
				break;
			case MatchType.Practice:
				matchType = MatchType.PracticeBot;
				break;
			case MatchType.Tournament:
				matchType = MatchType.TournamentBot;
				break;
			case MatchType.ClosedDeck:
				matchType = MatchType.ClosedDeckBot;
				break;
			default:
				Debug.Log("Trying to AdaptMatchTypeToBot but current matchType = " + matchType);
				break;
		}
	}
}

[Serializable]
public class DeckAndWarlordData
{
	public string deckName;
	public RawCardScript deckWarlord;
	public ChosenSkill chosenHeroPower;
	public ChosenSkill chosenHeroTrait;
	public ChosenSkill chosenDefenseBonus;
	public List<RawCardScript> cardLibrary;
	public int warlordLevel;
	public int eloRating;

	public DeckAndWarlordData()
	{
		deckName = string.Empty;
	}

	public DeckAndWarlordData(PrebuiltDeck prebuiltDeck)
	{
		deckName = prebuiltDeck.deckHero.GetLocalizedCardName();
		deckWarlord = prebuiltDeck.deckHero;
		chosenHeroPower = prebuiltDeck.chosenHeroPower;
		chosenHeroTrait = prebuiltDeck.chosenHeroTrait;
		chosenDefenseBonus = prebuiltDeck.chosenDefenseBonus;
		warlordLevel = prebuiltDeck.aiLevel;
		cardLibrary = prebuiltDeck.cardLibrary;
		eloRating = 0;
	}

	public void SetWarlord(OwnedHero warlord)
	{
		deckWarlord = warlord.cardScript;
		chosenHeroPower = warlord.chosenHeroPower;
		chosenHeroTrait = warlord.chosenHeroTrait;
		chosenDefenseBonus = warlord.chosenDefenseBonus;
	}
}
