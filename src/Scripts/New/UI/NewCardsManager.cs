/*
 * Shows the cards from an opened booster. DisplayNewCards fills each slot with a card and sends it
 * from the start position to its target, then waits until RevealedOneCard has run once per slot.
 * Rarity effects from PlayRarityAnim stay in a shared list until RecallNewCards sends the cards
 * back and destroys the effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class NewCardsManager : MonoBehaviour {
	public ShopManager manager;
	public VarsGlobal globalVars;
	public NewCardBought[] newCardSlots;
	public Transform startReference;
	public Vector2[] targetPos;
	public CardSprites cardSprites;
	public Sprite cardBack, cardBackIcon;
	public float timeToDraw;

	public GameObject legendAnim, epicAnim, rareAnim;
	/// <summary>
	/// Effect instances spawned by PlayRarityAnim; emptied only by KillRarityAnims.
	/// </summary>
	List<GameObject> activeAnims;
	/// <summary>
	/// Count of revealed cards; DisplayNewCards resets it to zero and polls it against the slot
	/// count.
	/// </summary>
	int cardsRevealed;
	
	void Start() { activeAnims = new List<GameObject>(); }

	public void HideNewCards () {
		for (int a=0;a<newCardSlots.Length;a++) {
			newCardSlots[a].gameObject.SetActive(false);
		}
	}
	
	public void RecallNewCards () {
		for (int a=0;a<newCardSlots.Length;a++) {
			// Cards fly back in half of timeToDraw.
			newCardSlots[a].RecallCard(new Vector2(startReference.position.x, startReference.position.y),timeToDraw/2);
		}
		manager.PlaySound(ShopSounds.BoosterRecallCards);
		KillRarityAnims();
	}
	
	/// <summary>
	/// Simulates a click on every slot that can still be clicked and returns true if at least one
	/// could, so false means every card is already revealed.
	/// </summary>
	public bool AutoRevealCards () {
		bool cardsLeft = false;
		for (int a=0;a<newCardSlots.Length;a++) {
			if (newCardSlots[a].IsClickable()) {
				cardsLeft = true;
				newCardSlots[a].OnMouseDown();
			}
		}
		Debug.Log("AutoRevealCards, cardsLeft = "+cardsLeft);
		return cardsLeft;
	}
	
	public IEnumerator DisplayNewCards (List<RawCardScript> newCards, Vector2 startPos, CardArmy army) {
		Debug.Log("DisplayNewCards");
		string cardIds = string.Empty;
		// Fewer cards than slots or target positions would leave slots without data, so the
		// coroutine logs the card list and stops.
		if (newCards.Count < newCardSlots.Length || newCards.Count < targetPos.Length) {
			for (int i = 0; i < newCards.Count; i++)
				cardIds += newCards[i] + ", ";
			Debug.LogError("Trying to display new cards, but newCards.Count is " + newCards.Count + ". CardIds: " + cardIds);
			yield break;
		}
		
		if (newCards.Count > newCardSlots.Length || newCards.Count > targetPos.Length) {
			// Only as many cards as there are slots get shown, so sorting by rarity, highest
			// first, keeps the rarest; six cards for five slots drops the lowest-rarity one.
			newCards = newCards.OrderByDescending(x => x.cardRarity).ToList();
			
			for (int i = 0; i < newCards.Count; i++)
				cardIds += newCards[i] + ", ";
			Debug.LogError("Displaying new cards, but newCards.Count is " + newCards.Count + ". CardIds: " + cardIds);
		}
		
		Debug.Log("Set up New Cards");
		manager.PlaySound(ShopSounds.BoosterCardReveal);

		// Set data for the cards
		for (int a=0;a<newCardSlots.Length;a++) {
			newCardSlots[a].SetRawCardData(newCards[a],cardSprites,0);
			newCardSlots[a].SetCardBack(cardBack,cardSprites.GetArmyIconSprite(army));
			newCardSlots[a].InitialSetup(this,startPos,targetPos[a],timeToDraw);
			newCardSlots[a].gameObject.SetActive(true);
			// The new-card label is hidden only for a card flagged new of which more than one copy
			// is owned.
			newCardSlots[a].newCardLabelVisible = !(newCards[a].isNew && PlayerDataManager.singletonManager.ownedCardsCollection.GetOwnedCopies(newCards[a]) > 1);
		}
		
		cardsRevealed = 0;
		Debug.Log("Wait for user to reveal cards");
		
		// Wait for user to reveal cards
		while (cardsRevealed < newCardSlots.Length) {
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	public void StartingCardReveal () {
		for (int a=0;a<newCardSlots.Length;a++) {
			newCardSlots[a].AlreadyMovedOn();
		}
	}
	
	public void RevealedOneCard () { 
		cardsRevealed++;
		Debug.Log("Revealed one card. "+cardsRevealed+" revealed so far");
	}
	
	public void PlayRarityAnim (Vector3 pos, int cardRarity) {
		// Rarities other than rare, epic and legend spawn nothing and play no sound.
		switch((CardRarity)cardRarity) {
			case CardRarity.rare:
				GameObject rareObj = Instantiate(rareAnim,pos,Quaternion.identity) as GameObject;
				activeAnims.Add(rareObj);
				manager.PlaySound(ShopSounds.RevealCardRare);
				break;
			case CardRarity.epic:
				GameObject epicObj = Instantiate(epicAnim,pos,Quaternion.identity) as GameObject;
				activeAnims.Add(epicObj);
				manager.PlaySound(ShopSounds.RevealCardEpic);
				break;
			case CardRarity.legend:
				GameObject legendObj = Instantiate(legendAnim,pos,Quaternion.identity) as GameObject;
				activeAnims.Add(legendObj);
				manager.PlaySound(ShopSounds.RevealCardLegendary);
				break;
		}	
	}
	
	void KillRarityAnims () {
		// Walks backwards, destroying each effect at once, before the list is cleared.
		for(int i = activeAnims.Count - 1; i >= 0; i--) {
			DestroyImmediate(activeAnims[i]);
		}
		activeAnims.Clear();
	}
}
