/*
 * Plays a short intro with two characters and three localized messages, then sets the play mode to
 * Tutorial and loads the Battle scene. Start hides the characters and texts and starts
 * PreTutorialSequence, which chains fades and text changes, each separated by WaitForSecOrClick.
 * Every wait uses the shared secondsLeft field, and Update zeroes it on a left mouse press, so a
 * click cuts the current wait short. Waits run one after another, never at the same time.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;
using I2.Loc;
using UnityEngine.SceneManagement;

public class PreTutorialManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it can be set before this scene loads. It picks the Male or Female variant of
    /// each message term.
    /// </summary>
    public static bool maleWarlord;

    public Camera mainCamera;
    public Shade shade;
    public FadingAudioSource bgAudio;

    public SpriteRenderer charFar;
    public SpriteRenderer charNear;

    public TextMeshPro textFar;
    public TextMeshPro textNear;

    float secondsLeft = 0.0f;

    public float stepDuration = 5.0f;
    public float interStepDuration = 1.0f;
                
    private void Start ()
    {
        shade.gameObject.SetActive(true);
        shade.SwitchBlack();
        shade.SwitchShade(false, true, 1.0f);

        charFar.gameObject.SetActive(false);
        charNear.gameObject.SetActive(false);

        textFar.gameObject.SetActive(false);
        textNear.gameObject.SetActive(false);
		
		Vector2 nearCharPosition = charNear.transform.position;
		// Shifts the near character by 1.7 × aspectAdjustNorm. The amount is added when its y is
		// above 0 and subtracted when y is 0 or below.
		float newYPos = nearCharPosition.y > 0.0f ? 1.7f * GameStaticData.aspectAdjustNorm : -1.7f * GameStaticData.aspectAdjustNorm;
		charNear.transform.position = new Vector2(nearCharPosition.x, nearCharPosition.y + newYPos);

        if (GameStaticData.musicOn)
        {
            Debug.Log("Starting bgAudio");
            bgAudio.Play(1.0f);
        }

        StartCoroutine(PreTutorialSequence());
    }

    private IEnumerator PreTutorialSequence()
    {
        yield return StartCoroutine(WaitForSecOrClick(interStepDuration));

        // Alpha is set to 0 before activating, so the DOTween fade runs from fully transparent.
        charFar.SetSpriteAlpha(0.0f);
        charFar.gameObject.SetActive(true);
        charFar.DOFade(1.0f, interStepDuration);

        yield return StartCoroutine(WaitForSecOrClick(interStepDuration));

        textFar.text = maleWarlord ? LocalizationManager.GetTermTranslation("MenuLogin/Pretutorial/Msg1Male") : LocalizationManager.GetTermTranslation("MenuLogin/Pretutorial/Msg1Female");
        textFar.gameObject.SetActive(true);

        // With the default stepDuration of 5, this waits about 1.67 seconds plus the wait's fixed
        // overhead.
        yield return StartCoroutine(WaitForSecOrClick(stepDuration/3f));

        textFar.gameObject.SetActive(false);
        charFar.DOFade(0.0f, interStepDuration);

        yield return StartCoroutine(WaitForSecOrClick(interStepDuration));

        charNear.SetSpriteAlpha(0.0f);
        
        textNear.text = maleWarlord ? LocalizationManager.GetTermTranslation("MenuLogin/Pretutorial/Msg2Male") : LocalizationManager.GetTermTranslation("MenuLogin/Pretutorial/Msg2Female");
        charNear.gameObject.SetActive(true);
        charNear.DOFade(1.0f, interStepDuration);

        yield return StartCoroutine(WaitForSecOrClick(interStepDuration));

        textNear.gameObject.SetActive(true);

        yield return StartCoroutine(WaitForSecOrClick(stepDuration));

        textNear.gameObject.SetActive(false);

        yield return StartCoroutine(WaitForSecOrClick(interStepDuration));

        textNear.text = maleWarlord ? LocalizationManager.GetTermTranslation("MenuLogin/Pretutorial/Msg3Male") : LocalizationManager.GetTermTranslation("MenuLogin/Pretutorial/Msg3Female");
        textNear.gameObject.SetActive(true);

        yield return StartCoroutine(WaitForSecOrClick(stepDuration));

        textNear.gameObject.SetActive(false);
        charNear.DOFade(0.0f, interStepDuration);

        StartCoroutine(StartTutorial());
    }

    /// <summary>
    /// Always waits 0.5 s first, then counts secondsLeft down in 0.3 s steps. With maxSec 1.0 it
    /// takes four steps (1.0, 0.7, 0.4, 0.1, then -0.2), about 1.7 s in total. A click during the
    /// first 0.5 s zeroes secondsLeft, so no steps run. A later click ends the wait at the next
    /// step.
    /// </summary>
    IEnumerator WaitForSecOrClick(float maxSec)
    {
        secondsLeft = maxSec;

        float step = 0.3f;

        yield return new WaitForSeconds(0.5f);

        while (secondsLeft > 0)
        {
            yield return new WaitForSeconds(step);
            secondsLeft -= step;
        }
    }

    private IEnumerator StartTutorial()
    {
        GameMenuManager.playMode = PlayModes.Tutorial;

        Debug.Log("Starting tutorial");

        if (GameStaticData.musicOn)
        {
            bgAudio.FadeOut(shade.defaultTimeToSwitch);
        }

        shade.SwitchShade(true, true);

        // Waits shade.defaultTimeToSwitch, the same time given to the music fade, before loading
        // Battle. A click can shorten this wait too.
        yield return StartCoroutine(WaitForSecOrClick(shade.defaultTimeToSwitch));

        SceneManager.LoadScene("Battle");
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            secondsLeft = 0.0f;
        }
    }
}
