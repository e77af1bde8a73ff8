/*
 * Start button for an event that shows a price with a gem icon. Its label, layout and visibility
 * follow the price string passed to SetPriceText. Its fade covers its own text and icon on top of
 * the base button elements.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;

public class StartDungeonButton : ClickButtonNavigationSwitchable
{
	public TextMeshPro startText, priceText;

	public SpriteRenderer gemIcon;

	private float initialTextYOffset;

	private bool setupDone;

	private void BasicSetup () {
		// Stores the label's designed height once, so later calls can put the label back after a
		// free price centered it.
		initialTextYOffset = startText.transform.localPosition.y;

		setupDone = true;
	}

	public void SetPriceText (string priceString, bool tournamentReentry = false) {
		if (!setupDone) {
			BasicSetup ();
		}

		// A price of "0" counts as free: the price text is cleared, the label moves to the center
		// and the gem is hidden. An empty string clears the label and hides the whole button.
		priceText.text = (priceString != "0") ? priceString : string.Empty;

		if (tournamentReentry) {
			startText.text = (priceString != string.Empty) ? ScriptLocalization.Get ("MainMenu/Events/Reentry") : string.Empty;
		} else {
			startText.text = (priceString != string.Empty) ? ScriptLocalization.Get ("MainMenu/Events/Start") : string.Empty;
		}

		startText.transform.localPosition = (priceString != "0") ? new Vector2 (0, initialTextYOffset) : Vector2.zero;

		if (gemIcon != null) {
			gemIcon.gameObject.SetActive ((priceString != string.Empty) && (priceString != "0"));
		}

		if (priceString == string.Empty) {
			gameObject.SetActive (false);
		}
	}

	public override void SetElementAlpha (float targetAlpha, float fadeTime = 0f) {
		if (inactiveSprite != null) {
			// The inactive sprite is set instantly at zero fade time. The texts and gem icon
			// always go through DOFade, even with a zero duration.
			if (fadeTime > 0f) {
				inactiveSprite.DOFade (targetAlpha, fadeTime);
			} else {
				inactiveSprite.SetSpriteAlpha (targetAlpha);
			}
		}

		if (startText != null) {
			startText.DOFade (targetAlpha, fadeTime);
		}

		if (priceText != null) {
			priceText.DOFade (targetAlpha, fadeTime);
		}

		if (gemIcon != null) {
			gemIcon.DOFade (targetAlpha, fadeTime);
		}

		SetBaseElementsAlpha (targetAlpha, fadeTime);
	}
}
