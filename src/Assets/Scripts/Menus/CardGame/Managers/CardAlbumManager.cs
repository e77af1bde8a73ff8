/*
 * Shows the player's owned cards as an album: one run of pages per army, with a fixed number of
 * card slots on each page. DisplayDeckAlbum or DisplayCollection sets the armies to show.
 * UpdateCardsToBrowse then applies the ownership, mana, trait, expansion and new-card filters and
 * works out how many pages each army needs. UpdateCardsDisplayed fills the slots for the current
 * army and page. Paging past the end or start of an army moves into the next or previous army, so
 * the page counter runs across all armies together. The current deck, the army shown and the page
 * index are shared state that every redraw reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.SceneManagement;

public class CardAlbumManager : MonoBehaviour {
	
	public CardsMenuManager manager;
	public CardListHolder cardListHolder;
	public AlbumFilterPopup albumFilterPopup;

	public AlbumCard[] cardSlots;
	public GameObject nextButton, previousButton;
	public TextMeshPro pageNumber;
	public ManaPicker manaPicker;

	public ClickButtonSwitchable filterButton;
	public ClickToggleNavigation seeAllCardsButton;

	public SpriteRenderer albumBg;
	public Sprite albumBg1, albumBg2;
	
	public SpriteRenderer heroParchment;

	public Material inDeckFontMatNormal, inDeckFontMatMax;
	
	CardDeck currentDeck;
	CardArmy mainArmy;
	List<CardArmy> filteredArmies;
	int[] pagesPerFilteredArmy;
	List<OwnedCard> cardsToBrowse;
	List<OwnedCard> cardsToBrowseInArmy;
	int manaFilter = -1;
	int currentGroupDisplayed;
	bool showAllCards;
	public bool showCardsInDeck { get; private set; }
	public List<CardArmy> availableArmies { get; private set; }
	CardSprites cardSprites { get; set; }
	
	/// <summary>
	/// Setting this also loads the print for the army currently shown, so filteredArmies must
	/// already hold at least one army.
	/// </summary>
	public bool ShowHeroParchment {
		get { return heroParchment.gameObject.activeSelf; }
		set {
			heroParchment.gameObject.SetActive(value);
			heroParchment.sprite = manager.menuSprites.GetArmyPrint(filteredArmies[currentArmyDisplayedIndex]);
		}
	}
	
	/// <summary>
	/// Stores the army itself and derives the index on each read, so the same army stays selected
	/// when filteredArmies is rebuilt. The getter falls back to 0 if that army has been filtered
	/// out. The setter is ignored while the list is empty.
	/// </summary>
	int currentArmyDisplayedIndex {
		get {
			if(filteredArmies != null && filteredArmies.Contains(_currentArmyDisp)) {
				return filteredArmies.IndexOf(_currentArmyDisp);
			} else {
				return 0;
			}
		} set {
			if(filteredArmies != null && filteredArmies.Count > 0) {
				_currentArmyDisp = filteredArmies[value];
			}
		}
	}

	CardArmy currentArmyDisp {
		get {
			return _currentArmyDisp;
		} set {
			_currentArmyDisp = value;
		}
	}
	CardArmy _currentArmyDisp;


	PlayerDataManager playerData;
	/// <summary>
	/// If PlayerDataManager is missing, this loads the Intro scene and returns before the filter
	/// popup is set up, because everything else here reads the owned collection from it.
	/// </summary>
	void Awake(){
		GameObject go = GameObject.Find("PlayerDataManager");
		if(go == null) {
			Debug.LogWarning("Can't find PlayerDataManager from CardAlbumManager. Loading Intro scene");
			SceneManager.LoadScene("Intro");
			return;
		}
		playerData = go.GetComponent<PlayerDataManager>();
		albumFilterPopup.gameObject.SetActive(false);
		filterButton.switchedState = false;
	}


	public void ShowFilterOptions(bool showY)
	{
		manaPicker.gameObject.SetActive(showY);
		pageNumber.gameObject.SetActive(showY);
		filterButton.gameObject.SetActive(showY);
		seeAllCardsButton.gameObject.SetActive(showY);
	}
	
	/// <summary>
	/// Clears the mana, trait and expansion filters and starts at the first page of the main army.
	/// </summary>
	public void DisplayDeckAlbum(CardArmy mainArmy, CardArmy secondaryArmy, CardSprites spritesList){
		Debug.Log("$$ DisplayDeckAlbum, mainArmy " + mainArmy + ", secondaryArmy " + secondaryArmy);
		cardSprites = spritesList;

		manaFilter = -1;
		manaPicker.Init();
		albumFilterPopup.ResetFilters();
		availableArmies = GetArmyList(mainArmy, secondaryArmy);

		this.mainArmy = mainArmy;
		currentArmyDisp = mainArmy;
		currentGroupDisplayed = 0;
		
		UpdateCardsToBrowse();
	}
	
	/// <summary>
	/// Neutral is passed as the secondary army, so a non-neutral army shows with Neutral after it.
	/// A Neutral filter shows every army in the collection.
	/// </summary>
	public void DisplayCollection(CardArmy armyFilter, CardSprites spritesList){
		ShowFilterOptions(true);
		DisplayDeckAlbum(armyFilter, CardArmy.Neutral, spritesList);
	}
	
	/// <summary>
	/// Only moves the page index; UpdateCardsDisplayed turns an index past the army's last page
	/// into the first page of the next army.
	/// </summary>
	public void ClickNextPage(){
		currentGroupDisplayed++;
		UpdateCardsDisplayed();
	}
	
	/// <summary>
	/// A negative index is turned into the last page of the previous army by UpdateCardsDisplayed.
	/// </summary>
	public void ClickPreviousPage(){
		currentGroupDisplayed--;
		UpdateCardsDisplayed();
	}
	
	public void ToggleOwnedCards() {
		showAllCards = !showAllCards;
		UpdateCardsToBrowse();
	}

	public void FilterByMana(int manaIndex){
		manaFilter = manaIndex;
		UpdateCardsToBrowse();
	}

	/// <summary>
	/// The popupOpenFlag on the shared menu manager stops this popup from opening on top of another
	/// one.
	/// </summary>
	public void ClickOpenFilters(){
		if(manager.popupOpenFlag) return;
		filterButton.switchedState = true;
		albumFilterPopup.gameObject.SetActive(true);
		manager.popupOpenFlag = true;
		StartCoroutine(albumFilterPopup.OpenPopup(0.2f, false));
	}
	
	public void ClickCloseFilterPopup(){
		filterButton.switchedState = false;
		manager.popupOpenFlag = false;
		StartCoroutine(albumFilterPopup.ClosePopup(0.2f));
	}

	/// <summary>
	/// An army that isn't in the filtered list leaves the current army and page unchanged and only
	/// redraws.
	/// </summary>
	public void ClickArmy(CardArmy newArmy){
		if(filteredArmies.Contains(newArmy)){
			currentArmyDisp = newArmy;
			currentGroupDisplayed = 0;
			cardsToBrowseInArmy = GetCardsToBrowseInArmy(cardsToBrowse, currentArmyDisp);
		}
		UpdateCardsDisplayed();
	}
	
	/// <summary>
	/// Keeps the flag and the deck so that each page change can reapply the in-deck counts to the
	/// new slot contents. A count equal to maxCardsCopiesInDeck gets the max font material.
	/// </summary>
	public void UpdateCardsInDeck(bool showY, CardDeck cardDeck)
	{
		for(int i = 0; i < cardSlots.Length; i++)
		{
			int cardCopiesInDeck = showY ? cardDeck.cardLibrary.Where(card => card == cardSlots[i].rawCardData).Count() : 0;
			cardSlots[i].SetCardInDeck(cardCopiesInDeck, cardCopiesInDeck == GameStaticData.maxCardsCopiesInDeck ? inDeckFontMatMax : inDeckFontMatNormal);
		}
		
		showCardsInDeck = showY;
		currentDeck = cardDeck;
	}
		
	/// <summary>
	/// Counts how many times the exact card asset appears in the deck library, and returns 0 with a
	/// warning when any input is null.
	/// </summary>
	int GetCardCopiesInDeck(RawCardScript rawCard, CardDeck cardDeck)
	{
		if(rawCard == null) {
			Debug.LogWarning("GetCardCopiesInDeck with rawCard == null");
			return 0;
		} else if(cardDeck == null) {
			Debug.LogWarning("GetCardCopiesInDeck with cardDeck == null");
			return 0;
		} else if(cardDeck.cardLibrary == null) {
			Debug.LogWarning("GetCardCopiesInDeck with cardDeck.cardLibrary == null");
			return 0;
		}
		
		int cardCopiesInDeck = cardDeck.cardLibrary.Where(card => card == rawCard).Count();
		return cardCopiesInDeck;
	}
	
	/// <summary>
	/// The armies are taken in the order the sorted card list gives them, so the album pages follow
	/// that order. Pages per army are rounded up; for example, 13 cards in 8 slots take 2 pages.
	/// </summary>
	public void UpdateCardsToBrowse()
	{
		cardsToBrowse = GetCardsToBrowse(availableArmies, manager.editingDeckFlag);
		filteredArmies = cardsToBrowse.Select(ownedCards => ownedCards.cardScript.cardArmy).Distinct().ToList();

		pagesPerFilteredArmy = new int[filteredArmies.Count];
		for (int i = 0; i < filteredArmies.Count; i++)
		{
			pagesPerFilteredArmy[i] = Mathf.CeilToInt((float)GetCardsToBrowseInArmy(cardsToBrowse, filteredArmies[i]).Count / cardSlots.Length);
		}
		
		// Keeps the current army if it survives the new filters; otherwise this moves to the first
		// remaining army at page 0.
		if(filteredArmies.Count > 0 && filteredArmies.Contains(currentArmyDisp)){
			currentArmyDisp = filteredArmies[currentArmyDisplayedIndex];
		} else {
			currentArmyDisp = filteredArmies.Count > 0 ? filteredArmies[0] : CardArmy.Neutral;
			currentGroupDisplayed = 0;
		}

		if (filteredArmies.Count > 0)
		{
			cardsToBrowseInArmy = GetCardsToBrowseInArmy(cardsToBrowse, filteredArmies[currentArmyDisplayedIndex]);
		}
		else
		{
			cardsToBrowseInArmy = new List<OwnedCard>();
		}

		if(pagesPerFilteredArmy.Length == 0 | pagesPerFilteredArmy.Length < currentArmyDisplayedIndex) {
			currentGroupDisplayed = 0;
		}

		// Clamps the page when a filter has shrunk the army. For example, on page index 2 of an
		// army that now has 1 page, it moves to index 0.
		if (pagesPerFilteredArmy.Length > 0 && currentGroupDisplayed >= pagesPerFilteredArmy[currentArmyDisplayedIndex])
		{
			currentGroupDisplayed = pagesPerFilteredArmy[currentArmyDisplayedIndex] - 1;
		}
		UpdateCardsDisplayed();
	}
	
	/// <summary>
	/// With no cards left, this hides every slot and resets the indices, so later code never
	/// indexes the empty page array.
	/// </summary>
	void UpdateCardsDisplayed()
	{
		if(filteredArmies.Count == 0)
		{
			for (int i = 0; i < cardSlots.Length; i++)
			{
				cardSlots[i].gameObject.SetActive(false);
			}
			currentArmyDisplayedIndex = 0;
			currentGroupDisplayed = 0;
			pagesPerFilteredArmy = new int[0];
			UpdateCollectionArrowButtons();
			UpdatePageText();
			return;
		}

		// This handles the page leaving the range of the current army. For example, with pages
		// [2,3], next from army 0 page 1 gives army 1 page 0. Past the last army, the page stays
		// on the final page.
		if(currentArmyDisplayedIndex >= filteredArmies.Count)
		{
			currentArmyDisplayedIndex = filteredArmies.Count - 1;
			currentGroupDisplayed = pagesPerFilteredArmy[currentArmyDisplayedIndex] - 1;
			cardsToBrowseInArmy = GetCardsToBrowseInArmy(cardsToBrowse, filteredArmies[currentArmyDisplayedIndex]);
		}

		//Check if i'm going too far ahead
		if(currentGroupDisplayed >= pagesPerFilteredArmy[currentArmyDisplayedIndex])
		{
			if (currentArmyDisplayedIndex + 1 < filteredArmies.Count) {
				currentArmyDisplayedIndex++;
				currentGroupDisplayed = 0;
				cardsToBrowseInArmy = GetCardsToBrowseInArmy(cardsToBrowse, filteredArmies[currentArmyDisplayedIndex]);
			} else {
				currentArmyDisplayedIndex = filteredArmies.Count - 1;
				currentGroupDisplayed = pagesPerFilteredArmy[currentArmyDisplayedIndex] - 1;
				cardsToBrowseInArmy = GetCardsToBrowseInArmy(cardsToBrowse, filteredArmies[currentArmyDisplayedIndex]);
			}
		}

		// Going back from page 0 moves to the last page of the previous army. On the very first
		// page, it stays at 0.
		if(currentGroupDisplayed < 0)
		{
			if (currentArmyDisplayedIndex > 0) {
				currentArmyDisplayedIndex--;
				currentGroupDisplayed = pagesPerFilteredArmy[currentArmyDisplayedIndex] - 1;
				cardsToBrowseInArmy = GetCardsToBrowseInArmy(cardsToBrowse, filteredArmies[currentArmyDisplayedIndex]);
			} else {
				currentArmyDisplayedIndex = 0;
				currentGroupDisplayed = 0;
				cardsToBrowseInArmy = GetCardsToBrowseInArmy(cardsToBrowse, filteredArmies[currentArmyDisplayedIndex]);
			}
		}
		
		//Update card displayed
		for (int i = 0; i < cardSlots.Length; i++) {
			// Slot i on page p shows card p*slots+i of the current army. Slots past the army's
			// last card are hidden.
			int indexInList = i + currentGroupDisplayed * cardSlots.Length;
			if (indexInList < cardsToBrowseInArmy.Count) {
				cardSlots[i].gameObject.SetActive(true);
				//this works only if only editing decks see all cards
				bool hightNotOwned = manager.editingDeckFlag && cardsToBrowseInArmy[indexInList].cardScript.cardArmy != mainArmy && 
					cardsToBrowseInArmy[indexInList].cardScript.cardArmy != CardArmy.Neutral;
				cardSlots[i].SetRawCardData(cardsToBrowseInArmy[indexInList].cardScript, hightNotOwned, cardSprites, 0);
				cardSlots[i].SetCardCopies(cardsToBrowseInArmy[indexInList].numberOfCopies);
				// Cards with zero copies are drawn at the alphaNotOwned transparency.
				float cardTrasparency = cardsToBrowseInArmy[indexInList].numberOfCopies > 0 ? 1f : cardSprites.alphaNotOwned;
				cardSlots[i].SetCardTransparency(cardTrasparency);
				cardSlots[i].cardOwned = cardsToBrowseInArmy[indexInList].numberOfCopies > 0;
			}
			else {
				cardSlots[i].gameObject.SetActive(false);
			}
		}
		
		//Update hero parchment
		if(currentGroupDisplayed == pagesPerFilteredArmy[currentArmyDisplayedIndex] - 1 && (cardsToBrowseInArmy.Count-1) % cardSlots.Length <= cardSlots.Length - 2)
		{
			heroParchment.sprite = manager.menuSprites.GetArmyPrint(filteredArmies[currentArmyDisplayedIndex]);
			heroParchment.gameObject.SetActive(true);
		}
		else
		{
			heroParchment.gameObject.SetActive(false);
		}
		
		// The deck counts are reapplied because the slots have just been given new cards.
		UpdateCardsInDeck(showCardsInDeck, currentDeck);
		UpdateCollectionArrowButtons();
		UpdatePageText();
	}
	
	/// <summary>
	/// The page number counts across all armies. With pages [2,3], army 1 page 0 shows "3/5". The
	/// background alternates between its two sprites on even and odd pages.
	/// </summary>
	void UpdatePageText()
	{
		if(pagesPerFilteredArmy.Length == 0) {
			pageNumber.text = "0";
			return;
		}

		int totalPages = 0;
		int pageShown = 1 + currentGroupDisplayed;

		for(int i = 0; i < pagesPerFilteredArmy.Length; i++)
		{
			totalPages += pagesPerFilteredArmy[i];	

			if(i < currentArmyDisplayedIndex)
			{
				pageShown += pagesPerFilteredArmy[i];
			}
		}

		pageNumber.text = pageShown + "/" + totalPages;

		//Setting color of background album depending on page number
		albumBg.sprite = pageShown % 2 == 0 ? albumBg1 : albumBg2;
	}
	
	//Method used only to update arrows
	public void UpdateCollectionArrowButtons()
	{
		Debug.Log("UpdateCollectionArrowButtons");
		// Next is hidden on the last page of the last army, and previous on the first page of the
		// first army. Both arrows stay hidden while the card list holder shows deck info.
		nextButton.SetActive(filteredArmies.Count > 0 && ((currentGroupDisplayed != pagesPerFilteredArmy[currentArmyDisplayedIndex] - 1) || currentArmyDisplayedIndex != filteredArmies.Count - 1) && !cardListHolder.showDeckInfo);
		previousButton.SetActive(filteredArmies.Count > 0 && (currentGroupDisplayed != 0 || currentArmyDisplayedIndex != 0) && !cardListHolder.showDeckInfo);
	}

	public void HideArrowButtons()
	{
		nextButton.SetActive(false);
		previousButton.SetActive(false);
	}

	/// <summary>
	/// A non-neutral main army gives [main, second if different and not Neutral, Neutral]. A
	/// Neutral main army gives every army found in the owned collection, sorted by GetArmyOrder.
	/// </summary>
	List<CardArmy> GetArmyList(CardArmy mainArmy, CardArmy secondArmy){
		List<CardArmy> armyList = new List<CardArmy>();
		if(mainArmy != CardArmy.Neutral){
			armyList.Add(mainArmy);
			if(secondArmy != mainArmy && secondArmy != CardArmy.Neutral){
				armyList.Add(secondArmy);
			}
			armyList.Add(CardArmy.Neutral);
		} else {
			armyList = playerData.ownedCardsCollection.ownedCards.Select(x => x.cardScript.cardArmy).Distinct().OrderBy(x => GameStaticData.GetArmyOrder(x)).ToList();
		}
		return armyList;
	}
	
	/// <summary>
	/// Within one army, cards are sorted by mana cost and then by name.
	/// </summary>
	List<OwnedCard> GetCardsToBrowseInArmy(List<OwnedCard> allCardsToBrowse, CardArmy armyFilter)
	{
		List<OwnedCard> cardsToBrowseInArmy = 
			allCardsToBrowse.Where(cardOwned => cardOwned.cardScript.cardArmy == armyFilter)
				.OrderBy(cardOwned => cardOwned.cardScript.manaCost).ThenBy(cardOwned => cardOwned.cardScript.cardName).ToList();
		
		return cardsToBrowseInArmy;
	}
	
	/// <summary>
	/// The order of steps matters: ownership, mana and trait filters, then sorting, then removal of
	/// inactive, default-set, expansion and non-new cards.
	/// </summary>
	List<OwnedCard> GetCardsToBrowse(List<CardArmy> armyFilter, bool editingDeckOrder)
	{
		//A list of ownedCards filtered with special requirements
		List<OwnedCard> cardsToBrowse = playerData.ownedCardsCollection.ownedCards.Where(
			cardOwned => armyFilter.Contains(cardOwned.cardScript.cardArmy) && cardOwned.numberOfCopies >= 0).ToList(); //cards with numberOfcards = -1 are not browseable
		
		// Unless "see all" is on, only cards with at least one copy are kept.
		if(!showAllCards) {
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.numberOfCopies > 0).ToList();
		}

		// Mana picker values 1 and 7 are buckets: 1 keeps costs up to 1, and 7 keeps costs of 7 or
		// more. Any other value must match exactly.
		switch(manaFilter) {
		case -1: //not filtering
			break;
		case 1:
			//0 and 1 mana
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.manaCost <= manaFilter).ToList();
			break;
		case 7:
			//7 and more
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.manaCost >= manaFilter).ToList();
			break;
		default:
			//normal mana value
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.manaCost == manaFilter).ToList();
			break;
		}
		switch(albumFilterPopup.traitFilter) {
		case TraitFilter.None:
			//don't filter here
			break;
		// A trait matches if either its flag or its show flag is set. Backlash and Rally check
		// only the show flag.
		case TraitFilter.Block:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.block | cardOwned.cardScript.showBlock).ToList();
			break;
		case TraitFilter.Backlash:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.showBacklash).ToList();
			break;
		case TraitFilter.BloodLink:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.bloodLink | cardOwned.cardScript.showBloodLink).ToList();
			break;
		case TraitFilter.Covert:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.covert | cardOwned.cardScript.showCovert).ToList();
			break;
		case TraitFilter.Flying:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.flying | cardOwned.cardScript.showFlying).ToList();
			break;
		case TraitFilter.Haste:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.haste | cardOwned.cardScript.showHaste).ToList();
			break;
		case TraitFilter.Rally:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.showRally).ToList();
			break;
		case TraitFilter.Ranged:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.ranged | cardOwned.cardScript.showRanged).ToList();
			break;
		case TraitFilter.Stealth:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.stealth | cardOwned.cardScript.showStealth).ToList();
			break;
		case TraitFilter.Tainted:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.tainted | cardOwned.cardScript.showTainted).ToList();
			break;
		case TraitFilter.Coward:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.coward | cardOwned.cardScript.showCoward).ToList();
			break;
		case TraitFilter.CantAttack:
			cardsToBrowse = cardsToBrowse.Where(cardOwned => cardOwned.cardScript.cantAttack | cardOwned.cardScript.showCantAttack).ToList();
			break;
		default:
			Debug.LogError("Unknown traitFilter " + albumFilterPopup.traitFilter);
			break;
		}

		//order cards
		cardsToBrowse = cardsToBrowse.OrderBy(cardOwned => cardOwned.cardScript.cardName).ToList();
		cardsToBrowse = cardsToBrowse.OrderBy(cardOwned => cardOwned.cardScript.manaCost).ToList();
		if(editingDeckOrder) {
			//if mainArmy == neutral, only neutral cards will be displayed anyhow
			cardsToBrowse = cardsToBrowse.OrderBy(cardOwned => !(cardOwned.cardScript.cardArmy == mainArmy)).ThenByDescending(cardOwned => cardOwned.cardScript.cardArmy).ToList();
		} else {
			cardsToBrowse = cardsToBrowse.OrderBy(cardOwned => GameStaticData.GetArmyOrder (cardOwned.cardScript.cardArmy)).ToList();
		}

		// Inactive cards are always dropped. Default-set cards are dropped when the default filter
		// is off, and cards whose expansion value is above 1 when the expansion filter is off.
		cardsToBrowse.RemoveAll(x => (!x.active || (!albumFilterPopup.defaultCardsFilter && x.cardScript.expansionPack == CardExpansionType.Default) || (!albumFilterPopup.expansionCardsFilter && (int)x.cardScript.expansionPack > 1) ));

		if(albumFilterPopup.onlyNewCardsFilter)
		{
			cardsToBrowse.RemoveAll(x => (!x.isNewCard));
		}
		
		return cardsToBrowse;
	}
}
