/*
 * Coroutines that open and close the hero skills window. Opening places the hero's full sprite at
 * its start position and scale and fills SkillsManager with all skills hidden. After one frame it
 * fades in the background while moving and scaling the hero, then fades the skills UI in. Closing
 * reverses this in staggered steps and waits on animFlag, which the background fade's OnComplete
 * clears, before calling manager.CloseSkills. The caller must start DisplayHeroSkillsPopup as a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class SkillsMenuManager : MonoBehaviour
{
	public GameMenuManager manager;

	public SkillsManager skillsManager;

	public SpriteRenderer characterMain, bg, skillsFrame, levelBubble;
	public TextMeshPro nameText, levelText;
	public LevelBar levelBar;
	public ClickButtonNavigation closeButton;

	public Vector2 mainCharStartPos, mainCharEndPos, mainCharEndPosVamp;
	public float mainCharStartScale, mainCharEndScale;
	public float fadeTime;

	private bool animFlag;

	private OwnedHero ownedHero;

	public IEnumerator DisplayHeroSkillsPopup (OwnedHero currentHero) {
		Debug.Log ("Opening hero skills window");

		ownedHero = currentHero;
		characterMain.sprite = ownedHero.cardScript.fullHeroSprite;
		characterMain.transform.localScale = Vector3.one * mainCharStartScale;
		characterMain.transform.position = mainCharStartPos;
		bg.SetSpriteAlpha (0f);

		skillsManager.SetupSkills (currentHero);

		// Zero time hides the skills UI instantly, so it does not flash before the hero animation.
		FadeSkills (0f, 0f);

		// Any value that is not a yield instruction waits exactly one frame.
		yield return 1;

		characterMain.gameObject.SetActive (true);
		bg.gameObject.SetActive (true);

		nameText.text = currentHero.cardScript.GetLocalizedCardName ();
		UpdateHeroLevel (ownedHero);

		bg.DOFade (1f, fadeTime);
		// The "Vampire" check compares the internal cardName, not the localized name, and picks a
		// separate end position for that hero.
		characterMain.transform.DOMove (ownedHero.cardScript.cardName == "Vampire" ? mainCharEndPosVamp : mainCharEndPos, fadeTime).SetEase (Ease.InOutQuart);
		characterMain.transform.DOScale (mainCharEndScale, fadeTime).SetEase (Ease.InOutQuart);

		yield return new WaitForSeconds (fadeTime);

		FadeSkills (1f, fadeTime);

		yield return 0;

		animFlag = false;
	}

	private void FadeSkills (float targetAlpha, float timeToFade) {
		skillsManager.FadeSkills (targetAlpha, timeToFade);

		skillsFrame.DOFade (targetAlpha, timeToFade);

		levelBubble.DOFade (targetAlpha, timeToFade);
		levelBar.barSprite.DOFade (targetAlpha, timeToFade);

		nameText.DOFade (targetAlpha, timeToFade);
		levelText.DOFade (targetAlpha, timeToFade);

		closeButton.SetElementAlpha (targetAlpha, timeToFade);
	}

	public void ClickCloseSkills () {
		StartCoroutine (CloseSkillsMenu ());
	}

	private void UpdateHeroLevel (OwnedHero chosenHero) {
		var heroLevel = manager.globalVars.GetHeroLevel (chosenHero.expPoints);
		levelText.text = heroLevel.ToString ();
		levelBar.SetBarPercentage (manager.globalVars.GetProgressInLevel (chosenHero.expPoints));

		// Passing the bar's current alpha keeps its transparency while the color changes during a
		// fade.
		var levelColor = manager.globalVars.GetLevelColor (heroLevel, levelBar.barSprite.color.a);
		levelBar.barSprite.color = levelColor;
		levelBubble.color = levelColor;
	}

	private IEnumerator CloseSkillsMenu () {
		animFlag = true;

		FadeSkills (0f, fadeTime);

		// With fadeTime 0.6, the hero starts moving back after 0.3 s and the background fade
		// starts 0.4 s after that.
		yield return new WaitForSeconds (fadeTime / 2f);

		characterMain.transform.DOMove (mainCharStartPos, fadeTime).SetEase (Ease.InOutQuart);
		characterMain.transform.DOScale (mainCharStartScale, fadeTime).SetEase (Ease.InOutQuart);

		yield return new WaitForSeconds (fadeTime / 1.5f);

		bg.DOFade (0f, fadeTime).OnComplete (FinishedAnim);

		// Polls every 0.1 s, so closing may happen up to 0.1 s after the background fade ends.
		while (animFlag) {
			yield return new WaitForSeconds (0.1f);
		}

		manager.CloseSkills ();
	}

	private void FinishedAnim () {
		animFlag = false;
	}
}
