using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System.Linq;
using System;
using I2.Loc;

public class DeckInfoManager : MonoBehaviour {

	public TextMeshPro deckName;
	public TextMeshPro minionCounter;
	public TextMeshPro spellCounter;
	public TextMeshPro goldValueCounter;

	public ManaCounter[] manaCounterArray;

	public SpriteRenderer heroHeader;

	public ClickButtonNavigation deleteDeckButton;
	//ON CREATION!
	//Sets all the starting UI for a new deck
	public void DisplayDeckInfo(CardDeck deck, bool preventDeleting = false) {
		deckName.text = deck.deckName;
		DisplayCardTypes(deck.cardLibrary);
		DisplayManaCount(deck.cardLibrary);
		// The delete button is optional. When it is present, its pressed state follows
		// preventDeleting on every call, so a later call without the flag re-enables it.
		if(deleteDeckButton != null) {
			deleteDeckButton.pressedState = preventDeleting;
		}
	}

	private void DisplayCardTypes(List<RawCardScript> cardList) {

		// count how many minion cards the deck has and display it
		int minionCount = cardList.Where((RawCardScript card) => {return card != null && card.cardType == CardTypeOptions.minion;}).Count();
		minionCounter.text = minionCount + " " + ScriptLocalization.Get("MenuDeck/HUD/DeckDescription/Minions");

		// same for the spell cards
		int spellCount = cardList.Where((RawCardScript card) => {return card != null && (card.cardType == CardTypeOptions.targetedSpell || card.cardType == CardTypeOptions.nonTargetSpell);}).Count();
		spellCounter.text = spellCount + " " + ScriptLocalization.Get("MenuDeck/HUD/DeckDescription/Spells");

		//Display the gold value of the deck.
		int value = 0;
		for (int i = 0; i < cardList.Count; i++) {
			if (cardList[i] == null) {
				continue;
			}
			int rarity = cardList[i].cardRarity;
			// Rarity indexes cardBuyValue directly. Out-of-range rarities are logged and add
			// nothing to the total instead of throwing.
			if (rarity < 0 || rarity >= GameStaticData.cardBuyValue.Length) {
				UnityEngine.Debug.LogError("Trying to count gold value of card with rarity outside expected range, card "+cardList[i]+", rarity "+rarity);
				continue;
			}
			value+=GameStaticData.cardBuyValue[cardList[i].cardRarity];
		}
		goldValueCounter.text = value.ToString();

	}

	/// <summary>
	/// Costs fall into seven buckets, one per ManaCounter: 0–1, 2, 3, 4, 5, 6 and 7+. A cost of 0
	/// or any negative cost goes to index 0, and a cost of 9 goes to index 6. manaCounterArray
	/// needs at least seven entries.
	/// </summary>
	private void DisplayManaCount(List<RawCardScript> cardList) {

		// count how many cards cost 0 or 1
		int count_0_1 = cardList.Where((RawCardScript card) => {return card != null && card.manaCost <= 1;}).Count();

		// count how many cards cost 2
		int count_2 = cardList.Where((RawCardScript card) => {return card != null && card.manaCost == 2;}).Count();

		// count how many cards cost 3
		int count_3 = cardList.Where((RawCardScript card) => {return card != null && card.manaCost == 3;}).Count();

		// count how many cards cost 4
		int count_4 = cardList.Where((RawCardScript card) => {return card != null && card.manaCost == 4;}).Count();

		// count how many cards cost 5
		int count_5 = cardList.Where((RawCardScript card) => {return card != null && card.manaCost == 5;}).Count();

		// count how many cards cost 6
		int count_6 = cardList.Where((RawCardScript card) => {return card != null && card.manaCost == 6;}).Count();

		// count how many cards cost 7 or more
		int count_7_ = cardList.Where((RawCardScript card) => {return card != null && card.manaCost >= 7;}).Count();

		manaCounterArray[0].showCardNumber(count_0_1);
		manaCounterArray[1].showCardNumber(count_2);
		manaCounterArray[2].showCardNumber(count_3);
		manaCounterArray[3].showCardNumber(count_4);
		manaCounterArray[4].showCardNumber(count_5);
		manaCounterArray[5].showCardNumber(count_6);
		manaCounterArray[6].showCardNumber(count_7_);

	}

}
