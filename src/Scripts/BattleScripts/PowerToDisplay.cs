/*
 * Fills a card-style panel with a hero power, active ability or passive skill, and fades its parts
 * together. Each setup path writes the name, description, cost and picture. When there is no
 * dedicated picture it falls back to the warlord's cemetery sprite or a placeholder, enlarged 2.3
 * times. FadePower tweens all six renderers and texts to one alpha.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class PowerToDisplay : MonoBehaviour {
	public SpriteRenderer powerImage;
	public SpriteRenderer cardFrame;
	public TextMeshPro nameText, costText, descText;
	public SpriteRenderer manaIcon;

	private Tweener powerImageTween, cardFrameTween, nameTextTween, costTextTween, descTextTween, manaIconTween;

	public void SetupPower(SkillSlot skill) {
		if (skill.skillType == CardTypeOptions.heroPower) {
			// Passes null for cardSprites, so an ability with neither its own sprite nor a warlord
			// cemetery sprite gets its image hidden instead of a placeholder.
			SetupActiveAbility(skill.cardDisplayed, skill.activeAbilityIndex, null);
		} else {
			SetupPassiveSkill (skill.cardDisplayed);
		}
	}

	public void SetupPassiveSkill(RawCardScript skillCard) {
		nameText.text = skillCard.GetLocalizedCardName();
		// Cost text is hidden; the image's scale and active state stay as earlier setup calls left
		// them.
		costText.gameObject.SetActive(false);	
		descText.text = skillCard.GetLocalizedCardDesc();
		powerImage.sprite = skillCard.cardSprite;
	}

	public void SetupPower(RawCardScript heroPower, RawCardScript warlord, CardSprites cardSprites) {
		nameText.text = heroPower.GetLocalizedCardName ();
		costText.text = heroPower.manaCost.ToString();
		// An empty hero power description falls back to the warlord's description.
		descText.text = string.IsNullOrEmpty(heroPower.GetLocalizedCardDesc()) ? warlord.GetLocalizedCardDesc() : heroPower.GetLocalizedCardDesc();
		costText.gameObject.SetActive (heroPower.cardType == CardTypeOptions.heroPower);
		if (heroPower.cardSprite != null) {
			powerImage.sprite = heroPower.cardSprite;
			powerImage.transform.localScale = Vector3.one;
		} else {
			// cardSprites is read only when neither the power nor the warlord has a sprite.
			powerImage.sprite = warlord.cemeterySprite != null ? warlord.cemeterySprite : cardSprites.nonAvailableCemeteryCard;
			powerImage.transform.localScale = Vector3.one * 2.3f;
		}
	}

	/// <summary>
	/// Sets up the ActiveAbility for the HeroPowerCard. Works for payable or free active abilities
	/// </summary>
	/// <param name="warlord">The warlord in i.cardScript.rawCardScript format</param>
	/// <param name="activeAbilityIndex">The activeAbility index in question</param>
	public void SetupActiveAbility(RawCardScript warlord, int activeAbilityIndex, CardSprites cardSprites) {
		// An out-of-range index, or a warlord without active abilities, logs an error and leaves
		// the panel showing what it showed before.
		if(!warlord.hasActiveAbility || warlord.activeAbilities.Count <= activeAbilityIndex) {
			Debug.LogError("Trying to SetupActiveAbility with activeAbilityIndex " + activeAbilityIndex + " that doesn't exist for " + warlord.cardName);
			return;
		}
		nameText.text = warlord.GetLocalizedAbilityName(activeAbilityIndex);
		costText.gameObject.SetActive(true);
		// Re-enabled because a previous call may have hidden the image in the last fallback
		// branch.
		powerImage.gameObject.SetActive(true);
		costText.text = warlord.activeAbilities[activeAbilityIndex].manaCost.ToString();
		descText.text = warlord.GetLocalizedAbilityDesc(activeAbilityIndex);

		if (warlord.activeAbilities[activeAbilityIndex].abilitySprite != null) {
			powerImage.sprite = warlord.activeAbilities [activeAbilityIndex].abilitySprite;
			powerImage.transform.localScale = Vector3.one;
		} else {
			if(warlord.cemeterySprite != null) {
				powerImage.sprite = warlord.cemeterySprite;

			} else if(cardSprites != null) {
				powerImage.sprite = cardSprites.nonAvailableCemeteryCard;

			} else {
				powerImage.gameObject.SetActive(false);
			}
			powerImage.transform.localScale = Vector3.one * 2.3f;
		}
	}

	public void FadePower(float targetAlpha, float fadeTime) {
		// Running fades are killed first so only the new tween drives alpha: fading to 0 and then
		// quickly back to 1 ends at 1.
		if(powerImageTween != null) powerImageTween.Kill();
		if(cardFrameTween != null) cardFrameTween.Kill();
		if(nameTextTween != null) nameTextTween.Kill();
		if(costTextTween != null) costTextTween.Kill();
		if(descTextTween != null) descTextTween.Kill();
		if(manaIconTween != null) manaIconTween.Kill();

		powerImageTween = powerImage.DOFade(targetAlpha, fadeTime);
		cardFrameTween = cardFrame.DOFade(targetAlpha, fadeTime);
		nameTextTween = nameText.DOFade (targetAlpha, fadeTime);
		costTextTween = costText.DOFade (targetAlpha, fadeTime);
		descTextTween = descText.DOFade (targetAlpha, fadeTime);
		manaIconTween = manaIcon.DOFade(targetAlpha, fadeTime);
	}
}
