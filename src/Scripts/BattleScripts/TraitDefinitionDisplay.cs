/*
 * Lists the traits of a battle card or raw card in a column of TraitDescItem slots, one trait per
 * slot. Both GetAbilityList overloads build the list in a fixed order from the card's flags, with
 * building added last for building cards. Slots past the end of the list are hidden, and traits
 * past the slot count are not shown. The battle-card path animates slots out from the card's
 * position with a stagger. For minions or heroes with no traits, it can show tutorial explanations
 * of cost, attack and health instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class TraitDefinitionDisplay : MonoBehaviour {
	public TraitDescItem[] abilitySlots;
	public Vector2 attackTextPos;
	public Vector2 healthTextPos;
	/// <summary>
	/// Read for the device-specific openTraitBoxSize that every slot grows to.
	/// </summary>
	public BattleManager manager;
	
	/// <summary>
	/// delay is the wait before the first slot opens. timeToShow is both each slot's animation
	/// length and the stagger step between slots.
	/// </summary>
	private float delay = 0.8f, timeToShow = 0.2f;

	public void DisplayCardAbilities(CardScript cardToDisplay, Vector3 startPos, bool showTutorialTips) {
		List<DefinedTrait> traitList = GetAbilityList(cardToDisplay);
		for(int i = 0; i < abilitySlots.Length; i++) {
			if(i < traitList.Count) {
				abilitySlots[i].gameObject.SetActive(true);
				if(traitList[i] == DefinedTrait.magicResistance) {
					// Only magic resistance carries a value; every other trait gets 0.
					abilitySlots[i].LoadTrait(traitList[i], cardToDisplay.currentMagicResistance);
				} else {
					abilitySlots[i].LoadTrait(traitList[i], 0);
				}

				// Slot i starts after delay + i * timeToShow, e.g. 0.8, 1.0 and 1.2 seconds for
				// the first three slots.
				abilitySlots[i].ShowItem(timeToShow, delay + (i * timeToShow), startPos, manager.DeviceVariables().openTraitBoxSize);
			} else {
				abilitySlots[i].gameObject.SetActive(false);
			}
		}

		// The | is evaluated before &&, so this reads: no traits, tips enabled, and the card is a
		// minion or a hero.
		if(traitList.Count == 0 && showTutorialTips && cardToDisplay.cardType == CardTypeOptions.minion | cardToDisplay.cardType == CardTypeOptions.hero) {
			DisplayTutorialTips(startPos, cardToDisplay.cardType == CardTypeOptions.hero);
		}
	}

	public void DisplayRawCardAbilities(RawCardScript cardToDisplay) {
		List<DefinedTrait> traitList = GetAbilityList(cardToDisplay);
		for(int i = 0; i < abilitySlots.Length; i++) {
			if(i < traitList.Count) {
				abilitySlots[i].gameObject.SetActive(true);
				// Shown without animation. The resistance value is passed to every slot, and
				// LoadTrait uses it only for the magic resistance trait.
				abilitySlots[i].LoadTrait(traitList[i], cardToDisplay.magicResistance);
			} else {
				abilitySlots[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// This displays the backup tips for basic cards that have no important defined abilities.
	/// </summary>
	private void DisplayTutorialTips(Vector3 startPos, bool isWarlord) {
		// If the panel sits to the right of the card, it is mirrored to the left by the same
		// distance. For example, panel x 3 and card x 1 give an offset of 2 and a new x of -1.
		float defaultPositionsOffset = this.transform.position.x - startPos.x;
		if(defaultPositionsOffset > 0) {
			this.transform.position = new Vector3(this.transform.position.x - (2 * defaultPositionsOffset), this.transform.position.y, this.transform.position.z);
		}
		// Needs at least three slots. A hero has no cost tip, so slot 0 is hidden for it.
		abilitySlots[0].gameObject.SetActive(!isWarlord);
		if(!isWarlord) {
			abilitySlots[0].LoadNonTrait(I2.Loc.ScriptLocalization.Get("Battle/Tips/TutorialCostTitle"), I2.Loc.ScriptLocalization.Get("Battle/Tips/TutorialCostDesc"));
		}
		abilitySlots[1].gameObject.SetActive(true);
		abilitySlots[1].LoadNonTrait(I2.Loc.ScriptLocalization.Get("Battle/Tips/TutorialAttackTitle"), I2.Loc.ScriptLocalization.Get("Battle/Tips/TutorialAttackDesc"));
		abilitySlots[2].gameObject.SetActive(true);
		abilitySlots[2].LoadNonTrait(I2.Loc.ScriptLocalization.Get("Battle/Tips/TutorialHealthTitle"), I2.Loc.ScriptLocalization.Get("Battle/Tips/TutorialHealthDesc"));

		// All three slots share one delay. Slot 0 moves to its stored position; slots 1 and 2 move
		// to attackTextPos and healthTextPos.
		abilitySlots[0].ShowItem(timeToShow, delay, startPos, manager.DeviceVariables().openTraitBoxSize);
		abilitySlots[1].ShowItem(timeToShow, delay, startPos, attackTextPos, manager.DeviceVariables().openTraitBoxSize);
		abilitySlots[2].ShowItem(timeToShow, delay, startPos, healthTextPos, manager.DeviceVariables().openTraitBoxSize);
	}

	private List<DefinedTrait> GetAbilityList(CardScript cardToDisplay) {
		List<DefinedTrait> abilityList = new List<DefinedTrait>();
		// For battle cards only the show flags decide, and rally comes first.
		if(cardToDisplay.showRally) {
			abilityList.Add(DefinedTrait.rally);
		}
		if(cardToDisplay.showBacklash) {
			abilityList.Add(DefinedTrait.backlash);
		}
		if(cardToDisplay.showBerserk) {
			abilityList.Add(DefinedTrait.berserk);
		}
		if(cardToDisplay.showBlock) {
			abilityList.Add(DefinedTrait.block);
		}
		if(cardToDisplay.showBloodLink) {
			abilityList.Add(DefinedTrait.bloodLink);
		}
		if(cardToDisplay.showBodyguard) {
			abilityList.Add(DefinedTrait.bodyguard);
		}
		if(cardToDisplay.showCantAttack) {
			abilityList.Add(DefinedTrait.cantAttack);
		}
		if(cardToDisplay.showCovert) {
			abilityList.Add(DefinedTrait.covert);
		}
		if(cardToDisplay.showDisenchant) {
			abilityList.Add(DefinedTrait.disenchant);
		}
		if(cardToDisplay.showFear) {
			abilityList.Add(DefinedTrait.fear);
		}
		if(cardToDisplay.showCoward) {
			abilityList.Add(DefinedTrait.coward);
		}
		if(cardToDisplay.showFearless) {
			abilityList.Add(DefinedTrait.fearless);
		}
		if(cardToDisplay.showFlying) {
			abilityList.Add(DefinedTrait.flying);
		}
		if(cardToDisplay.showCondemned) {
			abilityList.Add(DefinedTrait.condemned);
		}
		if(cardToDisplay.showHaste) {
			abilityList.Add(DefinedTrait.haste);
		}
		if(cardToDisplay.showMagicResistance) {
			abilityList.Add(DefinedTrait.magicResistance);
		}
		if(cardToDisplay.showRanged) {
			abilityList.Add(DefinedTrait.ranged);
		}
		if(cardToDisplay.showRoot) {
			abilityList.Add(DefinedTrait.root);
		}
		if(cardToDisplay.showStealth) {
			abilityList.Add(DefinedTrait.stealth);
		}
		if(cardToDisplay.showTainted) {
			abilityList.Add(DefinedTrait.tainted);
		}
		if(cardToDisplay.cardType == CardTypeOptions.building) {
			abilityList.Add(DefinedTrait.building);
		}
		return abilityList;
	}

	private List<DefinedTrait> GetAbilityList(RawCardScript cardToDisplay) {
		List<DefinedTrait> abilityList = new List<DefinedTrait>();
		// Raw cards also show a trait when its base flag is set, except backlash, disenchant,
		// rally and root, which need their show flag. The order differs from the battle-card list:
		// rally comes after magic resistance, and stealth is last before building.
		if(cardToDisplay.showBacklash) {
			abilityList.Add(DefinedTrait.backlash);
		}
		if(cardToDisplay.showBerserk | cardToDisplay.berserk) {
			abilityList.Add(DefinedTrait.berserk);
		}
		if(cardToDisplay.showBlock | cardToDisplay.block) {
			abilityList.Add(DefinedTrait.block);
		}
		if(cardToDisplay.showBloodLink | cardToDisplay.bloodLink) {
			abilityList.Add(DefinedTrait.bloodLink);
		}
		if(cardToDisplay.showBodyguard | cardToDisplay.bodyguard) {
			abilityList.Add(DefinedTrait.bodyguard);
		}
		if(cardToDisplay.showCantAttack | cardToDisplay.cantAttack) {
			abilityList.Add(DefinedTrait.cantAttack);
		}
		if(cardToDisplay.showCovert | cardToDisplay.covert) {
			abilityList.Add(DefinedTrait.covert);
		}
		if(cardToDisplay.showDisenchant) {
			abilityList.Add(DefinedTrait.disenchant);
		}
		if(cardToDisplay.showFear | cardToDisplay.fear) {
			abilityList.Add(DefinedTrait.fear);
		}
		if(cardToDisplay.showCoward | cardToDisplay.coward) {
			abilityList.Add(DefinedTrait.coward);
		}
		if(cardToDisplay.showFearless | cardToDisplay.fearless) {
			abilityList.Add(DefinedTrait.fearless);
		}
		if(cardToDisplay.showFlying | cardToDisplay.flying) {
			abilityList.Add(DefinedTrait.flying);
		}
		if(cardToDisplay.showCondemned | cardToDisplay.condemned) {
			abilityList.Add(DefinedTrait.condemned);
		}
		if(cardToDisplay.showHaste | cardToDisplay.haste) {
			abilityList.Add(DefinedTrait.haste);
		}
		// A resistance above zero shows the trait even without the flag.
		if(cardToDisplay.showMagicResistance | cardToDisplay.magicResistance > 0) {
			abilityList.Add(DefinedTrait.magicResistance);
		}
		if(cardToDisplay.showRally) {
			abilityList.Add(DefinedTrait.rally);
		}
		if(cardToDisplay.showRanged | cardToDisplay.ranged) {
			abilityList.Add(DefinedTrait.ranged);
		}
		if(cardToDisplay.showRoot) {
			abilityList.Add(DefinedTrait.root);
		}
		if(cardToDisplay.showTainted | cardToDisplay.tainted) {
			abilityList.Add(DefinedTrait.tainted);
		}
		if(cardToDisplay.showStealth | cardToDisplay.stealth) {
			abilityList.Add(DefinedTrait.stealth);
		}
		if(cardToDisplay.cardType == CardTypeOptions.building) {
			abilityList.Add(DefinedTrait.building);
		}
		return abilityList;
	}

}
