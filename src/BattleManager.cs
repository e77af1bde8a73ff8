/*
 * Sets up the battle scene from the menu's chosen play mode up to the point where both sides have
 * a deck and a hero. Awake finds the persistent PlayerDataManager and the sibling network and
 * comms components. Start resets the UI, shifts HUD pieces by the aspect factor, fixes matchType
 * and calls SetupBoardPhase. SetupBoardPhase builds the player's raw data, deck and hero, then
 * branches on matchType: network modes join a battle room, while offline modes start
 * LoadAIOpponent, which builds the enemy side. The raw battle data for each side must be filled in
 * before CreateDeck and SetupFullHero read it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class BattleManager : MonoBehaviour
{
    public PhotonView photonView;
    public VarsGlobal globalVars;
    public VarsDevice desktopVariables;
    public VarsDevice mobileVariables;
    public ScenarioVariables defaultScenarioVars;
    public ScenarioVariables tutorialScenarioVars;
    public ScenarioVariables editorScenarioVars;
    public TutorialTipLibrary tutorialTipLibrary;
    public CardSprites cardSprites;
    public BattleAnims battleAnims;
    public Camera mainCamera;
    public CameraShake camShake;
    public FadingAudioSource bgAudioSource;
    public Shade shade;
    public Shade inGameShade;
    public TextMeshPro startText;
    public PlayerManager playerManager;
    public PlayerManager enemyManager;
    public PlayerHand playerHand;
    public PlayerHand enemyHand;
    public MinionManager playerMinionManager;
    public MinionManager enemyMinionManager;
    public DeckManager playerDeck;
    public DeckManager enemyDeck;
    public CemeteryManager cemeteryManager;
    public ClockManager clockManager;
    public YourTurnScript yourTurn;
    public PopupMenu settingsPopup;
    public GameObject settingsNormalButtons;
    public GameObject settingsTutorialButtons;
    public PopupMenu reconnectPopup;
    public ChatPopupMenu chatPopup;
    public ClickButtonSwitchable settingsButton;
    public ClickButtonSwitchable chatButton;
    public TextMeshPro playerChatMsgText;
    public TextMeshPro enemyChatMsgText;
    public GameObject playerChatGroup;
    public GameObject enemyChatGroup;
    public FatigueCard fatigueCard;
    public BattleCardDisplay cardToDisplay;
    public EnemySkillsDisplay enemySkillsDisplay;
    public TraitDefinitionDisplay cardToDisplayAbilities;
    public SpriteRenderer battleBg;
    public ActiveSkillDisplay activeSkillDesc;
    public TextMeshPro mulliganButton;
    public TextMeshPro mulliganText;
    public AudioSource audioSource;
    public ClickButtonNavigation musicButton;
    public ClickButtonNavigation musicButtonTutorial;
    public ClickButtonNavigation soundFXButton;
    public ClickButtonNavigation soundFXButtonTutorial;
    public ClickButtonNavigation muteChatButton;
    public ClickButtonNavigation skipTutorialButton;
    public ClickButtonNavigation loginTutorialButton;
    public GameObject redCross;
    public GameObject redLine;
    public GameObject playerPrebattle;
    public GameObject playerPreBattleRating;
    public TextMeshPro playerPreBattleRatingDif;
    public GameObject playerPreBattleGemsReward;
    public TextMeshPro playerPreBattleGemsRewardValue;
    public GameObject enemyPreBattleRating;
    public TextMeshPro enemyPreBattleRatingDif;
    public EnemyPrebattleScript enemyPrebattle;
    public GameObject rightHUD;
    public GameObject leftHUD;
    public TextMeshPro targetingText;
    public TutorialLesson tutorialLesson;
    public TutorialTipScript smallTutorialTip;
    public TutorialTipScript tutorialTip;
    public SmirkilTipScript smirkilTip;
    public TutorialPointer tutorialPointer;
    public GameObject tutorialTutor;
    public PopupMenu disconnectPopup;
    public MessagePopup messagePopup;
    public TextMeshPro disconnectText;
    public TextMeshPro disconnectTimerText;
    public GameObject cardPrefab;
    public GameObject sandHitPrefab;
    public GameObject winButton;
    public GameObject testButtons;
    public GameObject shareButton;

    /// <summary>
    /// Backing field for matchType; every write goes through the logging setter.
    /// </summary>
    private MatchType _matchType;
    private AiScripted aiScriptedmanager;
    private BattleNetworkManager battleNetworkManager;
    private bool duringBattleFlag;
    private bool playerTurnFlag;
    private bool resolvingActionFlag;
    private bool enemyTargettingFlag;
    private UIstateOptions UIstate;
    private UIstateOptions savedUIState;
    private bool popupOpen;
    private bool waitingForEnemyMulligan;
    private bool waitingForMulliganAck;
    /// <summary>
    /// Card lists built by CreateDeck in SetupBoardPhase (player) and LoadAIOpponent (enemy), then
    /// shuffled in place unless the match is a tutorial.
    /// </summary>
    private List<CardScript> playerShuffledDeck;
    private List<CardScript> enemyShuffledDeck;
    private CardScript cardTracked;
    private CardScript targetedUnitTarget;
    private Collider2D[] targetOnMouseUp;
    private List<BattleAction> actionQueue;
    private List<BattleAction> instantQueue;
    private List<BattleAction> interruptQueue;
    private GameObject targetedSpellAnim;
    private int playerFatigue;
    private int enemyFatigue;
    private List<string> tipQueue;
    private int unitInPlayCounter;
    private int cardUniqueIDCounter;
    private int thisTurnActionCounter;
    private int totalSentActionCounter;
    private CardScript cardSelected;
    private bool waitingToResolveActiveAbilityFlag;
    private bool executingTutorialActionsFlag;
    private System.DateTime matchStartTime;
    private bool chatMuted;
    private List<SoundAsset> soundsToPlay;
    private bool finishedSavingMatchResultFlag;
    private bool waitingForTutorialTipFlag;
    private BlockingOverlay _blockingOverlay;
    private BattleWinner _battleWinner;
    private BattleResult _battleResult;
    private float _matchDurationMin;
    private OnlineRankedMatchResult _rankedMatchResult;
    private bool failedToLoadRankedResult;
    /// <summary>
    /// Starts true, so no tutorial turn-start work counts as pending until something clears it.
    /// </summary>
    private bool finishedTutorialTurnStartActions = true;
    /// <summary>
    /// Scene opens in ChooseMode; SetupBoardPhase moves it to SearchingOpponent, and LoadAIOpponent
    /// to LoadingOpponent.
    /// </summary>
    private BattleStage _battleStage = BattleStage.ChooseMode;
    private Vector2 pointerCursorStart = Vector2.zero;
    /// <summary>
    /// Defaults to full volume; only the event-boss and special-battle-audio branches in
    /// SetupBoardPhase replace it.
    /// </summary>
    private float targetMusicVolume = 1f;
    private bool chatAvailable = true;

    /// <summary>
    /// Worked out again on every read, so its value follows matchType. Tutorials always get the
    /// tutorial set; other modes get the editor set when running in the Unity editor and the
    /// default set in a build.
    /// </summary>
    public ScenarioVariables scenarioVariables
    {
        get
        {
            if (matchType == MatchType.Tutorial)
            {
                return tutorialScenarioVars;
            }
            return Application.isEditor ? editorScenarioVars : defaultScenarioVars;
        }
    }

    public PlayerDataManager playerData { get; private set; }

    /// <summary>
    /// Stays null until Awake has found PlayerDataManager, for example when Awake returned early to
    /// load the Intro scene.
    /// </summary>
    public SoundAssetCollection soundCollection
    {
        get
        {
            if (playerData != null)
            {
                return playerData.soundCollection;
            }
            return null;
        }
    }

    public bool allowPlayerActionsFlag { get; private set; }
    public bool resolvingTurnEndFlag { get; private set; }
    public bool allowEnemyActionsFlag { get; private set; }
    public bool playerGoesFirst { get; set; }
    public bool firstPlayerInPvProom { get; set; }

    /// <summary>
    /// The setter logs each change, which makes later mode swaps visible in the log.
    /// </summary>
    public MatchType matchType
    {
        get { return _matchType; }
        private set
        {
            Debug.Log("Set matchType to " + value);
            _matchType = value;
        }
    }

    public string opponentPlayfabID { get; private set; }
    public DeckAndWarlordData playerRawBattleData { get; private set; }
    public DeckAndWarlordData enemyRawBattleData { get; private set; }
    public AI aiManager { get; private set; }
    public BattleCommsManager commsManager { get; private set; }
    public bool battleFinishedFlag { get; private set; }

    public BattleStage battleStage
    {
        get { return _battleStage; }
        private set
        {
            Debug.Log("battleStage changed from " + _battleStage + " to " + value);
            _battleStage = value;
        }
    }

    public int[] randomNumbers { get; set; }
    public int randomNumbersIndex { get; set; }
    public int turnCounter { get; private set; }

    /// <summary>
    /// Found by object name on first read, then stored through the private setter so later reads
    /// skip the search. If no object called "BlockingOverlay" exists, Find returns null and the
    /// GetComponent call throws.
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

    //LOAD INTRO

    private void Awake()
    {
        // These buttons are hidden first, so they stay hidden even if the method returns early
        // below.
        winButton.SetActive(false);
        testButtons.SetActive(false);
        Debug.Log("Starting battleManager");
        var playerDataManagerObj = GameObject.Find("PlayerDataManager");
        // GameObject.Find returns null when the battle scene is opened without the persistent data
        // object. In that case the Intro scene is loaded and the rest of Awake is skipped.
        if (playerDataManagerObj == null)
        {
            Debug.LogWarning("Can't find PlayerDataManager from BattleManager. Loading Intro scene");
            SceneManager.LoadScene("Intro");
            return;
        }

        GameMenuManager.currentScene = CurrentScene.Battle;
        playerData = playerDataManagerObj.GetComponent<PlayerDataManager>();

        // Starts DOTween with recycling off, safe mode on and default logging, and reserves room
        // for 200 tweeners and 10 sequences.
        DOTween.Init(false, true, LogBehaviour.Default).SetCapacity(200, 10);

        // Both components are read from the same GameObject as this manager.
        battleNetworkManager = GetComponent<BattleNetworkManager>();
        commsManager = GetComponent<BattleCommsManager>();
        soundsToPlay = new List<SoundAsset>();
    }
    private void Start()
    {
        aiManager = new AI();
        aiScriptedmanager = new AiScripted();

        // The queues are created in Start, not Awake, so they are null for anything that reaches
        // them earlier.
        actionQueue = new List<BattleAction>();
        instantQueue = new List<BattleAction>();
        interruptQueue = new List<BattleAction>();
        tipQueue = new List<string>();
        // A single-slot buffer allocated once, so whatever fills it can hold at most one collider.
        targetOnMouseUp = new Collider2D[1];

        settingsButton.switchedState = false;
        settingsPopup.gameObject.SetActive(false);

        chatButton.switchedState = false;
        chatPopup.gameObject.SetActive(false);

        playerChatMsgText.gameObject.SetActive(false);
        enemyChatMsgText.gameObject.SetActive(false);
        playerChatGroup.SetActive(false);
        enemyChatGroup.SetActive(false);

        chatPopup.SetupChatOptions(playerData.chatMessageKeys);

        cardToDisplay.gameObject.SetActive(false);
        activeSkillDesc.gameObject.SetActive(false);
        activeSkillDesc.InitialSetup();
        cardToDisplayAbilities.gameObject.SetActive(false);
        // The fatigue card starts at 1% of its scale and inactive.
        fatigueCard.transform.localScale = Vector3.one * 0.01f;
        fatigueCard.gameObject.SetActive(false);
        
        yourTurn.gameObject.SetActive(false);
        
        
        playerPrebattle.gameObject.SetActive(true);
        enemyPrebattle.gameObject.SetActive(true);
        smallTutorialTip.gameObject.SetActive(false);
        tutorialTip.gameObject.SetActive(false);
        smirkilTip.gameObject.SetActive(false);
        tutorialLesson.gameObject.SetActive(false);

        disconnectPopup.gameObject.SetActive(false);

        // Fixed starting x positions for the side HUDs, set before any battle stage moves them.
        rightHUD.transform.position = new Vector2(2.5f, 0);
        leftHUD.transform.position = new Vector2(-3.5f, 0);
        
        mulliganButton.gameObject.SetActive(false);
        mulliganText.gameObject.SetActive(false);

        firstPlayerInPvProom = false;
        battleFinishedFlag = false;

        turnCounter = 0;
        thisTurnActionCounter = 0;
        opponentPlayfabID = string.Empty;

        // Has to be set before the isTutorial checks below and before anything reads
        // scenarioVariables, which depends on it.
        matchType = GetStartingMatchType(GameMenuManager.playMode);
        Debug.Log($"$$$ Matchtype {matchType}");
        matchStartTime = System.DateTime.Now;

        bool isTutorial = matchType == MatchType.Tutorial;
        settingsTutorialButtons.SetActive(isTutorial);
        // Pressed once the stage index reaches the last stage. With 5 stages, index 4 or above
        // gives true.
        skipTutorialButton.pressedState = playerData.tutorialStageIndex >= playerData.tutorialStages.Count - 1;
        loginTutorialButton.pressedState = playerData.tutorialCompletedFlag;
        settingsNormalButtons.SetActive(!isTutorial);

        // Settings and chat buttons sit mirrored about the centre. With aspectAdjustNorm 0.5, newY
        // = 4.5 + 0.83 = 5.33, so settings goes to y 5.33 and chat to y -5.33.
        var newY = 4.5f + GameStaticData.aspectAdjustNorm * 1.66f;
        settingsButton.transform.position = new Vector2(settingsButton.transform.position.x, newY);
        chatButton.transform.position = new Vector2(chatButton.transform.position.x, -newY);



        // Pushes the hands apart: the player hand moves down and the enemy hand moves up by the
        // same amount. An aspect factor of 0 leaves them where they are.
        var handDeltaY = GameStaticData.aspectAdjustNorm * 0.95f;
        playerHand.transform.position = new Vector2(playerHand.transform.position.x, playerHand.transform.position.y - handDeltaY);
        enemyHand.transform.position = new Vector2(enemyHand.transform.position.x, enemyHand.transform.position.y + handDeltaY);
        
        
        // The chat popup's open position and the tutor are both lowered by the same delta, so
        // their spacing stays the same.
        var tutorDeltaY = GameStaticData.aspectAdjustNorm * 1.70f;
        chatPopup.openPos = new Vector2(chatPopup.openPos.x, chatPopup.openPos.y - tutorDeltaY);
        tutorialTutor.transform.position = new Vector2(tutorialTutor.transform.position.x, tutorialTutor.transform.position.y - tutorDeltaY);

        // The scale comes from DeviceVariables(), so these three texts move up by a different
        // amount depending on what that returns.
        var textDeltaY = GameStaticData.aspectAdjustNorm * DeviceVariables().unitYOffsetAdjFactor;
        
        startText.transform.position = new Vector2(startText.transform.position.x, startText.transform.position.y + textDeltaY);
        playerChatMsgText.transform.position = new Vector2(playerChatMsgText.transform.position.x, playerChatMsgText.transform.position.y + textDeltaY);
        enemyChatMsgText.transform.position = new Vector2(enemyChatMsgText.transform.position.x, enemyChatMsgText.transform.position.y + textDeltaY);

        UpdateSettingsButtonsText();

        // Must come last: it reads matchType, playerData and the UI state set up above.
        SetupBoardPhase();
    }

    private void SetupBoardPhase()
    {
        // Clock light and deck counts stay hidden until the prebattle stage has finished.
        clockManager.DisplayClockLight(false);
        playerDeck.DisplayDeckSize(false, 0);
        enemyDeck.DisplayDeckSize(false, 0);
        // Both sides start with the scenario's mana, so tutorial and non-tutorial matches can
        // start with different amounts.
        enemyManager.ResetMana(scenarioVariables.startingMana);
        playerManager.ResetMana(scenarioVariables.startingMana);

        // Called before any deck is created or shuffled.
        GenerateRandomNumbers();

        Debug.Log("Setting up player deck & hero");
        // Tutorials are exempt because their player deck comes from the tutorial stage, not from
        // currentPlayerDeck.
        if (playerData.currentPlayerDeck == null && matchType != MatchType.Tutorial)
        {
            Debug.LogError("Can't find currentPlayerDeck");
            SceneManager.LoadScene("GameMenu");
            return;
        }
        // The player's data must exist before CreateDeck and SetupFullHero below. The enemy data
        // may stay an empty shell until an opponent is chosen.
        SetPlayerRawBattleData();
        SetEnemyRawPlayerData();

        // Music priority: boss music if the event warlord asks for it, otherwise the event deck's
        // own audio when both the asset and its clip exist. Otherwise the clip already on
        // bgAudioSource plays at volume 1.
        if (matchType == MatchType.EventAI && enemyRawBattleData.deckWarlord.specialBossMusic)
        {
            Debug.Log("&&&& Special Boss music");
            bgAudioSource.Clip = soundCollection.bossEventMusic.clip;
            targetMusicVolume = soundCollection.bossEventMusic.volume;
        }
        else if (matchType == MatchType.EventAI
                 && playerData.GetEnemyAIDeck(GameMenuManager.eventStageData.EnemyDeckID).specialBattleAudio != null 
                 && playerData.GetEnemyAIDeck(GameMenuManager.eventStageData.EnemyDeckID).specialBattleAudio.clip != null)
        {
            Debug.Log("&&&& Special battle audio");
            bgAudioSource.Clip = playerData.GetEnemyAIDeck(GameMenuManager.eventStageData.EnemyDeckID).specialBattleAudio.clip;
            targetMusicVolume = playerData.GetEnemyAIDeck(GameMenuManager.eventStageData.EnemyDeckID).specialBattleAudio.volume;
        }
        else
        {
            Debug.Log("&&&& Normal battle audio");
        }
        // The clip and volume are picked even with music off; only playback depends on the
        // setting.
        if (GameStaticData.musicOn)
        {
            bgAudioSource.Play(targetMusicVolume);
        }
        
        
        // The last argument is true only in tutorials.
        playerShuffledDeck = CreateDeck(playerRawBattleData.cardLibrary, cardPrefab, true, 
            playerRawBattleData.deckWarlord.cardArmy, matchType == MatchType.Tutorial);
        
        // Tutorial decks keep their authored order and are never shuffled; only the first card is
        // switched on here.
        if (matchType == MatchType.Tutorial)
        {
            playerShuffledDeck[0].gameObject.SetActive(true);
        }
        else
        {
            ShuffleDeck(true);
        }

        SetupFullHero(playerRawBattleData, true);
        

        playerManager.SetName(playerData.playerName, true);

        enemyPrebattle.SetManager(this);
        // Set before the switch; the practice branch below resets it to ChooseMode while the
        // player picks an opponent.
        battleStage = BattleStage.SearchingOpponent;

        switch (matchType)
        {
            // Online modes log a search attempt, block the UI while waiting and join a network
            // room; the enemy side is filled in later.
            case MatchType.Ranked:
            case MatchType.Tournament:
            case MatchType.ClosedDeck:
                Debug.Log("Wait for opponent to show up");
                playerData.GameAnalytics.SendOpponentSearchAttempt(true, matchType);

                UIstate = UIstateOptions.waitForOpponent;
                enemyPrebattle.SetupRankedBattle();
                battleNetworkManager.MoveToBattleRoom(matchType);
                break;
            case MatchType.Practice:
            case MatchType.PracticeOffline:
                // A non-negative index means an opponent deck from the custom creation list was
                // already chosen, so the AI is loaded right away. Otherwise the player picks an
                // opponent offline.
                if (GameStaticData.customDeckCreationDeckIndex >= 0)
                {
                    SetEnemyPrebuiltDeckData(playerData.customCreationDecks.deckCollection[GameStaticData.customDeckCreationDeckIndex]);
                    enemyPrebattle.SetupDungeonBattle();
                    StartCoroutine(LoadAIOpponent());
                    break;
                }
                Debug.Log("Let player choose practice opponent");
                battleStage = BattleStage.ChooseMode;
                UIstate = UIstateOptions.waitForOpponent;
                enemyPrebattle.SetupPracticeBattle();
                battleNetworkManager.SetOffline();
                break;
            // The enemy data for events was already loaded in SetEnemyRawPlayerData, so the AI can
            // be built right away.
            case MatchType.EventAI:
                enemyPrebattle.SetupDungeonBattle();
                StartCoroutine(LoadAIOpponent());
                break;
            case MatchType.DirectDuel:
                Debug.Log("Wait for opponent to show up");
                UIstate = UIstateOptions.waitForOpponent;
                // The opponent ID is the challenger's name. Without a challenger the match is
                // cancelled, though the casual setup and room move below still run.
                if (GameMenuManager.challenger != null)
                {
                    opponentPlayfabID = GameMenuManager.challenger.name;
                }
                else
                {
                    CancelMatchResult(true, "Trying to set up DirectDuel but GameMenuManager.challenger = null");
                }
                enemyPrebattle.SetupCasualBattle();
                battleNetworkManager.MoveToBattleRoom(matchType);
                break;
            // Unless it yields, LoadAIOpponent's body runs inside StartCoroutine, so the enemy
            // deck and hero exist before FinishPrebattle. LoadAIOpponent skips FinishPrebattle for
            // tutorials, so it is called only once, here.
            case MatchType.Tutorial:
                StartCoroutine(LoadAIOpponent());
                battleNetworkManager.SetOffline();
                FinishPrebattle();
                break;
            // Modes not listed, such as ClosedDeckBot as a starting type, land here and get no
            // opponent setup.
            default:
                Debug.LogError("Failed to set up matchType " + matchType);
                break;
        }
    }

    /// <summary>
    /// Chooses one source for the player's deck, in priority order: a prebuilt deck for events that
    /// name one, the tutorial stage deck, the closed-mode deck, and otherwise the player's own hero
    /// and deck.
    /// </summary>
    private void SetPlayerRawBattleData()
    {
        if (matchType == MatchType.EventAI && !string.IsNullOrEmpty(GameMenuManager.eventStageData.PlayerDeckID))
        {
            Debug.LogWarning("Special event with prebuilt player data");
            playerRawBattleData = new DeckAndWarlordData(playerData.GetEnemyAIDeck(GameMenuManager.eventStageData.PlayerDeckID));
        }
        else if (matchType == MatchType.Tutorial)
        {
            Debug.Log("Loading tutorial prebuilt deck for player");
            playerRawBattleData = new DeckAndWarlordData(playerData.currentTutorialStage.playerDeck);
            // The tutorial can swap in the player's current hero while keeping the stage's cards.
            if (playerData.currentTutorialStage.playerOwnWarlord)
            {
                playerRawBattleData.SetWarlord(playerData.currentHero);
            }
        }
        else if (matchType == MatchType.ClosedDeck || matchType == MatchType.ClosedDeckBot)
        {
            Debug.Log("Loading ClosedDeck prebuilt deck for player");
            playerRawBattleData = new DeckAndWarlordData(playerData.GetPlayerClosedDeck());
            // Closed decks keep their cards but show the player's name instead of the deck's name.
            playerRawBattleData.deckName = playerData.playerName;
        }
        else
        {
            playerRawBattleData = new DeckAndWarlordData();
            playerRawBattleData.deckName = playerData.playerName;
            playerRawBattleData.deckWarlord = playerData.currentHero.cardScript;
            playerRawBattleData.chosenHeroPower = playerData.currentHero.chosenHeroPower;
            playerRawBattleData.chosenHeroTrait = playerData.currentHero.chosenHeroTrait;
            playerRawBattleData.chosenDefenseBonus = playerData.currentHero.chosenDefenseBonus;
            // The warlord level comes from the hero's experience points, and the ability getters
            // check it against each ability's unlock level.
            playerRawBattleData.warlordLevel = globalVars.GetHeroLevel(playerData.currentHero.expPoints);
            playerRawBattleData.cardLibrary = playerData.currentPlayerDeck.cardLibrary;
            playerRawBattleData.eloRating = playerData.currentEloRating;
        }
    }

    private void SetEnemyRawPlayerData()
    {
        // Always starts with a fresh, non-null object, so setters like
        // SetEnemyPracticeCustomDeckData can write fields into it even for modes that load no data
        // here.
        enemyRawBattleData = new DeckAndWarlordData();
        switch (matchType)
        {
            case MatchType.Tutorial:
                enemyRawBattleData = new DeckAndWarlordData(playerData.currentTutorialStage.aiDeck);
                break;
            case MatchType.EventAI:
                enemyRawBattleData = new DeckAndWarlordData(playerData.GetEnemyAIDeck(GameMenuManager.eventStageData.EnemyDeckID));
                break;
            // For online and practice modes this stays empty. It is filled later by
            // SetEnemyRandomDeckData, SetEnemyPrebuiltDeckData or SetEnemyPracticeCustomDeckData.
            case MatchType.Ranked:
            case MatchType.Tournament:
            case MatchType.DirectDuel:
            case MatchType.ClosedDeck:
                break;
            case MatchType.Practice:
            case MatchType.PracticeOffline:
                break;
            default:
                Debug.LogError("Unhandled matchType in SetEnemyRawPlayerData: " + matchType);
                break;
        }
    }

    public void SetEnemyPrebuiltDeckData(PrebuiltDeck prebuiltDeck)
    {
        enemyRawBattleData = new DeckAndWarlordData(prebuiltDeck);
    }
    
    /// <summary>
    /// Writes into the existing enemyRawBattleData, so SetEnemyRawPlayerData must have run first.
    /// Level 100 lets every ability pass the level checks unless one asks for more than 100.
    /// </summary>
    public void SetEnemyPracticeCustomDeckData(CardDeck chosenDeck, ChosenSkill activeAbility, ChosenSkill chosenTrait, ChosenSkill chosenDefense)
    {
        enemyRawBattleData.deckName = chosenDeck.deckName;
        enemyRawBattleData.deckWarlord = chosenDeck.deckHero;
        enemyRawBattleData.cardLibrary = chosenDeck.cardLibrary;
        enemyRawBattleData.chosenHeroPower = activeAbility;
        enemyRawBattleData.chosenHeroTrait = chosenTrait;
        enemyRawBattleData.chosenDefenseBonus = chosenDefense;
        enemyRawBattleData.warlordLevel = 100;
    }
    /// <summary>
    /// Picks an AI deck by the player's rank tier: tier 0 uses high-rank decks, tiers 1–2 mid-rank,
    /// 3–4 low-rank and 5 wood-division decks. Any other tier logs an error and falls back to the
    /// low-rank decks set up front.
    /// </summary>
    private void SetEnemyRandomDeckData()
    {
        var playerRankTier = playerData.GetCurrentTier();
        Debug.Log("SetRandomRankedAI for playerRankTier " + playerRankTier);

        DeckCollection decks = playerData.lowRankDecks;
        switch (playerRankTier)
        {
            case 0:
                decks = playerData.highRankDecks;
                break;
            case 1:
            case 2:
                decks = playerData.midRankDecks;
                break;
            case 3:
            case 4:
                decks = playerData.lowRankDecks;
                break;
            case 5:
                decks = playerData.woodDivisionDecks;
                break;
            default:
                Debug.LogError("SetEnemyRandomDeckData not defined for tier " + playerRankTier);
                break;
        }

        List<PrebuiltDeck> deckCollection = decks.deckCollection;
        // Closed modes ignore the tier and draw from all available closed decks.
        if (matchType == MatchType.ClosedDeck || matchType == MatchType.ClosedDeckBot)
        {
            deckCollection = playerData.closedDeckSettings.GetAllAvailableDecks();
        }

        // Random.Range with integers excludes the maximum, so with 4 decks the index is 0 to 3. An
        // empty list gives index 0, and the indexing below then throws.
        var randomIndex = Random.Range(0, deckCollection.Count);
        SetEnemyPrebuiltDeckData(deckCollection[randomIndex]);
        Debug.LogWarning("SetRandomRankedAI for playerRankTier " + playerRankTier + ", index " + randomIndex + 
                         " to deckName " + deckCollection[randomIndex].deckName);
        // The deck's name is replaced by a random entry from randomNames, so that name is the one
        // enemyManager.SetName later shows.
        enemyRawBattleData.deckName = playerData.randomNames[Random.Range(0, playerData.randomNames.Count)];
    }

    /// <summary>
    /// Builds a hero card from the warlord data and hands it to the matching side's PlayerManager.
    /// The isPlayer flag picks the side and is passed to CardSetup.
    /// </summary>
    private void SetupFullHero(DeckAndWarlordData fullHero, bool isPlayer)
    {
        GameObject cardObj = Instantiate(cardPrefab);
        CardScript cardScript = cardObj.GetComponent<CardScript>();
        cardScript.SetRawCardData(fullHero.deckWarlord, cardSprites);
        cardScript.CardSetup(this, cardSprites, isPlayer, fullHero.deckWarlord.cardArmy);
        var hPlayerManager = isPlayer ? playerManager : enemyManager;
        hPlayerManager.SetupFullHero(cardScript);

        // Tutorial stages can hide the warlord's active ability.
        if (matchType == MatchType.Tutorial && !playerData.currentTutorialStage.showWarlordAbility)
        {
            Debug.Log("Cancelling warlord active ability in tutorial");
            cardScript.HideWarlordActiveAbilityForTutorial();
        }

        // In tutorials both heroes, player and enemy, get the stage's startingPlayerHealth as
        // their maximum health. The change runs as a coroutine on this manager.
        if (matchType == MatchType.Tutorial)
        {
            StartCoroutine(cardScript.ChangeMaxHealth(playerData.currentTutorialStage.startingPlayerHealth));
        }
    }
    /// <summary>
    /// Gives the side's hero its active ability index, which may be -1 for none, and fires the
    /// trait's OnCardPlayed with the hero as both source and target.
    /// </summary>
    private void ActivateWarlordAbilities(bool isPlayer)
    {
        var cardScript = GetHero(isPlayer);

        var chosenPowerAbil = GetWarlordActiveAbility(isPlayer);
        cardScript.SetupWarlordActiveAbility(chosenPowerAbil);

        var traitAbility = GetHeroTrait(isPlayer);
        if (traitAbility != null)
        {
            traitAbility.OnCardPlayed(this, cardScript, cardScript);
        }
    }
    
    /// <summary>
    /// Returns the chosen active ability index, or -1 when the warlord has none, the choice is out
    /// of range, or the warlord's level is too low. Tutorials return 0 when the ability is shown
    /// and 1 otherwise, never -1. For example, choice 1 with minHeroLevel 10 and warlordLevel 8
    /// returns -1.
    /// </summary>
    public int GetWarlordActiveAbility(bool isPlayer)
    {
        if (matchType == MatchType.Tutorial)
        {
            return playerData.currentTutorialStage.showWarlordAbility ? 0 : 1;
        }
        var warlord = isPlayer ? playerRawBattleData : enemyRawBattleData;
        var chosenPowerAbil = (int) warlord.chosenHeroPower;
        if (!warlord.deckWarlord.hasActiveAbility || warlord.deckWarlord.activeAbilities == null)
        {
            return -1;
        }
        if (chosenPowerAbil >= warlord.deckWarlord.activeAbilities.Count)
        {
            return -1;
        }
        if (warlord.deckWarlord.activeAbilities[chosenPowerAbil].minHeroLevel > warlord.warlordLevel)
        {
            return -1;
        }
        return chosenPowerAbil;
    }
    /// <summary>
    /// Same rules as the active version, but for heroTrait and its levelUnlock. Only a null trait
    /// array counts as having none; there is no separate has-trait flag. For example, choice 2 with
    /// 2 traits returns -1 because index 2 is out of range.
    /// </summary>
    public int GetWarlordPassiveAbility(bool isPlayer)
    {
        Debug.Log("Start GetWarlordPassiveAbility");
        if (matchType == MatchType.Tutorial)
        {
            return playerData.currentTutorialStage.showWarlordPassive ? 0 : 1;
        }
        var warlord = isPlayer ? playerRawBattleData : enemyRawBattleData;
        var chosenPassiveAbility = (int) warlord.chosenHeroTrait;
        if (warlord.deckWarlord.heroTrait == null)
        {
            return -1;
        }
        Debug.Log("chosenPassiveAbility " + chosenPassiveAbility + "warlord.deckWarlord.heroTrait.Length " + warlord.deckWarlord.heroTrait.Length);
        if (chosenPassiveAbility >= warlord.deckWarlord.heroTrait.Length)
        {
            return -1;
        }
        if (warlord.deckWarlord.heroTrait[chosenPassiveAbility].levelUnlock > warlord.warlordLevel)
        {
            return -1;
        }
        Debug.Log("chosenPassiveAbility " + chosenPassiveAbility);
        return chosenPassiveAbility;
    }

    /// <summary>
    /// Polls once per frame until the wait time runs out or the enemy hero card becomes non-null.
    /// If by then no challenger and no opponent ID exist, it falls back to an AI opponent.
    /// </summary>
    public IEnumerator WaitForHumanOpponent(bool skipWait)
    {
        Debug.Log("Start WaitForHumanOpponent, skipWait " + skipWait + ", sec wait " + globalVars.waitForHumanBeforeAI);
        if (!skipWait)
        {
            var startTime = System.DateTime.UtcNow;
            var waitTime = globalVars.waitForHumanBeforeAI;
            // Inside the Unity editor the dev wait replaces the global wait.
            if (Application.isEditor)
            {
                waitTime = GameStaticData.devWaitForHumanSec;
            }
            while (System.DateTime.UtcNow.Subtract(startTime).TotalSeconds < waitTime && enemyManager.heroCard == null)
            {
                yield return null;
            }
            Debug.Log("Finished waiting for human opponent");
        }
        // Stops if the player left the battle scene while waiting.
        if (GameMenuManager.currentScene != CurrentScene.Battle)
        {
            yield break;
        }
        // Unity's overloaded comparison makes this false once the manager has been destroyed.
        if (this != null)
        {
            // A human counts as found when there is a challenger or the opponent ID is set.
            if (GameMenuManager.challenger != null || !string.IsNullOrEmpty(opponentPlayfabID))
            {
                Debug.Log("Human opponent was found!");    
                yield break;
            }

            Debug.Log("$$$ No human opponent was found!");
            SetEnemyRandomDeckData();
            battleNetworkManager.UseAiRoom();
            // The placeholder challenger is set after the AI deck and room, so any later check of
            // GameMenuManager.challenger sees it as non-null.
            GameMenuManager.challenger = new PhotonPlayer(true, 0, string.Empty);
            Debug.Log("GameMenuManager.challenger set to default challenger " + GameMenuManager.challenger.name);
            StartCoroutine(LoadAIOpponent());
        }
    }

    /// <summary>
    /// Builds the enemy side from enemyRawBattleData: its deck (shuffled unless tutorial), hero and
    /// name. For non-tutorial matches it ends by calling FinishPrebattle.
    /// </summary>
    public IEnumerator LoadAIOpponent()
    {
        Debug.Log("Loading AI opponent");
        battleStage = BattleStage.LoadingOpponent;

        // When a human was wanted, the match type is adjusted to its bot form before the decks are
        // built.
        if (IsDesiredHumanOpponent())
        {
            AdaptMatchTypeToBot();
        }
        // If no enemy deck was set by any path, the battle is dropped and the game menu scene is
        // loaded.
        if (enemyRawBattleData == null || enemyRawBattleData.cardLibrary == null)
        {
            Debug.LogError("Can't find enemyDeck");
            SceneManager.LoadScene("GameMenu");
            yield break;
        }

        enemyShuffledDeck = CreateDeck(enemyRawBattleData.cardLibrary, cardPrefab, false, 
            enemyRawBattleData.deckWarlord.cardArmy, matchType == MatchType.EventAI || matchType == MatchType.Tutorial);
        if (matchType != MatchType.Tutorial)
        {
            ShuffleDeck(false);
        }

        
        SetupFullHero(enemyRawBattleData, false);

        enemyManager.SetName(enemyRawBattleData.deckName, false);

        // Checked again after AdaptMatchTypeToBot, since that may have changed matchType. When
        // true, the ranked opponent-found presentation runs to the end before prebattle finishes.
        if (IsDesiredHumanOpponent())
        {
            yield return StartCoroutine(enemyPrebattle.RankedOpponentFound());
        }

        if (IsNotifyGameStartedNeeded())
        {
            playerData.NotifyRankedGameStarted(string.Empty, matchType);
        }
        // Tutorials call FinishPrebattle from SetupBoardPhase instead, so it runs only once.
        if (matchType != MatchType.Tutorial)
        {
            FinishPrebattle();
        }
    }
}
