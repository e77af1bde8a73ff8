/*
 * Runs the main menu scene: Awake binds to the PlayerDataManager or returns to Intro, and Start
 * connects the Photon manager, resets popups, restyles the menu for the current hero, queues
 * pending news and starts first-visit tips. Most click handlers share the animFlag, popupOpen and
 * tipsOpen guards, open popups through OpenPopup, close them through ClosePopup, and leave for
 * other scenes after a shade fade. Update shows queued in-game notifications one at a time and
 * maps the back key to closing the first open popup in a fixed order. Friend challenges pass as
 * Photon RPCs between two clients, and static fields such as playMode are set before Battle loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GameMenuManager : MonoBehaviour
{
    //Static vars
    public static bool currentlyOffline = true;
    /// <summary>
    /// Static, so it outlives scene loads: it is true only until the end of the first Start in a
    /// session. It gates GPGS activation, the silent sign-in and the queuing of news and balance
    /// changes in Start, and ClickRestart sets it back to true before logging out.
    /// </summary>
    private static bool isFirstMenuLoad = true;
    /// <summary>
    /// Written by each play handler just before StartBattle or StartSelectClosedDeck runs, and set
    /// to Casual by the challenge RPCs; being static, it still holds its value after the scene
    /// switch.
    /// </summary>
    public static PlayModes playMode;
    /// <summary>
    /// Flipped by ToggleAIBattle, which also mirrors the new value onto the toggle button's
    /// switchedState.
    /// </summary>
    public static bool AIBattle;
    /// <summary>
    /// When true and the menu is online, Start opens the events popup at once without its opening
    /// animation and clears the flag; when offline the flag stays set and Start plays the hero menu
    /// animation instead.
    /// </summary>
    public static bool reloadDungeonsAfterMatch;
    public static int startingEnemyMana;
    public static int startingPlayerMana;
    public static TimedEventStageData eventStageData;
    /// <summary>
    /// The other side of a friend challenge under negotiation. Null means no challenge is pending,
    /// which is what lets ReceiveChallenge take a new challenger; Start, rejecting, cancelling and
    /// ChallengeWithdrawn all set it back to null, while accepting keeps it for the acknowledgement
    /// exchange.
    /// </summary>
    public static PhotonPlayer challenger;
    /// <summary>
    /// Chosen by the client that receives ChallengeAccepted and sent to the other client through
    /// AckChallenge, so both sides hold the same value before loading Battle.
    /// </summary>
    public static String challengeRoomName;
    public static CurrentScene currentScene;
    /// <summary>
    /// Once Start has called ActivateGPGS it sets this to true, and nothing in this class resets
    /// it, so logging out and coming back to the menu in the same process does not activate GPGS
    /// again.
    /// </summary>
    public static bool googleInitialized = false;

    public Camera mainCamera;
    public PhotonView photonView;
    /// <summary>
    /// DeviceVariables returns mobileVariables on Android and iPhone and desktopVariables on every
    /// other platform, including the editor.
    /// </summary>
    public VarsDevice desktopVariables;
    public VarsDevice mobileVariables;
    public VarsGlobal globalVars;
    //Gems counter
    public GemCounter gemCounter;
    //Popups
    public PopupMenu questPopup;
    public MenuTimedEvents eventsPopup;
    public PopupMenu finishedQuestPopup;
    public SettingsPopup settingsPopup;
    public FriendsPopup friendsPopup;
    public AchievementsPopup achievementsPopup;
    public ChallengePopup challengePopup;
    public ChooseHeroManager chooseHeroManager;
    public SkillsMenuManager heroSkillsManager;
	public SkillPopup newSkillPopup;
    public RankUpPopup rankUpPopup;
    public TimedOfferPopup timedOfferPopup;
	public PopupMenu registerPopup;
	public PopupMenu chooseNamePopup;
    public TextMeshPro registerPopupPromoText;
	public TextMeshPro chooseNameInstructionsText;
    public PopupMenu offlinePopup;
	public MessagePopup messagePopup;
	public MessagePopup prizePopup;
	public MessagePopup confirmationPopup;
	public BalanceChangesPopup balanceChangesPopup;
    public TournamentResultPopup tournamentResultPopup;
    public LanguagesPopup langPopupPrefab;
    /// <summary>
    /// Live instance created from langPopupPrefab by ClickChangeLanguage; the back key destroys it
    /// while it is active, ahead of most other popups.
    /// </summary>
    private LanguagesPopup langPopup;
	public SpriteRenderer fullHero;
	public QuestManager questManager;
	public QuestProgressManager questProgressManager;
	public MineManager mineManager;
	public CardSprites cardSprites;
	public Shade shade;
	public Shade shadeSupreme;
	public TextMeshPro unopenedPacksCounter;
    public TextMeshPro unseenQuestsCounter;
    public GameObject mineReadyToCollect;
    public TextMeshPro unseenEventCounter;
    public TextMeshPro achievementsCounter;
    public TextMeshPro newCardsCounter;
    public MenuAnimController menuAnimController;
	public MenuSprites menuSprites;
    public SpriteRenderer bgSprite;
    public DOTweenAnimation campaignButtonAnim;
    public FirstSessionAnim firstSessionAnim;
    public DOTweenAnimation specialOfferAnim;
	/// <summary>
	/// ActivateNavButtons sets each of these to pressed while a popup or scene transition is active
	/// and back to unpressed when the menu is free again.
	/// </summary>
	public ClickButtonNavigation[] navButtons;
    /// <summary>
    /// Unlike navButtons, these only become pressed on deactivation while the menu is online;
    /// offline they keep their unpressed state. See ActivateNavButtons.
    /// </summary>
    public ClickButtonNavigation[] onlinePlayButtons;
    public ClickButtonNavigation musicButton;
    public ClickButtonNavigation soundFxButton;
    public ClickButtonNavigation notificationsButton;
    public TextMeshPro playerNameText;
    public RankDisplay rankDisplay;
    public SpriteRenderer[] buttonSprites;
    public SpriteRenderer[] buttonFlashSprites;
    public TextMeshPro[] buttonsText;
    public ClickButtonNavigation friendsButton;
    public TextMeshPro offlineLabel;
    public SmirkilTipScript smirkilTip;
    public MainMenuTipLibrary tipLibrary;
    /// <summary>
    /// Duration passed to the open and close animations of the popups handled by OpenPopup and
    /// ClosePopup, and the wait used in ReconnectToPhoton.
    /// </summary>
    public float popupOpenTime;
    public FadingAudioSource bgAudioSource;
    public AudioSource buttonAudioSource;
    public GameObject eventsMenuAnim;

    public TextMeshPro usernameText;
    public TextMeshPro passwordText;
	public TextMeshPro emailText;
    public InputField inputFieldUsername;
	public InputField inputFieldPassword;
	public InputField inputFieldEmail;

    /// <summary>
    /// UpdateHeroMenu shows blockRanked and blockPractice while the highest warlord level is below
    /// minLevelForRanked and minLevelForPractice respectively, and switches the matching button
    /// text to the disabled font.
    /// </summary>
    public GameObject blockRanked;
    public GameObject blockPractice;
    public TextMeshPro rankedButtonText;
    public TextMeshPro practiceButtonText;

    //Button to be hidden until all cards are available
    public GameObject unlockHeroesButton;
	//Button to describe AI battle functionality
    public GameObject toggleAIBattle;
	public ClickButtonNavigation registerButton;
    public ClickButtonNavigation gpgsSignInButton;
	/// <summary>
	/// Its sprite is on while the player is signed in to GPGS; Start, SignInGPGS, ClickGPGSSignIn
	/// and SignOutGPGS keep it in step with each attempt.
	/// </summary>
	public ButtonSpritePicker gpgsSpritePicker;
    public GameObject deleteAccountButton;
    public GameObject unlinkGoogleButton;
    public GameObject unlinkGPGSButton;
	public SpriteRenderer campaignButtonLight;
	public TextMeshPro ratingDescLabel;

	/// <summary>
	/// True while a popup animates or a scene change is under way; most Click handlers return
	/// immediately while it is set. StartBattle and the other scene loaders never clear it, because
	/// the scene is replaced.
	/// </summary>
	private bool animFlag = false;
    /// <summary>
    /// True from OpenPopup until ClosePopup has finished its animation. The first-time tip
    /// coroutines and the quest and tournament notification coroutines poll it to know when the
    /// screen is free, and most click handlers refuse input while it is set.
    /// </summary>
    private bool popupOpen;
    /// <summary>
    /// True only while ShowMenuTips runs a tip sequence; the play, quest, shop and other handlers
    /// refuse clicks during that time so the tips are not covered.
    /// </summary>
    private bool tipsOpen;
    /// <summary>
    /// Set when ShowRegistrationPopup had to ask for a name first; ClickCloseNamePopup then opens
    /// registration if a name is now stored, and clears the flag either way.
    /// </summary>
    private bool waitingToRegisterFlag;

    public List<PhotonPlayer> playerList;
    /// <summary>
    /// Sent with each registration attempt to analytics and then incremented, so the first attempt
    /// on this menu instance reports 0, the second 1, and so on.
    /// </summary>
    private int registrationAttemptsCounter;

    private NetworkCustomManager photonManager;
    private BlockingOverlay _blockingOverlay;
    /// <summary>
    /// The notification currently on screen. Update dequeues the next one only while this is null,
    /// and each ShowNotification coroutine or callback sets it back to null at the end, so queued
    /// notifications appear strictly one after another.
    /// </summary>
    private IngameNotification currentNotification;

    public bool onlineFlag { get; private set; }
    public PlayerDataManager playerData { get; private set; }
    /// <summary>
    /// Null until Awake has found the PlayerDataManager; PlaySound checks for that before choosing
    /// a clip.
    /// </summary>
    public SoundAssetCollection soundCollection
    {
        get
        {
            return playerData != null ? playerData.soundCollection : null;
        }
    }

    /// <summary>
    /// Found by object name on first use and cached in _blockingOverlay. Every restart path that
    /// finds a PlayerDataManager destroys this overlay's GameObject together with it before loading
    /// Intro.
    /// </summary>
    public BlockingOverlay blockingOverlay
    {
        get
        {
            if (_blockingOverlay == null)
            {
                blockingOverlay = GameObject.Find("BlockingOverlay").GetComponent<BlockingOverlay>();
            }
            return _blockingOverlay;
        }
        private set { _blockingOverlay = value; }
    }

	/// <summary>
	/// Runs before Start. Hides the four account management buttons, then requires a
	/// PlayerDataManager object; without one it loads Intro and the rest of Awake is skipped. A
	/// logged-in session older than GameStaticData.maxHoursLoggedIn also restarts from Intro: if
	/// the limit were 12, a login 13 hours ago would restart while one 11 hours ago would not.
	/// </summary>
	private void Awake()
    {
        currentScene = CurrentScene.MainMenu;
        unlockHeroesButton.SetActive(false);
        deleteAccountButton.SetActive(false);
        unlinkGoogleButton.SetActive(false);
        unlinkGPGSButton.SetActive(false);

        GameObject playerDataManager = GameObject.Find("PlayerDataManager");
        if (playerDataManager == null)
        {
            Debug.LogWarning("Can't find PlayerDataManager from GameMenuManager. Loading Intro scene");
            SceneManager.LoadScene("Intro");
            return;
        }

        playerData = playerDataManager.GetComponent<PlayerDataManager>();

        if (playerData.IsLoggedIn)
        {
            // TotalHours is fractional and the test is >=, so a login exactly at the limit already
            // counts as expired.
            double hoursSinceLogin = (DateTime.Now - playerData.loginTime).TotalHours;
            if (hoursSinceLogin >= GameStaticData.maxHoursLoggedIn)
            {
                GameStaticData.firstLaunch = true;
                // Both objects are destroyed before the reload, as on the other paths in this
                // class that leave for Intro with a PlayerDataManager present.
                Destroy(playerData.gameObject);
                Destroy(blockingOverlay.gameObject);
                SceneManager.LoadScene("Intro");
                return;
            }
        }

        // The register button appears pressed once the account is online, and the rating label
        // switches between the registered and unregistered terms; CompletePlayerRegistration
        // repeats both steps right after signing up.
        UpdateRegisterButtons();
        ratingDescLabel.text = playerData.hasOnlineAccount ? ScriptLocalization.Get("MainMenu/Settings/ELORating") :
            ScriptLocalization.Get("MainMenu/Settings/UnregisteredELO");
        // Cleared on each Awake that gets this far; the restart branches in Awake, Start,
        // ClickTryConnect and OnApplicationPause set it back to true before loading Intro.
        GameStaticData.firstLaunch = false;
    }

    // Use this for initialization
    void Start()
	{
        //The localization component of the Google Play button is turned off and on to force the correct text when going back to the scene
        gpgsSignInButton.gameObject.SetActive(false);
        gpgsSignInButton.gameObject.SetActive(true);
        // Reflects whether GPGS is signed in right now, before the automatic sign-in attempt
        // further down.
        gpgsSpritePicker.SetSpriteOn(playerData.IsCurrentlySignedInToGPGS());

        // A challenger left over from an earlier visit would make ReceiveChallenge reject every
        // new challenge, so it is cleared on each load.
        challenger = null;
        Debug.Log("Setting up photonManager from GameMenuManager");
        photonManager = GameObject.Find("NetworkManager").GetComponent<NetworkCustomManager>();
        // photonManager must be set before SwitchToOfflineMode below reads its connection status,
        // and before any challenge, room or reconnect call uses it.
        photonManager.SetMenuManager(this);

        // Puts the scene into a known state: every popup hidden, navigation enabled, hero
        // animations stopped and the tip character hidden. shadeSupreme is first switched to
        // black, then SwitchShade(false, ...) is called on it and on the regular shade.
        ClosePopups();
        SwitchOffAllAnims();
        smirkilTip.gameObject.SetActive(false);
        shadeSupreme.SwitchBlack();
        shadeSupreme.SwitchShade(false, true, 1);
        shade.SwitchShade(false, false);

        Debug.Log("Calling UpdateHeroMenu");
        // Applies the current hero's art, button sprites, fonts, music and the ranked and practice
        // level locks before anything else is shown.
        UpdateHeroMenu(playerData.currentHero.cardScript);

        // The message delegate clears login details and restarts from Intro, and the return skips
        // all setup below, including the Photon connection, counters and tips.
        if (!playerData.IsLoggedIn && !playerData.mainMenuTipSeenFlag)
        {
            //This is the first session of an user who hasn't linked an account or played a match 
            Debug.LogWarning("Player doesn't have an online account in yet!");
            StartCoroutine(messagePopup.OpenPopup(0.3f));
            messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/Notification/OnlineRequired"), delegate (bool ok)
            {
                //Restart from intro scene. For simplicity in the code flows, we erase the data and restart everything
                GameStaticData.ClearLoginDetails();
                GameStaticData.firstLaunch = true;
                Destroy(playerData.gameObject);
                Destroy (blockingOverlay.gameObject);
                SceneManager.LoadScene("Intro");
            });
            return;
        }

        // The same NetworkManager object as photonManager, looked up again; a null result only
        // skips the connection call.
        NetworkCustomManager netManager = GameObject.Find("NetworkManager").GetComponent<NetworkCustomManager>();

        //Mine popped earlier and a mine is ready to collect
        mineReadyToCollect.SetActive (playerData.AnyMineReadyToCollect());
        // Only logged-in players connect to Photon, poll friend requests (first after 0.5 seconds,
        // then every 30) and run MenuLoadRoutine. Players who are not logged in reach this point
        // only once mainMenuTipSeenFlag is set.
        if (playerData.IsLoggedIn)
        {
            if (netManager != null)
            {
                netManager.StartConnection(playerData.playFabId, playerData.gameVersion);
            }

            InvokeRepeating("CheckForFriendRequests", 0.5f, 30f);
            StartCoroutine(MenuLoadRoutine());
        }

        // Done once per session: GPGS activation, the automatic GPGS sign-in and queuing of
        // pending news and balance changes. On later loads only UpdateGemsCounter runs, which
        // animates any gem change made while away from the menu.
        if (isFirstMenuLoad)
        {
		    //If the player signed out of google play length (from the pause menu) and came back to the menu, we don't sign
		    //in to google play (because this will open the login form in Android), but we detect the google play logout count
		    //in the player's profile info and show the sign in button in red
		    if (googleInitialized == false)
		    {
			    playerData.ActivateGPGS();
			    googleInitialized = true;
		    }

            // Skipped once the player has signed out explicitly, since SignOutGPGS sets this flag;
            // passing showErrors false keeps a failed automatic sign-in from opening a message.
            if (!playerData.signedOutOfGooglePlayFlag)
            {
                SignInGPGS(false);
            }
            
            Debug.Log("Check pending news items");
            // Each news piece and balance change is wrapped in an IngameNotification and handed to
            // playerData.AddIngameNotification; Update shows whatever waits in
            // playerData.notificationQueue one at a time. A null list is only logged.
            List<NewsPieceData> pendingNews = playerData.GetPendingNews();
            if (pendingNews == null) {
                Debug.LogWarning("pendingNews = null");
            } else {
                for (int i = 0; i < pendingNews.Count; i++)
                {
                    playerData.AddIngameNotification(new IngameNotification(IngameNotification.EType.NewsPiece, pendingNews[i], 0));
                }
            }

            Debug.Log("Check pending balance changes");
            List<BalanceNewsData> pendingBalanceChanges = playerData.GetPendingBalanceNews();
            if (pendingBalanceChanges == null)
            {
                Debug.LogWarning("pendingBalanceChanges = null");
            } else {
                for (int i = 0; i < pendingBalanceChanges.Count; i++)
                {
                    playerData.AddIngameNotification(new IngameNotification(IngameNotification.EType.BalanceChanges, pendingBalanceChanges[i], 0));
                }
            }

            Debug.Log("Finished checking balance changes");
        }
        else
        {
            UpdateGemsCounter();
        }

        // Offline means Photon reports disconnected at this moment; SwitchToOfflineMode also
        // refreshes the gem counter visibility and stops the overlay spinner.
        SwitchToOfflineMode(photonManager.GetConnectionStatus() == ConnectionStatus.disconnected);

        UpdateAllMenuCounters();
        ActivateNavButtons (true);

        // Returning from a dungeon match reopens the events popup instantly instead of playing the
        // hero animation; the flag is cleared first so the next load behaves normally. popupOpen
        // is set by hand because OpenPopup is bypassed.
        if (reloadDungeonsAfterMatch && !currentlyOffline)
        {
            Debug.Log("Reloading DungeonsAfterMatch");
            reloadDungeonsAfterMatch = false;
            popupOpen = true;
            eventsPopup.OpenPopupWithoutAnim();
            eventsMenuAnim.gameObject.SetActive (true);
            // Layer 20 is used whenever a popup that shows gems is open; the close handlers and
            // ClosePopups set it back to 0.
            gemCounter.SetLayer(20);
            eventsPopup.RefreshDungeonMenu();
        }
        else
        {
            // Plays the hero menu animation for the current army; FinishedChangingHero and
            // ClickCloseEventsPopup restart it the same way.
            menuAnimController.StartMenuAnim(playerData.currentHero.cardScript.cardArmy);
        }

        playerNameText.text = playerData.playerName;
	    rankDisplay.SetupRankDisplay(playerData.GetPlayerRankText(), playerData.GetPlayerRankSprite());
        playerList = new List<PhotonPlayer>();
        UpdateMenu();
        // Cleared only after all first-load work above; MenuLoadRoutine's first step already ran
        // with it true, but its later steps run after this point and read false.
        isFirstMenuLoad = false;

        // First visit: name popup, then the first-time tips (which wait for the name popup and end
        // with the first-session animation), then the flag is stored, uploaded, and the
        // introductory offer started. Players past the tips whose highest warlord level is below 2
        // get the first-session animation right away.
        if (!playerData.mainMenuTipSeenFlag)
        {
			ShowNamePopup();
            StartCoroutine(ShowMenuTips(tipLibrary.mainMenuFirstTimeTips, true));
            playerData.mainMenuTipSeenFlag = true;
            playerData.UploadOnlineTipsStatus(false);
            Debug.LogWarning("Start intro offer");
            playerData.shopDatabase.OnStartOffer("Introductory bundle", false);
        } else if (playerData.GetHighestWarlordLevel() < 2) {
            ShowFirstSessionAnim();
        }

        // At most one first-time sequence starts per load: the change-warlord tips when they are
        // unseen and more than one hero is owned, else the mine tips if the first mine was just
        // unlocked. Both wait until no popup is open.
        if (!playerData.changeWarlordTipSeenFlag && playerData.ownedHeroCollection.Count > 1) {
            StartCoroutine(ShowChangeWarlordsFirstTime());
        } else if (playerData.firstMineUnlocked) {
            StartCoroutine(ShowMinesFirstTime());
        }

        UpdateSpecialOffer();

        // Persists the flags changed above, such as mainMenuTipSeenFlag.
        playerData.SavePlayerData();
    }

    /// <summary>
    /// The button text is forced visible, and pressedState marks the button as already used once an
    /// online account exists.
    /// </summary>
    private void UpdateRegisterButtons()
    {
        registerButton.buttonText.gameObject.SetActive(true);

        registerButton.pressedState = playerData.hasOnlineAccount;
    }

    /// <summary>
    /// Three server refreshes spaced 0.3 seconds apart: quests, season, finished tournaments. The
    /// quest step runs synchronously inside Start before Start clears isFirstMenuLoad, so quest
    /// progress is not displayed on the first load; the season step runs after Start has returned
    /// and passes the flag as it is then.
    /// </summary>
    private IEnumerator MenuLoadRoutine()
    {
        UpdateQuests(!isFirstMenuLoad);

        yield return new WaitForSeconds(0.3f);
        if (this.gameObject == null)
        {
            yield break;
        }

        playerData.RefreshSeason(isFirstMenuLoad);

        yield return new WaitForSeconds(0.3f);
        if (this.gameObject == null)
        {
            yield break;
        }

        // Only the first pending reward is queued, and only if the result popup exists; the
        // notification is shown later by Update through ShowNotificationTournamentReward.
        playerData.RefreshTournamentFinished(
            delegate ()
            {
                if (playerData.hasPendingTournamentRewards && tournamentResultPopup != null)
                {
                    playerData.AddIngameNotification(new IngameNotification(IngameNotification.EType.TournamentReward, playerData.pendingTournamentRewards[0], 0));
                }
            }
            );
    }

    /// <summary>
    /// The badge counts events that are unseen, unlocked by the highest warlord level and have an
    /// empty EpicForID. It stays hidden at warlord level 1 even with events waiting: level 1 with 2
    /// such events shows nothing, level 3 with 2 shows 2.
    /// </summary>
    public void UpdateUnseenEvents()
    {
        int warlordLevel = playerData.GetHighestWarlordLevel();
        int unseenEvents = playerData.availableEventsList.FindAll(
            x => !x.eventPlayerData.AlreadySeenFlag && warlordLevel >= x.eventMainData.MinWarlordLevel &&
            String.IsNullOrEmpty(x.eventMainData.EpicForID)).Count;

        unseenEventCounter.text = unseenEvents.ToString();
        unseenEventCounter.gameObject.SetActive(unseenEvents > 0 && warlordLevel > 1);
    }

    /// <summary>
    /// Invoked by name from Start every 30 seconds; for a logged-in player the callback refreshes
    /// friend responses and the friends badge.
    /// </summary>
    private void CheckForFriendRequests()
    {
        if (playerData.IsLoggedIn)
        {
            playerData.RefreshFriendRequests(delegate () {
                playerData.UpdateFriendsResponses();
                UpdateFriendButtonCounter();
            });
        }
    }

    public void UpdateFriendButtonCounter()
    {
        // Friend requests and referral gifts share one badge: 2 requests and 1 gift show 3, while
        // a total of 0 clears the text.
        int pendingFriends = playerData.pendingFriendRequests.Count + playerData.pendingReferralGifts.Count;
        if (friendsButton != null)
        {
            friendsButton.buttonText.text = (pendingFriends > 0) ? pendingFriends.ToString() : String.Empty;
        }
    }

    /// <summary>
    /// The offer button shows only for an active offer with more than 3 minutes left: 4 minutes
    /// shows it, 3 hides it. DOPlay runs in both cases.
    /// </summary>
    private void UpdateSpecialOffer()
    {
        playerData.shopDatabase.UpdateSpecialOffer();
        SpecialOffer offer = playerData.shopDatabase.GetActiveSpecialOffer();

        bool available = offer != null && offer.active && offer.minutesLeft > 3;
        specialOfferAnim.gameObject.SetActive(available);
        specialOfferAnim.DOPlay();
    }

    /// <summary>
    /// Each time the app regains focus the system navigation UI is hidden again.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if(focusStatus)
        {
            DisableSystemUI.DisableNavUI();
        }
    }

    /// <summary>
    /// Players who are not logged in get no quest refresh. The callback updates the badge first,
    /// then hands the quest list to DisplayQuestUpdate unless the list is null or this menu has
    /// been destroyed while the request was pending.
    /// </summary>
    public void UpdateQuests(bool showProgress = true)
    {
        if (!playerData.IsLoggedIn)
        {
            return;
        }

        playerData.UpdateQuests(delegate (List<QuestProgress> quests)
        {
            UpdateUnseenQuestsCounter();
            if (quests != null && this != null)
            {
                DisplayQuestUpdate(quests, showProgress);
            }
        });
    }

    public void PlayTabSound()
    {
        PlaySound(MenuSounds.ClickTab);
    }

    /// <summary>
    /// Maps each MenuSounds value to a clip in the player's sound collection and plays it once on
    /// buttonAudioSource at the asset's volume. Nothing plays when sound fx are off, when the
    /// collection or source is missing, for a value with no case (logged as an error) or when the
    /// mapped asset is null.
    /// </summary>
    public void PlaySound(MenuSounds menuSound)
    {
        if (!GameStaticData.soundFxOn)
        {
            return;
        }

        if (soundCollection == null || buttonAudioSource == null)
        {
            //Should only happen when running the game in Unity
            return;
        }

        SoundAsset soundAsset = soundCollection.clickEmptyGround;
        switch (menuSound)
        {
            case MenuSounds.GemCounter:
                soundAsset = soundCollection.increasingGems;
                break;

            case MenuSounds.EventStart:
                soundAsset = soundCollection.eventStartNew;
                break;

            case MenuSounds.EventStageWon:
                soundAsset = soundCollection.eventStageWon;
                break;

            case MenuSounds.EventStageLost:
                soundAsset = soundCollection.eventStageLost;
                break;

            case MenuSounds.RevealEventPrize:
                soundAsset = soundCollection.eventRevealPrize;
                break;

            case MenuSounds.RevealEventGoldenPrize:
                soundAsset = soundCollection.eventRevealGoldenPrize;
                break;

            case MenuSounds.EventFailed:
                soundAsset = soundCollection.eventFailed;
                break;

            case MenuSounds.PayEventEntrance:
                soundAsset = soundCollection.eventPayEntrance;
                break;

            case MenuSounds.SelectItem:
                soundAsset = soundCollection.selectItem;
                break;

            case MenuSounds.CampaignMenuBg:
                soundAsset = soundCollection.campaignMenuBg;
                break;

            case MenuSounds.StartMine:
                soundAsset = soundCollection.mineStart;
                break;

            case MenuSounds.CollectMine:
                soundAsset = soundCollection.mineCollect;
                break;

            case MenuSounds.ExitScene:
                soundAsset = soundCollection.exitMenuScene;
                break;

            case MenuSounds.NormalButton:
                soundAsset = soundCollection.normalButton;
                break;

            case MenuSounds.RevealCardRare:
                soundAsset = soundCollection.cardRevealRare;
                break;

            case MenuSounds.RevealCardLegend:
                soundAsset = soundCollection.cardRevealLegend;
                break;

            case MenuSounds.RevealCardMyth:
                soundAsset = soundCollection.cardRevealMyth;
                break;
            case MenuSounds.ClickTab:
                soundAsset = soundCollection.smallButton;
                break;
            case MenuSounds.EnemyBeaten:
                soundAsset = soundCollection.unitDamage;
                break;

            default:
                Debug.LogError("menuSound not found " + menuSound);
                return;
        }

        if (soundAsset != null)
        {
            buttonAudioSource.PlayOneShot(soundAsset.clip, soundAsset.volume);
        }
        else
        {
            Debug.Log("Can't find sound file for menuSound " + menuSound);
        }
    }

    /// <summary>
    /// Waits 0.3 seconds, then for the blocking overlay to stop spinning and for the name popup to
    /// close, polling every 0.5 seconds. One counter spans both loops and warns on every tenth
    /// poll, so after 6 polls on the spinner the first name-popup warning comes on its fourth poll
    /// there.
    /// </summary>
    private IEnumerator ShowMenuTips(TutorialTip[] tips, bool showFirstSessionAnim = false)
    {
        yield return new WaitForSeconds(0.3f);
        int counter = 0;
        while (blockingOverlay.isSpinning)
        {
            yield return new WaitForSeconds(0.5f);
            counter++;
            if (counter % 10 == 0)
            {
                Debug.LogWarning("Waiting for blockingOverlay to finish before ShowMenuTips");
            }
        }
        while (chooseNamePopup.isActiveAndEnabled)
        {
            yield return new WaitForSeconds(0.5f);
            counter++;
            if (counter % 10 == 0)
            {
                Debug.LogWarning("Waiting for chooseNamePopup to finish before ShowMenuTips");
            }
        }

        // tipsOpen blocks most click handlers while the sequence runs, and is cleared only when
        // the tip sequence coroutine completes.
        tipsOpen = true;
        yield return StartCoroutine (smirkilTip.ShowTipSequence (tips));
        tipsOpen = false;

        if (showFirstSessionAnim)
        {
            ShowFirstSessionAnim();
        }
    }

    /// <summary>
    /// Activates the first-session animation, dressed for the current hero's army with the menu
    /// sprites.
    /// </summary>
    private void ShowFirstSessionAnim()
    {
        Debug.Log("ShowFirstSessionAnim");
        firstSessionAnim.gameObject.SetActive(true);
        firstSessionAnim.SetupArmy(playerData.currentHero.cardScript.cardArmy, menuSprites);
    }

    /// <summary>
    /// Challenge protocol between two clients: this side records the target, sends it
    /// ReceiveChallenge and opens the challenge popup as challenger. If the target accepts, its
    /// ClickAcceptChallenge triggers ChallengeAccepted here, which names the room, sends
    /// AckChallenge back and starts a Casual battle; the target starts the same battle on
    /// AckChallenge. Either side withdrawing sends ChallengeWithdrawn.
    /// </summary>
    public void ChallengeFriend(PhotonPlayer challengedPlayer)
    {
        playerData.GameAnalytics.SendDirectChallengeAttempt(playerData.playerName, challengedPlayer.name);

        challenger = challengedPlayer;
        Debug.Log("Challenging " + challengedPlayer.name + ", id " + challengedPlayer.ID);
        photonView.RPC("ReceiveChallenge", challengedPlayer, playerData.playerName);
        StartCoroutine(OpenChallengePopup(true, playerData.playerName));
    }

    /// <summary>
    /// Runs on the challenged client. If a different player, compared by name, is already in
    /// negotiation, the newcomer gets ChallengeWithdrawn and nothing changes here; a repeat from
    /// the same player is handled as a fresh challenge.
    /// </summary>
    [PunRPC]
    private void ReceiveChallenge(String challengerName, PhotonMessageInfo mi)
    {
        Debug.Log("Received challenge from " + mi.sender.name + ", id " + mi.sender.ID);

        if (challenger != null && challenger.name != mi.sender.name)
        {
            Debug.Log("Currently negotiating challenge with different player " + challenger.name);
            photonView.RPC("ChallengeWithdrawn", mi.sender);
            return;
        }

        challenger = mi.sender;
        Debug.Log("GameMenuManager.challenger set to " + challenger.name);
        StartCoroutine(OpenChallengePopup(false, challengerName));
    }

    /// <summary>
    /// Tells the challenger to proceed; challenger stays set because the ChallengeAccepted and
    /// AckChallenge exchange still targets that player.
    /// </summary>
    public void ClickAcceptChallenge()
    {
        photonView.RPC("ChallengeAccepted", challenger);
        challengePopup.StopCountdown();
        StartCoroutine(ClosePopup(challengePopup));
    }

    /// <summary>
    /// Rejecting and cancelling both send ChallengeWithdrawn, so the other client stops its
    /// countdown, clears its own challenger and closes its popup.
    /// </summary>
    public void ClickRejectChallenge()
    {
        photonView.RPC("ChallengeWithdrawn", challenger);
        challengePopup.StopCountdown();
        challenger = null;
        StartCoroutine(ClosePopup(challengePopup));
    }

    /// <summary>
    /// Cancelling also rejoins this player's personal room behind the spinner, which stops when
    /// JoinPersonalRoom calls back.
    /// </summary>
    public void ClickCancelChallenge()
    {
        photonView.RPC("ChallengeWithdrawn", challenger);
        challengePopup.StopCountdown();
        challenger = null;
        StartCoroutine(ClosePopup(challengePopup));
        blockingOverlay.StartSpinning(true, true, true);
        StartCoroutine(photonManager.JoinPersonalRoom(delegate ()
        {
            blockingOverlay.StopSpinning();
        }));
    }

    /// <summary>
    /// Closes settings with a close time of 0 and opens the message popup after OpenDelayedPopup's
    /// 0.2 second wait, with the prize sound flag set.
    /// </summary>
    public void ClickTestPrizePopup()
    {
        StartCoroutine(ClosePopup(settingsPopup, 0));
        StartCoroutine(OpenDelayedPopup(messagePopup, true));
        messagePopup.ShowMessage("This is a test of the prize popup sound", delegate (bool ok) {
            StartCoroutine(ClosePopup(messagePopup));
        }); 
    }

    public void ClickUnlinkGoogle()
    {
        playerData.UnlinkGoogleAccount();
    }

    public void ClickUnlinkGPGS()
    {
        playerData.UnlinkGPGS();
    }

    /// <summary>
    /// Runs on the client that sent the challenge, once the challenged player accepts.
    /// </summary>
    [PunRPC]
    private void ChallengeAccepted(PhotonMessageInfo mi)
    {
		Debug.Log("Challenge accepted by " + mi.sender.name + ", id " + mi.sender.ID);
        challengePopup.StopCountdown();
		StartCoroutine(ClosePopup(challengePopup));
		challenger = mi.sender;
		// The room name joins this player's name, the accepter's name and a random non-negative
		// int: names Red and Blue with 42 give Red Blue42 without the space, that is RedBlue42.
		challengeRoomName = playerData.playerName.ToString() + mi.sender.name.ToString() + UnityEngine.Random.Range(0, Int32.MaxValue).ToString();
		photonView.RPC("AckChallenge", challenger, challengeRoomName);
		playMode = PlayModes.Casual;
		StartCoroutine(StartBattle());
	}

	/// <summary>
	/// Runs on the challenged player with the room name chosen by the other client; from here both
	/// clients start the same Casual battle.
	/// </summary>
	[PunRPC]
	private void AckChallenge(String roomName, PhotonMessageInfo mi)
    {
		Debug.Log("Ack Challenge by " + mi.sender.name + ", id " + mi.sender.ID);
		challenger = mi.sender;
		Debug.Log("GameMenuManager.challenger set to " + challenger.name);
        playMode = PlayModes.Casual;
        challengeRoomName = roomName;
		StartCoroutine(StartBattle());
	}

	/// <summary>
	/// Either side may receive this; it stops the countdown, clears challenger and closes the
	/// challenge popup.
	/// </summary>
	[PunRPC]
	private void ChallengeWithdrawn(PhotonMessageInfo mi)
    {
		Debug.Log("Challenge Withdrawn");
        challengePopup.StopCountdown();
		challenger = null;
		StartCoroutine(ClosePopup(challengePopup));
	}

	/// <summary>
	/// Stores the state in the static currentlyOffline, refreshes gem counter visibility through
	/// UpdateMenu and stops any spinner left running by a reconnect.
	/// </summary>
	public void SwitchToOfflineMode (bool offline)
    {
		Debug.Log("SwitchToOfflineMode = " + offline);
		currentlyOffline = offline;
		UpdateMenu();
        blockingOverlay.StopSpinning();
    }

    /// <summary>
    /// Online, logged in, and either guests allowed or not a guest. Online and logged in as a guest
    /// gives true by default and false with allowGuest set to false.
    /// </summary>
    public bool IsCurrentlyOnlineAndRegistered(bool allowGuest = true)
    {
        return !currentlyOffline && playerData.IsLoggedIn && (allowGuest || !playerData.isGuestAccount);
    }

	/// <summary>
	/// Switching hero means switching to the custom deck whose hero is the new hero's card; if no
	/// such deck exists nothing changes, and choosing the current hero is ignored. The menu is
	/// restyled from the chosen deck's hero.
	/// </summary>
	public void ChangeHero(OwnedHero newHero)
	{
		Debug.Log ("ChangeHero to " + newHero.cardScript.cardArmy);
        if (playerData.currentHero == newHero)
        {
            Debug.LogWarning ("ChangeHero to current hero; ignore");
            return;
        }

		CardDeck deckForNewHero = playerData.customDecks.Find (x => x.deckHero == newHero.cardScript);
		if (deckForNewHero != null)
		{
			Debug.Log ("Deck found for " + newHero.cardScript.cardArmy);
            playerData.currentPlayerDeck = deckForNewHero;
            playerData.SavePlayerData();
            UpdateHeroMenu (playerData.currentPlayerDeck.deckHero);
		}
		else
		{
			Debug.Log ("Deck not found for " + newHero.cardScript.cardArmy);
		}
	}

	/// <summary>
	/// Restores the menu after the choose-hero screen: full hero art back, hero animation for the
	/// now-current army, navigation enabled and popupOpen cleared.
	/// </summary>
	public void FinishedChangingHero()
	{
		Debug.Log ("FinishedChangingHero. currentHero = " + playerData.currentHero.cardScript.cardArmy);
		popupOpen = false;
		fullHero.gameObject.SetActive (true);
		chooseHeroManager.gameObject.SetActive (false);
		menuAnimController.StartMenuAnim (playerData.currentHero.cardScript.cardArmy);
		ActivateNavButtons (true);
	}

	/// <summary>
	/// Counterpart of OpenHeroSkills: shows the hero art again, hides the skills screen and
	/// re-enables navigation.
	/// </summary>
	public void CloseSkills()
	{
		Debug.Log ("Running CloseSkills");
		fullHero.gameObject.SetActive (true);
		popupOpen = false;
		heroSkillsManager.gameObject.SetActive (false);
		ActivateNavButtons (true);	
	}

    /// <summary>
    /// Only Android and iPhone count as mobile; the editor and desktop builds use the desktop
    /// settings.
    /// </summary>
    public bool IsMobilePlatform()
    {
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return true;
        }
        return false;
    }

    public VarsDevice DeviceVariables()
    {
        return (IsMobilePlatform()) ? mobileVariables : desktopVariables;
    }

	/// <summary>
	/// Neutral cards fit every army; any other card only fits its own army.
	/// </summary>
	public bool IsCardPlayableByArmy(RawCardScript card, CardArmy army)
	{
		if (card.cardArmy == CardArmy.Neutral || card.cardArmy == army)
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// The spinner blocks input until the server answers. On failure only an error is logged; on
    /// success the achievement row, gem counter and achievements badge are refreshed.
    /// </summary>
    public void ClaimAchievement(AchievementProgress achievementProgress)
    {
        blockingOverlay.StartSpinning(true, true);

        playerData.ClaimAchievement(achievementProgress, delegate(bool result, AchievementProgress updatedAchievement)
        {
            blockingOverlay.StopSpinning();
            if (!result)
            {
                Debug.LogError("Failed to ClaimAchievement " + achievementProgress.achievement + " for user " + playerData.playerName);
                return;
            }
            achievementsPopup.UpdateAchievement(updatedAchievement);
            UpdateGemsCounter();
            UpdateAchievementsCounter();
        });
    }

    /// <summary>
    /// Campaign jumps to the campaign in the events popup. Register uses the achievement's current
    /// rank: 0 opens registration for guests only, 1 opens the store rating page, 2 opens the
    /// forum; other ranks do nothing. Any other achievement only logs an error.
    /// </summary>
    public void GoToAchievement(AchievementProgress achievementProgress)
    {
        switch (achievementProgress.achievement)
        {
            case AvailableAchievements.Campaign:
                StartCoroutine(AchievementsToCampaign());
                break;

            case AvailableAchievements.Register:
                switch (achievementProgress.currentRank)
                {
                    case 0:
                        if (playerData.isGuestAccount)
                        {
                            StartCoroutine(AchievementsToRegister());
                        }
                        else
                        {
                            Debug.LogError("Trying to GoToAchievement " + achievementProgress.achievement + " on rank " + achievementProgress.currentRank
                                + ", but !isGuestAccount");
                        }
                        break;
                    case 1:
                        StartCoroutine(AchievementsToRateGame());
                        break;
                    case 2:
                        Debug.Log("Opening external link to forum");
                        Application.OpenURL(playerData.forumUrl);
                        break;
                }
                break;
            default:
                Debug.LogError("Failed GoToAchievementLink " + achievementProgress.achievement + ", rank " + achievementProgress.currentRank);
                break;
        }
    }

    /// <summary>
    /// Polls every 0.2 seconds until the achievements popup is inactive before switching to the
    /// campaign event and calling ClickDungeons, which returns early while animFlag or popupOpen is
    /// set.
    /// </summary>
    private IEnumerator AchievementsToCampaign()
    {
        ClickCloseAchievementsPopup();
        while (achievementsPopup.isActiveAndEnabled)
        {
            yield return new WaitForSeconds(0.2f);
        }

        playerData.ChangeCurrentEventToCampaign();
        ClickDungeons();
    }

    /// <summary>
    /// Same wait as AchievementsToCampaign, then opens registration, or the name popup first if no
    /// online name is stored.
    /// </summary>
    private IEnumerator AchievementsToRegister()
    {
        ClickCloseAchievementsPopup();
        while (achievementsPopup.isActiveAndEnabled)
        {
            yield return new WaitForSeconds(0.2f);
        }

        ShowRegistrationPopup();
    }

    /// <summary>
    /// The rated flag is set and uploaded before the popup closes and the badge is refreshed; the
    /// store page opens only if a rating URL is configured.
    /// </summary>
    private IEnumerator AchievementsToRateGame()
    {
        playerData.ratedGameFlag = true;
        playerData.UploadOnlineTipsStatus(false);

        ClickCloseAchievementsPopup();
        while (achievementsPopup.isActiveAndEnabled)
        {
            yield return new WaitForSeconds(0.2f);
        }

        UpdateAchievementsCounter();
        Debug.Log("Opening external link to Rate game");
        if (!String.IsNullOrEmpty(playerData.storeRateUrl))
        {
            Application.OpenURL(playerData.storeRateUrl);
        }
        else
        {
            Debug.LogError("Can't find storeRateUrl");
        }
    }

	/// <summary>
	/// Offline or unregistered players get OpenOfflinePopup; if its callback reports success the
	/// click is retried, which re-checks both conditions. playMode is left as it is.
	/// </summary>
	public void ClickPlay()
	{
		if (animFlag)
		{
			return;
		}
        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate(bool success)
            {
                if (success)
                {
                    ClickPlay();
                }
            }));
            return;
        }
	    StartCoroutine(StartBattle());
	}

    /// <summary>
    /// Refused while animating, showing tips or with a popup open. Below minLevelForRanked a
    /// message explains the lock instead of starting a match.
    /// </summary>
    public void ClickPlayRanked()
    {
        if (animFlag || tipsOpen || popupOpen)
        {
            return;
        }

        if (playerData.GetHighestWarlordLevel() < GameStaticData.minLevelForRanked)
        {
            StartCoroutine(messagePopup.OpenPopup(0.3f));
            messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/Notification/RankedBlocked"),
                delegate (bool ok)
                {
                    StartCoroutine(messagePopup.ClosePopup(0.3f));
                });

            return;
        }

        playMode = PlayModes.Ranked;
        StartRankedBattle();
    }

	/// <summary>
	/// Tournament and closed deck play go through the same registration and connection checks as
	/// ranked, via StartRankedBattle.
	/// </summary>
	public void ClickPlayTournament()
	{
		if (animFlag || tipsOpen)
		{
			return;
		}
		playMode = PlayModes.Tournament;
		StartRankedBattle();
	}

    public void ClickPlayClosedDeck()
    {
        if (animFlag || tipsOpen)
        {
            return;
        }
	    playMode = PlayModes.ClosedDeck;
	    StartRankedBattle();
    }

    /// <summary>
    /// Unlike ClickSelectClosedDeck, this keeps the current playMode and disables navigation before
    /// the fade starts.
    /// </summary>
    public void ClickReviewDeck()
    {
        if (animFlag || tipsOpen)
        {
            return;
        }
        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate(bool success)
            {
                if (success)
                {
                    ClickReviewDeck();
                }
            }));
            return;
        }
        animFlag = true;
        ActivateNavButtons (false);
        StartCoroutine(StartSelectClosedDeck());
        if (playerData.IsLoggedIn)
        {
            photonManager.LeaveCurrentRoom();
        }
    }

    public void ClickSelectClosedDeck()
    {
        if (animFlag || tipsOpen)
        {
            return;
        }
        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate(bool success)
                {
                    if (success)
                    {
                        ClickSelectClosedDeck();
                    }
                }));
            return;
        }
        playMode = PlayModes.ClosedDeck;
        StartCoroutine(StartSelectClosedDeck());
        if (playerData.IsLoggedIn)
        {
            photonManager.LeaveCurrentRoom();
        }
    }

    /// <summary>
    /// Fades out: exit sound, music fade over the shade's switch time when music is on, black
    /// shade, animations off and the Photon room left; after defaultTimeToSwitch seconds
    /// ClosedDeckMenu loads. animFlag stays set because the scene is replaced.
    /// </summary>
    private IEnumerator StartSelectClosedDeck()
    {
        animFlag = true;

        Debug.Log("StartSelectClosedDeck");
        PlaySound(MenuSounds.ExitScene);
        if (GameStaticData.musicOn)
        {
            bgAudioSource.FadeOut(shade.defaultTimeToSwitch);
        }
        shade.SwitchBlackAnim();
        SwitchOffAllAnims();
        if (playerData.IsLoggedIn)
        {
            photonManager.LeaveCurrentRoom();
        }
        yield return new WaitForSeconds(shade.defaultTimeToSwitch);
        SceneManager.LoadScene("ClosedDeckMenu");
        yield break;
    }

    /// <summary>
    /// When the current tier is 5 guests may play; at any other tier IsCurrentlyOnlineAndRegistered
    /// rejects guests and requireRegistration sends them to registration. A guest at tier 3 sees
    /// the registration popup; an online guest at tier 5 goes straight to battle.
    /// </summary>
    private void StartRankedBattle()
    {
        bool isLowestLeague = playerData.GetCurrentTier() == 5;
        if (!IsCurrentlyOnlineAndRegistered(isLowestLeague))
        {
            StartCoroutine(OpenOfflinePopup(delegate (bool success)
            {
                if (success)
                {
                    StartRankedBattle();
                }
            }, !isLowestLeague));
            return;
        }
        StartCoroutine(StartBattle());
    }

	/// <summary>
	/// Same gate as ranked but with minLevelForPractice; online state is not checked before the
	/// battle starts.
	/// </summary>
	public void ClickPlayPractice()
	{
        if (animFlag || tipsOpen || popupOpen)
        {
            return;
        }

        if (playerData.GetHighestWarlordLevel() < GameStaticData.minLevelForPractice)
        {
            StartCoroutine(messagePopup.OpenPopup(0.3f));
            messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/Notification/PracticeBlocked"),delegate (bool ok) {
                StartCoroutine(messagePopup.ClosePopup(0.3f));
                });

            return;
        }

        playMode = PlayModes.Practice;
        StartCoroutine(StartBattle());
    }

    /// <summary>
    /// Shared fade into the Battle scene for every mode; playMode and the challenge statics must
    /// already be set when this runs.
    /// </summary>
    private IEnumerator StartBattle()
    {
        animFlag = true;
        Debug.Log("Starting battle in mode " + playMode);

        PlaySound(MenuSounds.ExitScene);
        if (GameStaticData.musicOn)
        {
            bgAudioSource.FadeOut(shade.defaultTimeToSwitch);
        }
        shade.SwitchBlackAnim();
        SwitchOffAllAnims();
        if (playerData.IsLoggedIn)
        {
            photonManager.LeaveCurrentRoom();
        }
        yield return new WaitForSeconds(shade.defaultTimeToSwitch);
        SceneManager.LoadScene("Battle");
        yield break;
    }

    /// <summary>
    /// The cards screen needs no connection, only the animation, popup and tip guards; navigation
    /// is disabled before the fade.
    /// </summary>
    public void ClickCards()
    {
		if (animFlag || popupOpen || tipsOpen)
		{
			return;
		}

        animFlag = true;
        ActivateNavButtons (false);
        StartCoroutine(OpenCardsMenu());
        PlaySound(MenuSounds.ExitScene);
        if (playerData.IsLoggedIn)
        {
            photonManager.LeaveCurrentRoom();
        }
    }

    /// <summary>
    /// Music fades over the same time as the shade, so both finish as CardsMenu loads.
    /// </summary>
    private IEnumerator OpenCardsMenu()
    {
        shade.SwitchBlackAnim();
        if (GameStaticData.musicOn)
        {
            bgAudioSource.FadeOut(shade.defaultTimeToSwitch);
        }

        Debug.Log("Starting anim SwitchBlackAnim from GameMenuManager");
        yield return new WaitForSeconds(shade.defaultTimeToSwitch);
        Debug.Log("Finished anim SwitchBlackAnim from GameMenuManager, calling SceneManager.LoadScene CardsMenu");
        SceneManager.LoadScene("CardsMenu");
    }

    /// <summary>
    /// The shop requires being online and logged in; a successful reconnect retries the click.
    /// </summary>
    public void ClickShop()
    {
        if (animFlag || popupOpen || tipsOpen)
        {
            return;
        }

        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate(bool success)
            {
                if (success)
                {
                    ClickShop();
                }
            }));
            return; 
	    }

        animFlag = true;
        ActivateNavButtons(false);
        StartCoroutine(OpenStoreMenu());
        PlaySound(MenuSounds.ExitScene);

        if (playerData.IsLoggedIn)
        {
            photonManager.LeaveCurrentRoom();
        }
    }

    /// <summary>
    /// Same transition as OpenCardsMenu but the music is not faded.
    /// </summary>
    private IEnumerator OpenStoreMenu()
    {
        shade.SwitchBlackAnim();

        Debug.Log("Starting anim SwitchBlackAnim from GameMenuManager");
        yield return new WaitForSeconds(shade.defaultTimeToSwitch);
        Debug.Log("Finished anim SwitchBlackAnim from GameMenuManager, calling SceneManager.LoadScene ShopMenu");
        SceneManager.LoadScene("ShopMenu");
    }

    /// <summary>
    /// Button labels are refreshed first so the popup opens showing the current music, sound and
    /// notification settings.
    /// </summary>
    public void ClickSettings()
    {
		if (animFlag || popupOpen || tipsOpen)
		{
			return;
		}

        UpdateSoundButtonText();
        UpdateNotificationsButtonText();
        StartCoroutine(OpenPopup(settingsPopup));
    }

    public void ClickFriends()
    {
        if (animFlag || popupOpen || tipsOpen)
        {
            return;
        }
        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate (bool success)
            {
                if (success)
                {
                    ClickFriends();
                }
            }));
            return;
        }

        StartCoroutine(OpenFriendsPopup());
    }

    /// <summary>
    /// The gem counter moves to layer 20 before the popup opens, matching the quest and events
    /// popups.
    /// </summary>
    public void ClickAchievements()
    {
        if (animFlag || popupOpen || tipsOpen)
        {
            return;
        }
        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate (bool success)
            {
                if (success)
                {
                    ClickAchievements();
                }
            }));
            return;
        }

        gemCounter.SetLayer(20);
        StartCoroutine(OpenAchievementsPopup());
    }

    /// <summary>
    /// Also refused while the events popup is active.
    /// </summary>
    public void ClickChangeHero()
    {
        if (animFlag || popupOpen || tipsOpen || eventsPopup.isActiveAndEnabled)
        {
            return;
        }
        ActivateNavButtons (false);
        StartCoroutine(OpenChooseHero());
    }

    /// <summary>
    /// The skills tips show on the first visit only; the flag is stored and uploaded right away.
    /// </summary>
    public void ClickHeroSkills()
    {
        if (animFlag || popupOpen || tipsOpen)
        {
            return;
        }
		ActivateNavButtons(false);
		StartCoroutine(OpenHeroSkills());
        if (!playerData.skillsTipSeenFlag)
        {
            StartCoroutine(ShowMenuTips(tipLibrary.skillsPopupTips));
            playerData.skillsTipSeenFlag = true;
            playerData.UploadOnlineTipsStatus(false);
        }
    }

    /// <summary>
    /// Opening quests marks new quests as seen by zeroing newQuestAvailable, then shows the mines
    /// and refreshes the badge, which then hides.
    /// </summary>
    public void ClickQuest()
    {
        if (animFlag || popupOpen || tipsOpen)
        {
            Debug.Log("ClickQuest can't react becauase animFlag=" + animFlag + ", popupOpen=" + popupOpen + ", tipsOpen=" + tipsOpen);
            return;
        }

        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate (bool success)
            {
                if (success)
                {
                    ClickQuest();
                }
            }));
            return;
        }
        StartCoroutine(OpenPopup(questPopup));
        gemCounter.SetLayer(20);

        if (!playerData.questsTipSeenFlag)
        {
            StartCoroutine(ShowMenuTips(tipLibrary.questsPopupTips));
            playerData.questsTipSeenFlag = true;
            playerData.UploadOnlineTipsStatus(false);
        }

        questManager.DisplayQuests();
        playerData.newQuestAvailable = 0;
        mineManager.DisplayMines(playerData.availableMines, playerData.currentMine);
        UpdateUnseenQuestsCounter();
    }


    /// <summary>
    /// The events menu animation and dungeon list are refreshed every time the popup opens.
    /// </summary>
    public void ClickDungeons()
    {
        if (animFlag || popupOpen || tipsOpen)
        {
            return;
        }
        if (!IsCurrentlyOnlineAndRegistered())
        {
            StartCoroutine(OpenOfflinePopup(delegate (bool success)
            {
                if (success)
                {
                    ClickDungeons();
                }
            }));
            return;
        }
        StartCoroutine (OpenPopup(eventsPopup));
        gemCounter.SetLayer(20);
        eventsMenuAnim.gameObject.SetActive (true);
        eventsPopup.RefreshDungeonMenu();
	}

    /// <summary>
    /// animFlag is released once the opening animation ends, while popupOpen stays true until
    /// ClosePopup runs.
    /// </summary>
    private IEnumerator OpenFriendsPopup()
    {
        popupOpen = true;
        animFlag = true;
        ActivateNavButtons (false);
        friendsPopup.gameObject.SetActive(true);
        friendsPopup.UpdateProfile();
        friendsPopup.UpdateReferralsPanel();
        friendsPopup.UpdateFriendRequestCounter();

        yield return StartCoroutine(friendsPopup.OpenPopup(popupOpenTime));
        animFlag = false;
        yield break;
    }

    /// <summary>
    /// With unclaimed achievements the popup switches to its achievements tab before opening.
    /// </summary>
    private IEnumerator OpenAchievementsPopup()
    {
        popupOpen = true;
        animFlag = true;
        ActivateNavButtons (false);

        int unclaimed = Achievements.GetAchievementsPendingToClaim(playerData);
        if (unclaimed > 0)
        {
            Debug.Log("OpenAchievementsPopup with pending achievements to collect " + unclaimed);
            achievementsPopup.GoToAchievementsTab();
        }

        achievementsPopup.gameObject.SetActive(true);
        yield return StartCoroutine(achievementsPopup.OpenPopup(popupOpenTime));
        animFlag = false;
        yield break;
    }

    /// <summary>
    /// The Setup callback runs when the player is done with the result: counters refresh, the popup
    /// closes, gems refresh, and a reward whose eventId is ClosedDeck also completes the closed
    /// deck event and refreshes dungeons.
    /// </summary>
    private IEnumerator OpenTournamentResultPopup(OnlineTournamentReward tournamentReward)
    {
        Debug.Log("Start OpenTournamentResultPopup");
        popupOpen = true;
        animFlag = true;
        ActivateNavButtons(false);

        tournamentResultPopup.gameObject.SetActive(true);
        tournamentResultPopup.Setup(tournamentReward, cardSprites, delegate () {
            UpdateAllMenuCounters();
            ClickCloseTournamentResultPopup();
            UpdateGemsCounter();
            if (tournamentReward.eventId == "ClosedDeck")
            {
                Debug.Log("Finish processing end of Arena run");
                playerData.CompleteClosedDeckEvent();
                eventsPopup.RefreshDungeonMenu();
            }
        });

        yield return StartCoroutine(tournamentResultPopup.OpenPopup(popupOpenTime));
        friendsPopup.UpdateProfile();
        animFlag = false;
        yield break;
    }

    /// <summary>
    /// Joins the friend's Photon room by PlayFab id; a player found there is challenged and the
    /// callback gets true, otherwise false.
    /// </summary>
    public void ChallengeFriend(string friendPlayFabId, Action<bool> callback)
    {
        StartCoroutine(photonManager.JoinFriendRoom(friendPlayFabId, delegate (PhotonPlayer photonPlayer)
        {
            if (photonPlayer != null)
            {
                ChallengeFriend(photonPlayer);
                callback(true);
            }
            else
            {
                callback(false);
            }
        }));
    }

    /// <summary>
    /// Replaces whatever was on screen: ClosePopups hides every popup, then navigation and
    /// animations are turned off and the popup is set up for this side of the challenge.
    /// </summary>
    private IEnumerator OpenChallengePopup(bool isChallenger, String challengerName)
    {
        ClosePopups();
        popupOpen = true;
        animFlag = true;
        ActivateNavButtons (false);
        SwitchOffAllAnims();
        challengePopup.gameObject.SetActive(true);
        challengePopup.SetupMenu(isChallenger, challengerName);
        challengePopup.PlayChallengeSound();
        yield return StartCoroutine(challengePopup.OpenPopup(popupOpenTime));
        animFlag = false;
        yield break;
    }

    /// <summary>
    /// Waits 0.2 seconds, then runs OpenPopup to completion.
    /// </summary>
    private IEnumerator OpenDelayedPopup(PopupMenu popup, bool prizeSound = false)
    {
        yield return new WaitForSeconds(0.2f);
        yield return StartCoroutine(OpenPopup(popup, prizeSound));
        yield break;
    }

    /// <summary>
    /// Marks a popup as open, disables navigation, activates and animates it. Navigation is
    /// disabled again afterwards, so a ClosePopup that finished meanwhile cannot leave it enabled;
    /// only animFlag is released, and popupOpen stays true until ClosePopup.
    /// </summary>
    private IEnumerator OpenPopup(PopupMenu popup, bool prizeSound = false)
    {
        popupOpen = true;
        animFlag = true;
        ActivateNavButtons (false);
        popup.gameObject.SetActive(true);
        yield return popup.OpenPopup(popupOpenTime, prizeSound);
        ActivateNavButtons(false);
        animFlag = false;
        yield break;
    }

    /// <summary>
    /// Waits in 0.1 second steps until no popup is open, then opens the hero chooser with its tips
    /// and records the tip as seen.
    /// </summary>
    private IEnumerator ShowChangeWarlordsFirstTime()
    {
        while(popupOpen)
        {
            yield return new WaitForSeconds(0.1f);
        }
        ClickChangeHero();
        StartCoroutine(ShowMenuTips(tipLibrary.changeWarlordTips));
        playerData.changeWarlordTipSeenFlag = true;
        playerData.UploadOnlineTipsStatus(false);
    }

    /// <summary>
    /// Waits for a free screen, then opens quests with the mine tips; firstMineUnlocked is cleared
    /// later by ClickCloseQuestPopup.
    /// </summary>
    private IEnumerator ShowMinesFirstTime()
    {
        while (popupOpen)
        {
            yield return new WaitForSeconds(0.3f);
        }

        ClickQuest();
        StartCoroutine(ShowMenuTips(tipLibrary.mineTips));
    }
		
	/// <summary>
	/// Stops both the events menu animation and the hero menu animations.
	/// </summary>
	private void SwitchOffAllAnims()
	{
        eventsMenuAnim.gameObject.SetActive (false);
        menuAnimController.StopAnims();
	}

    /// <summary>
    /// Three outcomes: a guest when registration is required gets the registration popup and
    /// callback(false); offline or without internet, ReconnectToPhoton decides; otherwise the state
    /// is inconsistent, so the menu restarts from Intro without calling the callback.
    /// </summary>
    public IEnumerator OpenOfflinePopup(Action<bool> callback, bool requireRegistration = false)
    {
        Debug.Log("OpenOfflinePopup, currentlyOffline = " + currentlyOffline + ", IsLoggedIn = " + playerData.IsLoggedIn);
        if (playerData.isGuestAccount && requireRegistration)
        {
            ShowRegistrationPopup(true);
            if (callback != null)
            {
                callback(false);
            }
            yield break;
        }
        if (currentlyOffline || (Application.internetReachability == NetworkReachability.NotReachable))
        {
            yield return ReconnectToPhoton(callback);
        }
        else
        {
            Debug.LogError("Offline popup shouldn't open if we are online with a registered account, currentlyOffline = " + currentlyOffline +
                ", IsLoggedIn = " + playerData.IsLoggedIn);
            Destroy(playerData.gameObject);
            Destroy(blockingOverlay.gameObject);
            SceneManager.LoadScene("Intro");
            yield return null;
        }
    }

    /// <summary>
    /// Not logged in: opens the offline popup and reports false after its open time. Logged in:
    /// reconnects Photon behind a spinner, then checks the version; a newer version prompts an
    /// update that opens the store, a PlayFab error shows the offline popup, and only Success
    /// reports true.
    /// </summary>
    private IEnumerator ReconnectToPhoton(Action<bool> callback)
    {
        if (!playerData.IsLoggedIn)
        {
            popupOpen = true;
            animFlag = true;
            ActivateNavButtons (false);
            offlinePopup.gameObject.SetActive(true);
            StartCoroutine(offlinePopup.OpenPopup(popupOpenTime));
            yield return new WaitForSeconds(popupOpenTime);
            animFlag = false;
            if (callback != null)
            {
                callback(false);
            }
        }
        else
        {
            blockingOverlay.StartSpinning(true, false);
            photonManager.StartConnection(playerData.playFabId, playerData.gameVersion,
                delegate
                {
                    playerData.CheckNewVersion(
                        delegate (bool newVersion, Version version, PlayFabErrorCode errorCode)
                        {
                            blockingOverlay.StopSpinning();
                            if (newVersion)
                            {
                                StartCoroutine(messagePopup.OpenPopup(0.3f));
                                messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/General/UpdateAvailable"), delegate (bool result)
                                {
                                    Application.OpenURL(playerData.storeUrl);
                                });
                                if (callback != null)
                                {
                                    callback(false);
                                }
                            }
                            else if (errorCode != PlayFabErrorCode.Success)
                            {
                                popupOpen = true;
                                animFlag = true;
                                ActivateNavButtons (false);
                                offlinePopup.gameObject.SetActive(true);
                                StartCoroutine(offlinePopup.OpenPopup(popupOpenTime));
                                animFlag = false;
                                if (callback != null)
                                {
                                    callback(false);
                                }
                            }
                            else
                            {
                                if (callback != null)
                                {
                                    callback(true);
                                }
                            }
                        }
                        );
                }
            );
        }
    }

    /// <summary>
    /// Closing quests restores the gem layer and mine badge; the first time after a mine unlock it
    /// also clears firstMineUnlocked and registers notifications.
    /// </summary>
    public void ClickCloseQuestPopup()
    {
        PlaySound(MenuSounds.NormalButton);
        StartCoroutine(ClosePopup(questPopup));
        gemCounter.SetLayer(0);

        mineReadyToCollect.SetActive (playerData.AnyMineReadyToCollect());

        if (playerData.firstMineUnlocked)
        {
            playerData.firstMineUnlocked = false;
            playerData.RegisterNotifications();
        }
    }

    /// <summary>
    /// Ignored while an event animation plays. After closing, the change-warlord tips take
    /// priority; otherwise the hero animation resumes and either the mine tips run or quests
    /// refresh without showing progress. The events badge is refreshed in every case.
    /// </summary>
    public void ClickCloseEventsPopup()
    {
		if (eventsPopup.eventAnimFlag)
		{
			return;
		}
        eventsMenuAnim.gameObject.SetActive (false);
        StartCoroutine(ClosePopup(eventsPopup));
        gemCounter.SetLayer(0);
        if (!playerData.changeWarlordTipSeenFlag && playerData.ownedHeroCollection.Count > 1)
        {
            StartCoroutine(ShowChangeWarlordsFirstTime());
        } else 
        {
            menuAnimController.StartMenuAnim(playerData.currentHero.cardScript.cardArmy);
            if (playerData.firstMineUnlocked)
            {
                StartCoroutine(ShowMinesFirstTime());
            } else {
                UpdateQuests(false);
            }
        }

        UpdateUnseenEvents();
    }

    public void ClickCloseSettingsPopup()
    {
        StartCoroutine(ClosePopup(settingsPopup));
    }

    public void ClickCloseFriendsPopup()
    {
        PlaySound(MenuSounds.NormalButton);
        StartCoroutine(ClosePopup(friendsPopup));
    }

    public void ClickCloseAchievementsPopup()
    {
        gemCounter.SetLayer(0);
        PlaySound(MenuSounds.NormalButton);
        StartCoroutine(ClosePopup(achievementsPopup));
    }

    public void ClickCloseTournamentResultPopup()
    {
        PlaySound(MenuSounds.NormalButton);
        StartCoroutine(ClosePopup(tournamentResultPopup));
    }

    public void ClickCloseNewSkillPopup()
    {
        PlaySound(MenuSounds.NormalButton);
	    StartCoroutine(ClosePopup(newSkillPopup));
    }

    public void ClickCloseRankUpPopup()
    {
	    PlaySound(MenuSounds.NormalButton);
        StartCoroutine(ClosePopup(rankUpPopup));
    }

    public void ClickCloseTimedOfferPopup()
    {
	    PlaySound(MenuSounds.NormalButton);
        StartCoroutine(ClosePopup(timedOfferPopup));
    }

    /// <summary>
    /// Uses popupOpenTime as the close duration.
    /// </summary>
    private IEnumerator ClosePopup(PopupMenu popup)
    {
        yield return ClosePopup (popup, popupOpenTime);
    }

    /// <summary>
    /// Navigation is re-enabled only if the events popup is not active, so closing a popup on top
    /// of the events screen keeps the menu buttons off. popupOpen is cleared only after the close
    /// animation.
    /// </summary>
    private IEnumerator ClosePopup(PopupMenu popup, float closeTime)
    {
        animFlag = true;
        yield return popup.ClosePopup(closeTime);
        if (!eventsPopup.isActiveAndEnabled)
        {
            ActivateNavButtons (true);
        }
        animFlag = false;
        popupOpen = false;
        yield break;
    }

    /// <summary>
    /// For a popup stacked over another: popupOpen and navigation are left as they are, so the
    /// popup underneath stays in charge.
    /// </summary>
    private IEnumerator ClosePopupWhileAnotherIsOpen(PopupMenu popup)
    {
        animFlag = true;
        yield return StartCoroutine (popup.ClosePopup (popupOpenTime));
        animFlag = false;
        yield break;
    }

    /// <summary>
    /// Resets isFirstMenuLoad so the next menu load repeats the first-load work, then logs out.
    /// </summary>
    public void ClickRestart()
    {
        ClickCloseSettingsPopup();
        isFirstMenuLoad = true;
        playerData.GameAnalytics.SendClickSwitchAccount();
        StartCoroutine(LogOut());
    }

    /// <summary>
    /// Signs out of GPGS and clears local player data, waits 0.3 seconds, then destroys the player
    /// data and overlay objects and loads Intro.
    /// </summary>
    private IEnumerator LogOut()
    {
        playerData.SignOutGPGS();
        yield return StartCoroutine(playerData.ClearLocalPlayerData(true));

        //Restart from intro scene
        yield return new WaitForSeconds(0.3f);
        Destroy(playerData.gameObject);
        Destroy (blockingOverlay.gameObject);
        SceneManager.LoadScene("Intro");
        yield break;
    }

    public void ClickResetEvents()
    {
    }

    public void ClickUnlockHeroes()
    {
    }

    public void ClickDeleteAccount()
    {
    }

	/// <summary>
	/// Static toggle; the button's switched state is set to match.
	/// </summary>
	public void ToggleAIBattle()
	{
		AIBattle = !AIBattle;
		ClickButtonSwitchable toggleAIButtonScript = toggleAIBattle.GetComponentInChildren<ClickButtonSwitchable>();
		toggleAIButtonScript.switchedState = AIBattle;
	}


    /// <summary>
    /// Adds two copies of each card in fullCardCollection that is not flagged notInAlbum, then
    /// saves.
    /// </summary>
    public void ClickGetAllCards()
    {
        for (int i = 0; i < playerData.fullCardCollection.Count; i++)
        {
            if (playerData.fullCardCollection[i].notInAlbum)
            {
                continue;
            }

            playerData.ownedCardsCollection.AddCard(playerData.fullCardCollection[i]);
            playerData.ownedCardsCollection.AddCard(playerData.fullCardCollection[i]);
        }
        playerData.SavePlayerData();
    }

    /// <summary>
    /// Sets the current hero's XP to GetHeroXP of its current level plus 10: a level 4 hero gets
    /// the XP value for level 14.
    /// </summary>
    public void ClickLevelUp()
    {
        playerData.currentHero.expPoints = globalVars.GetHeroXP(10+globalVars.GetHeroLevel(playerData.currentHero.expPoints));
        playerData.SavePlayerData();
    }

    /// <summary>
    /// Toggles music and re-applies background audio, which falls back to the sound fx loop when
    /// music is off.
    /// </summary>
    public void ClickMusic()
    {
        GameStaticData.musicOn = !GameStaticData.musicOn;
        UpdateBgMusic(playerData.currentHero.cardScript.cardArmy);
        UpdateSoundButtonText();
    }

    public void ClickSoundFx()
    {
        GameStaticData.soundFxOn = !GameStaticData.soundFxOn;
        UpdateSoundButtonText();

        if (!GameStaticData.musicOn)
        {
            //The SoundFx are triggered from the main menu sound fx
            UpdateBgMusic(playerData.currentHero.cardScript.cardArmy);
        }
    }

    /// <summary>
    /// Turning notifications off also cancels local notifications already scheduled.
    /// </summary>
    public void ClickNotifications()
    {
        GameStaticData.notificationsOn = !GameStaticData.notificationsOn;
        if (!GameStaticData.notificationsOn)
        {
            playerData.CancelLocalNotifications();
        }
        UpdateNotificationsButtonText();
    }

    private void UpdateNotificationsButtonText()
    {
        Localize localButtonText = notificationsButton.buttonText.GetComponent<Localize>();
        if (localButtonText != null)
        {
            localButtonText.SetTerm((GameStaticData.notificationsOn) ? "MainMenu/Settings/ButtonLabel/Notifications_On" :
                "MainMenu/Settings/ButtonLabel/Notifications_Off");
        }
    }

    public void ClickExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// A new language popup instance is created each time, and settings closes behind it.
    /// </summary>
    public void ClickChangeLanguage()
    {
        Debug.Log("ClickChangeLanguage, with CurrentLanguage " + LocalizationManager.CurrentLanguage + " and num sources " + LocalizationManager.Sources.Count);
        langPopup = Instantiate<LanguagesPopup>(langPopupPrefab);
        ClickCloseSettingsPopup();
    }

    /// <summary>
    /// Replaying the tutorial resets its progress and starts a battle in Tutorial mode.
    /// </summary>
    public void ClickReplayTutorial()
    {
        ClickCloseSettingsPopup();
        playMode = PlayModes.Tutorial;
        playerData.ResetTutorial();
        StartCoroutine(StartBattle());
    }

    /// <summary>
    /// Retry button of the offline popup. Logged in: reconnect and version check as in
    /// ReconnectToPhoton, but the popup closes only on an update or Success and stays open on
    /// errors. Not logged in: restart from Intro.
    /// </summary>
    public void ClickTryConnect()
    {
        if (playerData.IsLoggedIn)
        {
            blockingOverlay.StartSpinning(true, true, true);
            photonManager.StartConnection(playerData.playFabId, playerData.gameVersion, delegate ()
            {
                playerData.CheckNewVersion(
                    delegate (bool newVersion, Version version, PlayFabErrorCode errorCode)
                    {
                        blockingOverlay.StopSpinning();
                        if (newVersion)
                        {
                            StartCoroutine(ClosePopup(offlinePopup));
                            StartCoroutine(messagePopup.OpenPopup(0.3f));
                            messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/General/UpdateAvailable"), delegate (bool result)
                            {
                                Application.OpenURL(playerData.storeUrl);
                            });
                        }
                        else if (errorCode == PlayFabErrorCode.Success)
                        {
                            StartCoroutine(ClosePopup(offlinePopup));
                        }
                    });
            }
            );
        }
        else
        {
            Destroy(playerData.gameObject);
            Destroy(blockingOverlay.gameObject);
            GameStaticData.firstLaunch = true;
            SceneManager.LoadScene("Intro");
        }
    }

    public void ClickCloseOfflinePopup()
    {
        StartCoroutine(ClosePopup(offlinePopup));
    }

	public void ClickCloseRegisterPopup()
	{
		StartCoroutine(ClosePopup(registerPopup));
		SetRegisterInputFieldsActive(false);
	}

    /// <summary>
    /// After choosing a name, registration continues if it was waiting for one and a name is now
    /// stored.
    /// </summary>
    public void ClickCloseNamePopup()
    {
	    Debug.Log("ClickCloseNamePopup");
        StartCoroutine(ClosePopup(chooseNamePopup));
	    SetNameInputFieldsActive(false);
        if (!String.IsNullOrEmpty(GameStaticData.playerNameOnline) && waitingToRegisterFlag)
        {
            ShowRegistrationPopup();
        }
        waitingToRegisterFlag = false;
    }

    private void UpdateSoundButtonText()
    {
        Localize localButtonText = musicButton.buttonText.GetComponent<Localize>();
        Localize localButtonText2 = soundFxButton.buttonText.GetComponent<Localize>();
        if (localButtonText != null)
        {
            localButtonText.SetTerm((GameStaticData.musicOn) ? "MainMenu/Settings/ButtonLabel/Music_On" :
                "MainMenu/Settings/ButtonLabel/Music_Off");
        }

        if (localButtonText2 != null)
        {
            localButtonText2.SetTerm((GameStaticData.soundFxOn) ? "MainMenu/Settings/ButtonLabel/Music_On" :
                "MainMenu/Settings/ButtonLabel/Music_Off");
        }
    }

    // List with length 1 for one mission, with one for daily/all missions
    public void DisplayQuestUpdate(List<QuestProgress> questProgressList, bool showProgress = true)
    {
        Debug.Log("Running DisplayQuestsRoutine with questProgressList.Count = " + questProgressList.Count);
        // Completed quests (current equals target) are reported, queued as notifications and
        // removed from the caller's list; walking backwards keeps indices valid after RemoveAt.
        // For example, done, open, done becomes just open.
        for (int i = questProgressList.Count - 1; i >= 0; i--)
        {
            if (questProgressList[i].currentValue == questProgressList[i].targetValue)
            {
                Debug.Log("Displaying completed quest: " + questProgressList[i].questScript.uniqueId);

                playerData.GameAnalytics.SendQuestFinished(questProgressList[i].questScript.uniqueId);
                playerData.AddIngameNotification(new IngameNotification(IngameNotification.EType.QuestComplete, questProgressList[i], 0));
                questProgressList.RemoveAt(i);
            }
        }

        // Remaining in-progress quests are shown only when requested and when the progress display
        // is active.
        if (showProgress && questProgressManager.isActiveAndEnabled && questProgressList.Count > 0)
        {
            questProgressManager.DisplayQuests(questProgressList);
        }
    }

    /// <summary>
    /// When the shown and real gem counts differ, plays the gem sound, animates from tempPlayerGems
    /// to playerGems and syncs the counters; equal values do nothing.
    /// </summary>
    public void UpdateGemsCounter()
    {
        if (playerData.tempPlayerGems != playerData.playerGems)
        {
            PlaySound(MenuSounds.GemCounter);
            gemCounter.UpdateGemCounter(playerData.tempPlayerGems, playerData.playerGems);
            playerData.SyncGemCounters();
        }
    }

    /// <summary>
    /// Over the events popup only this popup closes, so navigation and popupOpen stay as the events
    /// popup needs them.
    /// </summary>
    public void ClickCloseDisplayQuestPopup()
    {
        if (eventsPopup.isOpen)
        {
            StartCoroutine(ClosePopupWhileAnotherIsOpen(finishedQuestPopup));
            return;
        }

        StartCoroutine(ClosePopup(finishedQuestPopup));
    }

    /// <summary>
    /// Hides the full hero art and animations and hands over to chooseHeroManager with the owned
    /// heroes and the current deck's hero.
    /// </summary>
    private IEnumerator OpenChooseHero()
    {
        fullHero.gameObject.SetActive(false);
        SwitchOffAllAnims();
		ActivateNavButtons (false);
        popupOpen = true;
        chooseHeroManager.gameObject.SetActive(true);
		yield return StartCoroutine(chooseHeroManager.DisplayChooseHeroPopup(playerData.ownedHeroCollection, playerData.currentPlayerDeck.deckHero));	
    }

	private IEnumerator OpenHeroSkills()
	{
		fullHero.gameObject.SetActive (false);
		popupOpen = true;
		heroSkillsManager.gameObject.SetActive(true);
		ActivateNavButtons (false);
		yield return StartCoroutine(heroSkillsManager.DisplayHeroSkillsPopup(playerData.currentHero));
	}

	/// <summary>
	/// activateY true clears pressedState on every nav and online button. false presses all nav
	/// buttons, but online buttons only while online; offline they stay unpressed.
	/// </summary>
	private void ActivateNavButtons(bool activateY)
	{
        for(int i = 0; i < navButtons.Length; i++)
		{
			navButtons [i].pressedState = !activateY;
		}

        for (int i = 0; i < onlinePlayButtons.Length; i++)
        {
            onlinePlayButtons[i].pressedState = !activateY && !currentlyOffline;
        }
	}

    /// <summary>
    /// The gem counter shows only when online and logged in, starting from tempPlayerGems so
    /// UpdateGemsCounter can animate to the real value; the offline label is always hidden here.
    /// </summary>
    private void UpdateMenu()
    {
        offlineLabel.gameObject.SetActive(false);

        if (currentlyOffline || !playerData.IsLoggedIn)
        {
            gemCounter.gameObject.SetActive(false);
        }
        else
        {
            gemCounter.UpdateGemCounter(playerData.tempPlayerGems);
            gemCounter.gameObject.SetActive(true);
        }
    }

    private void FinishedAnim()
	{
		animFlag = false;
	}

    /// <summary>
    /// Hides every popup and input field at once without animation, re-enables navigation, and
    /// resets popupOpen and the gem layer.
    /// </summary>
    private void ClosePopups()
    {
        questPopup.gameObject.SetActive(false);
        eventsPopup.gameObject.SetActive(false);
        settingsPopup.gameObject.SetActive (false);
        chooseHeroManager.gameObject.SetActive(false);
        heroSkillsManager.gameObject.SetActive (false);
        finishedQuestPopup.gameObject.SetActive(false);
        friendsPopup.gameObject.SetActive(false);
        challengePopup.gameObject.SetActive(false);
        offlinePopup.gameObject.SetActive(false);
		registerPopup.gameObject.SetActive(false);
        chooseNamePopup.gameObject.SetActive(false);
        ActivateNavButtons(true);
        fullHero.gameObject.SetActive(true);
        inputFieldUsername.gameObject.SetActive(false);
        inputFieldPassword.gameObject.SetActive(false);
        inputFieldEmail.gameObject.SetActive(false);
        messagePopup.gameObject.SetActive(false);
        balanceChangesPopup.gameObject.SetActive(false);
        confirmationPopup.gameObject.SetActive(false);
        gemCounter.SetLayer(0);
        popupOpen = false;
    }

    /// <summary>
    /// Re-skins the menu for the hero's army: hero art, background, button sprites and fonts,
    /// music, then the ranked and practice locks from the highest warlord level.
    /// </summary>
    private void UpdateHeroMenu(RawCardScript newHero)
    {
        Debug.Log("Calling UpdateHeroMenu for warlord " + newHero.cardArmy);
        fullHero.sprite = newHero.fullHeroSprite;
        bgSprite.sprite = menuSprites.GetBgSprite(newHero.cardArmy);
        for (int i = 0; i < buttonSprites.Length; i++)
        {
            buttonSprites[i].sprite = menuSprites.GetButtonSprite(newHero.cardArmy);
        }

        for (int i = 0; i < buttonFlashSprites.Length; i++)
        {
            buttonFlashSprites[i].sprite = menuSprites.GetButtonPressedSprite(newHero.cardArmy);
        }

        for (int i = 0; i < buttonsText.Length; i++)
        {
            buttonsText[i].fontMaterial = menuSprites.GetFontMaterial(newHero.cardArmy);
        }

        UpdateBgMusic(newHero.cardArmy);

        int warlordLevel = playerData.GetHighestWarlordLevel();
        blockRanked.SetActive(warlordLevel < GameStaticData.minLevelForRanked);
        blockPractice.SetActive(warlordLevel < GameStaticData.minLevelForPractice);

        if (warlordLevel < GameStaticData.minLevelForRanked)
        {
            rankedButtonText.fontMaterial = menuSprites.disabledFontMaterial;
        }

        if (warlordLevel < GameStaticData.minLevelForPractice)
        {
            practiceButtonText.fontMaterial = menuSprites.disabledFontMaterial;
        }
    }

    /// <summary>
    /// Music on: army theme with argument 1. Music off but fx on: the menu fx loop with argument
    /// 0.6. Both off: fade out over 0.15.
    /// </summary>
    private void UpdateBgMusic(CardArmy army)
    {
        if (GameStaticData.musicOn)
        {
            bgAudioSource.Fade(menuSprites.GetBgAudio(army), 1);
        } else if (GameStaticData.soundFxOn)
        {
            bgAudioSource.Fade(menuSprites.mainMenuSoundFx, 0.6f);
        } else
        {
            bgAudioSource.FadeOut(0.15f);
        }
    }

    public void UpdateAllMenuCounters()
    {
        UpdateUnopenedPacksCounter();
        UpdateUnseenQuestsCounter();
        UpdateUnseenEvents();
        UpdateAchievementsCounter();
    }

    /// <summary>
    /// The badge text is always written; it is shown only above zero.
    /// </summary>
    public void UpdateUnopenedPacksCounter()
    {
        int unopenedPacks = playerData.GetTotalUnopenedPacks();
        unopenedPacksCounter.text = unopenedPacks.ToString();
        unopenedPacksCounter.gameObject.SetActive((unopenedPacks > 0));
    }

    /// <summary>
    /// A player neither logged in nor past the first tips sees 3; otherwise newQuestAvailable is
    /// shown. Hidden at warlord level 1 or with 0 pending.
    /// </summary>
    public void UpdateUnseenQuestsCounter()
    {
        int pendingQuests = (playerData.IsLoggedIn || playerData.mainMenuTipSeenFlag) ? playerData.newQuestAvailable : 3;
        if (unseenQuestsCounter != null)
        {
            unseenQuestsCounter.text = pendingQuests.ToString();
            unseenQuestsCounter.gameObject.SetActive(pendingQuests > 0 && playerData.GetHighestWarlordLevel() > 1);
        }
    }

    /// <summary>
    /// Offline, the badge keeps its last state.
    /// </summary>
    public void UpdateAchievementsCounter()
    {
        if (currentlyOffline)

        {
            return;
        }

        int unclaimed = Achievements.GetAchievementsPendingToClaim(playerData);
        if (achievementsCounter != null)
        {
            achievementsCounter.text = unclaimed.ToString();
            achievementsCounter.gameObject.SetActive(unclaimed > 0);
        }
    }

	public void ClickRegistration()
	{
        ShowRegistrationPopup();
    }

	/// <summary>
	/// Closes settings, achievements and friends instantly. Without a stored online name it opens
	/// the name popup first and sets waitingToRegisterFlag. A Referral promotion swaps the promo
	/// text, and skipWait opens at once instead of after 0.2 seconds.
	/// </summary>
	public void ShowRegistrationPopup(bool skipWait = false)
	{
        Debug.Log("Click ShowRegistrationPopup with onlineName " + GameStaticData.playerNameOnline);

        if (settingsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(settingsPopup, 0));
        }

        if (achievementsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(achievementsPopup, 0));
        }

        if (friendsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(friendsPopup, 0));
        }

        if (String.IsNullOrEmpty(GameStaticData.playerNameOnline))
        {
            ShowNamePopup();
            waitingToRegisterFlag = true;
            return;
        }

        if (playerData.activePromotions.Contains(Promotions.Referral.ToString()))
        {
            registerPopupPromoText.GetComponent<Localize>().SetTerm("MainMenu/General/RegistrationCampaign");
        }

        if (!skipWait)
        {
            StartCoroutine(OpenDelayedPopup(registerPopup));
        }
        else
        {
            StartCoroutine(OpenPopup(registerPopup));
        }

        playerData.GameAnalytics.SendRegistrationPopupOpened();
        SetRegisterInputFieldsActive(true);
    }

	/// <summary>
	/// Clears the way for the name popup: instant closes, the register popup closed with its
	/// fields, and a visible message popup confirmed through OnOkClick.
	/// </summary>
	public void ShowNamePopup()
	{
		Debug.Log ("ShowNamePopup");
        if (settingsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(settingsPopup, 0));
        }

        if (achievementsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(achievementsPopup, 0));
        }

        if (friendsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(friendsPopup, 0));
        }
        if (registerPopup.isActiveAndEnabled)
        {
            ClickCloseRegisterPopup();
        }
        if (messagePopup.isActiveAndEnabled)
        {
            messagePopup.OnOkClick();
        }
		chooseNameInstructionsText.text = ScriptLocalization.Get("MainMenu/Register/PleaseChooseName");
        StartCoroutine(OpenDelayedPopup(chooseNamePopup));
		SetNameInputFieldsActive(true);
	}

	/// <summary>
	/// The name comes from GameStaticData.playerNameOnline, password and email from the input
	/// fields. On a PlayFab error the fields hide behind a localized error message and come back
	/// when it is dismissed.
	/// </summary>
	public void ClickRegister()
	{
	    playerData.GameAnalytics.SendRegistrationAttempt(registrationAttemptsCounter, usernameText.text, inputFieldEmail.text);
	    registrationAttemptsCounter++;
	    blockingOverlay.StartSpinning(true, true, true);
		playerData.RegisterToPlayFab(GameStaticData.playerNameOnline, inputFieldPassword.text, inputFieldEmail.text,
			delegate (bool success, PlayFabError error) {
                if (error != null)
                {
                    Debug.Log("ClickRegister / RegisterToPlayFab had an error");
                    blockingOverlay.StopSpinning();
                    SetRegisterInputFieldsActive(false);
                    StartCoroutine(messagePopup.OpenPopup(0.3f));
                    messagePopup.ShowMessage(GameStaticData.GetLocalizedPlayfabError(error.Error), delegate(bool result)
                    {
                        StartCoroutine(messagePopup.ClosePopup(0.3f));
                        SetRegisterInputFieldsActive(true);
                    });
                }
                else
                {
                    blockingOverlay.StopSpinning();
                    CompletePlayerRegistration();
                }
			}
		);
	}
	
	/// <summary>
	/// Refreshes name, register button and rating label, then connects to Photon with the new
	/// account and notifies the shop database.
	/// </summary>
	private void CompletePlayerRegistration()
	{
		Debug.Log ("CompletePlayerRegistration");
		playerNameText.text = playerData.playerName;
		ClickCloseRegisterPopup();
        UpdateRegisterButtons();
        ratingDescLabel.text = playerData.hasOnlineAccount ? ScriptLocalization.Get("MainMenu/Settings/ELORating") :
            ScriptLocalization.Get("MainMenu/Settings/UnregisteredELO");
        photonManager.StartConnection(playerData.playFabId, playerData.gameVersion);
        playerData.shopDatabase.OnPlayerRegister();
    }

	private void SetRegisterInputFieldsActive(bool setActive)
	{
		Debug.Log("SetRegisterInputFieldsActive " + setActive);
		inputFieldPassword.gameObject.SetActive(setActive);
		inputFieldEmail.gameObject.SetActive(setActive);
	}

	private void SetNameInputFieldsActive(bool setActive)
	{
		inputFieldUsername.gameObject.SetActive(setActive);
	}

	/// <summary>
	/// On failure the name popup stays open and its instruction text explains the PlayFab error.
	/// </summary>
	private void ClickChooseName()
	{
		Debug.Log ("ClickChooseName " + inputFieldUsername.text);
        blockingOverlay.StartSpinning(true, true, true);
		playerData.SetPlayfabDisplayName (inputFieldUsername.text,
			delegate(bool result, PlayFabError error) {
                blockingOverlay.StopSpinning();
                if (result)
                {
                    ClickCloseNamePopup();
                }
                else if (error != null)
                {
                    switch (error.Error)
                    {
                        case PlayFabErrorCode.InvalidParams:
                            chooseNameInstructionsText.text = ScriptLocalization.Get("MainMenu/Register/NameError/InvalidParams");
                            break;
                        case PlayFabErrorCode.UsernameNotAvailable:
                            chooseNameInstructionsText.text = ScriptLocalization.Get("MainMenu/Register/NameError/UsernameNotAvailable");
                            break;
                        case PlayFabErrorCode.ProfaneDisplayName:
                            chooseNameInstructionsText.text = ScriptLocalization.Get("MainMenu/Register/NameError/ProfaneDisplayName");
                            break;
                        default:
                            chooseNameInstructionsText.text = ScriptLocalization.Get("MainMenu/Register/NameError/ProfaneDisplayName");
                            break;
                    }
			    }
            }
		);
	}

    /// <summary>
    /// Already authenticated through Unity's Social API: offer sign-out behind a confirmation.
    /// Otherwise start a sign-in that shows errors.
    /// </summary>
    public void ClickGPGSSignIn()
    {
        if (settingsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(settingsPopup, 0));
        }

        if (Social.localUser != null && Social.localUser.authenticated)
        {
            Debug.Log("%% User already authenticated; offering to sign out instead");
            StartCoroutine(OpenPopup(confirmationPopup));
            confirmationPopup.ShowMessage(ScriptLocalization.Get("MainMenu/GooglePlay/ConfirmSignOut"), delegate (bool ok)
            {
                StartCoroutine(confirmationPopup.ClosePopup(0.3f));
                if (ok)
                {
                    SignOutGPGS();
                    gpgsSpritePicker.SetSpriteOn(false);
                }
            });
            return;
        }
	    SignInGPGS();
    }

    /// <summary>
    /// Tip status is uploaded after every attempt. Success lights the sprite and, without a stored
    /// online name, fills the name field with the platform user name. Errors show only when
    /// showErrors is true and the error text is not empty.
    /// </summary>
    public void SignInGPGS(bool showErrors = true)
    {
        playerData.SignInGPGS(delegate (bool success, string error)
        {
            playerData.UploadOnlineTipsStatus(false);
            if (success)
            {
                gpgsSpritePicker.SetSpriteOn(true);
            }

            if (success && String.IsNullOrEmpty(GameStaticData.playerNameOnline))
            {
                inputFieldUsername.text = Social.localUser.userName;
            }

            if (!success && !String.IsNullOrEmpty(error) && showErrors)
            {
                StartCoroutine(messagePopup.OpenPopup(0.3f));
                messagePopup.ShowMessage(error, delegate (bool result)
                {
                    StartCoroutine(messagePopup.ClosePopup(0.3f));
                    gpgsSpritePicker.SetSpriteOn(false);
                });
            }
        }, false);
    }

    /// <summary>
    /// Marks the explicit sign-out so Start stops signing in automatically, uploads that flag and
    /// confirms with a message.
    /// </summary>
    public void SignOutGPGS()
    {
        if (settingsPopup.isActiveAndEnabled)
        {
            StartCoroutine(ClosePopup(settingsPopup, 0));
        }

        playerData.SignOutGPGS();
        playerData.signedOutOfGooglePlayFlag = true;
        playerData.UploadOnlineTipsStatus(false);

        StartCoroutine(messagePopup.OpenPopup(0.3f));
        messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/GooglePlay/SignedOut"), delegate (bool result)
        {
            gpgsSpritePicker.SetSpriteOn(false);
            StartCoroutine(messagePopup.ClosePopup(0.3f));
        });
    }

    public void ClickGoogleAchievements()
    {
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// Each frame: mirrors input field text into the labels of visible popups (placeholder at half
    /// alpha when empty), starts the next queued notification when none is showing, and handles the
    /// back key. The back key is ignored while the spinner runs and closes only the first open
    /// popup in a fixed order, register popup first; with nothing open it quits.
    /// </summary>
    void Update()
    {
        if (registerPopup.gameObject.activeSelf)
		{
			if (String.IsNullOrEmpty(inputFieldPassword.text))
			{
				passwordText.text = inputFieldPassword.placeholder.GetComponent<Text>().text;
				passwordText.SetTextAlpha(0.5f);
			}
			else
			{
				// The password is shown masked.
				passwordText.text = inputFieldPassword.text.TurnToAsterisk();
				passwordText.SetTextAlpha(1f);
			}
				
			if (String.IsNullOrEmpty(inputFieldEmail.text))
			{
				emailText.text = inputFieldEmail.placeholder.GetComponent<Text>().text;
				emailText.SetTextAlpha(0.5f);
			}
			else
			{
				emailText.text = inputFieldEmail.text;
				emailText.SetTextAlpha(1f);
			}
		}

		if (chooseNamePopup.gameObject.activeSelf)
		{
			if (String.IsNullOrEmpty(inputFieldUsername.text))
			{
				usernameText.text = inputFieldUsername.placeholder.GetComponent<Text>().text;
				usernameText.SetTextAlpha(0.5f);
			}
			else
			{
				usernameText.text = inputFieldUsername.text;
				usernameText.SetTextAlpha(1f);
			}
		}
        
        // Dispatch by type; each coroutine clears currentNotification when done, freeing Update to
        // take the next item.
        if (currentNotification == null && playerData != null && playerData.notificationQueue != null && playerData.notificationQueue.Count > 0)
        {
            currentNotification = playerData.notificationQueue.Dequeue();
            switch(currentNotification.notificationType)
            {
                case IngameNotification.EType.QuestComplete:
                    StartCoroutine(ShowNotificationQuestComplete());
                    break;
                case IngameNotification.EType.TournamentReward:
                    StartCoroutine(ShowNotificationTournamentReward());
                    break;
                case IngameNotification.EType.TextMessage:
                    StartCoroutine(ShowNotificationTextMessage());
                    break;
                case IngameNotification.EType.PleaseRegisterMessage:
                    StartCoroutine(ShowPleaseRegisterMessage());
                    break;
                case IngameNotification.EType.NewSkill:
                    StartCoroutine(ShowNotificationNewSkill());
                    break;
                case IngameNotification.EType.NewsPiece:
                    StartCoroutine(ShowNotificationNewsPiece());
                    break;
                case IngameNotification.EType.BalanceChanges:
                    StartCoroutine(ShowNotificationBalanceChanges());
                    break;
                case IngameNotification.EType.RankUp:
                    StartCoroutine(ShowNotificationRankUp());
                    break;
                case IngameNotification.EType.TimedOffer:
                    StartCoroutine(ShowNotificationTimedOffer());
                    break;
                case IngameNotification.EType.Prize:
                    StartCoroutine(ShowNotificationPrize());
                    break;
            }
        }

        //Phone back button
        if (Input.GetKeyDown(KeyCode.Escape) && !blockingOverlay.isSpinning)
        {
            //Close register popup
            if (registerPopup.isActiveAndEnabled)
            {
                ClickCloseRegisterPopup();
            }
            else if (langPopup != null && langPopup.isActiveAndEnabled)
            {
                Destroy(langPopup.gameObject);
            }
            //Close name popup
            else if (chooseNamePopup.isActiveAndEnabled)
            {
                ClickCloseNamePopup();
            }
            //Close Mine Confirm Popup
            else if (questManager.IsConfirmationPopupOpen())
            {
                questManager.CloseConfirmationPopup();
            }
            //Close Surge Confirm Popup
            else if (eventsPopup.confirmPopup.isActiveAndEnabled)
            {
                StartCoroutine(eventsPopup.confirmPopup.ClosePopup(0.3f));
            }
            //Close Tournament Leaderboard and join popup
            else if (eventsPopup.tournamentLeaderBoard.isActiveAndEnabled)
            {
                eventsPopup.ClickCloseTournamentLeaderboard();
            }
            //Close Prize Popup
            else if (prizePopup.isActiveAndEnabled)
            {
                StartCoroutine(ClosePopup(prizePopup, 0.3f));
            }
            //Close Generic Message Popup
            else if(messagePopup.isActiveAndEnabled)
            {
                StartCoroutine(ClosePopup(messagePopup, 0.3f));
            }
            //Close Generic Confirmation Popup
            else if (confirmationPopup.isActiveAndEnabled)
            {
                StartCoroutine(ClosePopup(confirmationPopup, 0.3f));
            }
            //Close challenge player popup
            else if (challengePopup.isActiveAndEnabled)
            {
                ClickCancelChallenge();
            }
            else if (newSkillPopup.isActiveAndEnabled)
            {
                ClickCloseNewSkillPopup();
            }
            else if (rankUpPopup.isActiveAndEnabled)
            {
                ClickCloseRankUpPopup();
            }
            else if (timedOfferPopup.isActiveAndEnabled)
            {
                ClickCloseTimedOfferPopup();
            }
            //Close displayQuest popup
            else if (finishedQuestPopup.isActiveAndEnabled)
            {
                ClickCloseDisplayQuestPopup();
            }
            //Close balance changes
            else if (balanceChangesPopup.isActiveAndEnabled)
            {
                balanceChangesPopup.OnOkClick();
            }
            //Close tournaments that ended while offline
            else if (tournamentResultPopup.isActiveAndEnabled)
            {
                ClickCloseTournamentResultPopup();
            }
            //Close settings popup
            else if (settingsPopup.isActiveAndEnabled)
            {
                ClickCloseSettingsPopup();
            }
            //Close quest popup
            else if (questPopup.isActiveAndEnabled)
            {
                ClickCloseQuestPopup();
            }
            //Close achievements popup
            else if (achievementsPopup.isActiveAndEnabled)
            {
                ClickCloseAchievementsPopup();
            }
            //Close friends popup
            else if (friendsPopup.isActiveAndEnabled)
            {
                ClickCloseFriendsPopup();
            }
            // Close skills popup 
            else if (heroSkillsManager.isActiveAndEnabled)
            {
                heroSkillsManager.ClickCloseSkills();
            }
            // Skip the choose hero popup
            else if (chooseHeroManager.isActiveAndEnabled)
            {
                chooseHeroManager.ClickChosenHero();
            }
            //Close events popup
            else if (eventsPopup.isActiveAndEnabled)
            {
                ClickCloseEventsPopup();
            }
            else
            {
                //Quit?
                Debug.Log("Back button pressed with no menu open. Closing game");
                ClickExitGame();
            }
        }
    }

    /// <summary>
    /// Records the pause time; on resume it restarts from Intro when a logged-in session is older
    /// than maxHoursLoggedIn or the app stayed in the background for maxMinInBackground minutes or
    /// more.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if(playerData == null)
        {
            Debug.LogWarning("OnApplicationPause called with playerData == null");
            return;
        }

        if (pause)
        {
            playerData.pauseTime = DateTime.Now;
            return;
        }

        double hoursSinceLogin = (DateTime.Now - playerData.loginTime).TotalHours;
        double minutesSincePause = (DateTime.Now - playerData.pauseTime).TotalMinutes;
        //Ensures the authorization token doesn't time out after long background pauses
        if ((playerData.IsLoggedIn && hoursSinceLogin >= GameStaticData.maxHoursLoggedIn) || minutesSincePause >= GameStaticData.maxMinInBackground)
        {
            GameStaticData.firstLaunch = true;
            Destroy(playerData.gameObject);
            Destroy(blockingOverlay.gameObject);
            SceneManager.LoadScene("Intro");
        }
    }

    /// <summary>
    /// Waits on popupOpen rather than on the popup itself, then refreshes gems for any quest
    /// reward.
    /// </summary>
    private IEnumerator ShowNotificationQuestComplete()
    {
        QuestCompleted questCompleted = finishedQuestPopup.gameObject.GetComponent<QuestCompleted>();

        StartCoroutine(OpenPopup(finishedQuestPopup, true));
        questCompleted.DisplayQuest((QuestProgress)currentNotification.data);

        while (popupOpen)
        {
            yield return null;
        }

        UpdateGemsCounter();
        currentNotification = null;
        yield break;
    }

    /// <summary>
    /// Like the quest notification, waits until popupOpen clears.
    /// </summary>
    private IEnumerator ShowNotificationTournamentReward()
    {
        StartCoroutine(OpenTournamentResultPopup((OnlineTournamentReward)currentNotification.data));
        while (popupOpen)
        {
            yield return null;
        }

        currentNotification = null;
        yield break;
    }

    /// <summary>
    /// The notification data is shown through ToString; the loop watches the popup's own active
    /// state.
    /// </summary>
    private IEnumerator ShowNotificationTextMessage()
    {
        StartCoroutine(OpenPopup(messagePopup));
        messagePopup.ShowMessage(currentNotification.data.ToString(), delegate (bool ok)
        {
            StartCoroutine(ClosePopup(messagePopup, 0.3f));
        });

        while (messagePopup.isActiveAndEnabled)
        {
            yield return null;
        }

        currentNotification = null;
        yield break;
    }

    /// <summary>
    /// Dismissing the message closes it over 0.1 seconds and opens registration.
    /// </summary>
    private IEnumerator ShowPleaseRegisterMessage()
    {
        StartCoroutine(OpenPopup(messagePopup));
        messagePopup.ShowMessage(currentNotification.data.ToString(), delegate (bool ok)
        {
            StartCoroutine(ClosePopup(messagePopup, 0.1f));
            ClickRegistration();
        });

        while (messagePopup.isActiveAndEnabled)
        {
            yield return null;
        }

        currentNotification = null;
        yield break;
    }

    /// <summary>
    /// userData goes to the new skill popup along with the card.
    /// </summary>
    private IEnumerator ShowNotificationNewSkill()
    {
        StartCoroutine(OpenPopup(newSkillPopup, true));
        newSkillPopup.Setup((RawCardScript)currentNotification.data, currentNotification.userData);

        while (newSkillPopup.isActiveAndEnabled)
        {
            yield return null;
        }

        currentNotification = null;
        yield break;
    }

    private IEnumerator ShowNotificationRankUp()
    {
        StartCoroutine(OpenPopup(rankUpPopup, true));
        rankUpPopup.Setup((int)currentNotification.data);

        while (rankUpPopup.isActiveAndEnabled)
        {
            yield return null;
        }

        currentNotification = null;
        yield break;
    }

    /// <summary>
    /// After the offer popup closes the special offer button is re-evaluated.
    /// </summary>
    private IEnumerator ShowNotificationTimedOffer()
    {
        timedOfferPopup.Setup();
        StartCoroutine(OpenPopup(timedOfferPopup, true));

        while (timedOfferPopup.isActiveAndEnabled)
        {
            yield return null;
        }

        currentNotification = null;
        UpdateSpecialOffer();
        yield break;
    }

    private IEnumerator ShowNotificationPrize()
    {
        StartCoroutine(OpenPopup(prizePopup));
        PrizeData prizeData = (PrizeData)currentNotification.data;
        prizePopup.ShowMessage(prizeData.textMsg, prizeData.prizeSprite, prizeData.prizeQuantity, delegate (bool ok)
        {
            StartCoroutine(ClosePopup(prizePopup, 0.3f));
        });

        while (prizePopup.isActiveAndEnabled)
        {
            yield return null;
        }

        currentNotification = null;
        yield break;
    }

    /// <summary>
    /// News with empty localized text is dropped. Without a URL it is a plain message; with one, a
    /// confirmation whose OK opens the URL. This coroutine returns at once, and
    /// FinishShowingNotification clears currentNotification from the popup callback.
    /// </summary>
    private IEnumerator ShowNotificationNewsPiece()
    {
        string messageText = ((NewsPieceData)currentNotification.data).GetLocalizedMessage();
        if (String.IsNullOrEmpty(messageText))
        {
            Debug.LogError("Empty message " + ((NewsPieceData)currentNotification.data).MessageId);
            currentNotification = null;
            yield break;
        }

        Debug.Log("ShowNotificationNewsPiece; id " + ((NewsPieceData)currentNotification.data).MessageId + "; url? " + String.IsNullOrEmpty(((NewsPieceData)currentNotification.data).Url));
        if (String.IsNullOrEmpty(((NewsPieceData)currentNotification.data).Url))
        {
            StartCoroutine(OpenPopup(messagePopup));
            messagePopup.ShowMessage(messageText, delegate (bool ok)
            {
                Debug.Log("FinishShowingNotification");
                StartCoroutine(FinishShowingNotification());
            });
        }
        else
        {
            StartCoroutine(OpenPopup(confirmationPopup));
            confirmationPopup.ShowMessage(messageText, delegate (bool ok)
            {
                Debug.Log("FinishShowingNotification; go to url? " + ok);
                // The URL is read from currentNotification here, before FinishShowingNotification
                // sets it to null.
                StartCoroutine(FinishShowingNotification(ok ? ((NewsPieceData)currentNotification.data).Url : String.Empty));
            });
        }
    }

    /// <summary>
    /// Closes both possible popups, clears the notification, records the read date and opens a
    /// non-empty URL after 0.3 seconds.
    /// </summary>
    private IEnumerator FinishShowingNotification(string messageUrl = "")
    {
        StartCoroutine(ClosePopup(messagePopup, 0.3f));
        StartCoroutine(ClosePopup(confirmationPopup, 0.3f));

        currentNotification = null;
        playerData.UpdateLastMessageReadDate();

        if (!String.IsNullOrEmpty(messageUrl))
        {
            yield return new WaitForSeconds(0.3f);
            Application.OpenURL(messageUrl);
        }
    }

    /// <summary>
    /// Runs the balance series from entry 0 and waits until the popup is gone before marking the
    /// message read.
    /// </summary>
    private IEnumerator ShowNotificationBalanceChanges()
    {
        StartCoroutine(OpenPopup(balanceChangesPopup));
        ShowNotificationBalanceSeries((BalanceNewsData)currentNotification.data, 0);

        while (balanceChangesPopup.isActiveAndEnabled)
        {
            yield return null;
        }

        currentNotification = null;
        playerData.UpdateLastMessageReadDate();
        yield break;
    }

    /// <summary>
    /// Shows one balance entry per page. OK on a middle entry moves to the next index; OK on the
    /// last closes. With 3 entries, pages 0 and 1 chain onward and page 2 closes. An index past the
    /// end, including 0 on an empty series, closes at once.
    /// </summary>
    private void ShowNotificationBalanceSeries(BalanceNewsData newsData, int index)
    {
        Debug.Log("ShowNotificationBalanceSeries MessageId " + newsData.MessageId);

        if (newsData.balanceChangeSeries.Count <= index)
        {
            StartCoroutine(ClosePopup(balanceChangesPopup, 0.3f));
            return;
        }

        bool lastOfSeries = index == newsData.balanceChangeSeries.Count - 1;
        BalanceNewsDataDisplay balanceNewsData = new BalanceNewsDataDisplay(newsData.GetLocalizedMessage(), newsData.balanceChangeSeries[index], lastOfSeries);
        if (lastOfSeries)
        {
            balanceChangesPopup.ShowBalanceChanges(balanceNewsData, this, delegate (bool ok)
            {
                StartCoroutine(ClosePopup(balanceChangesPopup, 0.3f));
            });
        }
        else
        {
            balanceChangesPopup.ShowBalanceChanges(balanceNewsData, this, delegate (bool ok)
            {
                ShowNotificationBalanceSeries(newsData, index + 1);
            });
        }
    }

    public void ShowNewsFromInbox(NewsPieceData newsData)
    {
        StartCoroutine(ShowNewsFromInboxRoutine(newsData));
    }

    /// <summary>
    /// Inbox entry point from settings: closes settings and polls every 1.5 seconds until it is
    /// gone, then shows balance changes as a series, or a message or confirmation as with queued
    /// news.
    /// </summary>
    public IEnumerator ShowNewsFromInboxRoutine (NewsPieceData newsData)
        {
        Debug.Log ("Start ShowNewsFromInbox");
        StartCoroutine (ClosePopup (settingsPopup));
        while (settingsPopup.isActiveAndEnabled)
        {
            Debug.Log ("settingsPopup.isActiveAndEnabled " + settingsPopup.isActiveAndEnabled);
            yield return new WaitForSeconds (1.5f);
        }

        if (newsData.GetMessageType () == NewsMessageType.balanceChanges)
        {
            Debug.Log ("Balance changes");
            StartCoroutine (OpenPopup (balanceChangesPopup));
            ShowNotificationBalanceSeries ((BalanceNewsData)newsData, 0);
            yield break;
        }

        Debug.Log ("Not balanceChanges");
        if (String.IsNullOrEmpty (newsData.Url))
        {
            StartCoroutine (OpenPopup (messagePopup));
            messagePopup.ShowMessage (newsData.GetLocalizedMessage (), delegate (bool ok) {
                StartCoroutine (ClosePopup (messagePopup, 0.3f));

            });
        }
        else
        {
            StartCoroutine (OpenPopup (confirmationPopup));
            confirmationPopup.ShowMessage (newsData.GetLocalizedMessage (), delegate (bool goToUrl)
            {
                StartCoroutine (ClosePopup (confirmationPopup, 0.3f));
                Debug.Log ("Clicked to go to message url " + newsData.Url + "? " + goToUrl);
                StartCoroutine (FinishShowingNotification (goToUrl ? newsData.Url : String.Empty));
            });
        }
    }
}
