/*
 * Shows a tutorial tip bubble and holds its caller until the tip is dismissed. Each ShowTip
 * overload positions the bubble, fades in the text, background and arrows, sets
 * waitingForClickFlag and polls it every 0.1 s. The flag is cleared either by the StopTip timeout
 * or by a click detected in Update once minTimeBeforeSkip has passed, unless preventSkipTip is
 * set. The overload then tells battleManager the wait is over and fades the bubble out.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using DG.Tweening;

public class TutorialTipScript : MonoBehaviour
{
    public BattleManager battleManager;
    public TextMeshPro tipText;
    public SpriteRenderer bg;
    public float fadeDuration;
    public SpriteRenderer leftArrow, rightArrow;

    public AudioSource audioSource;

    public bool waitingForClickFlag { get; protected set; }

    /// <summary>
    /// Assigned in the SmallTipData overload; while true, clicks cannot dismiss the tip and only
    /// the timeout can.
    /// </summary>
    protected bool preventSkipTip;
    /// <summary>
    /// Time the tip appeared. With minTimeBeforeSkip = 1 and a tip shown at 10.0 s, clicks count
    /// only after 11.0 s, because the comparison is strict.
    /// </summary>
    protected float inPlayClickTime;
    public float minTimeBeforeSkip = 1f;

    public virtual IEnumerator ShowTip(TutorialTip tip)
    {
        float yOffset = 0f;
        // scaleVertically pushes the tip 1.7 × aspectAdjustNorm away from the middle: up when its
        // y is above 0, down otherwise, including y = 0. It takes precedence over
        // scaleVerticallyAsUnit.
        if (tip.scaleVertically)
        {
            yOffset = tip.tipPosition.y > 0 ? 1.7f * GameStaticData.aspectAdjustNorm : -1.7f * GameStaticData.aspectAdjustNorm;
        }
        else if (tip.scaleVerticallyAsUnit)
        {
            yOffset = GameStaticData.aspectAdjustNorm* battleManager.DeviceVariables().unitYOffsetAdjFactor;
        }

        if (audioSource != null && GameStaticData.soundFxOn)
        {
            SoundAsset clip = GameStaticData.GetStaticSound(ButtonSounds.tutorialTip);
            if (clip != null && clip.clip != null)
            {
                audioSource.PlayOneShot(clip.clip, clip.volume);
            }
        }

        transform.position = new Vector2(tip.tipPosition.x, tip.tipPosition.y + yOffset);
        gameObject.SetActive(true);
        tipText.text = tip.GetLocalizedText();
        SupportMethods.SetTextAlpha(tipText, 0);
        SupportMethods.SetSpriteAlpha(bg, 0);
        SupportMethods.SetSpriteAlpha(leftArrow, 0);
        SupportMethods.SetSpriteAlpha(rightArrow, 0);
        leftArrow.gameObject.SetActive(tip.showLeftArrow);
        rightArrow.gameObject.SetActive(tip.showRightArrow);
        tipText.DOFade(1, fadeDuration);
        bg.DOFade(1, fadeDuration);
        leftArrow.DOFade(1, fadeDuration);
        rightArrow.DOFade(1, fadeDuration);

        waitingForClickFlag = true;
        inPlayClickTime = Time.time;
        // The string form is required because StopCoroutine(string) only stops coroutines started
        // by name. Restarting the timer also resets it when a new tip arrives. The timeout is
        // counted from the start of the fade-in.
        StopCoroutine("StopTip");
        StartCoroutine("StopTip", fadeDuration + tip.tipDuration);
        while (waitingForClickFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // If the tip object was hidden while waiting, the notification and fade-out are skipped.
        if(gameObject == null || !gameObject.activeSelf) { yield break; }
        if (battleManager != null)
        {
            // The battle is released before the fade-out, so it can continue while the bubble
            // fades.
            battleManager.FinishWaitingForTutorialTip();
        }
        tipText.DOFade(0, fadeDuration);
        bg.DOFade(0, fadeDuration);
        leftArrow.DOFade(0, fadeDuration);
        rightArrow.DOFade(0, fadeDuration);        
        // A caller that yields on this coroutine resumes only after the fade-out finishes.
        yield return new WaitForSeconds(fadeDuration);        
    }

    /// <summary>
    /// Small-tip variant: the text and position come directly from SmallTipData, with no
    /// localization, vertical adjustment or sound.
    /// </summary>
    public virtual IEnumerator ShowTip(SmallTipData smallTipData)
    {        
        transform.position = smallTipData.tipPosition;
        gameObject.SetActive(true);
        tipText.text = smallTipData.tipText;
        SupportMethods.SetTextAlpha(tipText, 0);
        SupportMethods.SetSpriteAlpha(bg, 0);

        SupportMethods.SetSpriteAlpha(leftArrow, 0);
        SupportMethods.SetSpriteAlpha(rightArrow, 0);
        leftArrow.gameObject.SetActive(smallTipData.showLeftArrow);
        rightArrow.gameObject.SetActive(smallTipData.showRightArrow);
        tipText.DOFade(1, fadeDuration);
        bg.DOFade(1, fadeDuration);
        leftArrow.DOFade(1, fadeDuration);
        rightArrow.DOFade(1, fadeDuration);
        waitingForClickFlag = true;
        inPlayClickTime = Time.time;
        preventSkipTip = smallTipData.preventSkipTip;
        StopCoroutine("StopTip");
        StartCoroutine("StopTip", fadeDuration + smallTipData.tipDuration);
        while (waitingForClickFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (gameObject == null || !gameObject.activeSelf) { yield break; }
        if (battleManager != null)
        {
            battleManager.FinishWaitingForTutorialTip();
        }
        tipText.DOFade(0, fadeDuration);
        bg.DOFade(0, fadeDuration);
        leftArrow.DOFade(0, fadeDuration);
        rightArrow.DOFade(0, fadeDuration);
        yield return new WaitForSeconds(fadeDuration);
    }

    private IEnumerator StopTip(float timeToWait)
    {
        yield return new WaitForSeconds (timeToWait);
        if (waitingForClickFlag)
        {
            waitingForClickFlag = false;
        }
    }

    private void Update()
    {
        // All four conditions must hold; a click on the exact frame of the threshold is still
        // ignored.
        if(waitingForClickFlag && !preventSkipTip && Input.GetMouseButtonDown(0) && Time.time - inPlayClickTime > minTimeBeforeSkip)
        {
            waitingForClickFlag = false;
            StopCoroutine("StopTip");
        }
    }
}
