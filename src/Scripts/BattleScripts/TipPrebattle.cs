/*
 * Shows one localized pre-battle tip in a panel that widens horizontally to open and narrows to
 * close, with the text fading in and out. animFlag blocks new tips while an open or close
 * animation runs. showingTip decides whether a new tip opens the panel or first closes and reopens
 * it. Clicking the panel picks another random tip once DisplayTips has supplied player data.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TipPrebattle : MonoBehaviour {
	public SpriteRenderer bg;
	public TMPro.TextMeshPro tipText;
	public AudioSource audioSource;

	public float openBgWidth = 1.8f, timeToOpenBg = 0.3f;

	private bool showingTip;
	private string newTip;
	private Tweener textFadeAnim;
	private Tweener bgMoveAnim;
	private PlayerDataManager playerData;
	private bool animFlag = false;

	public void SetupClosed() {
		bg.transform.localScale = new Vector2(0, bg.transform.localScale.y);
		SupportMethods.SetTextAlpha(tipText, 0);
	}

	public void DisplayTip(string newTip) {
		// Requests that arrive mid-animation are dropped, not queued.
		if(animFlag) return;

		this.newTip = newTip;
		if(showingTip) {
			StartCoroutine("RenewTip");
		} else {
			StartCoroutine("OpenTip");
		}
	}

	public void DisplayTips(PlayerDataManager playerData) {
		this.playerData = playerData;
		DisplayTip(GetNextTip());
	}

	string GetNextTip()
	{
		string tip = I2.Loc.ScriptLocalization.Get("PrebattleTips/" + playerData.GetRandomTip());
		// Retries at most six more times, with i going from 5 down to 0, while the lookup is empty
		// or repeats the current tip. After that the last result is returned even if it is empty
		// or repeated.
		for (int i = 5; (string.IsNullOrEmpty(tip) || tip == newTip) && i >= 0; i--)
			tip = I2.Loc.ScriptLocalization.Get("PrebattleTips/" + playerData.GetRandomTip());
		return tip;
	}

	void OnMouseUpAsButton () {
		if (playerData == null) return;
		DisplayTip(GetNextTip());
	}

	public void HideTips() {
		if(!gameObject.activeSelf) {
			return;
		}
		StopCoroutine("OpenTip");
		if(textFadeAnim != null) textFadeAnim.Kill();
		if(bgMoveAnim != null) bgMoveAnim.Kill();
		StartCoroutine("CloseTip");
		// Deactivation waits the full timeToOpenBg, twice the length of the close animation.
		StartCoroutine(DeactivateTip());
	}

	IEnumerator OpenTip() {
		animFlag = true;
		showingTip = true;
		SetupClosed();
		if(audioSource != null && GameStaticData.soundFxOn) {
			SoundAsset clip = GameStaticData.GetStaticSound(ButtonSounds.prebattleTipOpen);
			if(clip != null) {
				if(clip.clip != null) {
					audioSource.PlayOneShot(clip.clip, clip.volume);				
				}
			}
		}
		// With timeToOpenBg 0.3, the panel widens over 0.3 s, the text appears and starts fading
		// in at 0.15 s, and animFlag clears at 0.45 s.
		bgMoveAnim = bg.transform.DOScaleX(openBgWidth, timeToOpenBg).SetEase(Ease.Linear);

		yield return new WaitForSeconds(timeToOpenBg / 2f);
		tipText.text = newTip;
		textFadeAnim = tipText.DOFade(1, timeToOpenBg);

		yield return new WaitForSeconds(timeToOpenBg);
		animFlag = false;
	}

	IEnumerator CloseTip() {
		animFlag = true;
		tipText.DOFade(0, timeToOpenBg / 2f);
		if(audioSource != null && GameStaticData.soundFxOn) {
			SoundAsset clip = GameStaticData.GetStaticSound(ButtonSounds.prebattleTipClose);
			if(clip != null) {
				if(clip.clip != null) {
					audioSource.PlayOneShot(clip.clip, clip.volume);				
				}
			}
		}
		bg.transform.DOScaleX(0f, timeToOpenBg / 2f).SetEase(Ease.Linear);

		yield return new WaitForSeconds(timeToOpenBg / 2f);
		showingTip = false;
		animFlag = false;
	}

	IEnumerator RenewTip() {
		yield return StartCoroutine("CloseTip");
		if(!gameObject.activeSelf) {
			yield break;
		}
		StartCoroutine("OpenTip");
	}
	
	IEnumerator DeactivateTip() {
		yield return new WaitForSeconds(timeToOpenBg);
		this.gameObject.SetActive(false);
	}
}
