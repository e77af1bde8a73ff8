/*
 * Runs the timed-events menu. It shows the available events as slots on a map, the selected
 * event's details and current stage (an enemy, a prize coffer, the player's closed deck or
 * tournament scores), and the buttons to pay entry, play, restart or collect. RefreshDungeonMenu
 * is the entry point: it fetches events from the server when they are not synced, and
 * RefreshEventsDisplayed then fills the map, stage tracker, event panel and start buttons from
 * playerData. Payments, prize grants and purchases go through playerData callbacks; on success
 * these start coroutines that animate the entrance, a won or lost match, the prize reveal or the
 * exit. Two shared flags tie this together: eventAnimFlag makes refreshes return early while an
 * animation runs, and allowBattleStart (with waitingForMoneyPurchaseFlag) makes the click handlers
 * ignore input until the animation or purchase ends.
 */
using I2.Loc;
using DG.Tweening;
using UnityEngine;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using PlayFab;
using UnityEngine.Profiling;


/// <summary>
/// Most methods use the inspector references below without null checks; only the music setup in
/// OnEnable tests its references first.
/// </summary>
public class MenuTimedEvents : PopupMenu
{

	public GameMenuManager manager;
	public EventSprites eventSprites;
	public StageTracker stageTracker;
	public ConfirmationPopup purchaseConfirmationPopup;
	public TextMeshPro dungeonTitleText;
	public TextMeshPro dungeonDescText;
	public TextMeshPro dungeonDifficultyText;

	public EventButtonSlot[] eventButtonSlots;
	public BasicCardScript displayIndividualCard;
	public SpriteRenderer multiIndividualCard;
	public GameObject prizeRevealGroup;
	public SpriteRenderer prizeRevealShade;
	public SpriteRenderer prizeImage;
	public SpriteRenderer prizeCoffer;
	public TextMeshPro prizeText;

	public BasicMineDisplay mineDisplay;

	public TextMeshPro randomCardInfoText;
	public StartDungeonButton gemStartButton;
	public StartDungeonButton gemRestartButton;
	public BuyButtonScript moneyStartButton;
	public ClickButtonNavigation playDungeonButton;
	public SpriteRenderer enemyImage;
	public TextMeshPro enemyNameText;
	public SpriteRenderer enemyBg;
	public GameObject seeDeckButton;
	public ParticleSystem newEnemyAnim;
	public SpriteRenderer enemyBeaten;
	public Sprite enemyBgNormalSprite;
	public Sprite enemyBgBossSprite;

	public GameObject attempsLeftGroup;
	public TextMeshPro attemptsLeftText;

	public GameObject currentEventPanel;
	public GameObject noMoreEventText;

	public GameObject tournamentPanel;
	public TMP_Text tournamentBestScore;
	public TMP_Text tournamentCurrentScore;
	public TMP_Text tournamentTotalScore;
	public TMP_Text tournamentRankingScore;
	public LeaderboardsPopup tournamentLeaderBoard;
	
	
	
	public float eventTitleYposBasic, eventTitleYposMovedDown;

	public DOTweenAnimation eventStartButton;
	public DOTweenAnimation eventPlayButton;

	public MessagePopup confirmPopup;

	public GameObject startEventAnim;
	public GameObject changeEnemyAnim;
	public GameObject openCofferAnim;
	public GameObject startEventLight;

	public ClickButtonSwitchable epicModeButton;
	
	/// <summary>
	/// Reads manager.playerData on every access, so manager must be assigned before any refresh or
	/// click handler runs.
	/// </summary>
	PlayerDataManager playerData
	{
		get
		{
			return manager.playerData;
		}
	}

	/// <summary>
	/// True while a match-result, exit or prize-reveal animation runs. RefreshEventsDisplayed,
	/// ClickCoffer and ClickFinishCollectPrize return early while it is set, so each coroutine
	/// clears it before calling RefreshDungeonMenu; otherwise that refresh would do nothing.
	/// </summary>
	public bool eventAnimFlag { get; private set; }

	/// <summary>
	/// Gates ClickPlay and the slot, epic and start clicks. Animations set it false when they begin
	/// and true when they end; DisplayTimedEventData also sets it true when no win or loss
	/// animation is pending.
	/// </summary>
	bool allowBattleStart;
	/// <summary>
	/// Cached by RefreshEventsDisplayed. The start handlers compare against this cached value, so
	/// it is only as current as the last refresh.
	/// </summary>
	int highestWarlordLevel;
	/// <summary>
	/// Holds the lock state of the selected event; while it is true, RefreshEventsDisplayed never
	/// configures the start buttons.
	/// </summary>
	bool isEventLocked;

	/// <summary>
	/// Set from the start of a real-money purchase until the entry-payment callback or a purchase
	/// error arrives; while set, slot, epic and start clicks are ignored.
	/// </summary>
	bool waitingForMoneyPurchaseFlag;

	/// <summary>
	/// Cards granted by the last prize collection. They are kept here so the tween callbacks
	/// DisplayIndividualRandomCardAnim and FinishedCollectPrizeAnim can read them later.
	/// </summary>
	List<RawCardScript> _grantedCards;
	/// <summary>
	/// Splits a packed leaderboard score into the ten-thousands part and the remainder, and shows
	/// one less than the ten-thousands part. Example: 30042 gives victories 3 and ranking 42;
	/// victories becomes 2, so the text is "2/10" over "(42)".
	/// </summary>
	static LeaderboardsPopup.FormatScore formatTournamentScore = (int score) =>
	{
		int victories = score / 10000;
		int ranking = score - (victories * 10000);
		victories--;
		return string.Format ("{0}/10\n({1})", victories, ranking);
	};
	/// <summary>
	/// Base duration in seconds for the fades and waits in the coroutines.
	/// FadeAllActiveDungeonElements has a parameter with the same name, which hides this field
	/// inside that method.
	/// </summary>
	public float stepTime = 0.6f;

	void OnEnable()
	{
		// Unity invokes the method by its name string, so renaming RefreshTimedEvents silently
		// stops the refresh. The first call comes after 60 seconds and then every 60 seconds,
		// until OnDisable cancels it.
		InvokeRepeating("RefreshTimedEvents", 60f, 60f);
		// Menu music starts only when sound effects are enabled and every reference in the chain
		// is present.
		if (GameStaticData.soundFxOn && audioSource != null && manager.soundCollection != null && manager.soundCollection.campaignMenuBg != null)
		{
			audioSource.clip = manager.soundCollection.campaignMenuBg.clip;
			audioSource.volume = manager.soundCollection.campaignMenuBg.volume;
			audioSource.Play();
		}
	}

	protected override void OnDisable()
	{
		// base.OnDisable keeps PopupMenu's own teardown; the music is stopped and the periodic
		// refresh cancelled so neither keeps running while the menu is hidden.
		base.OnDisable();
		if (audioSource != null)
		{
			audioSource.Stop();
		}
		CancelInvoke("RefreshTimedEvents");
	}

	/// <summary>
	/// Named target for InvokeRepeating. It goes straight to RefreshEventsDisplayed, so the
	/// periodic refresh only reaches the server through the expiry branch there.
	/// </summary>
	private void RefreshTimedEvents()
	{ 
		RefreshEventsDisplayed();
	}

	/// <summary>
	/// Full rebuild of the menu. Clearing first keeps stale texts and buttons off screen while a
	/// server fetch is pending.
	/// </summary>
	public void RefreshDungeonMenu()
	{

		Debug.Log("££ RefreshDungeonMenu, currentlySelectedEventIndex " + playerData.currentlySelectedEventIndex);


		ClearEventsMenu();
		// When events are not synced, the blocking overlay spins until
		// playerData.RefreshTimedEvents calls back. The display is rebuilt only on success with a
		// non-null list. A null list returns before UpdateUnseenEvents runs, while a failure still
		// updates the unseen counter.
		if (!playerData.timedEventsSynced) { 
			Debug.LogWarning("!playerData.timedEventsSynced");
			manager.blockingOverlay.StartSpinning(true);
			playerData.RefreshTimedEvents(delegate(bool success, PlayFabError error) { 
				manager.blockingOverlay.StopSpinning();
				if(success){
					if(playerData.availableEventsList == null)
					{
						Debug.LogWarning("No available events");
						return;
					}
					else{
						RefreshEventsDisplayed();
					}
				}
				else
				{
					Debug.LogError("Error on RefreshTimedEvents");
				}
				manager.UpdateUnseenEvents();
			});
		}
		else
		{
			RefreshEventsDisplayed();
		}
	}


	public void ClickShowTournamentLeaderboard()
	{
		// The stat name and score formatter must be set before the popup opens, so it loads and
		// formats this event's leaderboard.
		tournamentLeaderBoard.leaderbordStatNameValue = playerData.currentlySelectedEvent.eventMainData.EventStatName;
		tournamentLeaderBoard.formatScoreDelegate = formatTournamentScore;
		StartCoroutine(tournamentLeaderBoard.OpenPopup(0.3f));

	}

	public void ClickCloseTournamentLeaderboard()
	{
		StartCoroutine(tournamentLeaderBoard.ClosePopup(0.3f));
	}

	/// <summary>
	/// Hides the slots, prize visuals and start buttons and empties the texts. It leaves the enemy
	/// image, stage tracker and play button alone; DisplayTimedEventData sets those later.
	/// </summary>
	void ClearEventsMenu()
	{
		SupportMethods.SetSpriteAlpha(enemyBeaten, 0f);
		dungeonTitleText.text = string.Empty;
		dungeonDescText.text = string.Empty;
		dungeonDifficultyText.text = string.Empty;

		prizeCoffer.gameObject.SetActive(false);
		prizeRevealGroup.SetActive(false);
		prizeRevealShade.gameObject.SetActive(false);

		gemStartButton.gameObject.SetActive(false);
		moneyStartButton.gameObject.SetActive(false);
		gemRestartButton.gameObject.SetActive(false);


		for (int i = 0; i < eventButtonSlots.Length; i++)
		{
			eventButtonSlots[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the display from local playerData without a server call. The order is: counters,
	/// cached warlord level, expiry check, map slots, stage tracker, event details, then start
	/// buttons.
	/// </summary>
	void RefreshEventsDisplayed()
	{

		Debug.Log("££ RefreshDungeonMenu, currentlySelectedEventIndex " + playerData.currentlySelectedEventIndex);

		if (eventAnimFlag) { // don't update while we're in the middle of an ongoing anim
			return;
		}
		manager.UpdateGemsCounter();
		manager.UpdateUnopenedPacksCounter();
		manager.UpdateAchievementsCounter();


		highestWarlordLevel = playerData.GetHighestWarlordLevel();

		if (playerData.currentlySelectedEvent != null)
		{
			// Only timed dungeons expire, and less than one minute left counts as ended. Resetting
			// the index and synced flag sends RefreshDungeonMenu into its server-fetch branch; the
			// return stops this pass from drawing the stale event.
			if(playerData.currentlySelectedEvent.eventMainData.TimedDungeonFlag && playerData.GetTimedEventMinsLeft(playerData.currentlySelectedEvent) < 1){
				// current event has finished. reset index and synced flag to refresh events from server
				playerData.currentlySelectedEventIndex = -1;
				playerData.timedEventsSynced = false;
				RefreshDungeonMenu();
				return;
			}

			noMoreEventText.SetActive(false);
			currentEventPanel.SetActive(true);
			// Computed before the details are drawn; a locked event never reaches
			// SetGemStartButton below.
			isEventLocked = highestWarlordLevel < playerData.currentlySelectedEvent.eventMainData.MinWarlordLevel;
			DisplayEventsInMap(playerData.availableEventsList, playerData.currentlySelectedEventIndex);

			// The stage tracker is shown only for events the player has already entered.
			if (SupportMethods.IsDisplayedEventActive(playerData.currentlySelectedEvent))
			{
				stageTracker.DisplayStageTracker(playerData.currentlySelectedEvent, playerData.matchWonAnimPending, this);
				stageTracker.gameObject.SetActive(true);

			}
			else
			{
				stageTracker.gameObject.SetActive(false);
			}

			DisplayTimedEventData(playerData.currentlySelectedEvent, playerData.matchWonAnimPending, playerData.matchLostAnimPending);

			// While a win or loss animation is pending, the start buttons stay hidden. Each
			// animation coroutine ends with RefreshDungeonMenu, which comes back here with the
			// flags cleared.
			if (!playerData.matchWonAnimPending && !playerData.matchLostAnimPending && !isEventLocked)
			{
				SetGemStartButton(playerData.currentlySelectedEvent);
			}

		}
		else
		{
			noMoreEventText.SetActive(true);
			currentEventPanel.SetActive(false);
		}
	}




	/// <summary>
	/// For each slot, scans every event for one whose map location matches the slot. selectedEvent
	/// must be a valid index into availableEvents, because it is read inside the loop and after it.
	/// If several events share a location, the last one that passes the level filter decides what
	/// the slot shows.
	/// </summary>
	void DisplayEventsInMap(List<DisplayedEvent> availableEvents, int selectedEvent)
	{
		Debug.Log("DisplayEventsInMap, available count: "+ availableEvents.Count);
		
		epicModeButton.gameObject.SetActive(false);
		
		
		for (int i = 0; i < eventButtonSlots.Length; i++)
		{
			eventButtonSlots[i].gameObject.SetActive(false);
		}

		for (int k=0; k<eventButtonSlots.Length; k++){
			bool placeTaken = false;
			for (int i = 0; i < availableEvents.Count; i++)
			{
			
				if (availableEvents[i].eventMainData.GetMapLocation() == eventButtonSlots[k].mapLocation)
				{
					// Example with highest level 3: an event needing level 8 is shown locked (3 +
					// 5 = 8 is not below 8), while one needing 9 is skipped and does not mark the
					// slot as taken.
					if (highestWarlordLevel + 5 < availableEvents[i].eventMainData.MinWarlordLevel) // don't show warlords too far ahead
					{ 
						continue;
					}
					
					bool isLocked = highestWarlordLevel < availableEvents[i].eventMainData.MinWarlordLevel;
					double timeLeft = playerData.GetTimedEventMinsLeft(availableEvents[i]);
					// True for the base event of a selected epic event, so the base event's slot
					// is highlighted as well.
					bool selected = !string.IsNullOrEmpty(availableEvents[selectedEvent].eventMainData.EpicForID) && availableEvents[selectedEvent].eventMainData.EpicForID == availableEvents[i].eventMainData.UniqueId;

					eventButtonSlots[k].DisplayTimedEvent(availableEvents[i], timeLeft, isLocked, availableEvents[i].eventMainData.MinWarlordLevel, i == selectedEvent, selected);
					placeTaken = true;
				
				}else{
					// Runs for every slot-and-event pair that does not match, so the same check
					// repeats per slot; each time it shows the epic button unswitched when another
					// event is the epic version of the selected one.
					if(!string.IsNullOrEmpty(availableEvents[i].eventMainData.EpicForID) && availableEvents[i].eventMainData.EpicForID == availableEvents[selectedEvent].eventMainData.UniqueId){
						Debug.LogWarning("Selected event has an epic mode available " + availableEvents[i].eventMainData.UniqueId);
						epicModeButton.switchedState = false;
						epicModeButton.gameObject.SetActive(true);
					}
				}
			}
			eventButtonSlots[k].gameObject.SetActive(placeTaken);
		}
		// Applied after the loops, so when the selected event is itself epic, switchedState true
		// overrides any false set inside them.
		if(!string.IsNullOrEmpty(availableEvents[selectedEvent].eventMainData.EpicForID)){
			Debug.LogWarning("Selected event is an epic mode");
			epicModeButton.switchedState = true;
			epicModeButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Fills the title, attempts, description, stage view and play button. It then starts the
	/// pending result animation, or re-enables battle start when none is pending.
	/// </summary>
	void DisplayTimedEventData(DisplayedEvent displayedEvent, bool matchWonAnim, bool matchLostAnim)
	{
		Debug.Log("DisplayTimedEventData for " + displayedEvent.eventMainData.UniqueId + ", index " + playerData.currentlySelectedEventIndex+ "; matchWonAnim " + matchWonAnim + " matchLostAnim " + matchLostAnim);

		// A pending win or loss forces the active layout even when IsDisplayedEventActive is
		// false, so the animation has the stage on screen to work with.
		bool isActiveEvent = matchWonAnim || matchLostAnim || SupportMethods.IsDisplayedEventActive(displayedEvent);

		// Restores full alpha, because earlier fade animations may have left these elements
		// transparent.
		UnfadeEventData(); 

		bool isLocked = highestWarlordLevel < displayedEvent.eventMainData.MinWarlordLevel;

		attempsLeftGroup.SetActive(displayedEvent.eventMainData.InitialChances > 0);
		// Before entry the counter shows InitialChances; after entry it shows the attempts
		// remaining.
		attemptsLeftText.text = isActiveEvent ? displayedEvent.eventPlayerData.AttemptsLeft.ToString() : displayedEvent.eventMainData.InitialChances.ToString();


		dungeonTitleText.text = SupportMethods.GetLocalizedEventTitle(displayedEvent.eventMainData);


		// The attempts counter is also hidden for closed-deck events not yet entered and for
		// events costing exactly 1000 gems.
		if(!isActiveEvent && (displayedEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck || displayedEvent.eventMainData.CostInGems == 1000)){
			attempsLeftGroup.SetActive(false);
		}


		// The play button stays hidden during a won animation; the refresh at the end of that
		// animation shows it again.
		playDungeonButton.gameObject.SetActive(isActiveEvent && !matchWonAnim);
		// PLAY DUNGEON
		if(playDungeonButton.gameObject.activeSelf && playerData.GetHighestWarlordLevel() < 2){
			// tutorial
			Debug.Log("Checking playDungeonButton anim");
			// The tutorial pulse plays only on Campaign events while the highest warlord level is
			// below 2; for other types the tween is killed.
			if(displayedEvent.eventMainData.GetEventType() == TimedEventType.Campaign){
				eventPlayButton.DOPlay();
			}else{
				eventPlayButton.DOKill();
			}
		}

		tournamentPanel.SetActive(false);

		if (isActiveEvent)
		{


			// Shows the previous stage when a win animation is pending, or after a closed-deck
			// loss, so the beaten or lost stage stays visible until the animation swaps it.
			LoadStageData(displayedEvent, playerData.matchWonAnimPending || (displayedEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck && matchLostAnim));
			
			
		}
		else
		{
			dungeonDifficultyText.text = SupportMethods.GetLocalizedEventSubTitle(displayedEvent.eventMainData);
			seeDeckButton.gameObject.SetActive(false);
			if(isLocked){
				dungeonDescText.text = I2.Loc.ScriptLocalization.Get("MainMenu/Events/UnlockAtLevel") + " " + displayedEvent.eventMainData.MinWarlordLevel + "\n"  + I2.Loc.ScriptLocalization.Get("MainMenu/Events/UnlockAtLevel2") ;
			}else{
				dungeonDescText.text = SupportMethods.GetLocalizedEventDesc(displayedEvent.eventMainData);
			}
			// Tournaments show the score panel even before entry; the other types show the event's
			// intro art on the normal background.
			if(displayedEvent.eventMainData.GetEventType() == TimedEventType.Tournament){
				LoadStageData(displayedEvent, false);
			}else{
				tournamentPanel.SetActive(false);
				enemyImage.sprite = eventSprites.GetEventIntro(displayedEvent.eventMainData.GetEventIntroSprite());
				enemyImage.gameObject.SetActive(true);
				enemyBg.sprite = enemyBgNormalSprite;
				enemyBg.gameObject.SetActive(true);
			}
		}
		

		// Only one branch runs. A win starts the short animation for closed-deck and tournament
		// events, or the full one otherwise; a loss starts MatchLostAnim; with nothing pending,
		// battle start is allowed at once.
		if (matchWonAnim)
		{
			if(displayedEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck || displayedEvent.eventMainData.GetEventType() == TimedEventType.Tournament){
				StartCoroutine(ClosedDeckMatchWonAnim());
			}else{
				StartCoroutine(MatchWonAnim());
			}
		}
		else if (matchLostAnim)
		{
			StartCoroutine(MatchLostAnim());
		}
		else
		{
			allowBattleStart = true;
		}

	}

	/// <summary>
	/// Branches on event type. Tournaments show the score panel. Closed-deck events show either the
	/// player's deck or the coffer. Other types show the stage at CurrentStage, or the one before
	/// it when showPreviousStage is set.
	/// </summary>
	void LoadStageData(DisplayedEvent eventData, bool showPreviousStage){
		if(eventData.eventMainData.GetEventType() == TimedEventType.Tournament){
			seeDeckButton.gameObject.SetActive(false);
			playDungeonButton.buttonText.text = I2.Loc.ScriptLocalization.Get("MainMenu/Events/Play");
			DisplayTournament(showPreviousStage);
			dungeonDescText.text = SupportMethods.GetLocalizedEventDesc(eventData.eventMainData);
			dungeonDifficultyText.text = SupportMethods.GetLocalizedEventSubTitle(eventData.eventMainData);
		}else if(eventData.eventMainData.GetEventType() == TimedEventType.ClosedDeck){
			Debug.LogWarning("LoadStageData ClosedDeck; AmountPaid " + eventData.eventPlayerData.AmountPaid + ", AttemptsLeft " + eventData.eventPlayerData.AttemptsLeft + ", showPreviousStage " +showPreviousStage + ", CurrentStage " + eventData.eventPlayerData.CurrentStage);
			dungeonDescText.text = SupportMethods.GetLocalizedEventDesc(eventData.eventMainData);
			dungeonDifficultyText.text = I2.Loc.ScriptLocalization.Get("MainMenu/Friends/Profile/RankedMatchesWon") + " " + eventData.eventPlayerData.CurrentStage;
			// Shows the player's deck while the entry is paid, attempts remain and stages remain,
			// or when showing the previous stage. Otherwise it shows the coffer, and ClickPlay
			// then asks the server to finish the run.
			if((eventData.eventPlayerData.AmountPaid > 0 && eventData.eventPlayerData.AttemptsLeft > 0 && eventData.eventPlayerData.CurrentStage < eventData.eventMainData.stageData.Count) || showPreviousStage){
				DisplaySelfChar(showPreviousStage);
			}else{
				DisplayCoffer();
			}

		}else{
			seeDeckButton.gameObject.SetActive(false);
			// Example: CurrentStage 3 with showPreviousStage gives index 2; CurrentStage 0 stays
			// at 0. An index at or past the stage count yields null, which logs an error and
			// leaves the texts unchanged.
			int stageIndex = showPreviousStage && eventData.eventPlayerData.CurrentStage > 0 ? eventData.eventPlayerData.CurrentStage - 1 : eventData.eventPlayerData.CurrentStage;
			TimedEventStageData stageToDisplay = stageIndex < eventData.eventMainData.stageData.Count ? eventData.eventMainData.stageData[stageIndex] : null;

			if (stageToDisplay != null)
			{
				dungeonDifficultyText.text = SupportMethods.GetLocalizedStageTitle(eventData.eventMainData, stageIndex);
				dungeonDescText.text = SupportMethods.GetLocalizedStageDesc(eventData.eventMainData, stageIndex);
				// BossAI and NormalAI differ only in the background sprite. Both prize types show
				// the same coffer view. Ranked and closed-deck stages show the player's deck
				// without the see-deck button.
				switch(stageToDisplay.GetStageType()){
					case TimedEventStageType.BossAI:
						DisplayEnemyChar(stageIndex, true);
						break;
					case TimedEventStageType.NormalAI:
						DisplayEnemyChar(stageIndex);
						break;
                    case TimedEventStageType.NormalPrize:
                        DisplayPrize(stageIndex);
                        break;
                    case TimedEventStageType.SpecialPrize:
						DisplayPrize(stageIndex);
						break;
                    case TimedEventStageType.RankedHuman:
					case TimedEventStageType.ClosedDeck:
					case TimedEventStageType.ClosedDeckFinal:
						DisplaySelfChar (true);
						break;
					default:
						break;
				} 
				
			}
			else
			{
				Debug.LogError("stageToDisplay to display is null " + eventData.eventMainData.UniqueId + " stageIndex " + stageIndex);
			}
			
		}
	}

	/// <summary>
	/// Reads the stage from playerData.currentlySelectedEvent, which is the event every caller here
	/// passes to LoadStageData. It falls back to the intro sprite when the enemy deck is not found.
	/// </summary>
	void DisplayEnemyChar(int stageIndex, bool isBoss = false){
		TimedEventStageData stage = playerData.currentlySelectedEvent.eventMainData.stageData[stageIndex];

		PrebuiltDeck enemyAIDeck = playerData.GetEnemyAIDeck(stage.EnemyDeckID);
		enemyImage.sprite = enemyAIDeck != null ? enemyAIDeck.deckHero.cardSprite : eventSprites.eventIntroSprite;
		enemyImage.gameObject.SetActive(true);
		enemyBg.sprite = isBoss ? enemyBgBossSprite : enemyBgNormalSprite;
		enemyBg.gameObject.SetActive(true);
		enemyNameText.gameObject.SetActive(false);
		playDungeonButton.buttonText.text = I2.Loc.ScriptLocalization.Get("MainMenu/Events/Play");
	}

	/// <summary>
	/// Shows the hero of the player's chosen closed deck. The see-deck button appears only when
	/// that deck exists and the caller has not asked to hide it.
	/// </summary>
	void DisplaySelfChar(bool hideSeeDeckButton = false)
	{
		PrebuiltDeck playerClosedDeck = playerData.GetPlayerClosedDeck();
		seeDeckButton.gameObject.SetActive(playerClosedDeck != null && !hideSeeDeckButton);
		enemyImage.sprite = playerClosedDeck != null ? playerClosedDeck.deckHero.cardSprite : eventSprites.eventIntroSprite;
		enemyImage.gameObject.SetActive(true);
		enemyBg.sprite = enemyBgNormalSprite;
		enemyBg.gameObject.SetActive(true);
		enemyNameText.gameObject.SetActive(false);
		playDungeonButton.buttonText.text = I2.Loc.ScriptLocalization.Get("MainMenu/Events/Play");

	}

	/// <summary>
	/// The parameter is true while a result animation is pending, which hides the restart button.
	/// The scores shown are total victories, best victories over the stage count, and current
	/// victories over CurrentStage.
	/// </summary>
	void DisplayTournament(bool matchPendingAnim){
		attempsLeftGroup.SetActive(false);
		tournamentPanel.SetActive(true);

		enemyImage.gameObject.SetActive(false);
		enemyBg.gameObject.SetActive(false);

		tournamentTotalScore.text = string.Format(I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataVictories") + ":\n{0}", playerData.tournamentTotalVictories);
		tournamentBestScore.text = string.Format(I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataBestScore") + ":\n{0}/{1}", playerData.tournamentBestVictories, playerData.currentlySelectedEvent.eventMainData.stageData.Count);
		tournamentCurrentScore.text = string.Format(I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataScore") + ":\n{0}/{1}", playerData.tournamentCurrentVictories, playerData.currentlySelectedEvent.eventPlayerData.CurrentStage);
		
		tournamentRankingScore.text = I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataRanking") + ":\n...";
		// The ranking shows "..." until the leaderboard callback arrives. It then shows Position
		// plus one, or the no-ranking text when there is no entry or the score is 0.
		playerData.GetPlayerTournamentLeaderboard (playerData.currentlySelectedEvent.eventMainData.EventStatName, (PlayerLeaderboardEntry playerEntry) => {
			if (playerEntry != null && playerEntry.StatValue > 0 && tournamentRankingScore != null) {			
				tournamentRankingScore.text = string.Format(I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataRanking") + ":\n{0}", playerEntry.Position + 1);
			} else {
				tournamentRankingScore.text = I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataRanking") + ":\n" +  I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataNoRanking");
			}
		});
		

		// The restart button is configured only when the start button is not showing. The next
		// line hides it again during a pending animation and otherwise keeps what
		// SetGemRestartButton decided.
		if(!gemStartButton.gameObject.activeSelf){
			SetGemRestartButton(playerData.currentlySelectedEvent);
		}
		gemRestartButton.gameObject.SetActive(gemRestartButton.gameObject.activeSelf && !matchPendingAnim);
	}

	/// <summary>
	/// DisplayCoffer runs first and hides every prize visual; each case then switches on only what
	/// its prize type needs.
	/// </summary>
	void DisplayPrize(int stageIndex)
	{
		Debug.Log("$$$$$ DisplayPrize for stage " + stageIndex);

		TimedEventStageData stageData = playerData.currentlySelectedEvent.eventMainData.stageData[stageIndex];
		
		DisplayCoffer();
		if (stageData.GetEventPrizeData() != null)
		{
            switch (stageData.GetEventPrizeData().GetPrizeType())
			{
				case EventPrizeType.Booster:
				case EventPrizeType.ArmyBooster:
                case EventPrizeType.RandomCard:
					CardArmy boosterArmy = stageData.GetEventPrizeData().GetBoosterArmy();
					if(stageData.GetEventPrizeData().GetPrizeType() == EventPrizeType.ArmyBooster && boosterArmy == CardArmy.Neutral)
					{ // normal booster in the tutorial
						boosterArmy = playerData.initialArmy;
					}


					prizeImage.sprite = playerData.eventSprites.GetPrizeSprite(stageData.GetEventPrizeData().GetPrizeType(),  stageData.GetEventPrizeData().GetPrizeSprite(), boosterArmy);
					prizeImage.gameObject.SetActive(true);
					// The quantity label is filled every time but shown only for quantities above
					// 1.
					prizeText.text = stageData.GetEventPrizeData().PrizeQuantity.ToString();
					prizeText.gameObject.SetActive(stageData.GetEventPrizeData().PrizeQuantity > 1);
					break;
				
				case EventPrizeType.Gems:
				case EventPrizeType.Gold:
					prizeImage.sprite = playerData.eventSprites.GetPrizeSprite(stageData.GetEventPrizeData().GetPrizeType(), stageData.GetEventPrizeData().GetPrizeSprite(), CardArmy.Neutral);
					SupportMethods.SetSpriteAlpha(prizeImage, 1f);
					prizeImage.gameObject.SetActive(true);
					prizeText.text = stageData.GetEventPrizeData().PrizeQuantity.ToString();
					prizeText.gameObject.SetActive(stageData.GetEventPrizeData().PrizeQuantity > 1);
					break;
				
				case EventPrizeType.IndividualCard:
					// The card is chosen by the player's initial army. An empty catalog item or a
					// card missing from the collection leaves the card hidden. Quantities above 1
					// add a stacked card back, picked by spell or minion type.
					string armyCatalogCard = stageData.GetEventPrizeData().GetArmyCatalogItem(playerData.initialArmy);
					if(!string.IsNullOrEmpty(armyCatalogCard)){
					RawCardScript cardToDisplay = playerData.cardCollection.GetCard(armyCatalogCard);
						if (cardToDisplay != null)
						{
							displayIndividualCard.SetRawCardData(cardToDisplay, manager.cardSprites);
							displayIndividualCard.gameObject.SetActive(true);
							if(stageData.GetEventPrizeData().PrizeQuantity > 1){
								multiIndividualCard.sprite = cardToDisplay.cardType == CardTypeOptions.targetedSpell || cardToDisplay.cardType == CardTypeOptions.nonTargetSpell ? manager.cardSprites.spellCardSprite : manager.cardSprites.minionCardSprite;
								multiIndividualCard.gameObject.SetActive(true);
							}
								
						}
					}
					break;
				
				case EventPrizeType.WarlordUnlock:
					// card data is found by army because the catalogItem will be the list of all cards in the army
					RawCardScript cardData = playerData.heroCollection.cardLibrary.Find(x => x.cardArmy == stageData.GetEventPrizeData().GetBoosterArmy());
					if (cardData != null)
					{
						displayIndividualCard.SetRawCardData(cardData, manager.cardSprites, -1);
						displayIndividualCard.gameObject.SetActive(true);
					}
					break;
				case EventPrizeType.MineUnlock:
                    prizeImage.sprite = playerData.eventSprites.GetPrizeSprite(stageData.GetEventPrizeData().GetPrizeType(), stageData.GetEventPrizeData().GetPrizeSprite(), CardArmy.Neutral);
					prizeImage.gameObject.SetActive(true);
					SupportMethods.SetSpriteAlpha(prizeImage, 1f);
					// The mine is found by matching its unique id to the prize's CatalogItem, once
					// for the time text and once for the reward text.
					mineDisplay.SetTimeText(playerData.offlineMineCollection.mines.Find(x => x.uniqueId == stageData.GetEventPrizeData().CatalogItem).time);
					mineDisplay.awardText.text = playerData.offlineMineCollection.mines.Find(x => x.uniqueId == stageData.GetEventPrizeData().CatalogItem).reward.ToString();
					mineDisplay.gameObject.SetActive(true);
					break;
			}
		}
		else
		{
			Debug.LogError("Can't find prizeData for stage " + stageIndex + " in Event " + playerData.currentlySelectedEvent.eventMainData.UniqueId);
		}
	}

	/// <summary>
	/// Shows the closed coffer with the Collect label and hides every other stage visual, so
	/// callers only switch on what they add.
	/// </summary>
	void DisplayCoffer(){
		playDungeonButton.buttonText.text = I2.Loc.ScriptLocalization.Get("MainMenu/Events/Collect");
		prizeCoffer.gameObject.SetActive(true);
		prizeCoffer.sprite = eventSprites.closedCofferSprite;
		enemyImage.gameObject.SetActive(false);
		displayIndividualCard.gameObject.SetActive(false);
		multiIndividualCard.gameObject.SetActive(false);
		mineDisplay.gameObject.SetActive(false);
		prizeImage.gameObject.SetActive(false);
		randomCardInfoText.gameObject.SetActive(false);
		enemyBg.gameObject.SetActive(false);
		enemyNameText.gameObject.SetActive(false);
		seeDeckButton.gameObject.SetActive(false);
	}

	void UnfadeEventData(){
		playDungeonButton.SetElementAlpha(1f);
		SupportMethods.SetSpriteAlpha(enemyImage, 1f);
		SupportMethods.SetSpriteAlpha(prizeCoffer, 1f);
		SupportMethods.SetTextAlpha(enemyNameText, 1f);
		SupportMethods.SetSpriteAlpha(enemyBg, 1f);
	}

	/// <summary>
	/// Hides both start buttons once the event has been entered. Example: a cost of 150 with 100
	/// gems makes the button inactive and pressed. A negative cost blanks the price and leaves the
	/// button states as they were.
	/// </summary>
	void SetGemStartButton(DisplayedEvent eventData){
		if(SupportMethods.IsDisplayedEventActive(eventData)){
			gemStartButton.gameObject.SetActive(false);
			moneyStartButton.gameObject.SetActive(false);
			return;
		}

		gemStartButton.SetElementAlpha(1f);
		if (eventData.eventMainData.CostInGems >= 0)
		{
			gemStartButton.SetPriceText(eventData.eventMainData.CostInGems.ToString());
			gemStartButton.inactiveState = eventData.eventMainData.CostInGems > playerData.playerGems;
			gemStartButton.pressedState = gemStartButton.inactiveState;
		}
		else
		{
			gemStartButton.SetPriceText(string.Empty);
		}
		gemStartButton.gameObject.SetActive(true);

		if(eventData.eventMainData.GetEventType() == TimedEventType.Campaign && playerData.GetHighestWarlordLevel() < 2){
			// tutorial
			Debug.Log("Activating eventStartButton anim");
			eventStartButton.DOPlay();
			startEventLight.SetActive(true);
		}else{
			startEventLight.SetActive(false);
			eventStartButton.DOKill();
		}

		// The money button appears only for closed-deck events with an arena entrance item, or for
		// 1000-gem events with an adventure entrance item; otherwise it stays hidden as
		// ClearEventsMenu left it.
		if(eventData.eventMainData.GetEventType() == TimedEventType.ClosedDeck && playerData.GetClosedDeckArenaEntranceItem() != null && playerData.GetClosedDeckArenaEntranceItem().inAppItem != null){
			moneyStartButton.gameObject.SetActive(true);
			moneyStartButton.SetPriceText(playerData.GetClosedDeckArenaEntranceItem().inAppItem.Price);
		}else if(eventData.eventMainData.CostInGems == 1000 && playerData.GetAdventureEntranceItem() != null && playerData.GetAdventureEntranceItem().inAppItem != null){
			moneyStartButton.gameObject.SetActive(true);
			moneyStartButton.SetPriceText(playerData.GetAdventureEntranceItem().inAppItem.Price);
		}
	}


	/// <summary>
	/// Mirrors SetGemStartButton, but only for events already entered, and passes true as the
	/// second SetPriceText argument.
	/// </summary>
	void SetGemRestartButton(DisplayedEvent eventData){
		if(!SupportMethods.IsDisplayedEventActive(eventData)){
			gemRestartButton.gameObject.SetActive(false);
			return;
		}
		
		gemRestartButton.SetElementAlpha(1f);
		if (eventData.eventMainData.CostInGems >= 0)
		{
			gemRestartButton.SetPriceText(eventData.eventMainData.CostInGems.ToString(), true);
			gemRestartButton.inactiveState = eventData.eventMainData.CostInGems > playerData.playerGems;
			gemRestartButton.pressedState = gemRestartButton.inactiveState;
		}
		else
		{
			gemRestartButton.SetPriceText(string.Empty, true);
		}
		gemRestartButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Timeline with stepTime 0.6 and shortStepTime 0.2: texts fade for 0.6 s, then a 2 - 0.6 - 0.4
	/// = 1.0 s wait, a 0.3 s partial enemy fade, the new stage loads and fades in, and a final 0.6
	/// s passes. That is about 2.5 s before battle start is allowed again, plus the confirmation
	/// popup when the cost is positive. Tournaments skip the start effect and its sound.
	/// </summary>
	IEnumerator ShowDungeonEntrance()
	{
		allowBattleStart = false;

		if(playerData.currentlySelectedEvent.eventMainData.CostInGems > 0){// pure cost in gems

			yield return StartCoroutine(purchaseConfirmationPopup.OpenPopup(0.4f));

		}
		
		gemStartButton.SetElementAlpha(0f, stepTime);
		moneyStartButton.gameObject.SetActive(false);

		dungeonDescText.DOFade(0f, stepTime);
		dungeonDifficultyText.DOFade(0f, stepTime);


		if (playerData.currentlySelectedEvent.eventMainData.GetEventType() != TimedEventType.Tournament)
		{
			Instantiate(startEventAnim);
			manager.PlaySound(MenuSounds.EventStart);
			
		}
		
		yield return new WaitForSeconds(stepTime);
		
		gemStartButton.gameObject.SetActive(false);
		float shortStepTime = 0.2f;
		
		yield return new WaitForSeconds(2f - stepTime - 2f * shortStepTime);
		
		var fadeEnemy = enemyImage.DOFade(0f, stepTime);

		yield return new WaitForSeconds(1.5f * shortStepTime);
		// Kills the enemy fade partway through, so the new stage's image fades back in from that
		// partial alpha.
		fadeEnemy.Kill();
		LoadStageData(playerData.currentlySelectedEvent, false);
		
		enemyImage.DOFade(1f, shortStepTime);
		stageTracker.DisplayStageTracker(playerData.currentlySelectedEvent, playerData.matchWonAnimPending, this);
		stageTracker.gameObject.SetActive(true);

		// Closed-deck events show the attempts counter after entry, even though
		// DisplayTimedEventData hid it before entry.
		if(playerData.currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck){
			attempsLeftGroup.gameObject.SetActive(true);
		}
		playDungeonButton.gameObject.SetActive(true);
		playDungeonButton.pressedState = false;

		if(playerData.GetHighestWarlordLevel() < 2 && playerData.currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.Campaign){
			// tutorial
			eventPlayButton.DOPlay();
		}

		attemptsLeftText.text = playerData.currentlySelectedEvent.eventPlayerData.AttemptsLeft.ToString();
		
		dungeonDescText.DOFade(1f, shortStepTime);
		dungeonDifficultyText.DOFade(1f, shortStepTime);
		playDungeonButton.SetElementAlpha(1f, shortStepTime);
		yield return new WaitForSeconds(stepTime);

		allowBattleStart = true;
	}

	/// <summary>
	/// Sets both flags right away, then hands off to FinishExitingDungeon, which runs as its own
	/// coroutine.
	/// </summary>
	IEnumerator ExitDungeonAnim()
	{
		Debug.Log("%%%%%% Starting ExitDungeonAnim ");
		allowBattleStart = false;
		eventAnimFlag = true;
		StartCoroutine(FinishExitingDungeon());
		yield return 0;
	}

	IEnumerator FinishExitingDungeon()
	{
		Debug.Log("FinishExitingDungeon");
		manager.PlaySound(MenuSounds.EventFailed);
		seeDeckButton.gameObject.SetActive(false);
		// Fades the stage out over stepTime, then waits a further 0.2 s. eventAnimFlag is cleared
		// before RefreshDungeonMenu so that refresh is not skipped.
		FadeAllActiveDungeonElements(0f, stepTime);
        yield return new WaitForSeconds(stepTime);

		yield return new WaitForSeconds(0.2f);
		eventAnimFlag = false;
		RefreshDungeonMenu();
		playerData.ClearActiveEventFlags();
	}

	/// <summary>
	/// Used for closed-deck and tournament wins. It waits two steps, loads the current stage,
	/// clears the event flags, waits one more step, then unlocks input and refreshes.
	/// </summary>
	IEnumerator ClosedDeckMatchWonAnim(){
		eventAnimFlag = true;
		allowBattleStart = false;
		
		yield return new WaitForSeconds(stepTime*2);
		
		LoadStageData(playerData.currentlySelectedEvent, false);
		playerData.ClearActiveEventFlags();
		yield return new WaitForSeconds(stepTime);

		allowBattleStart = true;
		eventAnimFlag = false;
		manager.UpdateQuests(true);
		manager.UpdateAchievementsCounter();
		RefreshDungeonMenu();
	}

	/// <summary>
	/// Timeline with stepTime 0.6: a 0.6 s wait; the beaten stamp grows to 1.1 scale and fades in
	/// over 0.6 s; it holds for 0.6 s, then shrinks and fades. If the event ended with this win,
	/// the exit animation takes over. Otherwise the enemy fades out, the next stage loads and fades
	/// back in.
	/// </summary>
	IEnumerator MatchWonAnim()
	{
		eventAnimFlag = true;
		allowBattleStart = false;
		

		yield return new WaitForSeconds(stepTime);

		enemyBeaten.transform.localScale = Vector3.zero;
		SupportMethods.SetSpriteAlpha(enemyBeaten, 0f);
		manager.PlaySound(MenuSounds.EventStageWon);
		enemyBeaten.transform.DOScale(Vector3.one * 1.1f, stepTime).SetEase(Ease.OutElastic);
		enemyBeaten.DOFade(1f, stepTime).SetEase(Ease.OutCubic);
		yield return new WaitForSeconds(stepTime);


		yield return new WaitForSeconds(stepTime);
		manager.PlaySound(MenuSounds.EnemyBeaten);
		enemyBeaten.transform.DOScale(Vector3.zero, stepTime).SetEase(Ease.Linear);
		enemyBeaten.DOFade(0f, stepTime).SetEase(Ease.Linear);

		
		// Checked while the stamp's shrink tween is still running; the exit animation starts
		// without waiting for it.
		if(!SupportMethods.IsDisplayedEventActive(playerData.currentlySelectedEvent)){
			StartCoroutine(ExitDungeonAnim());
			yield break;
		}


		enemyImage.DOFade(0f, stepTime).SetEase(Ease.Linear);
		enemyNameText.DOFade(0f, stepTime).SetEase(Ease.Linear);

		yield return new WaitForSeconds(stepTime);

		Debug.Log("About to LoadStageData in MatchWonAnim");
		LoadStageData(playerData.currentlySelectedEvent, false);
		
		prizeCoffer.DOFade(1f, stepTime).SetEase(Ease.OutCubic);
		enemyImage.DOFade(1f, stepTime).SetEase(Ease.OutCubic);
		enemyNameText.DOFade(1f, stepTime).SetEase(Ease.OutCubic);
		
		playerData.ClearActiveEventFlags();
		allowBattleStart = true;
		eventAnimFlag = false;
		manager.UpdateQuests(true);
		manager.UpdateAchievementsCounter();
		RefreshDungeonMenu();
	}

	/// <summary>
	/// Example with 2 attempts left: the counter first shows 3 (the count before the loss), bumps
	/// in scale, switches to 2, holds for half a step and scales back. Events without limited
	/// chances skip straight to the attempts check. Without a selected event it logs and stops.
	/// </summary>
	IEnumerator MatchLostAnim()
	{
		eventAnimFlag = true;
		allowBattleStart = false;
		DisplayedEvent activeEvent = playerData.currentlySelectedEvent;
		if(activeEvent == null)
		{
			Debug.LogWarning("Can't find active event for MatchLostAnim");
			yield break;
		}

		if(activeEvent.eventMainData.InitialChances > 0){
			attemptsLeftText.text = (playerData.currentlySelectedEvent.eventPlayerData.AttemptsLeft + 1).ToString();
			yield return new WaitForSeconds(stepTime);

			manager.PlaySound(MenuSounds.EventStageLost);
			attemptsLeftText.transform.DOScale(Vector3.one * manager.globalVars.cardTextBumpSize, manager.globalVars.cardTextBumpTime).SetEase(Ease.OutQuad);

			yield return new WaitForSeconds(manager.globalVars.cardTextBumpTime);

			attemptsLeftText.text = activeEvent.eventPlayerData.AttemptsLeft.ToString();
			yield return new WaitForSeconds(stepTime / 2);

			attemptsLeftText.transform.DOScale(Vector3.one, manager.globalVars.cardTextBumpTime).SetEase(Ease.OutQuad);

			yield return new WaitForSeconds(manager.globalVars.cardTextBumpTime);
			
			
			yield return new WaitForSeconds(stepTime);

		}

		// With no attempts left, the exit animation takes over and clears eventAnimFlag later
		// itself; otherwise input is unlocked and the current stage is shown. The three calls
		// after this block run in both cases.
		if (activeEvent.eventPlayerData.AttemptsLeft == 0)
		{
			StartCoroutine(ExitDungeonAnim());
		}
		else
		{
			allowBattleStart = true;
			eventAnimFlag = false;
			LoadStageData(playerData.currentlySelectedEvent, false);
		}
		

		playerData.ClearActiveEventFlags();
		manager.UpdateQuests(true);
		RefreshDungeonMenu();
	}

	/// <summary>
	/// The coffer opens; 0.4 s later the reveal group starts at the coffer at 0.01 scale, moves to
	/// the world origin and scales up over 1.5 steps, while the shade fades to 0.4. eventAnimFlag
	/// stays true until a tween completion calls FinishedCollectPrizeAnim; allowBattleStart comes
	/// back only through ClickFinishCollectPrize.
	/// </summary>
	IEnumerator CollectPrizeAnim(List<RawCardScript> grantedCards, bool specialPrize = false)
	{
		_grantedCards = grantedCards;
		eventAnimFlag = true;
		allowBattleStart = false;


		prizeCoffer.sprite = eventSprites.openCofferSprite;
		Instantiate(openCofferAnim);
		manager.PlaySound(specialPrize ? MenuSounds.EventPrizeEpic : MenuSounds.EventPrizeNormal);
		yield return new WaitForSeconds(.4f);
		prizeRevealGroup.transform.position = prizeCoffer.transform.position;
		prizeRevealGroup.transform.localScale = Vector3.one * .01f;
		prizeRevealGroup.gameObject.SetActive(true);
		SupportMethods.SetSpriteAlpha(prizeRevealShade, 0f);
        prizeRevealShade.gameObject.SetActive(true);
		prizeRevealShade.DOFade(0.4f, stepTime);
		prizeRevealGroup.transform.DOMove(Vector3.zero, stepTime);

		if (_grantedCards != null && _grantedCards.Count > 0)
		{
			prizeRevealGroup.transform.DOScale(Vector3.one, stepTime * 1.5f);
			// With granted cards, the prize image turns edge-on (90 degrees on Y) after a two-step
			// delay. DisplayIndividualRandomCardAnim then swaps in the card at that angle and
			// turns it back to 0, giving a flip.
			prizeImage.transform.DORotate(new Vector3(0f, 90f, 0f), manager.globalVars.timeToRotateHiddenCard).SetDelay(stepTime * 2f).OnComplete(DisplayIndividualRandomCardAnim);
		}
		else
		{
			prizeRevealGroup.transform.DOScale(Vector3.one, stepTime * 1.5f).OnComplete(FinishedCollectPrizeAnim);
		}
		
		
	}

	/// <summary>
	/// Shows only the first granted card. Rarities 2, 3 and 4 play their reveal sounds; any other
	/// rarity plays none.
	/// </summary>
	void DisplayIndividualRandomCardAnim()
	{
		displayIndividualCard.transform.localRotation = prizeImage.transform.localRotation;
		displayIndividualCard.gameObject.SetActive(true);
		prizeImage.gameObject.SetActive(false);
		displayIndividualCard.SetRawCardData(_grantedCards[0], manager.cardSprites);
		displayIndividualCard.transform.DORotate(Vector3.zero, manager.globalVars.timeToRotateHiddenCard).OnComplete(FinishedCollectPrizeAnim);

		switch(displayIndividualCard.cardRarity){
			case 2:
				manager.PlaySound(MenuSounds.RevealCardRare);
				break;
			case 3:
				manager.PlaySound(MenuSounds.RevealCardLegend);
				break;
			case 4:
				manager.PlaySound(MenuSounds.RevealCardMyth);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Resets the prize image rotation so the next reveal starts face-on, and shows the random-card
	/// info text when cards were granted.
	/// </summary>
	void FinishedCollectPrizeAnim()
	{
		if (_grantedCards != null && _grantedCards.Count > 0)
		{
			prizeImage.transform.localRotation = Quaternion.identity;
			randomCardInfoText.gameObject.SetActive(true);
		}

		eventAnimFlag = false;
	}

	/// <summary>
	/// Closes the reveal and rebuilds the menu. Clicks are ignored until the flip and scale tweens
	/// have finished.
	/// </summary>
	public void ClickFinishCollectPrize()
	{
		if (eventAnimFlag)
		{
			return;
		}
		prizeRevealGroup.gameObject.SetActive(false);
		allowBattleStart = true;
		RefreshDungeonMenu();
	}

	/// <summary>
	/// A zero duration sets the alphas at once instead of starting tweens; the play button always
	/// goes through SetElementAlpha with the given duration.
	/// </summary>
	void FadeAllActiveDungeonElements(float targetAlpha, float stepTime)
	{
		if (stepTime == 0f)
		{
			SupportMethods.SetSpriteAlpha(prizeImage, stepTime);
			SupportMethods.SetSpriteAlpha(enemyImage, stepTime);
			SupportMethods.SetSpriteAlpha(enemyBg, stepTime);
			SupportMethods.SetTextAlpha(enemyNameText, stepTime);
		}
		else
		{
			prizeImage.DOFade(targetAlpha, stepTime);
			enemyImage.DOFade(targetAlpha, stepTime);
			enemyBg.DOFade(targetAlpha, stepTime);
			enemyNameText.DOFade(targetAlpha, stepTime);
		}

		playDungeonButton.SetElementAlpha(targetAlpha, stepTime);
	}

	/// <summary>
	/// Stores the new selection in playerData and rebuilds the whole menu from it.
	/// </summary>
	public void ClickEventSlot(DisplayedEvent clickedEvent)
	{
		if (!allowBattleStart || waitingForMoneyPurchaseFlag) {
			return;
		}

		Debug.Log("ClickDungeonItem " + clickedEvent.eventMainData.UniqueId);

		manager.PlaySound(MenuSounds.SelectItem);
		
		playerData.ClickEventSelect(clickedEvent);
		RefreshDungeonMenu();
	}

	/// <summary>
	/// Toggles between modes: from a base event it selects the epic version, and from an epic event
	/// it selects its base.
	/// </summary>
	public void ClickEpicMode(){
		if (!allowBattleStart || waitingForMoneyPurchaseFlag) {
			return;
		}
		Debug.Log("ClickEpicMode!");
		manager.PlaySound(MenuSounds.SelectItem);

		if(string.IsNullOrEmpty(playerData.currentlySelectedEvent.eventMainData.EpicForID)){
			playerData.ClickEpicModeOfEvent(playerData.currentlySelectedEvent);
		}else{
			playerData.ClickNonEpicModeOfEvent(playerData.currentlySelectedEvent);
		}
		RefreshDungeonMenu();
	}

	/// <summary>
	/// The level check uses the cached highestWarlordLevel. A tournament with attempts left asks
	/// for confirmation first; the popup closes on either answer, and payment goes ahead only on
	/// confirm.
	/// </summary>
	public void ClickStartEventWithGems()
	{
		if (!allowBattleStart || waitingForMoneyPurchaseFlag) {
			return;
		}

		if (playerData.currentlySelectedEvent.eventMainData.MinWarlordLevel > highestWarlordLevel)
		{
			Debug.Log("Can't start event because it's blocked by warlord level");
			return;
		}
		if(playerData.currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.Tournament && playerData.currentlySelectedEvent.eventPlayerData.AttemptsLeft > 0){
			StartCoroutine(confirmPopup.OpenPopup(0.3f, false));
			confirmPopup.ShowMessage(I2.Loc.ScriptLocalization.Get("MainMenu/Events/ConfirmRestart"), delegate(bool result) {
				StartCoroutine(confirmPopup.ClosePopup(0.3f));
				if (result){
					PayEventEntrance();
				}
			});
		}else{
			PayEventEntrance();
		}
	}


	/// <summary>
	/// Picks the real-money entrance item by event: the arena item for closed-deck events, the
	/// adventure item for 1000-gem events, and nothing for any other event.
	/// </summary>
	public void ClickStartEventWithMoney()
	{
		if (!allowBattleStart || waitingForMoneyPurchaseFlag) {
			return;
		}

		if (playerData.currentlySelectedEvent.eventMainData.MinWarlordLevel > highestWarlordLevel)
		{
			Debug.Log("Can't start event because it's blocked by warlord level");
			return;
		}

		if(playerData.currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck){
	        PayEventEntranceWithMoney(playerData.GetClosedDeckArenaEntranceItem());
        }else if(playerData.currentlySelectedEvent.eventMainData.CostInGems == 1000){ // adventure
			PayEventEntranceWithMoney(playerData.GetAdventureEntranceItem());
        }else{
			Debug.Log("Can't start event because it's type " + playerData.currentlySelectedEvent.eventMainData.GetEventType());
		}
	}

	/// <summary>
	/// Guests starting a tournament get the offline popup first, and a success retries the whole
	/// method. The overlay spins during the server call. On success, the gem counter, sound and
	/// entrance animation follow. A failure without an error refreshes the menu; ServiceUnavailable
	/// offers a reconnect and retries; any other error only stops the spinner.
	/// </summary>
	private void PayEventEntrance(){

		if(playerData.currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.Tournament && playerData.isGuestAccount){
			// Tournaments require the user to be logged in because we don't want to have historic data about accounts created by guests
			StartCoroutine(manager.OpenOfflinePopup(delegate(bool success) {
				if(success){
					PayEventEntrance();
				}
			}, true));
			return;
		}

		Debug.Log("Start blockingOverlay");
		manager.blockingOverlay.StartSpinning(true);
		
		playerData.PayEventEntrance(delegate(bool result, PlayFabError error) { 
			manager.blockingOverlay.StopSpinning();
			if (result)
			{
				manager.UpdateGemsCounter();
				manager.PlaySound(MenuSounds.PayEventEntrance);
				StartCoroutine(ShowDungeonEntrance());
			}
			else if(error == null){
				Debug.LogError("Failed to PayEventEntrance, calling RefreshDungeonMenu");
				RefreshDungeonMenu();
			}else if(error.Error == PlayFabErrorCode.ServiceUnavailable){					
				StartCoroutine(manager.OpenOfflinePopup(delegate(bool success) {
					if(success){
						PayEventEntrance();
					}
				}, false));
				
			}
		});
	}
	
	/// <summary>
	/// Two steps: the store purchase, then the same entry payment used for gems. The overlay and
	/// waitingForMoneyPurchaseFlag stay set across both, and the inner callback clears them.
	/// </summary>
	private void PayEventEntranceWithMoney(ShopItemInstance itemClicked){
		Debug.Log("PayEventEntranceWithMoney");

		waitingForMoneyPurchaseFlag = true;
		manager.blockingOverlay.StartSpinning(true, true, false);
		playerData.BuyWithMoney(itemClicked, delegate(bool success, ShopItemInstance item, object purchaseError, InAppPurchaseData inAppData) {
			Debug.LogWarning("PayEventEntranceWithMoney BuyWithMoney success? " + success);
			if (success)
			{
				playerData.PayEventEntrance(delegate(bool result, PlayFabError error) { 
					Debug.LogWarning("PayEventEntrance result " + result);
					if (result)
					{
						allowBattleStart = false;
						manager.PlaySound(MenuSounds.PayEventEntrance);
						StartCoroutine(ShowDungeonEntrance());
					}
					else
					{
						if(error != null){
							manager.messagePopup.ShowMessage(I2.Loc.ScriptLocalization.Get("MainMenu/Events/ErrorAfterPurchase"), delegate(bool ok) {
								StartCoroutine(manager.messagePopup.ClosePopup(0.3f));
							});
						}

						Debug.LogError("Failed to PayEventEntrance after PayEventEntranceWithMoney, calling RefreshDungeonMenu");
						manager.UpdateGemsCounter();
						RefreshDungeonMenu();
					}
					waitingForMoneyPurchaseFlag = false;
					manager.blockingOverlay.StopSpinning();
				});
				
			}else if(purchaseError != null){
				waitingForMoneyPurchaseFlag = false;
				string msgError = "Unknown error";
				if(purchaseError is PlayFabError){
					msgError = GameStaticData.GetLocalizedPlayfabError(((PlayFabError)purchaseError).Error);
					Debug.LogError(((PlayFabError)purchaseError).ErrorMessage);
				}else{
					// An error that is not a PlayFabError is treated as a boxed integer billing
					// code; user cancellation gets its own message, and every other code gets the
					// generic one.
					BillingResult convertToBillingResult = (BillingResult)(int)purchaseError;
					if(convertToBillingResult == BillingResult.BILLING_RESPONSE_RESULT_USER_CANCELED){
						msgError = I2.Loc.ScriptLocalization.Get("MenuShop/Error/UserCancelled");
					}else{
						msgError = I2.Loc.ScriptLocalization.Get("MenuShop/Error/NonUserCancelled");
					}
					Debug.LogError("Billing error on PayEventEntranceWithMoney: "  +purchaseError.ToString());
				}
				manager.messagePopup.ShowMessage(msgError, delegate(bool ok) {
					StartCoroutine(manager.messagePopup.ClosePopup(0.3f));
				});
			}
		});
	}



	/// <summary>
	/// While the prize reveal is open, a click closes it; otherwise the click acts as Play.
	/// </summary>
	public void ClickCoffer()
	{
		if (eventAnimFlag)
		{
			return;
		}

		if (prizeRevealGroup.activeSelf)
		{
			ClickFinishCollectPrize();
			return;
		}

		ClickPlay();
	}

	/// <summary>
	/// Picks the stage to run, stores it in the static GameMenuManager.eventStageData, and
	/// dispatches on its type to a battle, a prize grant or deck selection.
	/// </summary>
	public void ClickPlay()
	{
		if (!allowBattleStart)
		{
			Debug.Log("Trying to start dungeon battle but allowBattleStart = " + allowBattleStart);
			return;
		}


		if(playerData.currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck){
			// A closed-deck run is finished when no attempts remain or CurrentStage equals the
			// stage count (for example 5 of 5). The server is asked to finish it, and no stage is
			// started.
			if(playerData.currentlySelectedEvent.eventPlayerData.AttemptsLeft == 0 || playerData.currentlySelectedEvent.eventPlayerData.CurrentStage == playerData.currentlySelectedEvent.eventMainData.stageData.Count){
				// grant prize !!
				Debug.Log("Grant prize from ClosedDeck event. Current stage = " + playerData.currentlySelectedEvent.eventPlayerData.CurrentStage);
				manager.blockingOverlay.StartSpinning(true, true, true);
				playerData.RefreshClosedDeckFinished(delegate() { 
					manager.blockingOverlay.StopSpinning();
				});
				return;
			}
		}

		// A completed tournament replays its last stage. Otherwise CurrentStage is used as the
		// index, so it must be below the stage count.
		if(playerData.currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.Tournament && playerData.currentlySelectedEvent.eventPlayerData.EventCompletedFlag){
			GameMenuManager.eventStageData = playerData.currentlySelectedEvent.eventMainData.stageData[playerData.currentlySelectedEvent.eventMainData.stageData.Count - 1];
		}else{
			GameMenuManager.eventStageData = playerData.currentlySelectedEvent.eventMainData.stageData[playerData.currentlySelectedEvent.eventPlayerData.CurrentStage];
		}

		switch (GameMenuManager.eventStageData.GetStageType())
		{
			case TimedEventStageType.NormalAI:
			case TimedEventStageType.BossAI:
				StartEventBattle();
				playDungeonButton.pressedState = true;
				break;
			case TimedEventStageType.NormalPrize:
				AttemptGrantPrize();
                break;
            case TimedEventStageType.SpecialPrize:
				AttemptGrantPrize(true);
				break;
			case TimedEventStageType.RankedHuman:
				StartTournamentEventBattle();
				playDungeonButton.pressedState = true;
				break;
			case TimedEventStageType.ClosedDeck:
			case TimedEventStageType.ClosedDeckFinal:
				playDungeonButton.pressedState = true;
				Debug.Log("IsClosedDeckChosen " + playerData.IsClosedDeckChosen());
				// Without a chosen sealed deck, deck selection opens first; otherwise the
				// closed-deck battle starts at once.
				if(!playerData.IsClosedDeckChosen()){
					manager.ClickSelectClosedDeck();
				}else{
					Debug.Log("£££££ Chosen sealed deck: " + playerData.currentClosedDeck[0]);
					StartClosedDeckBattle();
				}  		
				break;
			default:
				Debug.LogError("Undefined action for stage type " + GameMenuManager.eventStageData.GetStageType());
				break;
		}
	}

	/// <summary>
	/// Sends the event id, stage index and prize data to the server. On success the reveal
	/// animation starts with the granted cards; on ServiceUnavailable a reconnect is offered and
	/// the grant retried with the same specialPrize flag.
	/// </summary>
	private void AttemptGrantPrize(bool specialPrize = false)
	{
		manager.blockingOverlay.StartSpinning(true); 
		playerData.GrantEventStagePrize(playerData.currentlySelectedEvent.eventMainData.UniqueId, playerData.currentlySelectedEvent.eventPlayerData.CurrentStage, GameMenuManager.eventStageData.GetEventPrizeData(), delegate(bool success, PlayFabError error, List<RawCardScript> grantedcards)
		{
			manager.blockingOverlay.StopSpinning();
			if (success)
            {
				StartCoroutine(CollectPrizeAnim(grantedcards, specialPrize));
            }
            else if(error.Error == PlayFabErrorCode.ServiceUnavailable){					
				StartCoroutine(manager.OpenOfflinePopup(delegate(bool reconnected) {
					if(reconnected){
						AttemptGrantPrize(specialPrize);
					}
				}, false));
				
			}
		});
	}

	private void StartTournamentEventBattle()
	{
		manager.gemCounter.SetLayer(0);
		manager.ClickPlayTournament();
	}

	private void StartClosedDeckBattle()
	{
		manager.gemCounter.SetLayer(0);
		manager.ClickPlayClosedDeck();
	}

	/// <summary>
	/// Sets the Dungeon play mode and writes the current event id to the "CurrentPlayingEvent" user
	/// data before handing off to manager.ClickPlay. The user-data write is not awaited.
	/// </summary>
	private void StartEventBattle()
	{
		GameMenuManager.playMode = PlayModes.Dungeon;
		manager.gemCounter.SetLayer(0);

		Dictionary<string, string> userData = new Dictionary<string, string>();
		userData.Add("CurrentPlayingEvent", playerData.currentlySelectedEvent.eventMainData.UniqueId);
		playerData.UpdateOnlineUserData(userData);
		manager.ClickPlay();
	}

}
