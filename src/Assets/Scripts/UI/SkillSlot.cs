/*
 * A clickable skill icon that shows either a skill card or one of a warlord card's active
 * abilities, in the Blocked, Unblocked or Selected state. SkillsManager fills it through
 * DisplaySkill or DisplayActiveAbility. A press lights the slot and records the time. Update
 * compares that time with manager.timeToDisplayDesc to open the description panel, and release or
 * exit closes it again. A completed click on an Unblocked slot asks the manager to make it the
 * chosen skill.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class SkillSlot : MonoBehaviour {
	public SkillsManager manager;

	public SpriteRenderer skillIcon, skillBg, bgLight, bgLightSelected, skillLock;

	public TextMeshPro levelText;

	public CardTypeOptions skillType { get; private set; }

	public RawCardScript cardDisplayed { get; private set; }

	public int activeAbilityIndex { get; private set; }

	private SkillState skillState;

	private bool clickedFlag, displayingPowerFlag;

	private float clickedTime;

	/// <summary>
	/// Blocked hides the icon and shows the lock with the card's unlock level. Selected adds the
	/// bgLightSelected highlight, and the press light is always reset.
	/// </summary>
	public void DisplaySkill (RawCardScript skillCard, SkillState skillState) {
		cardDisplayed = skillCard;

		skillType = skillCard.cardType;

		this.skillState = skillState;

		skillIcon.gameObject.SetActive (skillState != SkillState.Blocked);
		bgLightSelected.gameObject.SetActive (skillState == SkillState.Selected);
		skillLock.gameObject.SetActive (skillState == SkillState.Blocked);
		levelText.gameObject.SetActive (skillState == SkillState.Blocked);
		levelText.text = skillCard.levelUnlock.ToString ();

		skillIcon.sprite = skillCard.cardSprite;

		bgLight.gameObject.SetActive (false);
	}

	/// <summary>
	/// Works like DisplaySkill but reads the icon and unlock level from
	/// activeAbilities[activeSkillIndex]. That index must be in range, which UpdateSkillSlots
	/// checks before calling.
	/// </summary>
	public void DisplayActiveAbility (RawCardScript warlordCard, int activeSkillIndex, SkillState skillState) {
		activeAbilityIndex = activeSkillIndex;

		cardDisplayed = warlordCard;

		skillType = CardTypeOptions.heroPower;

		this.skillState = skillState;

		skillIcon.gameObject.SetActive (skillState != SkillState.Blocked);
		bgLightSelected.gameObject.SetActive (skillState == SkillState.Selected);
		skillLock.gameObject.SetActive (skillState == SkillState.Blocked);
		levelText.gameObject.SetActive (skillState == SkillState.Blocked);
		levelText.text = warlordCard.activeAbilities [activeSkillIndex].minHeroLevel.ToString ();

		skillIcon.sprite = warlordCard.activeAbilities [activeSkillIndex].abilitySprite;

		bgLight.gameObject.SetActive (false);
	}

	/// <summary>
	/// bgLight is not faded because it only shows while the slot is pressed.
	/// </summary>
	public void FadeSkill (float targetAlpha, float timeToFade) {
		skillIcon.DOFade (targetAlpha, timeToFade);
		skillBg.DOFade (targetAlpha, timeToFade);
		bgLightSelected.DOFade (targetAlpha, timeToFade);
		skillLock.DOFade (targetAlpha, timeToFade);
		levelText.DOFade (targetAlpha, timeToFade);
	}

	public void OnMouseDown () {
		clickedFlag = true;

		clickedTime = Time.time;

		bgLight.gameObject.SetActive (true);

		manager.manager.PlaySound (MenuSounds.SelectItem);
	}

	public void OnMouseUp () {
		clickedFlag = false;

		// Closes the panel only if Update already opened it for this press.
		if (displayingPowerFlag) {
			manager.StopDisplayingSkill (this);

			displayingPowerFlag = false;
		}

		bgLight.gameObject.SetActive (false);
	}

	public void OnMouseExit () {
		clickedFlag = false;

		if (displayingPowerFlag) {
			manager.StopDisplayingSkill (this);

			displayingPowerFlag = false;
		}

		bgLight.gameObject.SetActive (false);
	}

	/// <summary>
	/// Unity raises this only when the release happens over the same collider as the press.
	/// Selected and Blocked slots ignore the click.
	/// </summary>
	public void OnMouseUpAsButton () {
		if (skillState == SkillState.Unblocked) {
			manager.SelectSkill (this);
		}
	}

	private void Update () {
		// After the hold reaches the threshold, this runs every frame until release or exit clears
		// clickedFlag. For example, a press at time 10.0 with a threshold of 0.5 starts calling
		// DisplaySkillDesc at 10.5.
		if (clickedFlag && Time.time - clickedTime >= manager.timeToDisplayDesc) {
			manager.DisplaySkillDesc (this, transform.position.y);

			displayingPowerFlag = true;
		}
	}
}
