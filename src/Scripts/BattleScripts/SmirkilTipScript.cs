/*
 * Shows tutorial tips in a bubble near the bottom of the screen, fading the background in first
 * and the text after textDelay. Each show method restarts the inherited StopTip coroutine with the
 * tip's duration plus fadeDuration. It then polls waitingForClickFlag every 0.1 seconds and fades
 * out once that flag is cleared. ShowTipSequence keeps the background up while it steps through
 * several tips in turn.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SmirkilTipScript : TutorialTipScript {
	public SpriteRenderer bgLight;
	public SpriteRenderer textBg;
	public float textDelay = 0.3f;

	public override IEnumerator ShowTip(TutorialTip tip) {
		SetTipPosition();
		SetupTipObject(fadeDuration);
		waitingForClickFlag = true;
		inPlayClickTime = Time.time;

		yield return new WaitForSeconds(textDelay);

		// The object may have been deactivated during the wait; the coroutine then stops without
		// showing any text.
		if(this.gameObject == null || !this.gameObject.activeSelf) {
			yield break;
		}

		DisplayTipText(tip.GetLocalizedText());
		// Stopping by name first ends any timer left from an earlier tip, so only one runs.
		StopCoroutine("StopTip");
		StartCoroutine("StopTip", fadeDuration + tip.tipDuration);

		PlayTipSound(tip.tipSound);

		while(waitingForClickFlag) {
			yield return new WaitForSeconds(0.1f);
		}

		if(this.gameObject == null || !this.gameObject.activeSelf) {
			yield break;
		}

		HideTipText(fadeDuration);
		bg.DOFade(0, fadeDuration);
		bgLight.DOFade(0, fadeDuration);

		yield return new WaitForSeconds(fadeDuration);
	}

	public override IEnumerator ShowTip(SmallTipData smallTipData) {
		SetTipPosition();
		SetupTipObject(fadeDuration);
		waitingForClickFlag = true;
		inPlayClickTime = Time.time;

		yield return new WaitForSeconds(textDelay);

		if(this.gameObject == null || !this.gameObject.activeSelf) {
			yield break;
		}

		DisplayTipText(smallTipData.tipText);
		StopCoroutine("StopTip");
		StartCoroutine("StopTip", fadeDuration + smallTipData.tipDuration);

		while(waitingForClickFlag) {
			yield return new WaitForSeconds(0.1f);
		}

		if(this.gameObject == null || !this.gameObject.activeSelf) {
			yield break;
		}

		// Only this small-tip variant tells the battle manager the tip is done, and it does so
		// before the fade-out starts.
		if(battleManager != null) {
			battleManager.FinishWaitingForTutorialTip();
		}

		HideTipText(fadeDuration);
		bg.DOFade(0, fadeDuration);
		bgLight.DOFade(0, fadeDuration);

		yield return new WaitForSeconds(fadeDuration);
	}

	public IEnumerator ShowTipSequence(TutorialTip[] tips) {
		if(tips.Length < 1) {
			yield break;
		}
		
		SetTipPosition();
		SetupTipObject(fadeDuration);

		for(int i = 0; i < tips.Length; i++) {
			waitingForClickFlag = true;
			StopCoroutine("StopTip");
			// The timer is restarted before the textDelay wait, so its countdown includes that
			// delay.
			StartCoroutine("StopTip", fadeDuration + tips[i].tipDuration);
			yield return new WaitForSeconds(textDelay);
			DisplayTipText(tips[i].GetLocalizedText());
			PlayTipSound(tips[i].tipSound);
			while(waitingForClickFlag) {
				yield return new WaitForSeconds(0.1f);
			}
			HideTipText(fadeDuration);
			yield return new WaitForSeconds(fadeDuration);
		}

		bg.DOFade(0, fadeDuration);
		bgLight.DOFade(0, fadeDuration);

		yield return new WaitForSeconds(fadeDuration);
	}

	private void SetTipPosition() {
		// For example, with aspectAdjustNorm 1 the tip sits centered at y = -1.7.
		float targetYPos = -1.7f * GameStaticData.aspectAdjustNorm;
		transform.position = new Vector2(0, targetYPos);
		gameObject.SetActive(true);
	}

	private void SetupTipObject(float fadeDuration) {
		// The text and its backing start invisible and fade in later in DisplayTipText; only the
		// two backgrounds fade in here.
		SupportMethods.SetTextAlpha(tipText, 0);
		SupportMethods.SetSpriteAlpha(bg, 0);
		SupportMethods.SetSpriteAlpha(bgLight, 0);
		SupportMethods.SetSpriteAlpha(textBg, 0);
		bg.DOFade(1, fadeDuration);
		bgLight.DOFade(1, fadeDuration);
	}

	private void DisplayTipText(string tipLocalizedText) {
		tipText.text = tipLocalizedText;
		tipText.DOFade(1, fadeDuration);
		textBg.DOFade(1, fadeDuration);
	}

	private void PlayTipSound(SoundAsset tipSound) {
		if(audioSource != null && GameStaticData.soundFxOn && tipSound != null && tipSound.clip != null) {
			audioSource.PlayOneShot(tipSound.clip, tipSound.volume);
		}
	}

	private void HideTipText(float fadeDuration) {
		tipText.DOFade(0, fadeDuration);	
		textBg.DOFade(0, fadeDuration);
	}
}
