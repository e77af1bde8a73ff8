/*
 * Shows an enlarged copy of a battle card beside the card it mirrors, with that card's active
 * effects, a disenchanted label and, for the warlord, the description followed by the chosen
 * active ability's mana cost. Callers set cardDisplayed first, because positioning reads its
 * transform.
 */
using UnityEngine;
using System.Linq;

public class BattleCardDisplay : BasicCardScript {

	public CardScript cardDisplayed { get; set; }
	public TMPro.TextMeshPro disenchantedText;
	public CardEffectItem[] cardEffectSlots;   //effects to show on card
	public float offsetPerEffect = 0.23f;   //offset to show active effects

	public void PositionDisplayCard (float minX, float xOffset) {
		// A card whose x is greater than minX gets the copy xOffset to its right; one at or left
		// of minX gets it xOffset to its left, always at the card's own y.
		float offset = cardDisplayed.transform.position.x > minX ? xOffset : -xOffset;
		transform.position = new Vector2 (cardDisplayed.transform.position.x + offset, cardDisplayed.transform.position.y);
	}

	public bool IsCardDisplayed(CardScript card) {
		if (cardDisplayed != null && cardDisplayed == card)
			return true;
        return false;
	}

	public void DisplayCardEffects(CardScript thisCard) {
		//offset on Y axis for the number of effects shown
		transform.localPosition = new Vector2 (transform.localPosition.x, offsetPerEffect * thisCard.activeEffects.Count);

		ShowDisenchanted (thisCard.disenchanted && thisCard.cardType != CardTypeOptions.hero);

		//show card effects
		for (int i = 0; i < cardEffectSlots.Length; i++) {
			if (i < thisCard.activeEffects.Count) {
				cardEffectSlots [i].gameObject.SetActive(true);
				cardEffectSlots [i].LoadEffect (thisCard.activeEffects [i]);
			}
			else
				cardEffectSlots [i].gameObject.SetActive(false);
		}
	}

	public void UpdateWarlordAbilityText (CardScript card) {
		string desc = card.rawCardData.GetLocalizedCardDesc();
		// The newline is added only when there is both a description and an ability line to
		// separate.
		if (!string.IsNullOrEmpty(desc) && card.rawCardData.hasActiveAbility)
			desc += "\n";
		//add active ability
		if (card.rawCardData.hasActiveAbility)
			desc += "<b>(" + card.rawCardData.activeAbilities[card.activeAbilityChosen].manaCost + ")</b> " + card.rawCardData.GetLocalizedAbilityDesc(card.activeAbilityChosen);

		descText.text = desc;
	}

	void ShowDisenchanted(bool showY) {
		disenchantedText.gameObject.SetActive (showY);
	}

}
