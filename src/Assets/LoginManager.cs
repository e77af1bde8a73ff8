/*
 * Drives the loading screen at startup. Start launches two coroutines: one retries in-app purchase
 * initialization up to five times, and the other waits for local player data. On a first launch it
 * then chains PlayFab login, version check, shop download, and user-data download and processing,
 * each step advancing a percentage label; any failure ends in MoveToNextScene, logging out after
 * the version check where needed. Otherwise it loads LoginMenu directly. MoveToNextScene either
 * stops on an update or account-version message and waits for a tap, or fades out and picks the
 * LoginMenu, tutorial or GameMenu scene.
 */
using UnityEngine;
using System.Collections;
using PlayFab;
using I2.Loc;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class LoginManager : MonoBehaviour {

	public Shade shade;
	private bool _finishedLoading;
	bool finishedLoading {
		get { 
			return _finishedLoading;
		} set {
			_finishedLoading = value;
		}
	}

	public  PlayerDataManager playerData;
	public TextMeshPro messageText;
	public TextMeshPro fullTipText;
	public TextMeshPro progressText;
	public GameObject buildNumberText;
	public GameObject fpsText;
	public MessagePopup messagePopup;
	public GameObject fireAnim;

	public AudioSource audioSource;
	public FadingAudioSource fadingAudio;

	BlockingOverlay blockingOverlay;

	/// <summary>
	/// Set only after this run finishes an offline account; it stops MoveToNextScene from purging
	/// local data for an empty online account.
	/// </summary>
	bool accountJustCreatedFlag = false;
	bool newVersionAvailable = false;
	bool accountVersionValid = true;
	/// <summary>
	/// Percentage shown in progressText; the login steps set fixed values (10, 25, 40, 50) and
	/// IncreaseCounter adds 10 at a time.
	/// </summary>
	int progress;

	/// <summary>
	/// Chooses what a tap does once waitingForUserInput is set; only the update and
	/// newer-account-version cases open the store page.
	/// </summary>
	LoginFailure loginFailure = LoginFailure.Offline;
	bool waitingForUserInput = false; //This is used in offline and error conditions


	enum LoginFailure {
		Default,
		Offline,
		UpdateAvailable,
		NewerAccountVersion
	}


	// Use this for initialization
	void Awake () {

		Amplitude amplitude = Amplitude.Instance;
		amplitude.logging = true;
		amplitude.trackSessionEvents (true);
		amplitude.init ("YOUR_AMPLITUDE_API_KEY");

		buildNumberText.gameObject.SetActive (false);
		fpsText.gameObject.SetActive (false);
		// Stops the screen from dimming or sleeping.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		this.messageText.gameObject.SetActive (false);
		this.fullTipText.gameObject.SetActive (false);
		this.progressText.gameObject.SetActive (false);
	}
	
	void Start () {
		Debug.Log ("LoginManager Start");

		// The fire is placed at 1.8 minus 1.8 times aspectAdjustNorm, e.g. 1.8 - 0.9 = 0.9 when
		// the norm is 0.5.
		float adjust = 1.8f * GameStaticData.aspectAdjustNorm;
		fireAnim.transform.position = new Vector2 (fireAnim.transform.position.x, 1.8f - adjust); // Fire starts out of screen so we need to adjust to aspectAdjust here.


		// The overlay's spinner starts here and is stopped by whichever path ends loading.
		blockingOverlay = GameObject.Find ("BlockingOverlay").GetComponent<BlockingOverlay> ();

		if (blockingOverlay != null)
			blockingOverlay.StartSpinning ();


		this.messageText.text = ScriptLocalization.Get ("MenuLogin/Intro/Loading");
		this.messageText.gameObject.SetActive (true);

		StartCoroutine(LoadIAP());

		StartCoroutine(CheckDataLoaded());
	}

	/// <summary>
	/// Waits for the purchase object to exist. On each attempt it waits for initialization and, if
	/// billing is still unsupported, waits 0.8 s and calls Init again. It gives up after five tries
	/// without failing the load.
	/// </summary>
	IEnumerator LoadIAP() {
		int numAttempts = 0;
		while (playerData.InAppPurchase == null )
			yield return null;

		while (numAttempts < 5 && ! playerData.InAppPurchase.billingSupportEnable) {
			while (!playerData.InAppPurchase.initialized)
				yield return null;

			if (!playerData.InAppPurchase.billingSupportEnable) {
				yield return new WaitForSeconds (0.8f);
				++numAttempts;
				playerData.InAppPurchase.Init ();
			}
		}
	}

	/// <summary>
	/// Polls every 0.2 s until local data is loaded, then plays the intro sound and music if either
	/// sound option is on.
	/// </summary>
	IEnumerator CheckDataLoaded() {

		while (!playerData.HasFinishedLoading())
			yield return new WaitForSeconds(0.2f);


		if (this.audioSource != null) {
			if (GameStaticData.soundFxOn || GameStaticData.musicOn) {
				SoundAsset asset = GameStaticData.GetStaticSound (ButtonSounds.intro);
		
				if (asset != null)
					this.audioSource.PlayOneShot (asset.clip, asset.volume);
			}
		}
		if (this.fadingAudio != null) {
			if (GameStaticData.soundFxOn || GameStaticData.musicOn) {
				this.fadingAudio.Play ();
			}
		}

		// Only a first launch goes through the online login chain; otherwise saving is enabled and
		// LoginMenu loads at once.
		if (GameStaticData.firstLaunch) {
			TryLoginToPlayfab ();
		} else {
			
			if (this.blockingOverlay != null)
				blockingOverlay.StopSpinning ();

			playerData.enableSaveFlag = true;
			SceneManager.LoadScene ("LoginMenu");
		}
	}

	void TryLoginToPlayfab() {
		Debug.Log ("Trying to LoginToPlayFab");

		this.messageText.text = ScriptLocalization.Get ("MenuLogin/Intro/Connecting");

		this.progress = 10;
		progressText.text = "" + this.progress + "%";

		Debug.Log ("Moving progressText from " + this.progressText.transform.position + " to " + blockingOverlay.spinningIcon.transform.position);
		// The percentage is drawn over the spinner icon.
		this.progressText.transform.position = blockingOverlay.spinningIcon.transform.position;
		this.progressText.gameObject.SetActive (true);

		playerData.LoginToPlayFab(GameStaticData.loginName, GameStaticData.loginPassword,
			(success, error) => {

				// Any login error still moves on to MoveToNextScene; the only difference for an
				// unknown user is the log level.
				if (error != null) {
					if (error.Error != PlayFabErrorCode.UserNotFound)
						Debug.LogError("Error logging to playfab; error code " + error.Error +
							"; message: " + error.ErrorMessage);
					else
						Debug.LogWarning("Error logging to playfab; error code " + error.Error +
							"; message: " + error.ErrorMessage);

					StartCoroutine(MoveToNextScene());
				} else {
					this.CheckNewVersion();
					}
			});
	}

	void CheckNewVersion() {

		Debug.Log("LoginManager CheckNewVersion");

		this.messageText.text = ScriptLocalization.Get ("MenuLogin/Intro/CheckingGameVersion");

		this.progress = 25;
		progressText.text = "" + this.progress + "%";

		playerData.CheckNewVersion ((newVersion, version, errorCode) => {
			
			this.newVersionAvailable = newVersion;
			// A newer version or a failed check both end loading early; newVersionAvailable,
			// stored first, makes MoveToNextScene show the update message and wait.
			if (newVersion || errorCode != PlayFabErrorCode.Success) 
			{
				Debug.Log("CheckNewVersion failed; newVersion " + newVersion +
				          ", PlayFabErrorCode: " + errorCode.ToString());
				if (errorCode != PlayFabErrorCode.Success) {
					playerData.LogoutPlayfab ();
				}
				StartCoroutine(MoveToNextScene());
			}
			else
			{
				this.DownloadInAppProducts();
			} 	

		});

		
	}

	void DownloadInAppProducts ()
	{
		this.messageText.text = ScriptLocalization.Get ("MenuLogin/Intro/Downloading");
		// A failed shop download logs out and moves on without downloading user data.
		playerData.DownloadShop ((userInfoResult, userInfoError) => {
			if (userInfoError != null) {
				playerData.LogoutPlayfab();
				StartCoroutine (MoveToNextScene ());
			} else {
				this.DownloadData ();
			}

		});
	}

	void DownloadData() {
		this.messageText.text = ScriptLocalization.Get ("MenuLogin/Intro/Downloading");

		this.progress = 40;
		progressText.text = "" + this.progress + "%";

		playerData.DownloadUserInfo ((userInfoResult, userInfoError) => {
			if (userInfoError != null) {
				playerData.LogoutPlayfab();
				StartCoroutine (MoveToNextScene ());
			} else {
                this.progress = 50;
                this.progressText.text = "" + this.progress + "%";
                // Started by name, so MoveToNextScene can stop it with StopCoroutine and the same
                // string.
                StartCoroutine ("IncreaseCounter");
                playerData.ProcessUserInfo((succesUserData, errorUserData, versionValid)=>{
                    if (errorUserData != null)
                    {
                        playerData.LogoutPlayfab ();
                        StartCoroutine (MoveToNextScene ());
                    }
                    else
                    {
                        // Stored for MoveToNextScene, which blocks on an invalid account version.
                        accountVersionValid = versionValid;
                        // When playerData reports an unregistered offline account, that account is
                        // completed first by granting the current hero.
                        if (playerData.IsUnregisteredOfflineAccount())
                        {
                            FinishCreatingOfflineAccount();

                        }
                        else
                        {
                            StartCoroutine(MoveToNextScene());
                        }
                    }
                });
            }
        });
    }

    void FinishCreatingOfflineAccount()
    {
        Debug.Log("FinishCreatingOfflineAccount");
        this.messageText.text = ScriptLocalization.Get("MenuLogin/Intro/FinishAccount");
  
        playerData.GrantWarlord(playerData.currentHero.cardScript, true, (successHero, errorHero) =>
        {
            if (successHero)
            {
                Debug.LogWarning("Finished successfully FinishCreatingOfflineAccount");
                accountJustCreatedFlag = true;
                // When tutorialStageIndex is above 0, analytics gets a tutorial-finished event
                // with that index minus one.
                if (playerData.tutorialStageIndex > 0)
                {
                    playerData.GameAnalytics.SendTutorialFinished(0, true, playerData.tutorialStageIndex - 1, true );
                }
                StartCoroutine(MoveToNextScene());
            }
            else
            {
                blockingOverlay.StopSpinning();
                Debug.LogError("Error on InitializeNewHero while FinishCreatingOfflineAccount. Code " + errorHero.Error +
                    "; message: " + errorHero.ErrorMessage + " Id :" + playerData.playFabId );

                // On failure the error text is shown; once it is dismissed, the player is logged
                // out and loading moves on.
                StartCoroutine(messagePopup.OpenPopup());
                messagePopup.ShowMessage(errorHero.ErrorMessage, (result) => {
                    StartCoroutine(messagePopup.ClosePopup());
                    playerData.LogoutPlayfab();
                    StartCoroutine(MoveToNextScene());
                });
            }

        });
    }

    /// <summary>
    /// Advances the shown percentage while user data is processed. It adds 10 after waits of 1,
    /// 2.5, 4… seconds, each 1.5 s longer than the last, while progress is at most 90, so starting
    /// from 50 it stops at 100.
    /// </summary>
    IEnumerator IncreaseCounter ()
	{
		float secWait = 1f;
		while (this.progress <= 90) {			
			yield return new WaitForSeconds (secWait);
			secWait += 1.5f;
			this.progress += 10;

			progressText.text = "" + this.progress + "%";	
		}
	}

	/// <summary>
	/// Ignored until MoveToNextScene has stopped on a message; after that, the update and
	/// account-version cases open the store URL.
	/// </summary>
	public void OnClick() {
		if (!waitingForUserInput)
			return;
		
		switch (loginFailure) {
			
		case LoginFailure.UpdateAvailable:
			Application.OpenURL (playerData.storeUrl);
			break;
		case LoginFailure.NewerAccountVersion:
			Application.OpenURL (playerData.storeUrl);
			break;
                    
		case LoginFailure.Offline:
		default:
			break;
		}
	}

	IEnumerator MoveToNextScene() {
        Debug.Log("LoginManager MoveToNextScene");
        // Stops the timed counter so it cannot overwrite the 100% set below.
        StopCoroutine("IncreaseCounter");

		blockingOverlay.StopSpinning ();
		playerData.enableSaveFlag = true;
		progressText.text = "100%";

		if (!playerData.IsLoggedIn && playerData.currentHero == null)
        {
			Debug.LogWarning("No local data and offline. Starting tutorial offline and unregistered");
		}

		if (!playerData.InAppPurchase.billingSupportEnable) {
			Debug.LogWarning ("MoveToNextScene result: !playerData.InAppPurchase.billingSupportEnable");
		}
		// Both version checks stop here with yield break, leaving the loading screen up until the
		// player taps.
		if (newVersionAvailable) {
			Debug.LogWarning ("MoveToNextScene result: newVersionAvailable");
			fullTipText.text = ScriptLocalization.Get ("MainMenu/General/UpdateAvailable");
			fullTipText.gameObject.SetActive (true);
			loginFailure = LoginFailure.UpdateAvailable;

			waitingForUserInput = true;

			yield break;
		}

		if (!accountVersionValid) {
			Debug.LogWarning ("MoveToNextScene result: !accountVersionValid");
			fullTipText.text = ScriptLocalization.Get ("MainMenu/General/NewerAccountVersion");
			fullTipText.gameObject.SetActive (true);
			loginFailure = LoginFailure.NewerAccountVersion;

			waitingForUserInput = true;

			yield break;
		}

		// Text, screen and audio fade together, and the scene change waits for the shade's switch
		// time.
		this.progressText.DOFade (0, shade.defaultTimeToSwitch);
		shade.SwitchBlackAnim (true);
		fadingAudio.FadeOut (shade.defaultTimeToSwitch);
		yield return new WaitForSeconds(shade.defaultTimeToSwitch);

		Debug.Log ("Ready to proceed to next scene, loginName " + GameStaticData.loginName +
			", IsLoggedIn " + playerData.IsLoggedIn +
			" currentHero available " + (playerData.currentHero != null) +
			", IsEmptyOnlineAccount: " + playerData.IsEmptyOnlineAccount());

		// With no hero, LoginMenu loads. A hero with an unfinished tutorial starts the tutorial.
		// An empty online account not created in this run has its local data cleared and goes to
		// LoginMenu. Anything else goes to GameMenu.
		if (playerData.currentHero == null) {
			SceneManager.LoadScene("LoginMenu");
		} else {
			if (!playerData.tutorialCompletedFlag) {
				StartTutorial ();
			} else {
				if (playerData.IsEmptyOnlineAccount() && !accountJustCreatedFlag) {

					//Purge local instead
					yield return StartCoroutine(playerData.ClearLocalPlayerData(false));

                    SceneManager.LoadScene ("LoginMenu");
				} else {
					SceneManager.LoadScene ("GameMenu");
				}
			}
		}
	}

    /// <summary>
    /// The play mode is static, so it carries over into the Battle scene loaded next.
    /// </summary>
    void StartTutorial() {
		GameMenuManager.playMode = PlayModes.Tutorial;

		Debug.Log ("Starting tutorial");
		SceneManager.LoadScene ("Battle");
	}

	void JumpToTutorial() {
		playerData.GrantOfflineWarlord (playerData.GetStarterHeroes () [0]);
		StartTutorial ();
	}
}
