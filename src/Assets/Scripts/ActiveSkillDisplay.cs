/*
 * Drives a panel that shows a card's chosen active ability and lets the player trigger it.
 * SetupActiveSkill fills the texts, art and usable glow from the card's data. FadeIn slides the
 * panel from an off-screen offset back to the position saved by InitialSetup while fading every
 * sprite and text up, and FadeOut reverses that. InitialSetup must run first, because startPos is
 * captured only there and both fades move relative to it. While the panel is displayed, dragging a
 * targeted player ability starts targeting through BattleManager, and a click release asks it to
 * use the ability, lighting the acting glow on success.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class ActiveSkillDisplay : MonoBehaviour {

	/// <summary>
	/// Supplies the sprites, sounds, UI state and ability-usability checks this panel relies on.
	/// </summary>
	public BattleManager manager;

	public SpriteRenderer cardImage;
	public SpriteRenderer cardFrame;
	public SpriteRenderer bgLight;
	public SpriteRenderer actingLight;
	public SpriteRenderer pressingLight;

	public TextMeshPro nameText;
	public TextMeshPro costText;
	public TextMeshPro descText;
	public SpriteRenderer manaIcon;

	public float fadeTime;
	/// <summary>
	/// Added to startPos.x to give the hidden position, so FadeIn starts there and FadeOut ends
	/// there.
	/// </summary>
	public float xOffsetOffScreen;

	/// <summary>
	/// One DOTween handle per faded element, kept so each new fade or SetAlpha can kill the
	/// previous one and no two tweens fight over the same alpha.
	/// </summary>
	Tweener powerImageTween;
	Tweener cardFrameTween;
	Tweener bgLightTween;
	Tweener nameTextTween;
	Tweener costTextTween;
	Tweener descTextTween;
	Tweener manaIconTween;
	/// <summary>
	/// Slide between startPos and the hidden spot. It is killed before each new slide, so a FadeOut
	/// soon after FadeIn starts from wherever the panel currently is.
	/// </summary>
	Tweener moveTween;
	Tweener actingLightTweener;

	Vector2 startPos;

	/// <summary>
	/// True between FadeIn and FadeOut. FadeOut and the press, drag and release handlers return
	/// early when it is false, so a hidden panel ignores those inputs and a second FadeOut does
	/// nothing.
	/// </summary>
	bool beingDisplayedFlag;

	CardScript parentCard {get;set;}

	/// <summary>
	/// Only OnMouseDrag writes it here, setting it true once a targeted ability begins.
	/// </summary>
	public bool waitingToResolve{get;set;}

	/// <summary>
	/// Records the panel's scene position as the open position, then parks the panel off screen and
	/// clears both lights. Call it before any fade, since startPos stays at its default (0,0) until
	/// this runs.
	/// </summary>
	public void InitialSetup(){
		startPos = transform.position;
		transform.position = new Vector2 (startPos.x + xOffsetOffScreen, startPos.y);
		HideActingLight ();

		pressingLight.gameObject.SetActive (false);
	}

	/// <summary>
	/// Binds the panel to a card and fills it from the ability at index activeAbilityChosen in
	/// rawCardData.activeAbilities.
	/// </summary>
	public void SetupActiveSkill(CardScript parentCard){
		this.parentCard = parentCard;
		costText.text = parentCard.activeAbilityCost.ToString ();

		string localizedAbilityName = parentCard.rawCardData.GetLocalizedAbilityName (parentCard.activeAbilityChosen);
		// A null or empty localized ability name falls back to the card's localized name.
		if(string.IsNullOrEmpty(localizedAbilityName))
			nameText.text = parentCard.rawCardData.GetLocalizedCardName ();
		else
			nameText.text = localizedAbilityName;

		descText.text = parentCard.rawCardData.GetLocalizedAbilityDesc (parentCard.activeAbilityChosen);

		// Ability art is shown at scale 1. Without it, the cemetery sprite is used instead, or the
		// manager's placeholder sprite when that is also null, at 2.3 times scale.
		if (parentCard.rawCardData.activeAbilities [parentCard.activeAbilityChosen].abilitySprite != null) {
			cardImage.sprite = parentCard.rawCardData.activeAbilities [parentCard.activeAbilityChosen].abilitySprite;
            cardImage.transform.localScale = Vector3.one;
		} else {
			cardImage.sprite = parentCard.rawCardData.cemeterySprite != null ? parentCard.rawCardData.cemeterySprite : manager.cardSprites.nonAvailableCemeteryCard;
            cardImage.transform.localScale = Vector3.one * 2.3f;
        }

		// The usable glow is active only if the manager says the ability can be used; the drag
		// handler asks the same question with its last argument set to true.
		bgLight.gameObject.SetActive (manager.CanUseActiveAbility (parentCard, true, false));
		HideActingLight ();

	}

	/// <summary>
	/// Always restarts from hidden: alpha is set to 0 and the panel jumps off screen, then it
	/// slides to startPos over fadeTime with an OutCubic ease while every element fades to 1.
	/// </summary>
	public void FadeIn(){
		beingDisplayedFlag = true;
		if(moveTween!=null)
			moveTween.Kill (false);
		SetAlpha (0);

		transform.position = new Vector2 (startPos.x + xOffsetOffScreen, startPos.y);
		moveTween = transform.DOMove (startPos, fadeTime).SetEase (Ease.OutCubic);

		FadePower (1, fadeTime);

		manager.PlaySound (BattleSounds.AbilityBoxEnter);
	}

	public Vector2 GetOpenPos(){
		return startPos;
	}

	/// <summary>
	/// Slides out over fadeTime but fades over half of it, so the panel is fully transparent
	/// halfway through its slide; for example, a fadeTime of 0.4 gives a 0.2 s fade.
	/// </summary>
	public void FadeOut(){
		if (!beingDisplayedFlag) {
			return;
		}
		beingDisplayedFlag = false;

		if(moveTween!=null)
			moveTween.Kill (false);
		moveTween = transform.DOMove (new Vector2 (startPos.x + xOffsetOffScreen, startPos.y), fadeTime).SetEase (Ease.OutCubic);

		FadePower (0, fadeTime / 2f);

		if (pressingLight != null) {
			pressingLight.gameObject.SetActive (false);
		}

		manager.PlaySound (BattleSounds.AbilityBoxExit);
	}

	/// <summary>
	/// Fades the acting glow out over 0.3 s and stores the tweener, so HideActingLight can stop it
	/// later.
	/// </summary>
	public void FinishActing(){
		if (actingLight != null) {
			actingLightTweener = actingLight.DOFade (0, 0.3f).SetEase (Ease.OutQuad);
		}
	}

	/// <summary>
	/// Kills every element tween before starting new ones, so an earlier fade in the other
	/// direction cannot finish after this one. The acting glow is zeroed rather than faded. The
	/// fadeTime parameter hides the field of the same name inside this method.
	/// </summary>
	public void FadePower(float targetAlpha, float fadeTime){
		if(powerImageTween!=null)
			powerImageTween.Kill (false);

		if(cardFrameTween!=null)
			cardFrameTween.Kill (false);

		if(bgLightTween!=null)
			bgLightTween.Kill (false);

		if(nameTextTween!=null)
			nameTextTween.Kill (false);
		if(costTextTween!=null)
			costTextTween.Kill (false);
		if(descTextTween!=null)
			descTextTween.Kill (false);

		if(manaIconTween!=null)
			manaIconTween.Kill (false);

		HideActingLight ();

		powerImageTween = cardImage.DOFade (targetAlpha, fadeTime);
		cardFrameTween = cardFrame.DOFade (targetAlpha, fadeTime);
		manaIconTween = manaIcon.DOFade (targetAlpha, fadeTime);
		bgLightTween = bgLight.DOFade (targetAlpha, fadeTime);

		nameTextTween = nameText.DOFade(targetAlpha, fadeTime);
		costTextTween = costText.DOFade(targetAlpha, fadeTime);
		descTextTween = descText.DOFade(targetAlpha, fadeTime);
	}

	/// <summary>
	/// Same kill-then-apply order as FadePower, but the alpha is set at once through
	/// SupportMethods; FadeIn uses this to start from 0.
	/// </summary>
	public void SetAlpha(float targetAlpha){
		if(powerImageTween!=null)
			powerImageTween.Kill (false);

		if(cardFrameTween!=null)
			cardFrameTween.Kill (false);

		if(bgLightTween!=null)
			bgLightTween.Kill (false);

		if(nameTextTween!=null)
			nameTextTween.Kill (false);
		if(costTextTween!=null)
			costTextTween.Kill (false);
		if(descTextTween!=null)
			descTextTween.Kill (false);

		if(manaIconTween!=null)
			manaIconTween.Kill (false);

		HideActingLight ();

		SupportMethods.SetSpriteAlpha (cardImage, targetAlpha);
		SupportMethods.SetSpriteAlpha (cardFrame, targetAlpha);
		SupportMethods.SetSpriteAlpha (manaIcon, targetAlpha);
		SupportMethods.SetSpriteAlpha (bgLight, targetAlpha);

		SupportMethods.SetTextAlpha (nameText, targetAlpha);
		SupportMethods.SetTextAlpha (descText, targetAlpha);
		SupportMethods.SetTextAlpha (costText, targetAlpha);
	}

	/// <summary>
	/// Zeroes only the glow's alpha, and the next SetAlpha or FadePower overwrites it.
	/// </summary>
	public void DisableUsableLight(){
		SupportMethods.SetSpriteAlpha (bgLight, 0);
	}

	/// <summary>
	/// Shows the pressed highlight and plays the click sound. Using the ability happens on drag or
	/// release, not here.
	/// </summary>
	void OnMouseDown(){
		if (!beingDisplayedFlag) {
			return;
		}

		if (pressingLight != null) {
			pressingLight.gameObject.SetActive (true);
		}
		manager.PlaySound (BattleSounds.AbilityBoxClick);
	}

	/// <summary>
	/// Clears the pressed highlight when the pointer leaves, whether or not the panel is displayed.
	/// </summary>
	void OnMouseExit(){
		if (pressingLight != null) {
			pressingLight.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Unity calls this every frame of a drag. The UI-state check stops later frames from
	/// restarting targeting once it has begun, and only the player's own card with a targeted
	/// ability qualifies.
	/// </summary>
	void OnMouseDrag(){
		if (!beingDisplayedFlag) {
			return;
		}
		if (parentCard.isPlayer == true && parentCard.rawCardData.activeAbilities [parentCard.activeAbilityChosen].targeted == true) {
			if (manager.GetUIState () != UIstateOptions.targetedActiveAbility && manager.CanUseActiveAbility (parentCard, true, true)) {
				manager.StartTargetedActiveAbility ();

				parentCard.SetupActiveAbility ();
				waitingToResolve = true;
				actingLightTweener = actingLight.DOFade (1, 0.4f).SetEase (Ease.OutQuad);
			}
		}
	}

	/// <summary>
	/// Unity fires this only when the release lands on the same collider as the press.
	/// manager.TryUsingActiveAbility decides whether anything happens; on success the acting glow
	/// restarts from 0 and fades to full over 0.4 s.
	/// </summary>
	void OnMouseUpAsButton(){
		if (!beingDisplayedFlag) {
			return;
		}
		Debug.Log ("OnMouseUpAsButton on active skill");
		if (pressingLight != null) {
			pressingLight.gameObject.SetActive (false);
		}
		if (manager.TryUsingActiveAbility ()) {
			HideActingLight ();
			if (actingLight != null) {
				actingLightTweener = actingLight.DOFade (1, 0.4f).SetEase (Ease.OutQuad);
			}
		}
	}

	/// <summary>
	/// Kills the running glow tween first; otherwise that tween would keep raising the alpha after
	/// it has been set to 0.
	/// </summary>
	void HideActingLight(){
		if (actingLightTweener != null) {
			actingLightTweener.Kill (false);
		}
		if (actingLight != null) {
			SupportMethods.SetSpriteAlpha (actingLight, 0);
		}
	}
}
