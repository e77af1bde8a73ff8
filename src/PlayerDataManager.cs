using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using PlayFab;
using PlayFab.ClientModels;
using I2.Loc;
using OpenIABEvents;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

public partial class PlayerDataManager : MonoBehaviour
{
	public static PlayerDataManager singletonManager;
	public int dataVersion = 0;
	public CardsCollection cardCollection;
	public CardsCollection heroCollection;
	public DeckCollection prebuiltDeckCollection;
	public DeckCollection practiceDecks;
	public DeckCollection customCreationDecks;
	public DeckCollection woodDivisionDecks;
	public DeckCollection lowRankDecks;
	public DeckCollection midRankDecks;
	public DeckCollection highRankDecks;
	public PrebuiltSortedDeck playerTutorialDeck;
	public PrebuiltSortedDeck enemyTutorialDeck;

	public List<TutorialStage> tutorialStages;

	public QuestCollection oneOffQuestCollection;
	public QuestCollection questCollection;
	public EventSprites eventSprites;
	public SoundAssetCollection soundCollection;
	public MineCollection offlineMineCollection;
	public VarsGlobal globalVars;
	public Sprite[] rankSprites;
	public int[] starsForRank;
	public int[] rankForTier;

	public ShopItemCollection gemsShopItems;
	public ShopItemCollection boosterShopItems;
	public ShopItemCollection eventEntranceItems;

	public List<ShopItemCollection> specialShopItems;
	public List<ShopItem> dailyBoosterItems = new List<ShopItem>();

	public TimedEventDecks availableEventDecks;
	public TimedEventDecks allClosedDecks;
	public ClosedDeckSettings closedDeckSettings;

	public OnlineMineData currentMine;
	public Dictionary<string, int> achievementsData;

	public int legendElo;
	public int platinumElo;
	public int goldElo;
	public int silverElo;
	public int bronzeElo;


	public List<OnlineMineData> availableMines = new List<OnlineMineData>();

	public string[] chatMessageKeys;
	public List<String> randomNames;

	private string appStoreUrl = "https://itunes.apple.com/us/app/drakenlords/id000000000?ls=1&mt=8";
	private string appStoreRateUrl = "itms-apps://itunes.apple.com/app/id000000000";

	private string androidUrl = "https://play.google.com/store/apps/details?id=com.example.drakenlords";
	private string androidRateUrl = "https://play.google.com/store/apps/details?id=com.example.drakenlords";

	public string storeUrl {
		get {
			return androidUrl;
		}
	}

	public string storeRateUrl {
		get {
			return androidRateUrl;
		}
	}

	public string gameVersion = "0.8.0";
	public string forumUrl = "http://forum.game.example/forums";

	//Data
	public bool enableSaveFlag { get; set; }

	public int tournamentTotalVictories = 0;
	public int tournamentBestVictories = 0;
	public int tournamentCurrentVictories = 0;
	public int tournamentRank = 0;

	private int nextQuestIndex = 0;
	private int lastOneOffQuestShown;

	public List<ActiveQuest> activeQuests = new List<ActiveQuest>();

	private string _playerName;

	public string playerName {
		get {
			if(string.IsNullOrEmpty(_playerName) ) {
				_playerName = ScriptLocalization.Get("MenuLogin/Guest");
			}
			return _playerName;
		}
	}

	public bool firstMineUnlocked = false;
	public bool tutorialCompletedFlag { get; private set; }
	public bool signedOutOfGooglePlayFlag { get; set; }
	public bool deckTipSeenFlag { get; set; }
	public bool mainMenuTipSeenFlag { get; set; }
	public bool skillsTipSeenFlag { get; set; }
	public bool questsTipSeenFlag { get; set; }
	public bool changeWarlordTipSeenFlag { get; set; }

	public bool ratedGameFlag { get; set; }
	public bool deckEditedFlag { get; set; }

	public FullOwnedCardCollection ownedCardsCollection { get; private set; }
	private List<OwnedHero> _ownedHeroCollection;

	public List<OwnedHero> ownedHeroCollection {
		get {
			if(_ownedHeroCollection == null) {
				_ownedHeroCollection = new List<OwnedHero>();
			}
			return _ownedHeroCollection;
		}
		private set	{
			Debug.LogWarning("Setting ownedHeroCollection");
			_ownedHeroCollection = value;
		}
	}

	private CardDeck _currentPlayerDeck;

	public CardDeck currentPlayerDeck	{
		get	{
			return _currentPlayerDeck;
		}
		set	{
			Debug.Log("CurrentPlayerDeck actually updated");
			_currentPlayerDeck = value;
			if(_currentPlayerDeck != null) {
				if(_currentPlayerDeck.deckHero != null) {
					if(_currentHero.cardScript != null && _currentPlayerDeck.deckHero != _currentHero.cardScript) {
						for(int i = 0; i < ownedHeroCollection.Count; i++) {
							if(ownedHeroCollection[i].cardScript == _currentPlayerDeck.deckHero) {
								_currentHero = ownedHeroCollection[i];
								timedEventsSynced = false;
							}
						}
					}

					_currentHero.currentDeckId = _currentPlayerDeck.deckId;

					if(IsLoggedIn) {
						Dictionary<string,string> data = new Dictionary<string, string>();
						data.Add("currentDeck", _currentPlayerDeck.deckId);
						data.Add("currentHero", _currentHero.cardScript.uniqueId);
						UpdateOnlineUserData(data, null);
						UpdateCurrentCharacterDeck();
					}
				}
			}
		}
	}

	public int GetHeroDeckCount(RawCardScript hero)
	{
		return customDecks.OrderBy(customDeck => customDeck.deckIndexForHero).Where(customDeck => customDeck.deckHero == hero).Count();
	}

	private string _playFabId;

	public string playFabId {
		get {
			return _playFabId;
		}
		set {
			_playFabId = value;
		}
	}

	private OwnedHero _currentHero;

	public OwnedHero currentHero	{
		get {
			return _currentHero;
		}
		set	{
			_currentHero = value;
			timedEventsSynced = false;
		}
	}

	private int _playerGold;

	public int playerGold {
		get {
			return _playerGold;
		}
		set	{
			_playerGold = value;
		}
	}

	private int _playerGems;

	public int playerGems {
		get {
			return _playerGems;
		}
		set {
			_playerGems = value;
		}
	}

	public int tempPlayerGems { get; private set; }
	public int tempPlayerGold { get; private set; }


	public int maxSeasonRankStars { get; private set; }
	public int currentEloRating { get; set; }

	private int lastSeasonPlayed { get; set; }
	private int lastSeasonLogin { get; set; }

	private List<PackBoxData> packBoxData;

	private List<CardDeck> _customDecks;

	private bool finishedLoading;

	public List<CardDeck> customDecks {
		get {
			if(_customDecks == null) {
				_customDecks = new List<CardDeck>();
			}
			return _customDecks;
		}
		set {
			_customDecks = value;
		}
	}

	public int forumPostCount { get; private set; }

	public List<string> currentClosedDeck { get; private set; }
	public OnlineHighestPosition onlineHighestPosition { get; private set; }

	public int legendPoints { get; private set; }
	public int maxRating { get; private set; }
	public int arenaMaxWins { get; private set; }
	public int arenaRuns { get; private set; }

	public int tutorialStageIndex { get; private set; }

	public TutorialStage currentTutorialStage {
		get {
			if(tutorialStages == null) {
				return null;
			}
			if(tutorialStageIndex >= tutorialStages.Count) {
				return tutorialStages[tutorialStages.Count - 1];
			}
				return tutorialStages[tutorialStageIndex];

		}
	}

	public string[] unlockedPracticeDecks { get; private set; }

	public List<RawCardScript> fullCardCollection { get; set; }

	public List<RawCardScript> fullHeroCollection { get; set; }

	public CardArmy initialArmy { get; private set; }

	public List<string> activePromotions { get; private set; }

	public int rankedMatchesPlayed { get; set; }
	public int rankedMatchesWon { get; set; }
	public int casualMatchesPlayed { get; set; }
	public int casualMatchesWon { get; set; }
	public int practiceMatchesPlayed { get; set; }
	public int practiceMatchesWon { get; set; }
	public int practiceMinionsPlayed { get; set; }
	public int practiceSpellsPlayed { get; set; }
	public int practiceMinionsKilled { get; set; }
	public int casualMinionsPlayed { get; set; }
	public int casualSpellsPlayed { get; set; }
	public int casualMinionsKilled { get; set; }
	public int rankedMinionsPlayed { get; set; }
	public int rankedSpellsPlayed { get; set; }
	public int rankedMinionsKilled { get; set; }

	public int openedBoostersCount { get; set; }

	public int newQuestAvailable { get; set; }

	public bool hasOnlineAccount	{
		get {
			return !string.IsNullOrEmpty(GameStaticData.loginName);
		}
	}

	public bool isGuestAccount { get; private set; }

	public bool accountNameChosen { get; private set; }

	private ShopDatabase shopDB = new ShopDatabase();
	private List<InAppPurchaseData> pendingInAppPurchases = new List<InAppPurchaseData>();

	private Dictionary<string, CatalogItem> playFabCatalog = new Dictionary<string, CatalogItem>();

	public ShopDatabase shopDatabase {
		get {
			return shopDB;
		}
	}

	public Dictionary<string, CatalogItem> catalog {
		get {
			return playFabCatalog;
		}
	}

	public bool timedEventsSynced { get; set; }

	private static InAppPurchaseProxy inAppPurchase;

	public InAppPurchaseProxy InAppPurchase {
		get {
			return inAppPurchase;
		}
	}

	private bool scriptRequestInitialized = false;

	public List<TimedEventMainData> _availableTimedEvents;

	public List<TimedEventMainData> availableTimedEvents	{
		get {
			if(_availableTimedEvents == null) {
				_availableTimedEvents = new List<TimedEventMainData>();
			}
			return _availableTimedEvents;
		}
		set	{
			_availableTimedEvents = value;
		}
	}

	private List<PlayerTimedEventData> _playerEventData;

	private List<PlayerTimedEventData> playerEventData {
		get {
			if(_playerEventData == null) {
				_playerEventData = new List<PlayerTimedEventData>();
			}
			return _playerEventData;
		}
		set {
			_playerEventData = value;
		}
	}

	public List<DisplayedEvent> availableEventsList { get; set; }

	public int currentlySelectedEventIndex { get; set; }

	public DisplayedEvent currentlySelectedEvent {
		get	{
			return currentlySelectedEventIndex < availableEventsList.Count && currentlySelectedEventIndex >= 0 ? availableEventsList[currentlySelectedEventIndex] : null;
		}
	}

	public bool matchWonAnimPending { get; set; }
	public bool matchLostAnimPending { get; set; }

	public DateTime loginTime;
	public DateTime pauseTime;

	private Dictionary<string, TournamentData> _tournamentData = new Dictionary<string, TournamentData>();
	public Dictionary<string, TournamentData> tournamentData {
		get {
			return _tournamentData;
		}
		private set {
			_tournamentData = value;
		}
	}
	private List<OnlineTournamentReward> _pendingTournamentRewards;

	public List<OnlineTournamentReward> pendingTournamentRewards {
		get {
			return _pendingTournamentRewards;
		}
	}

	public bool hasPendingTournamentRewards {
		get {
			return (pendingTournamentRewards != null && pendingTournamentRewards.Count > 0);
		}
	}

	private List<string> _pendingReferralGifts = new List<string>();

	public List<string> pendingReferralGifts {
		get {
			return _pendingReferralGifts;
		}
	}

	public bool hasSentReferralRequest { get; private set; }

	public List<string> referralData { get; private set; }

	public int activeExpansion { get; private set; }

	private GetPlayerCombinedInfoResult fullUserInfo;
	private GetPlayerCombinedInfoResultPayload userInfo {
		get {
			return fullUserInfo.InfoResultPayload;
		}
	}

	public int currentSeason {
		get {
			if(onlinePlayerData != null && onlinePlayerData.SeasonData != null) {
				return onlinePlayerData.SeasonData.SeasonNumber;
			}
			return 0;
		}
	}

	private DateTime lastTimeQuestCancel = new DateTime(2000, 1, 1);

	public bool CanCancelQuest {
		get {
			var timeSpan = DateTime.Now.ToUniversalTime() - lastTimeQuestCancel;
			return timeSpan.TotalDays >= 1;
		}
	}

	private bool hasDownloadUserData = false;
	private OnlinePlayerData onlinePlayerData;
	private long inventoryTimestamp;

	[SerializeField]
	private List<Tips> tips;

	private GameAnalytics gameAnalytics = new GameAnalytics();
	public GameAnalytics GameAnalytics { get { return gameAnalytics; } }

	private bool uploadingDataFlag = false;

	private GooglePlayManager googlePlayManager = new GooglePlayManager();

	public Queue<IngameNotification> notificationQueue { get { return _notificationQueue; } }

	private Queue<IngameNotification> _notificationQueue = new Queue<IngameNotification>();

	private string mailchimpListId = "MAILCHIMP_LIST_ID";

	//FRIENDS
	public List<String> pendingFriendRequests = new List<String>();
	private List<String> pendingFriendResponses = new List<String>();
	private List<String> friendsRequestsSent = new List<string>();
	public List<PlayFab.ClientModels.FriendInfo> friends = new List<PlayFab.ClientModels.FriendInfo>();
	private Dictionary<string, UserAccountInfo> pendingFriendRequestsUserInfos = new Dictionary<string, UserAccountInfo>();

	// Use this for initialization
	void Start()
	{
		CustomExecuteCloudScriptRequest.ClientVersion = gameVersion;
		Debug.Log("Custom cloud requests version set to " + CustomExecuteCloudScriptRequest.ClientVersion);
		cardCollection.hideFlags = HideFlags.None;

		if(singletonManager != null) {
			DestroyImmediate(this.gameObject);
			return;
		}
		else {
			singletonManager = this;
		}

		DontDestroyOnLoad(this);

		if(inAppPurchase == null) {
			inAppPurchase = new InAppPurchaseOpenIAB();
		}
		inAppPurchase.playerData = this;
		shopDB.InitializeLocalData(this, inAppPurchase);

		fullCardCollection = cardCollection.cardLibrary;
		fullHeroCollection = heroCollection.cardLibrary;

		if(currentPlayerDeck == null) {
			LoadPlayerData();
		}

		newQuestAvailable = 0;

		timedEventsSynced = false;

		GameStaticData.soundCollection = soundCollection;

		inAppPurchase.Init();
	}

	void OnApplicationQuit()
	{
		Debug.LogWarning("SavePlayerData before exiting application. Available warlords: " + ownedHeroCollection.Count + ", enableSaveFlag = " + enableSaveFlag);
		if(enableSaveFlag) {
			SavePlayerData();
		}
	}

	void OnApplicationPause(bool pause)
	{
	}

	public bool HasFinishedLoading()
	{
		return finishedLoading;
	}

	private void RunTests()
	{
		Debug.Log("Running tests");

		for(int i = 0; i < highRankDecks.deckCollection.Count; i++) {
			if(highRankDecks.deckCollection[i].cardLibrary.Count != GameStaticData.deckSize) {
				Debug.LogError("highRankDecks deck " + highRankDecks.deckCollection[i].deckName + " only has cards " + highRankDecks.deckCollection[i].cardLibrary.Count);
			}
		}
		for(int i = 0; i < midRankDecks.deckCollection.Count; i++) {
			if(midRankDecks.deckCollection[i].cardLibrary.Count != GameStaticData.deckSize) {
				Debug.LogError("midRankDecks deck " + midRankDecks.deckCollection[i].deckName + " only has cards " + midRankDecks.deckCollection[i].cardLibrary.Count);
			}
		}
		for(int i = 0; i < lowRankDecks.deckCollection.Count; i++) {
			if(lowRankDecks.deckCollection[i].cardLibrary.Count != GameStaticData.deckSize) {
				Debug.LogError("lowRankDecks deck " + lowRankDecks.deckCollection[i].deckName + " only has cards " + lowRankDecks.deckCollection[i].cardLibrary.Count);
			}
		}
		for(int i = 0; i < woodDivisionDecks.deckCollection.Count; i++) {
			if(woodDivisionDecks.deckCollection[i].cardLibrary.Count != GameStaticData.deckSize) {
				Debug.LogError("woodDivisionDecks deck " + woodDivisionDecks.deckCollection[i].deckName + " only has cards " + woodDivisionDecks.deckCollection[i].cardLibrary.Count);
			}
		}
	}

	public void CheckNewVersion(Action<bool, Version, PlayFabErrorCode> callback)
	{
		Debug.Log("CheckNewVersion");
		#if UNITY_IOS

		string platform = "IOSVersion";
		#else
		string platform = "AndroidVersion";
		#endif
		if(platform != null) {
			var versionRequest = new GetTitleDataRequest {
				Keys = new List<string> { platform }
			};
			PlayFabClientAPI.GetTitleData(versionRequest, response => {
				var serverVersion = new Version(response.Data[platform]);
				Debug.Log("serverVersion " + serverVersion.ToString());
				var currentVersion = new Version(gameVersion);
				Debug.Log("Callback with current version " + currentVersion.ToString());
				if(serverVersion > currentVersion) {
					callback(true, serverVersion, PlayFabErrorCode.Success);
				}
				else {
					callback(false, currentVersion, PlayFabErrorCode.Success);
				}
			}, error => {
				Debug.LogError("GetTitleData versionRequest error");
				callback(false, null, error.Error);
			});
		}
		else {
			callback(false, new Version(1, 0), PlayFabErrorCode.Success);
		}
	}

	public string GetCurrencySymbol()
	{
		return "$";
	}

	public void RefreshTimedEvents(Action<bool, PlayFabError> callback)
	{
		timedEventsSynced = false;

		if(initialArmy == CardArmy.None) {
			Debug.LogError("initialArmy wasn't set, there was some problem loading the data");
			if(currentHero != null && GetHighestWarlordLevel() < 3) {
				initialArmy = currentHero.cardScript.cardArmy;
			}
		}
		string currentUniqueId = null;
		if(currentlySelectedEvent != null && currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.Tournament) {
			currentUniqueId = currentlySelectedEvent.eventMainData.UniqueId;
		}
		bool tourneySelected = false;
		bool campaignSelected = false;
		availableEventsList = new List<DisplayedEvent>();
		for(int i = 0; i < availableTimedEvents.Count; i++) {
			Debug.Log("%%%% Evaluating event: " + availableTimedEvents[i].UniqueId);
			if(IsEventAvailable(availableTimedEvents[i])) {
				DisplayedEvent newEvent = new DisplayedEvent();
				newEvent.eventMainData = availableTimedEvents[i];
				for(int j = 0; j < playerEventData.Count; j++) {
					if(playerEventData[j].TimedEventID == newEvent.eventMainData.UniqueId) {
						newEvent.eventPlayerData = playerEventData[j];
					}
				}
				if(newEvent.eventPlayerData == null) {
					PlayerTimedEventData player = new PlayerTimedEventData(newEvent.eventMainData);
					newEvent.eventPlayerData = player;
					playerEventData.Add(player);
				}

				availableEventsList.Add(newEvent);
				if(newEvent.eventMainData.GetEventType() == TimedEventType.Campaign) {
					currentlySelectedEventIndex = availableEventsList.IndexOf(newEvent);
					campaignSelected = true;
				}
				if(!campaignSelected) {
					if((newEvent.eventMainData.UniqueId == currentUniqueId) || newEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck) {
						currentlySelectedEventIndex = availableEventsList.IndexOf(newEvent);
						tourneySelected = true;
					}
				}
				if(!campaignSelected && !tourneySelected && newEvent.eventPlayerData.AttemptsLeft > 0) {
					currentlySelectedEventIndex = availableEventsList.IndexOf(newEvent);
				}
				Debug.Log("Adding event " + newEvent.eventMainData.UniqueId + ", completed " + newEvent.eventPlayerData.EventCompletedFlag);
			}
		}
		timedEventsSynced = true;
		callback(true, null);
	}

	public void ChangeCurrentEventToCampaign()
	{
		Debug.Log("Trying to ChangeCurrentEventToCampaign");
		for(int i = 0; i < availableEventsList.Count; i++) {
			Debug.Log("Checking " + availableEventsList[i].eventMainData.UniqueId + ", type " + availableEventsList[i].eventMainData.GetEventType() + ", completed: " + availableEventsList[i].eventPlayerData.EventCompletedOnceFlag);
			if(availableEventsList[i].eventMainData.GetEventType() == TimedEventType.Campaign && !availableEventsList[i].eventPlayerData.EventCompletedOnceFlag) {
				currentlySelectedEventIndex = i;
			}
		}
	}

	public bool IsEventCompleted(string eventName)
	{
		for(int i = 0; i < playerEventData.Count; i++) {
			if(playerEventData[i].TimedEventID == eventName && playerEventData[i].EventCompletedOnceFlag) {
				return true;
			}
		}
		return false;
	}

	bool IsEventAvailable(TimedEventMainData timedEvent)
	{
		if(timedEvent == null) {
			return false;
		}

		//Check if is campaign event of a different army
		if(timedEvent.GetEventType() == TimedEventType.Campaign && initialArmy != timedEvent.GetExclusiveForArmy() && timedEvent.GetExclusiveForArmy() != CardArmy.None) {
			return false;
		}

		//First take out gone dungeons
		if(timedEvent.TimedDungeonFlag) {
			DateTime date = timedEvent.EndDate.GetNormalDate();
			if(date.CompareTo(DateTime.Now.ToUniversalTime()) < 0) {
				return false;
			}
		}
		if(timedEvent.TimedDungeonFlag) {
			if(DateTime.Now.ToUniversalTime().CompareTo(timedEvent.StartDate.GetNormalDate()) < 0) {
				return false;
			}
		}
		//Check if you can play it again and have done so
		if(!timedEvent.CanPlayMultipleTimesFlag) {
			for(int i = 0; i < playerEventData.Count; i++) {
				if(playerEventData[i].TimedEventID == timedEvent.UniqueId && playerEventData[i].EventCompletedFlag) {
					Debug.Log("Found completed event that !canPlayMultipleTimesFlag " + playerEventData[i].TimedEventID);
					return false;
				}
			}
		}

		//Blocking event ID check, add if the timed event completion has been achieved once before
		if(!String.IsNullOrEmpty(timedEvent.BlockingEventID)) {
			bool pass = false;
			for(int i = 0; i < playerEventData.Count; i++) {
				if(playerEventData[i].TimedEventID == timedEvent.BlockingEventID) {
					if(playerEventData[i].EventCompletedOnceFlag || playerEventData[i].EventCompletedFlag) {
						pass = true;
					}
				}
			}
			if(!pass) {
				return false;
			}
		}


		//If its exclusive for an army, check if it's the current army
		if(timedEvent.GetExclusiveForArmy() != CardArmy.None && timedEvent.GetExclusiveForArmy() != currentHero.cardScript.cardArmy) {
			return false;
		}

		//Check if you don't own the army required
		if(timedEvent.GetMustNotOwnArmy() != CardArmy.None) {
			for(int i = 0; i < ownedHeroCollection.Count; i++) {
				if(ownedHeroCollection[i].cardScript.cardArmy == timedEvent.GetMustNotOwnArmy()) {
					return false;
				}
			}
		}

		return true;
	}
}
