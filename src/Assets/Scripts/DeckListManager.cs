using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;
using System.Linq;
using I2.Loc;

public class DeckListManager : MonoBehaviour {
	public CardsMenuManager manager;

	public DeckHeaderScript[] deckSlots;
	public TextMeshPro pageNumber;

	public GameObject nextButton;
	public GameObject previousButton;

	private List<RawCardScript> availableHeroes;
	/// <summary>
	/// This is valid only after DisplayHeroDecks has run; until then currentHeroDecks is null.
	/// </summary>
	public int currentHeroDeckCount { get { return currentHeroDecks.Count; } }
	private List<CardDeck> currentHeroDecks;

	private RawCardScript _currentHeroDisplayed;
	public RawCardScript currentHeroDisplayed {
		get {
			return _currentHeroDisplayed;
		}
		// This keeps the index in step with the hero. A hero that is not in availableHeroes leaves
		// the index at -1.
		set {
			_currentHeroDisplayed = value;
			_currentHeroDisplayedIndex = availableHeroes.IndexOf(_currentHeroDisplayed);
		}
	}
	private int _currentHeroDisplayedIndex;

	public int maxDecks {
		get {
			return deckSlots.Length;
		}
	}
	/// <summary>
	/// The value must lie within availableHeroes, or the list indexer throws. So the equipped
	/// deck's hero must be in the owned collection, and the page arrows must stay hidden at the
	/// ends.
	/// </summary>
	private int currentHeroDisplayedIndex {
		get {
			return _currentHeroDisplayedIndex;
		}
		set {
			_currentHeroDisplayedIndex = value;
			_currentHeroDisplayed = availableHeroes[_currentHeroDisplayedIndex];
		}
	}

	//This gets called everytime the player goes to the select deck screen, you need to update the avaible hero collection data!
	//called by mainmenu class!
	public void DisplayDeckCollection() {
		// sort the collection by army, this is to help the visualization

		availableHeroes = manager.playerData.ownedHeroCollection
			.OrderByDescending((ownedHero) => { return ownedHero.cardScript.cardArmy; })
			.Select((ownedHero) => { return ownedHero.cardScript; }).ToList();

		// display the current shown hero
		currentHeroDisplayedIndex = availableHeroes.IndexOf(manager.playerData.currentPlayerDeck.deckHero);

		DisplayHeroDecks();
	}

	/// <summary>
	/// This is reached only while the next button is shown, which UpdateCollectionArrowButtons
	/// allows only below the last index.
	/// </summary>
	public void ClickNextPage() {
		currentHeroDisplayedIndex++;
		DisplayHeroDecks();
	}

	public void ClickPreviousPage() {
		currentHeroDisplayedIndex--;
		DisplayHeroDecks();
	}

	//Happens when clicking a deck in the deck list,
	//(so if the deck is the same one you were equipping, it wont make any change, if its a different one, it will shift it to the main slot)
	public void ClickDeckSelectButton(int slotClicked) {
		// Any slot at or beyond this hero's deck count starts a new deck, and the slot number is
		// passed on.
		if (slotClicked < currentHeroDecks.Count) {
			//Set selected deck as equipped!
			manager.playerData.currentPlayerDeck = currentHeroDecks[slotClicked];
			manager.playerData.SavePlayerData();
			manager.UpdateSelectedDeck(manager.playerData.currentPlayerDeck);
			DisplayHeroDecks();
		} else {
			manager.CreateNewDeck(currentHeroDisplayed, slotClicked);
		}
	}

	/// <summary>
	/// Decks are sorted by deckIndexForHero, so slot i shows the hero's i-th deck. Decks beyond
	/// deckSlots.Length are not shown. When every slot is filled, no "new" slot appears.
	/// </summary>
	private void DisplayHeroDecks() {
		//Sets currentHeroDecks to a list of your decks that match the shown Hero.
		currentHeroDecks = manager.playerData.customDecks.OrderBy((customDeck) => {return customDeck.deckIndexForHero;}).Where((customDeck) => { return customDeck.deckHero == currentHeroDisplayed; }).ToList();
		//the first unused slot shows the "NewDeckSlot", the remaining unused slots are hidden

		for (int i = 0; i < deckSlots.Length; i++) {
			if (i < currentHeroDecks.Count) {
				//for each new hero slot, set the currenthero.
				deckSlots[i].DeckData = currentHeroDecks[i];
				deckSlots[i].gameObject.SetActive(true);
				// Only the equipped deck gets the background light.
				deckSlots[i].bgLight.gameObject.SetActive(currentHeroDecks[i] == manager.playerData.currentPlayerDeck);
			} else if (i == currentHeroDecks.Count) {
				deckSlots[i].SetAsNew();
				deckSlots[i].gameObject.SetActive(true);
			} else {
				deckSlots[i].gameObject.SetActive(false);
			}
		}

		UpdatePageText();
		UpdateCollectionArrowButtons();

	}

	private void UpdatePageText() {
		// The text is one-based: index 0 of 3 heroes shows "1/3".
		pageNumber.text = (currentHeroDisplayedIndex + 1).ToString() + "/" + availableHeroes.Count.ToString();
	}

	private void UpdateCollectionArrowButtons() {
		nextButton.SetActive(currentHeroDisplayedIndex < availableHeroes.Count - 1);
		previousButton.SetActive(currentHeroDisplayedIndex > 0);
	}
}
