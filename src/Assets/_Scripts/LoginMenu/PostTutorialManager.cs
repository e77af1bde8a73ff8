/*
 * Plays a short scene after the tutorial. It picks a castle background from the current warlord's
 * army, fades in from black with music, opens a parchment with a localized message, closes it,
 * then fades out and loads GameMenu. Each pause goes through WaitForSecOrClick, which Update cuts
 * short by zeroing the shared secondsLeft on a mouse click or Escape.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

public class PostTutorialManager : MonoBehaviour {
  
  public Camera mainCamera;
  
  public Shade shade;
  
  public FadingAudioSource bgAudio;

  public AudioSource audioSource;
  
  /// <summary>
  /// Maximum lengths in seconds of the message step and of the pauses around it. WaitForSecOrClick
  /// rounds them up to whole 0.3 s steps after a fixed 0.5 s.
  /// </summary>
  public float stepDuration = 5f;
  public float interStepDuration = 0.5f;
  
  public SpriteRenderer bg;
  public Sprite elfCastleBg;
  public Sprite vampireCastleBg;
  public Sprite orcCastleBg;
  public Sprite knightCastleBg;
  
  public TextMeshPro textNear;
  public SpriteRenderer textBg;
  private float secondsLeft;
  private float parchmentSizeX;
  
  private float textSpeed = 0.3f;

  /// <summary>
  /// Stores the parchment's full X scale and collapses it to zero, so the sequence can later scale
  /// it open to that width.
  /// </summary>
  void Awake() {
    var scale = textBg.transform.localScale;
    parchmentSizeX = scale.x;
    textBg.transform.localScale = new Vector3(0f, scale.y, scale.z);
  }
  
  // Use this for initialization
  void Start () {
    GameObject playerManagerGO = GameObject.Find("PlayerDataManager");
    
    if (playerManagerGO == null) {
      Debug.LogWarning("Can't find PlayerDataManager from PostTutorialManager. Loading Intro scene");
      SceneManager.LoadScene("Intro");
      return;
    }
    PlayerDataManager playerData = playerManagerGO.GetComponent<PlayerDataManager>();
    // Needs a current hero with a card. An army with no case keeps the existing sprite and logs an
    // error.
    switch(playerData.currentHero.cardScript.cardArmy) {
    case CardArmy.Elves:
      bg.sprite = elfCastleBg;
      break;
    case CardArmy.Orcs:
      bg.sprite = orcCastleBg;
      break;
    case CardArmy.Vampires:
      bg.sprite = vampireCastleBg;
      break;
    case CardArmy.Knight:
        bg.sprite = knightCastleBg;
        break;
    default:
      Debug.LogError("Trying to set up posttutorial bg for unexpected army " + playerData.currentHero.cardScript.cardArmy);
      break;
    }
    this.shade.gameObject.SetActive(true);
    this.shade.SwitchBlack();
    this.shade.SwitchShade(false, true, 1f);    
    textNear.gameObject.SetActive(false);
    if (GameStaticData.musicOn) {
      Debug.Log ("Starting bgAudio");
      bgAudio.Play(1f);
    }
    StartCoroutine(PostTutorialSequence());
  }

  private IEnumerator PostTutorialSequence() {
    
    yield return StartCoroutine(WaitForSecOrClick(interStepDuration));
    
    if (audioSource != null && GameStaticData.soundFxOn) {
      var clip = GameStaticData.GetStaticSound(ButtonSounds.prebattleTipOpen);
      if (clip != null && clip.clip != null) {
        audioSource.PlayOneShot(clip.clip, clip.volume);
      }
    }
    
    // The parchment opening and the text fade run together for textSpeed seconds. The text is set
    // to alpha 0 before activation, so it does not flash at full opacity.
    textBg.transform.DOScaleX(parchmentSizeX, textSpeed)
      .SetEase (Ease.OutCubic);
    textNear.text = I2.Loc.ScriptLocalization.Get("MenuLogin/PostTutorialMsg");
    SupportMethods.SetTextAlpha(textNear, 0);
    textNear.gameObject.SetActive(true);
    textNear.DOFade(1f, textSpeed)
      .SetEase (Ease.InQuad);
    yield return new WaitForSeconds(textSpeed);
    
    yield return StartCoroutine(WaitForSecOrClick(stepDuration));
    
    textNear.DOFade(0f, textSpeed / 2f).SetEase (Ease.OutCubic);
    textBg.transform.DOScaleX(0f, textSpeed)
      .SetEase (Ease.Linear);
    yield return StartCoroutine(WaitForSecOrClick(interStepDuration));
    
    
    StartCoroutine(StartMainMenu());
  }
  
  /// <summary>
  /// Waits a fixed 0.5 s, then counts secondsLeft down in 0.3 s steps. For maxSec 5 it runs 17
  /// steps (5.1 s), 5.6 s in all; for 0.5 it runs 2 steps, 1.1 s in all. Zeroing secondsLeft ends
  /// the loop after the current step, but the first 0.5 s always passes.
  /// </summary>
  private IEnumerator WaitForSecOrClick(float maxSec) {
    secondsLeft = maxSec;
    float step = 0.3f;
    yield return new WaitForSeconds(0.5f);
    while (secondsLeft > 0) {
      yield return new WaitForSeconds(step);
      secondsLeft -= step;
    }
  }
  
  private IEnumerator StartMainMenu() {
    Debug.Log ("Finishing PostTutorial");
    if (GameStaticData.musicOn) {
      this.bgAudio.FadeOut(interStepDuration);
    }
    // The shade switches on while the music fades, and this last wait can also be cut short by a
    // click.
    this.shade.SwitchShade(true, true);
    yield return StartCoroutine(WaitForSecOrClick(shade.defaultTimeToSwitch));
    SceneManager.LoadScene("GameMenu");
  }

  void Update () {
    // Zeroes the counter shared with WaitForSecOrClick, so a click or Escape shortens whichever
    // wait is running.
    if (Input.GetMouseButtonDown (0) || Input.GetKeyDown (KeyCode.Escape)) {
      secondsLeft = 0;
    }
  }
}
