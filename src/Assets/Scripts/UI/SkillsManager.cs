/*
 * Manages four groups of SkillSlot for one OwnedHero: hero powers, traits, defense bonuses and
 * mercenary bonuses. It works out each slot's state from the hero's level, records the player's
 * choice and drives the description panel. SetupSkills must run before any selection, because it
 * stores the hero that UpdateSkillSlots and SelectSkill read. A choice is saved locally at once.
 * skillsChanged then makes OnDisable upload the hero skills a single time when the screen is
 * disabled.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class SkillsManager : MonoBehaviour
{
	public GameMenuManager manager;
	
	public PowerToDisplay powerToDisplay;
	/// <summary>
	/// Placeholder card that is shown Blocked in any slot without a matching entry on the hero's
	/// card.
	/// </summary>
	public RawCardScript dummySkill;
	public TextMeshPro[] skillNames;

	public SkillSlot[] heroPowers, heroTrait, defenseBonus, mercenaryBonus;

	public float timeToFadeDesc, timeToDisplayDesc;

	private OwnedHero ownedHero;

	/// <summary>
	/// The slot whose description currently owns the panel, so a stale slot cannot fade out another
	/// slot's panel.
	/// </summary>
	private SkillSlot skillDisplayed;

	private bool skillsChanged;

	// Use this for initialization
	void Start () {
		// The panel starts hidden at zero alpha, so the first DisplaySkillDesc fades it in from
		// invisible.
		powerToDisplay.gameObject.SetActive (false);

		powerToDisplay.FadePower (0f, 0f);
	}
	
	/// <summary>
	/// Reset on each enable, so only changes made during this opening trigger an upload.
	/// </summary>
	private void OnEnable () {
		skillsChanged = false;
	}

	private void OnDisable () {
		if (skillsChanged) {
			manager.playerData.UploadHeroSkills (null);
		}
	}

	public void DisplaySkillDesc (SkillSlot skill, float yPos) {
		skillDisplayed = skill;

		// The panel keeps its own x and takes the pressed slot's world y.
		powerToDisplay.transform.position = new Vector2 (powerToDisplay.transform.position.x, yPos);

		powerToDisplay.SetupPower (skill);

		powerToDisplay.gameObject.SetActive (true);

		powerToDisplay.FadePower (1f, timeToFadeDesc);
	}

	public void StopDisplayingSkill (SkillSlot skill) {
		if (skill == skillDisplayed) {
			// The panel stays active at alpha 0 after this fade and is faded back in by the next
			// DisplaySkillDesc.
			powerToDisplay.FadePower (0f, timeToFadeDesc);
		}
	}

	/// <summary>
	/// The slot's position in its group array is cast to ChosenSkill, so the third heroTrait slot
	/// stores (ChosenSkill)2. A slot missing from its array leaves the choice unchanged. The
	/// default case only logs, yet the method still marks a change and saves.
	/// </summary>
	public void SelectSkill (SkillSlot skill) {
		switch (skill.skillType) {
		case CardTypeOptions.heroPower:
			for (int i = 0; i < heroPowers.Length; i++) {
				if (heroPowers [i] == skill) {
					ownedHero.chosenHeroPower = (ChosenSkill)i;
				}
			}

			break;

		case CardTypeOptions.heroTrait:
			for (int i = 0; i < heroTrait.Length; i++) {
				if (heroTrait [i] == skill) {
					ownedHero.chosenHeroTrait = (ChosenSkill)i;
				}
			}

			break;

		case CardTypeOptions.defenseBonus:
			for (int i = 0; i < defenseBonus.Length; i++) {
				if (defenseBonus [i] == skill) {
					ownedHero.chosenDefenseBonus = (ChosenSkill)i;
				}
			}

			break;
		case CardTypeOptions.mercenaryBonus:
			for (int i = 0; i < mercenaryBonus.Length; i++) {
				if (mercenaryBonus [i] == skill) {
					ownedHero.chosenMercBonus = (ChosenSkill)i;
				}
			}

			break;

		default:
			Debug.LogError ("Selected skill which doesn't have a correct card type: " + skill.skillType);

			break;
		}

		skillsChanged = true;

		// Redraw so the previously Selected slot goes back to Unblocked and the new one shows
		// Selected.
		UpdateSkillSlots ();

		manager.playerData.SavePlayerData ();
	}

	public void SetupSkills (OwnedHero ownedHero) {
		this.ownedHero = ownedHero;

		UpdateSkillSlots ();
	}

	private void UpdateSkillSlots () {
		SkillState skillState = SkillState.Blocked;

		// The hero's level is derived from experience points by globalVars, and every unlock check
		// below uses it.
		int warlordLevel = manager.globalVars.GetHeroLevel (ownedHero.expPoints);

		for (int i = 0; i < heroPowers.Length; i++) {
			// A slot past the ability count, or with a null entry, gets the dummy Blocked. With 3
			// slots and 2 abilities, the third slot shows the dummy.
			if ((i < ownedHero.cardScript.activeAbilities.Count) && (ownedHero.cardScript.activeAbilities [i] != null)) {
				if (warlordLevel >= ownedHero.cardScript.activeAbilities [i].minHeroLevel) {
					// At level 5, an ability needing level 3 at i = 1 shows Selected if
					// chosenHeroPower casts to 1, and Unblocked otherwise.
					skillState = (i == (int)ownedHero.chosenHeroPower) ? SkillState.Selected : SkillState.Unblocked;
				} else {
					skillState = SkillState.Blocked;
				}

				heroPowers [i].DisplayActiveAbility (ownedHero.cardScript, i, skillState);
			} else {
				heroPowers [i].DisplaySkill (dummySkill, SkillState.Blocked);
			}
		}

		for (int i = 0; i < heroTrait.Length; i++) {
			if ((i < ownedHero.cardScript.heroTrait.Length) && (ownedHero.cardScript.heroTrait [i] != null)) {
				if (warlordLevel >= ownedHero.cardScript.heroTrait [i].levelUnlock) {
					skillState = (i == (int)ownedHero.chosenHeroTrait) ? SkillState.Selected : SkillState.Unblocked;
				} else {
					skillState = SkillState.Blocked;
				}

				heroTrait [i].DisplaySkill (ownedHero.cardScript.heroTrait [i], skillState);
			} else {
				heroTrait [i].DisplaySkill (dummySkill, SkillState.Blocked);
			}
		}

		for (int i = 0; i < defenseBonus.Length; i++) {
			if ((i < ownedHero.cardScript.defenseBonus.Length) && (ownedHero.cardScript.defenseBonus [i] != null)) {
				if (warlordLevel >= ownedHero.cardScript.defenseBonus [i].levelUnlock) {
					skillState = (i == (int)ownedHero.chosenDefenseBonus) ? SkillState.Selected : SkillState.Unblocked;
				} else {
					skillState = SkillState.Blocked;
				}

				defenseBonus [i].DisplaySkill (ownedHero.cardScript.defenseBonus [i], skillState);
			} else {
				defenseBonus [i].DisplaySkill (dummySkill, SkillState.Blocked);
			}
		}

		for (int i = 0; i < mercenaryBonus.Length; i++) {
			if ((i < ownedHero.cardScript.mercenaryBonus.Length) && (ownedHero.cardScript.mercenaryBonus [i] != null)) {
				if (warlordLevel >= ownedHero.cardScript.mercenaryBonus [i].levelUnlock) {
					skillState = (i == (int)ownedHero.chosenMercBonus) ? SkillState.Selected : SkillState.Unblocked;
				} else {
					skillState = SkillState.Blocked;
				}

				mercenaryBonus [i].DisplaySkill (ownedHero.cardScript.mercenaryBonus [i], skillState);
			} else {
				mercenaryBonus [i].DisplaySkill (dummySkill, SkillState.Blocked);
			}
		}
	}

	/// <summary>
	/// The group labels in skillNames fade together with the slots.
	/// </summary>
	public void FadeSkills (float targetAlpha, float timeToFade) {
		for (int i = 0; i < heroPowers.Length; i++) {
			heroPowers [i].FadeSkill (targetAlpha, timeToFade);
		}

		for (int i = 0; i < heroTrait.Length; i++) {
			heroTrait [i].FadeSkill (targetAlpha, timeToFade);
		}

		for (int i = 0; i < defenseBonus.Length; i++) {
			defenseBonus [i].FadeSkill (targetAlpha, timeToFade);
		}

		for (int i = 0; i < mercenaryBonus.Length; i++) {
			mercenaryBonus [i].FadeSkill (targetAlpha, timeToFade);
		}

		for (int i = 0; i < skillNames.Length; i++) {
			skillNames [i].DOFade (targetAlpha, timeToFade);
		}
	}
}
