/*
 * Runs the login scene as a small state machine over four LoginMenuStatus values, and the current
 * value decides which UI groups are shown and what the shared Play button does. Start needs the
 * persistent PlayerDataManager object, or it reloads Intro, and then opens on ChooseWarlord for a
 * first launch or on Login otherwise. From ChooseWarlord, Play grants the selected starter warlord
 * online or offline and loads Battle in tutorial mode. From Login, it signs in and chains shop
 * download, user-info download and processing, then routes to warlord choice, the tutorial or
 * GameMenu. blockInputFlag stops repeated Play presses during a grant or scene change, and Escape
 * is ignored while the overlay spins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using I2.Loc;

public class LoginMenuManager : MonoBehaviour {

  /// <summary>
  /// Which panel is shown. Only SwitchMenuVisibility assigns it, and both ClickPlay and the Escape
  /// handler branch on it.
  /// </summary>
  private enum LoginMenuStatus {
    ChooseWarlord,
    Login,
    ResetPassword,
    Settings
  }
  [Header("Setup Parameters")]
  public Camera mainCamera;
  public MenuSprites menuSprites;
  public GameObject loginGroup;
  public WarlordSelector warlordSelector;
  public GameObject settingsButton;
  public GameObject settingsGroup;
  public ClickButtonSwitchable loginButton;
  public ClickButtonSwitchable resetPasswordButton;
  public TextMeshPro loginButtonGroup;
  public InputField inputFieldUsername;
  public InputField inputFieldPassword;
  public TextMeshPro usernameText;
  public TextMeshPro passwordText;
  public TextMeshPro passResetInstText;
  public MessagePopup messagePopup;
  public TextMeshPro playButtonText;
  public Shade shade;
  public Shade shadeSupreme;
  public float introStepTime;
  public ClickButtonNavigation musicButton;
  public ClickButtonNavigation soundFxButton;
  public LanguagesPopup langPopupPrefab;
  public LanguagesPopup langPopup;
  public FadingAudioSource bgAudioSource;
  public AudioSource buttonAudioSource;
  
  private BlockingOverlay _blockingOverlay;
  /// <summary>
  /// Set while a warlord grant or the tutorial transition is in progress, and ClickPlay returns at
  /// once while it is true. It is cleared only when the grant-failure popup is dismissed.
  /// </summary>
  private bool blockInputFlag;
  /// <summary>
  /// Becomes true after a failed name and password login, and false after any later successful
  /// login. While it is true, StartNewWarlord tries a login with empty credentials before granting.
  /// </summary>
  private bool loggedOutOfDeviceAccount;
  private LoginMenuStatus currentStatus;
  
  #region Components
  public PlayerDataManager playerData { get; private set; }
  /// <summary>
  /// Looked up lazily by the scene object name BlockingOverlay and cached through the private
  /// setter. If no such object exists, GameObject.Find returns null and the GetComponent call
  /// throws.
  /// </summary>
  public BlockingOverlay blockingOverlay {
    get { 
      if (_blockingOverlay == null) {
        blockingOverlay = GameObject.Find ("BlockingOverlay").GetComponent<BlockingOverlay> ();
      }
      return _blockingOverlay;
    }
    private set {
      _blockingOverlay = value;
    }
  }
  public List<RawCardScript> startingHeroes { get; private set; }
  #endregion
  /// <summary>
  /// Read from the selector at each use, so the warlord granted is whichever one is on screen when
  /// Play is pressed. It indexes startingHeroes.
  /// </summary>
  private int currentHeroIndex {
    get {
      return warlordSelector.currentHeroIndex; 
    }
  }
  
  #region Unity methods
  void Awake() {
    Debug.Log ("Awake LoginMenuManager");
    GameMenuManager.currentScene = CurrentScene.Login;
    // Both input fields start empty, so Update shows their placeholders until the user types.
    this.inputFieldUsername.text = string.Empty;
    this.inputFieldPassword.text = string.Empty;
  }

  void Start() {
    Debug.Log ("Start LoginMenuManager. firstLaunch? " + GameStaticData.firstLaunch);
    
    GameObject playerManagerGO = GameObject.Find("PlayerDataManager");
    
    // Every later step uses playerData, so without the persistent manager the scene hands control
    // back to Intro and stops here.
    if (playerManagerGO == null) {
      Debug.LogWarning("Can't find PlayerDataManager from GameMenuManager. Loading Intro scene");
      SceneManager.LoadScene("Intro");
      return;
    }
    
    this.playerData = playerManagerGO.GetComponent<PlayerDataManager>();
    Debug.Log("Found playerData");
    this.playerData.GameAnalytics.SendEnterLoginScreen(GameStaticData.firstLaunch);
    if (GameStaticData.musicOn) {
      this.bgAudioSource.Play(1.0f);
    }
    // Must be filled before any grant indexes it with currentHeroIndex.
    this.startingHeroes = this.playerData.GetStarterHeroes();
    
    this.warlordSelector.UpdateWarlordDisplayed();
    
    // shadeSupreme is forced to black first, so the SwitchShade call that follows starts from a
    // black screen.
    this.shadeSupreme.SwitchBlack();
    this.shadeSupreme.SwitchShade(false, true, 1.0f);
    this.shade.SwitchShade(false, false);
    
    // Places the login button group by aspect: with aspectAdjustNorm 0 it sits at y = -4.6, and
    // with 1 at -5.9.
    float posY = -4.6f - 1.3f * GameStaticData.aspectAdjustNorm;
    this.loginButtonGroup.transform.position = new Vector2(loginButtonGroup.transform.position.x, posY);
    
    // On a first launch the player starts at warlord choice and the label uses the login term.
    // Otherwise the screen opens on Login and the label uses the load-device-account term.
    if (GameStaticData.firstLaunch) {
      SwitchMenuVisibility(LoginMenuStatus.ChooseWarlord);
      loginButtonGroup.GetComponent<Localize>().SetTerm("MenuLogin/Login/LoginLabel", null);
      // googleInitialized lives on GameMenuManager, so ActivateGPGS runs only once even if this
      // scene is loaded again.
      if (!GameMenuManager.googleInitialized) {
        playerData.ActivateGPGS();
        GameMenuManager.googleInitialized = true;
      }
      // Called with showErrors false, so a failed automatic sign-in shows no popup.
      SignInGPGS(false);
    } else {
      SwitchMenuVisibility(LoginMenuStatus.Login);
      loginButtonGroup.GetComponent<Localize>().SetTerm("MenuLogin/Login/LoadDeviceAccountLabel", null);
    }
    Debug.Log("Starting LoginMenu; IsLoggedIn " + playerData.IsLoggedIn + ", warlord chosen " + (playerData.currentHero != null) + ", tutorialCompletedFlag " + playerData.tutorialCompletedFlag);
    this.UpdateSoundButtonText();
  }
  
  void OnApplicationFocus(bool focusStatus) {
    if (focusStatus) {
      DisableSystemUI.DisableNavUI();
    }
  }
  #endregion
  
  
  #region Buttons
  public void ClickSettings() {
    // Toggles between ChooseWarlord and Settings. From any other state it lands on ChooseWarlord.
    LoginMenuStatus switchTo = (this.currentStatus == LoginMenuStatus.ChooseWarlord) ? LoginMenuStatus.Settings : LoginMenuStatus.ChooseWarlord;
    SwitchMenuVisibility(switchTo);
  }
  
  public void ClickMusic() {
    GameStaticData.musicOn = !GameStaticData.musicOn;
    if (GameStaticData.musicOn) {
      this.bgAudioSource.Play(1.0f);
    } else {
      this.bgAudioSource.Stop();
    }
    UpdateSoundButtonText();
  }
  
  public void ClickSoundFx() {
    GameStaticData.soundFxOn = !GameStaticData.soundFxOn;
    UpdateSoundButtonText();
  }

  /// <summary>
  /// Sets each button's localized label from the matching GameStaticData flag. A button whose text
  /// has no Localize component is skipped.
  /// </summary>
  private void UpdateSoundButtonText() {
    var musicText = musicButton.buttonText.GetComponent<Localize>();
    var fxText = soundFxButton.buttonText.GetComponent<Localize>();
    if (musicText != null) {
      musicText.SetTerm(GameStaticData.musicOn ? "MainMenu/Settings/ButtonLabel/Music_On" : "MainMenu/Settings/ButtonLabel/Music_Off", null);
    }
    if (fxText != null) {
      fxText.SetTerm(GameStaticData.soundFxOn ? "MainMenu/Settings/ButtonLabel/Music_On" : "MainMenu/Settings/ButtonLabel/Music_Off", null);
    }
  }

  public void ClickChangeLanguage() {
    Debug.Log("ClickChangeLanguage, with CurrentLanguage " + LocalizationManager.CurrentLanguage + " and num sources " + LocalizationManager.Sources.Count);
    // A new popup is instantiated on every click and kept in langPopup so the Escape handler can
    // close it. Its action callback refreshes the warlord display.
    langPopup = Instantiate(langPopupPrefab) as LanguagesPopup;
    langPopup.SetupAction(() => {
      warlordSelector.UpdateWarlordDisplayed();
    });
  }
  
  public void ClickCloseSettingsPopup() {
    
  }
  
  public void ClickLogin() {
    // On a first launch this toggles ChooseWarlord and Login, and from ResetPassword it returns to
    // ChooseWarlord. Otherwise it leaves the device account: firstLaunch is set, the persistent
    // manager and overlay are queued for destruction, the saved login data is cleared and Intro is
    // reloaded.
    if (GameStaticData.firstLaunch) {
      LoginMenuStatus switchTo = (this.currentStatus == LoginMenuStatus.ChooseWarlord) ? LoginMenuStatus.Login : LoginMenuStatus.ChooseWarlord;
      SwitchMenuVisibility(switchTo);
      playerData.GameAnalytics.SendClickSignIn();
    } else {
      // Its logged out, go back to Intro
      GameStaticData.firstLaunch = true;
      Destroy(playerData.gameObject);
      Destroy(this.blockingOverlay.gameObject);
      playerData.SetLoginData(string.Empty, string.Empty);
      SceneManager.LoadScene("Intro");
    }
  }
  
  public void ClickResetPassword() {
    // Toggles Login and ResetPassword. From any other state it goes to Login.
    LoginMenuStatus switchTo = (this.currentStatus == LoginMenuStatus.Login) ? LoginMenuStatus.ResetPassword : LoginMenuStatus.Login;
    SwitchMenuVisibility(switchTo);
  }
  
  /// <summary>
  /// Recomputes every element's visibility from the new state alone, so the result does not depend
  /// on the previous state. The username field stays visible for ResetPassword because the reset
  /// uses it, while the password widgets show only for Login. The login button is drawn switched
  /// only on a first launch. Settings has no case in the switch because the Play label is hidden
  /// there.
  /// </summary>
  private void SwitchMenuVisibility(LoginMenuStatus menuStatus) {
    this.currentStatus = menuStatus;
    this.loginGroup.gameObject.SetActive(menuStatus == LoginMenuStatus.Login || menuStatus == LoginMenuStatus.ResetPassword);
    this.warlordSelector.gameObject.SetActive(menuStatus == LoginMenuStatus.ChooseWarlord);
    this.inputFieldUsername.gameObject.SetActive(menuStatus == LoginMenuStatus.Login || menuStatus == LoginMenuStatus.ResetPassword);
    this.inputFieldPassword.gameObject.SetActive(menuStatus == LoginMenuStatus.Login);
    this.passwordText.gameObject.SetActive(menuStatus == LoginMenuStatus.Login);
    this.loginButton.switchedState = GameStaticData.firstLaunch && (menuStatus == LoginMenuStatus.Login || menuStatus == LoginMenuStatus.ResetPassword);
    this.resetPasswordButton.switchedState = menuStatus == LoginMenuStatus.ResetPassword;
    this.passResetInstText.gameObject.SetActive(menuStatus == LoginMenuStatus.ResetPassword);
    this.settingsButton.gameObject.SetActive(menuStatus == LoginMenuStatus.Settings || menuStatus == LoginMenuStatus.ChooseWarlord);
    this.settingsGroup.gameObject.SetActive(menuStatus == LoginMenuStatus.Settings);
    this.playButtonText.gameObject.SetActive(menuStatus != LoginMenuStatus.Settings);
    switch (menuStatus) {
      case LoginMenuStatus.ChooseWarlord:
        this.playButtonText.GetComponent<Localize>().SetTerm("MenuLogin/Login/PlayButton", null);
        break;
      case LoginMenuStatus.Login:
        this.playButtonText.GetComponent<Localize>().SetTerm("MenuLogin/Login/SignInButton", null);
        break;
      case LoginMenuStatus.ResetPassword:
        this.playButtonText.GetComponent<Localize>().SetTerm("MenuLogin/Login/ResetButton", null);
        break;
    }
  }
  
  public void ClickPlay() {
    // Ignores presses during a grant or scene transition. In Settings no case matches, so Play
    // does nothing.
    if (blockInputFlag) {
      return;
    }
    switch (currentStatus) {
      case LoginMenuStatus.ChooseWarlord:
        StartNewWarlord();
        break;
      case LoginMenuStatus.Login:
        StartLogin();
        break;
      case LoginMenuStatus.ResetPassword:
        ResetPassword();
        break;
    }
  }
  #endregion
  
  // New Acct!
  #region Start New Warlord
  private void StartNewWarlord() {
    // There are three paths. An already logged-in player gets the online grant. After a failed
    // credential login, it first retries with empty credentials and falls back to an offline grant
    // if that fails. Otherwise the warlord is granted offline straight away. Both offline paths go
    // directly to the tutorial.
    Debug.Log ("StartNewWarlord");
    if (playerData.IsLoggedIn) {
      GrantWarlord();
    } else if (loggedOutOfDeviceAccount) {
      Debug.Log("Call LoginToPlayFab from StartNewWarlord");
      blockingOverlay.StartSpinning(true, true, true);
      playerData.LoginToPlayFab(string.Empty, string.Empty, delegate(bool success, PlayFabError error) {
        blockingOverlay.StopSpinning();
        if (success) {
          Debug.Log ("Successful LoginToPlayFab from StartNewWarlord, IsLoggedIn: " + playerData.IsLoggedIn);
          loggedOutOfDeviceAccount = false;
          GrantWarlord();
        } else {      
          Debug.LogWarning("Failed LoginToPlayFab from StartNewWarlord. Granting warlord offline");
          playerData.GrantOfflineWarlord(startingHeroes[currentHeroIndex]);
          StartCoroutine(StartTutorial());
        }
      });
    } else {
      playerData.GrantOfflineWarlord(startingHeroes[currentHeroIndex]);
      StartCoroutine(StartTutorial());
    }
    
  }
  #endregion
  
  #region Grant and Tutorial
  private void GrantWarlord() {
    // Set before the request so a second Play press cannot send another grant. On success it stays
    // set through the scene change; on failure the popup callback clears it.
    blockInputFlag = true;
    playerData.GameAnalytics.SendFirstWarlord(currentHeroIndex, true);
    blockingOverlay.StartSpinning(true, true, true);
    playerData.GrantWarlord(startingHeroes[currentHeroIndex], true, delegate(bool successHero, PlayFabError errorHero) {
      if (successHero) {
        blockingOverlay.StopSpinning();
        StartCoroutine(StartTutorial());
      } else {
        blockingOverlay.StopSpinning();
        Debug.LogError(errorHero.ErrorMessage + " Id :" + playerData.playFabId);
        StartCoroutine(messagePopup.OpenPopup(0.3f, false));
        messagePopup.ShowMessage(errorHero.ErrorMessage, delegate(bool result) {
          StartCoroutine(messagePopup.ClosePopup(0.3f));
          blockInputFlag = false;
        });
      }
    });
  }
  
  private IEnumerator StartTutorial() {
    // Blocks Play for the rest of the scene. The wait equals the shade's switch time, so the black
    // fade and the music fade-out finish before Battle loads, and playMode is set to Tutorial
    // before that load.
    blockInputFlag = true;
    shade.SwitchBlackAnim(true);
    if (GameStaticData.soundFxOn) {
      buttonAudioSource.Play();
    }
    if (GameStaticData.musicOn) {
      bgAudioSource.FadeOut(shade.defaultTimeToSwitch);
    }
    yield return new WaitForSeconds(shade.defaultTimeToSwitch);
    GameMenuManager.playMode = PlayModes.Tutorial;
    Debug.Log("Starting tutorial");
    SceneManager.LoadScene("Battle");
  }
  #endregion
  
  #region Forgot Password
  public void ResetPassword() {
    // Uses the username field's text as the account to reset. Failures go through DisplayError,
    // and success shows the localized email-sent message.
    this.blockingOverlay.StartSpinning(true, true, false);
    this.playerData.ResetPassword(inputFieldUsername.text, delegate(bool success, PlayFabError error) {
      this.blockingOverlay.StopSpinning();
      if (!success) {
        DisplayError(LoginError.PlayfabError, error, PlayFabErrorCode.Unknown);
      } else {
        StartCoroutine(messagePopup.OpenPopup(0.3f, false));
        messagePopup.ShowMessage(ScriptLocalization.Get("MenuLogin/Login/EmailSent"), delegate(bool result) {
          StartCoroutine(messagePopup.ClosePopup(0.3f));
        });
      }
    });
  }
  #endregion
  
  #region Start Login Process
  private void StartLogin() {
    Debug.Log ("StartLogin");
    // Both fields must be non-empty before any request is sent; otherwise a localized tip appears
    // and nothing is sent.
    if (string.IsNullOrEmpty(inputFieldUsername.text) || string.IsNullOrEmpty(inputFieldPassword.text)) {
      StartCoroutine(messagePopup.OpenPopup(0.3f, false));
      messagePopup.ShowMessage(ScriptLocalization.Get("MenuLogin/Login/TipMissingFields"), delegate(bool result) {
        StartCoroutine(messagePopup.ClosePopup(0.3f));
      });
    } else {
      blockingOverlay.StartSpinning(true, true, true);
      // The name comes from usernameText, which Update fills from inputFieldUsername.text while
      // that field is non-empty and active.
      playerData.GameAnalytics.SendSignInAttempt(usernameText.text);
      Debug.Log("Call LoginToPlayFab from StartLogin");
      playerData.LoginToPlayFab(usernameText.text, inputFieldPassword.text, delegate(bool success, PlayFabError error) {
        if (!success) {
          Debug.LogWarning("Failed LoginToPlayFab from StartLogin");
          blockingOverlay.StopSpinning();
          DisplayError(LoginError.PlayfabError, error, PlayFabErrorCode.Unknown);
          // Remembered so that a later Play from ChooseWarlord retries the login with empty
          // credentials before granting.
          loggedOutOfDeviceAccount = true;
        } else {
          Debug.Log ("Successful LoginToPlayFab from StartLogin, IsLoggedIn: " + playerData.IsLoggedIn);
          // Credentials are saved only after PlayFab has accepted them.
          playerData.SetLoginData(usernameText.text, inputFieldPassword.text);
          loggedOutOfDeviceAccount = false;
          CompleteLoginProcess();
        }
      });
    }
  }

  /// <summary>
  /// Runs three server steps in sequence, each started from the previous step's callback: shop
  /// catalog, user info, then ProcessUserInfo. The spinner started in StartLogin keeps turning
  /// across them. Each failure branch stops it before showing the error, and the success path stops
  /// it in ProcessPlayerAfterDataProcessed.
  /// </summary>
  private void CompleteLoginProcess() {
    Debug.Log ("Start CompleteLoginProcess");
    playerData.DownloadShop(delegate (bool catalogResult, object catalogError) {
      if (!catalogResult) {
        Debug.LogWarning("Failed DownloadShop from StartLogin");
        blockingOverlay.StopSpinning();
        // The catalog callback hands back an object. A value that is not a PlayFabError becomes
        // null through as, and DisplayError then shows its unknown-error text.
        DisplayError(LoginError.PlayfabError, catalogError as PlayFabError, PlayFabErrorCode.Unknown);
      } else {
        Debug.Log ("Successful DownloadShop from StartLogin, IsLoggedIn: " + playerData.IsLoggedIn);
        playerData.DownloadUserInfo(delegate (bool userInfoResult, PlayFabError userInfoError) {
          // This step is judged by whether an error object came back, not by the boolean result.
          if (userInfoError != null) {
            blockingOverlay.StopSpinning();
            DisplayError(LoginError.PlayfabError, userInfoError, PlayFabErrorCode.Unknown);
          } else {
            Debug.Log ("Successful DownloadUserInfo from StartLogin, IsLoggedIn: " + playerData.IsLoggedIn);
            playerData.ProcessUserInfo(delegate (bool downloadSuccess, PlayFabError downloadError, bool versionValid) {
              ProcessPlayerAfterDataProcessed(downloadSuccess, downloadError, versionValid);
            });
          }
        });
      }
    });
  }

  /// <summary>
  /// Checks run in this order: download failure, an account version newer than the game, no warlord
  /// yet (back to warlord choice), tutorial unfinished (tutorial), and otherwise GameMenu.
  /// </summary>
  private void ProcessPlayerAfterDataProcessed(bool downloadSuccess, PlayFabError downloadError, bool versionValid) {
    Debug.Log("ProcessPlayerAfterDataProcessed, IsLoggedIn: " + playerData.IsLoggedIn + ", downloadSuccess " + downloadSuccess);
    blockingOverlay.StopSpinning();
    if (!downloadSuccess) {
      DisplayError(LoginError.PlayfabError, downloadError, PlayFabErrorCode.Unknown);
    } else if (!versionValid) {
      DisplayError(LoginError.InvalidAccountVersion, null, PlayFabErrorCode.Unknown);
    }  else if (playerData.currentHero == null) {
      SwitchMenuVisibility(LoginMenuStatus.ChooseWarlord);     
    } else if (!playerData.tutorialCompletedFlag) {
      StartCoroutine(StartTutorial());
    } else { 
      StartCoroutine(OpenMainMenu());
    }
  }
  #endregion
  
  
  #region Auxiliar methods
  /// <summary>
  /// Opens the popup and picks its message by error kind; the errorCode argument is read only for
  /// PlayfabErrorCode. Dismissing closes the popup, except for UpdateAvailable, where it opens the
  /// store URL and leaves the popup open.
  /// </summary>
  private void DisplayError(LoginError loginError, PlayFabError playfabError, PlayFabErrorCode errorCode) {
    Debug.LogWarning("DisplayError, loginError " + loginError);
    string message = string.Empty;
    StartCoroutine(messagePopup.OpenPopup(0.3f, false));
    switch (loginError) {
      case LoginError.UpdateAvailable:
        message = ScriptLocalization.Get("MainMenu/General/UpdateAvailable");
        break;
      case LoginError.InvalidAccountVersion:
        message = "Your game version is older than your account version";
        break;
      case LoginError.PlayfabError:
        if (playfabError != null) {
          Debug.LogWarning("DisplayError, PlayfabError " + playfabError.Error);
        }
        message = (playfabError != null) ? GameStaticData.GetLocalizedPlayfabError(playfabError.Error) : "Unknown error";
        break;
      case LoginError.PlayfabErrorCode:
        Debug.LogWarning("DisplayError, PlayfabErrorCode " + errorCode);
        message = GameStaticData.GetLocalizedPlayfabError(errorCode);
        break;
    }
    messagePopup.ShowMessage(message, delegate(bool result) {
      switch (loginError) {
        case LoginError.UpdateAvailable:
          Application.OpenURL(playerData.storeUrl);  
          break;
        case LoginError.InvalidAccountVersion:
        case LoginError.PlayfabError:
        case LoginError.PlayfabErrorCode:
          StartCoroutine(messagePopup.ClosePopup(0.3f));
          break;
      }
    });
  }
  #endregion
  
  /// <summary>
  /// Same black fade as StartTutorial, but it leads to GameMenu and leaves blockInputFlag
  /// unchanged.
  /// </summary>
  private IEnumerator OpenMainMenu() {
    shade.SwitchBlackAnim(true);
    yield return new WaitForSeconds(shade.defaultTimeToSwitch);
    SceneManager.LoadScene("GameMenu");
  }
  
  /// <summary>
  /// After sign-in the online tips status is uploaded whether or not sign-in succeeded. The
  /// platform user name fills the username field only when no online player name is stored yet.
  /// Errors are shown only when showErrors is set and the error text is non-empty.
  /// </summary>
  public void SignInGPGS(bool showErrors = true) {
    playerData.SignInGPGS(delegate(bool success, string error) {
      this.playerData.UploadOnlineTipsStatus(false);
      if (success && string.IsNullOrEmpty(GameStaticData.playerNameOnline)) {
        inputFieldUsername.text = Social.localUser.userName;
      }
      if (!success && !string.IsNullOrEmpty(error) && showErrors) {
        StartCoroutine(messagePopup.OpenPopup(0.3f, false));
        messagePopup.ShowMessage(error, delegate(bool result) {
          StartCoroutine(messagePopup.ClosePopup(0.3f));
        });
      }
    }, true);
  }
  
  #region Update
  /// <summary>
  /// Mirrors the InputFields into the visible TextMeshPro labels each frame. An empty field shows
  /// its placeholder at half alpha, a typed username shows as is, and a password shows as
  /// asterisks. Inactive fields are not touched.
  /// </summary>
  void Update () {
    if (inputFieldUsername.gameObject.activeSelf) {
      if (string.IsNullOrEmpty(inputFieldUsername.text)) {
        usernameText.text = inputFieldUsername.placeholder.GetComponent<Text>().text;
        SupportMethods.SetTextAlpha(this.usernameText, 0.5f);
      } else {
        usernameText.text = inputFieldUsername.text;
        SupportMethods.SetTextAlpha(this.usernameText, 1f);
      }
    }
    
    if (inputFieldPassword.gameObject.activeSelf) {
      if (string.IsNullOrEmpty(inputFieldPassword.text)) {
        passwordText.text = inputFieldPassword.placeholder.GetComponent<Text>().text;
        SupportMethods.SetTextAlpha(this.passwordText, 0.5f);
      } else {
        passwordText.text = SupportMethods.TurnToAsterisk(inputFieldPassword.text);
        SupportMethods.SetTextAlpha(this.passwordText, 1f);
      }
    }
    
    #region Esc to close popups or leave menu
    // Escape is ignored while the spinner runs, and is otherwise handled from the topmost layer
    // down: language popup, message popup, reset-password panel, settings, then the first-launch
    // login panel. With nothing left to close, it quits the application.
    if (Input.GetKeyDown (KeyCode.Escape) && !blockingOverlay.isSpinning) {
      if (this.langPopup != null && this.langPopup.isActiveAndEnabled) {
        this.langPopup.ClickClosePopup();
      } else if (this.messagePopup.isActiveAndEnabled) {
        StartCoroutine(messagePopup.ClosePopup(0.3f));
      } else if (this.currentStatus == LoginMenuStatus.ResetPassword) {
        this.ClickResetPassword();
      } else if (this.currentStatus == LoginMenuStatus.Settings) {
        this.ClickSettings();
      } else if (this.currentStatus == LoginMenuStatus.Login && GameStaticData.firstLaunch) {
        this.ClickLogin();
      } else {
        Application.Quit();
      }
    }
    #endregion
  }
  #endregion
}
