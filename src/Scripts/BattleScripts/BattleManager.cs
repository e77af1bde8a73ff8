/*
 * Runs the networked side of a battle's start and the recovery paths that keep it going. On start,
 * RemoteStartBattle records the opponent, and the opponent's deck data arrives through
 * ProcessEnemyDeck or ProcessEnemyClosedDeck. Once accepted, FinishReceiveDeckData calls
 * FinishPrebattle, which chains SkipHeroesPhase, ShowHeroesPhase and FlipCoinPhase into the
 * mulligan. Actions are converted to and from the wire format by ParsePlayerAction and
 * ParseEnemyAction. Disconnect countdowns and the mulligan timers share UIstate/savedUIState,
 * battleStage and the two mulligan wait flags. They are started by string name so that
 * StopCoroutine with the same name can cancel them from reconnect, forfeit and acknowledgement
 * handlers.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public partial class BattleManager : MonoBehaviour
{
	/// <summary>
	/// Settles turn order, hero IDs and the background, then sends tutorials straight into
	/// TutorialSetup. Other match types go into the timed heroes intro.
	/// </summary>
	private void FinishPrebattle()
	{
		switch(matchType) {
		case MatchType.EventAI:
			playerGoesFirst = true;
			break;
		case MatchType.Tutorial:
			playerGoesFirst = playerData.currentTutorialStage.playerStarts;
			break;
		default:
			// Each client in the room reads the random value the opposite way, so if both draw the
			// same value exactly one side gets true. With randomInt 1, the first player in the
			// room gets 1 > 0 = true and the other gets 1 == 0 = false.
			int randomInt = GetRandomInt(0, 2);
			playerGoesFirst = firstPlayerInPvProom ? (randomInt > 0) : (randomInt == 0);
			Debug.LogWarning("Deciding who goes first, with randomInt = " + randomInt + ", firstPlayerInPvProom = " + firstPlayerInPvProom + ", playerGoesFirst = " + playerGoesFirst);
			break;
		}
		Debug.Log("playerGoesFirst based on GameMenuManager.playerGoesFirst = " + playerGoesFirst);
		battleBg.sprite = SelectBattleBg(playerGoesFirst);
		
		// Indexes the enemy deck directly, so it must hold at least one card by now.
		enemyShuffledDeck[0].gameObject.SetActive(true);

		// Setup hero order
		playerManager.heroCard.orderInPlay = playerGoesFirst ? 0 : 1;
		enemyManager.heroCard.orderInPlay = playerGoesFirst ? 1 : 0;
		// The two heroes take order and ID 0 and 1, with the starting side's hero at 0. Both
		// counters therefore continue from 2 for every unit and card created later.
		unitInPlayCounter = 2;
		playerManager.heroCard.uniqueInGameID = playerGoesFirst ? 0 : 1;
		enemyManager.heroCard.uniqueInGameID = playerGoesFirst ? 1 : 0;
		cardUniqueIDCounter = 2;
		
		Debug.Log("FinishPrebattle finished. Is tutorial? " + (matchType == MatchType.Tutorial));
		// Tutorials hide both prebattle panels and skip the heroes intro. Every other type reports
		// the battle start and gives the intro a fixed time before SkipHeroesPhase forces it on.
		if (matchType == MatchType.Tutorial) {
			playerPrebattle.gameObject.SetActive(false);
			enemyPrebattle.gameObject.SetActive(false);
			playerData.GameAnalytics.SendTutorialTurnStarted(turnCounter, playerData.tutorialStageIndex);
			TutorialSetup();
		} else {
			// Analytics names the event deck as the opponent for EventAI matches, and the remote
			// player ID otherwise.
			string againstWhoId = matchType == MatchType.EventAI ? GameMenuManager.eventStageData.EnemyDeckID : opponentPlayfabID;
			playerData.GameAnalytics.SendStartBattle(matchType, !IsAgainstHuman(), IsDesiredHumanOpponent(), playerData.currentHero.cardScript.cardArmy.ToString(), againstWhoId);
			UIstate = UIstateOptions.showHeroesPhase;
			StartCoroutine(SkipHeroesPhase(globalVars.timeToSkipHeroesPhase));
		}
	}

	
	/// <summary>
	/// Marks the manager as searching and tags the match as Practice before asking the network
	/// manager for a room. The match type must be set first because it is passed to both calls.
	/// </summary>
	public void SetupPracticeBattleRoom()
	{
		battleStage = BattleStage.SearchingOpponent;

		matchType = MatchType.Practice;
		playerData.GameAnalytics.SendOpponentSearchAttempt(false, matchType);
		battleNetworkManager.MoveToBattleRoom(matchType);
	}
	

	/// <summary>
	/// Chooses where to go once the battle connection is gone. A finished battle stays in this
	/// scene to show results, and an unfinished tutorial returns to the login scene with
	/// firstLaunch cleared. Any other exit loads the game menu.
	/// </summary>
	public void FinishedLeavingBattle()
	{
		Debug.Log("FinishedLeavingBattle");
		if (GameStaticData.musicOn) {	// fade out the music
			bgAudioSource.FadeOut(globalVars.timeToShowHero);
		}

		if (battleStage == BattleStage.PostBattle) {
			UIstate = UIstateOptions.postBattle;
		} else if (matchType == MatchType.Tutorial && !playerData.tutorialCompletedFlag) {
			GameStaticData.firstLaunch = false;
			SceneManager.LoadScene("LoginMenu");
		} else {
			SceneManager.LoadScene("GameMenu");
		}
	}


	// Receive commands from battleNetworkManager
	// =================================================
	public void RemoteStartBattle(string opponentName, bool firstPlayerInRoom)
	{
		Debug.Log("RemoteStartBattle with challenger: " + opponentName + ", battleStage " + battleStage + ", firstPlayerInRoom " + firstPlayerInRoom);
		// Only the first player in the room sends the start message; the other replies with an
		// acknowledgement, so exactly one side starts the exchange.
		battleNetworkManager.FoundOpponent();

		Debug.Log("New challenger: " + opponentName);
		// The name is stored as the opponent ID, which ProcessEnemyDeck later validates against
		// and analytics reports.
		opponentPlayfabID = opponentName;
		battleStage = BattleStage.LoadingOpponent;

		if (firstPlayerInRoom) {
			commsManager.SendStartBattle(opponentName);
		} else {
			commsManager.AckStartBattle(opponentName);
		}
	}

	/// <summary>
	/// Sends the deck as unique IDs in the shuffled order. For closed decks it sends the deck names
	/// plus IDs, because the receiver rebuilds warlord and skills from its own copy of that
	/// prebuilt deck. For other decks it sends the warlord, skills as ints, level and rating, which
	/// LoadEnemyDeck casts back.
	/// </summary>
	public void SendPlayerData()
	{
		string[] cardIdList = playerShuffledDeck.Select(deckCard => {
			return deckCard.rawCardData.uniqueId;
		}).ToArray();

		if (matchType == MatchType.ClosedDeck) {
			commsManager.SendPlayerClosedDeckData(playerData.GetPlayerClosedDeck().deckName, playerRawBattleData.deckName, cardIdList);
		} else {
			commsManager.SendPlayerData(playerRawBattleData.deckWarlord.uniqueId,
										(int)playerRawBattleData.chosenHeroPower,
										(int)playerRawBattleData.chosenHeroTrait,
										(int)playerRawBattleData.chosenDefenseBonus,
										playerRawBattleData.warlordLevel,
										playerRawBattleData.deckName,
										cardIdList,
										playerRawBattleData.eloRating);
		}
	}
	
	/// <summary>
	/// Rebuilds the opponent from a prebuilt deck looked up locally by ID, then checks the received
	/// card IDs against it. An unknown deck, a null ID array, any unresolvable card ID or a card
	/// set that differs from the prebuilt one leaves the battle. After a pass, the card list is
	/// replaced by the received list so the cards follow the order that was sent.
	/// </summary>
	public void ProcessEnemyClosedDeck(string enemyDeckID, string enemyName, string[] enemyDeckIDs)
	{
		PrebuiltDeck deck = playerData.GetClosedDeckById(enemyDeckID);
		if (deck == null || enemyDeckIDs == null) {
			ErrorValidatingEnemyDeck();
			return;
		}

		enemyRawBattleData = new DeckAndWarlordData(deck);
		List<RawCardScript> enemyCards = GetCardListFromIds(enemyDeckIDs);
		if (enemyCards.Contains(null) || !ClosedDeckMatchesIds(enemyRawBattleData.cardLibrary, enemyDeckIDs)) {
			ErrorValidatingEnemyDeck();
			return;
		}
		enemyRawBattleData.cardLibrary = enemyCards;
		enemyShuffledDeck = CreateDeck(enemyRawBattleData.cardLibrary, cardPrefab, false, enemyRawBattleData.deckWarlord.cardArmy, false);

		// Overwrites the prebuilt deck's name with the opponent's name so the prebattle panel
		// shows the player rather than the deck.
		enemyRawBattleData.deckName = enemyName;
		SetupFullHero(enemyRawBattleData, false);
		enemyManager.SetName(enemyName, false);
		Debug.Log("Finished preparing opponent closed deck data " + enemyDeckID);
		StartCoroutine(FinishReceiveDeckData());
	}

	/// <summary>
	/// Compares the deck and the IDs as multisets by sorting both ordinally and comparing in
	/// sequence, so order is ignored but copy counts matter. Deck {B, A, A} against IDs {A, B, A}
	/// sorts both to A, A, B and passes, while IDs {A, B} fails. Null entries in the deck are
	/// dropped first. A null or empty deck list accepts any IDs.
	/// </summary>
	private bool ClosedDeckMatchesIds(List<RawCardScript> deckCards, string[] cardIds)
	{
		if (deckCards == null || deckCards.Count == 0) {
			return true;
		}
		return deckCards.Where(c => c != null).Select(c => c.uniqueId).OrderBy(id => id, StringComparer.Ordinal)
			.SequenceEqual(cardIds.OrderBy(id => id, StringComparer.Ordinal));
	}

	/// <summary>
	/// Produces exactly one entry per ID, in the same order, by searching the full collection. An
	/// ID with no match yields a null entry (List.Find's default), and repeated IDs yield the same
	/// card reference repeatedly. The array must not be null.
	/// </summary>
	private List<RawCardScript> GetCardListFromIds(string[] enemyDeckIDs)
	{
		List<RawCardScript> cardLibrary = new List<RawCardScript>();
		for (int i = 0; i < enemyDeckIDs.Length; i++) {
			cardLibrary.Add(playerData.fullCardCollection.Find(x => x.uniqueId == enemyDeckIDs[i]));
		}
		return cardLibrary;
	}
	
	public void ProcessEnemyDeck(string enemyCardID,
						 		 int chosenHeroPower,
						 		 int chosenHeroTrait,
						 		 int chosenDefenseBonus,
								 int warlordLevel,
						 		 string enemyName,
								 string[] enemyDeckIDs,
								 int enemyRating)
	{
		// Counts copies per card ID before validation, so ["x", "y", "x"] becomes {x: 2, y: 1}.
		var enemyData = new DeckData<Dictionary<string, int>>(new Dictionary<string, int>());
		for (var i = 0; i < enemyDeckIDs.Length; ++i) {
			var headerCard = enemyDeckIDs[i];
			if (enemyData.Cards.ContainsKey(headerCard)) enemyData.Cards[headerCard]++;
			else enemyData.Cards.Add(headerCard, 1);
		}

		// Validation is asynchronous and uses opponentPlayfabID, so RemoteStartBattle must have
		// set it. On success the untouched arguments are passed to LoadEnemyDeck; on failure the
		// battle is left.
		playerData.ValidatePlayerDeck(opponentPlayfabID, enemyData, (success, error ) => {
			if (success) {
				LoadEnemyDeck(
					enemyCardID,
					chosenHeroPower,
					chosenHeroTrait,
					chosenDefenseBonus,
					warlordLevel,
					enemyName,
					enemyDeckIDs,
					enemyRating);
			} else {
				ErrorValidatingEnemyDeck();		
			}
		});
	}

	/// <summary>
	/// Builds the opponent from the values received over the network. The skill ints are cast back
	/// to ChosenSkill, mirroring SendPlayerData. The warlord is checked before any cards are
	/// created, so an unknown warlord ID leaves the battle with no enemy deck built.
	/// </summary>
	public void LoadEnemyDeck(string enemyCardID,
						 int chosenHeroPower,
						 int chosenHeroTrait,
						 int chosenDefenseBonus,
							int warlordLevel,
						 string enemyName,
							string[] enemyDeckIDs,
							int enemyRating)
	{
		// Setup enemy data
		enemyRawBattleData = new DeckAndWarlordData();
		enemyRawBattleData.chosenHeroPower = (ChosenSkill)chosenHeroPower;
		enemyRawBattleData.chosenHeroTrait = (ChosenSkill)chosenHeroTrait;
		enemyRawBattleData.chosenDefenseBonus = (ChosenSkill)chosenDefenseBonus;
		enemyRawBattleData.warlordLevel = warlordLevel;
		enemyRawBattleData.deckWarlord = playerData.GetHeroCard(enemyCardID);
		enemyRawBattleData.deckName = enemyName;

		if (enemyRawBattleData.deckWarlord == null) {
			Debug.LogError("Can't find enemyWarlord ID " + enemyCardID + " for enemyName " + enemyName);
			ErrorValidatingEnemyDeck();
			return;
		}

		SetupFullHero(enemyRawBattleData, false);
		enemyManager.SetName(enemyName, false);
		enemyRawBattleData.cardLibrary = GetCardListFromIds(enemyDeckIDs);
		enemyShuffledDeck = CreateDeck(enemyRawBattleData.cardLibrary, cardPrefab, false, enemyRawBattleData.deckWarlord.cardArmy, false);
		
		Debug.Log("Finished preparing opponent data");
		StartCoroutine(FinishReceiveDeckData());
	}

	/// <summary>
	/// Any rejected opponent data ends up here, which leaves the battle through the network
	/// manager.
	/// </summary>
	public void ErrorValidatingEnemyDeck()
	{
		Debug.LogError("Enemy deck failed to be validated. Enemy player: " + opponentPlayfabID);
		battleNetworkManager.LeaveBattle();
	}


	/// <summary>
	/// Waits for the opponent-found presentation to finish before reporting the ranked start when
	/// required, and only then runs FinishPrebattle.
	/// </summary>
	private IEnumerator FinishReceiveDeckData()
	{
		Debug.Log("Start FinishReceiveDeckData with enemyNamePreBattle.text " + enemyPrebattle.enemyNamePreBattle.text);
		yield return StartCoroutine(enemyPrebattle.RankedOpponentFound());
		if (IsNotifyGameStartedNeeded()) {
			playerData.NotifyRankedGameStarted(opponentPlayfabID, matchType);
		}

		FinishPrebattle();
	}

	/// <summary>
	/// Duplicate mulligans, such as those caused by resend requests, are dropped once the first one
	/// has been applied. The fallback countdown is stopped only when our own mulligan has also been
	/// acknowledged.
	/// </summary>
	public void ReceiveEnemyMulligan(bool[] cardsToReplace)
	{
		if (!waitingForEnemyMulligan) {
			Debug.LogWarning("ReceiveEnemyMulligan but !waitingForEnemyMulligan");
			return;
		}

		enemyHand.SetMulliganCardsToDiscard(cardsToReplace);

		waitingForEnemyMulligan = false;
		Debug.Log("Enemy mulligan received, waitingForEnemyMulligan = " + waitingForEnemyMulligan);
		if (!waitingForMulliganAck) {
			StopCoroutine("MulliganFallbackCountdown");
		}
		// Each accepted mulligan is acknowledged so the sender can clear its
		// waitingForMulliganAck.
		commsManager.ConfirmMulliganReceived();
	}

	/// <summary>
	/// Clears the acknowledgement flag; the fallback stops only when the enemy's mulligan has also
	/// arrived. Both flags are set together in FlipCoinPhase for networked games.
	/// </summary>
	public void ReceiveMulliganAck()
	{
		waitingForMulliganAck = false;
		if (!waitingForEnemyMulligan) {
			StopCoroutine("MulliganFallbackCountdown");
		}
	}

	// Convert battle actions into raw data
	private PlayerAction ParsePlayerAction(BattleAction battleAction)
	{
		// Defaults mean acting card 0, no target (nullDummyValue) and no play position. Action
		// types that fill nothing in are sent with these values unchanged.
		PlayerAction playerAction = new PlayerAction();
		playerAction.actionType = battleAction.actionType;
		playerAction.actingCardID = 0;
		playerAction.targetCardID = GameStaticData.nullDummyValue;
		playerAction.targettingOwnUnits = true;
		playerAction.cardPlayedPos = Vector2.zero;
		playerAction.priority = 0;
		
		// Each converted action takes the next sequence number and is stamped with the current
		// turn.
		totalSentActionCounter++;
		playerAction.actionCounter = totalSentActionCounter;
		playerAction.actionTurn = turnCounter;

		switch (battleAction.actionType)
		{
		case BattleActionType.attack:
			// Board indexes are sent negated, and the receiver passes them unchanged to
			// GetCardInPos; index 2 goes out as -2. On receipt an ID of 0 is read as a hero.
			int actingCardPos = 0 - playerMinionManager.GetIndexOfCard(battleAction.actingCard);
			int targetCardPos = 0 - enemyMinionManager.GetIndexOfCard(battleAction.targetCard);
			playerAction.actingCardID = actingCardPos;
			playerAction.targetCardID = targetCardPos;	
			break;
		case BattleActionType.playCardFromHand:
			// The hand card is identified by actionValue, which is sent without negation.
			playerAction.actingCardID = battleAction.actionValue;
			// A target equal to the acting card counts as no target and keeps nullDummyValue.
			// Otherwise the target's side picks which board the index is taken from.
			if (battleAction.targetCard != null && battleAction.targetCard != battleAction.actingCard) {
				playerAction.targettingOwnUnits = battleAction.targetCard.isPlayer;
				MinionManager targetMinionManager = playerAction.targettingOwnUnits ? playerMinionManager : enemyMinionManager; 
				playerAction.targetCardID = 0 - targetMinionManager.GetIndexOfCard(battleAction.targetCard);
			}
			// Both play coordinates are negated, and ParseEnemyAction copies them as they arrive.
			playerAction.cardPlayedPos = new Vector2(0 - battleAction.targetPosition.x, 0 - battleAction.targetPosition.y);
			break;
		case BattleActionType.playActiveAbility:
			playerAction.actingCardID = 0 - playerMinionManager.GetIndexOfCard(battleAction.actingCard);
			if (battleAction.targetCard != null) {
				playerAction.targettingOwnUnits = battleAction.targetCard.isPlayer;
				MinionManager targetMinionManager = playerAction.targettingOwnUnits ? playerMinionManager : enemyMinionManager; 
				playerAction.targetCardID = 0 -  targetMinionManager.GetIndexOfCard(battleAction.targetCard);
			}
			break;
		case BattleActionType.endTurn:
			break;
		case BattleActionType.startPvPTurn:
			break;
		default: 
			// An unknown type is still returned and sent, carrying only the defaults.
			Debug.Log("Trying to do unrecognized playerAction: " + battleAction.actionType);
			break;
		}

		return playerAction;
	}

	// Convert raw data into battle action
	private BattleAction ParseEnemyAction(PlayerAction playerAction)
	{
		Debug.Log("Parsing enemy action " + playerAction.actionType + " actingCardID " + playerAction.actingCardID + ", targetCardID " + playerAction.targetCardID + ", targettingOwnUnits " + playerAction.targettingOwnUnits);

		BattleAction battleAction = new BattleAction();
		battleAction.actionType = playerAction.actionType;
		// targettingOwnUnits is from the sender's point of view, so true means the sender's units,
		// which are the enemy board on this side.
		MinionManager targetMinionManager = playerAction.targettingOwnUnits ? enemyMinionManager : playerMinionManager; 

		switch (playerAction.actionType)
		{
		case BattleActionType.attack:
			// Acting ID 0 is the enemy hero; any other value is a position on the enemy board.
			// Every lookup failure cancels the match and returns the action as undefined.
			battleAction.actingCard = playerAction.actingCardID == 0 ? GetHero(false) : enemyMinionManager.GetCardInPos(playerAction.actingCardID);
			if (battleAction.actingCard == null) {
				CancelMatchResult(true, "No actingCard defined for attack action");
				battleAction.actionType = BattleActionType.undefined;
				return battleAction;
			}
			if (playerAction.targetCardID != GameStaticData.nullDummyValue) {
				// Attacks always aim at this player's side: 0 is the player's hero, and anything
				// else is a player board position.
				battleAction.targetCard = playerAction.targetCardID == 0 ? GetHero(true) : playerMinionManager.GetCardInPos(playerAction.targetCardID);
				if (battleAction.targetCard == null) {
					CancelMatchResult(true, "No targetCard defined for attack action");
					battleAction.actionType = BattleActionType.undefined;
					return battleAction;
				}
			}
			battleAction.displayInCemeteryFlag = true;
			// The attacker is prepared here, before the action is returned for execution.
			battleAction.actingCard.SetupAttack();
			break;
		case BattleActionType.playCardFromHand:
			battleAction.actingCard = enemyHand.GetCardInPos(playerAction.actingCardID);
			if (battleAction.actingCard == null) {
				CancelMatchResult(true, "No actingCard defined for playCardFromHand action");
				battleAction.actionType = BattleActionType.undefined;
				return battleAction;
			}
			if (playerAction.targetCardID != GameStaticData.nullDummyValue) {
				// When the sender targeted its own side, ID 0 means the enemy hero here
				// (GetHero(false)); otherwise it means the player's hero.
				battleAction.targetCard = playerAction.targetCardID == 0 ? GetHero(!playerAction.targettingOwnUnits) : targetMinionManager.GetCardInPos(playerAction.targetCardID);
				if (battleAction.targetCard == null) {
					CancelMatchResult(true, "No targetCard defined for playCardFromHand action, acting card " + battleAction.actingCard.cardName);
					battleAction.actionType = BattleActionType.undefined;
					return battleAction;
				}
			}
			battleAction.targetPosition = playerAction.cardPlayedPos;
			battleAction.displayInCemeteryFlag = true;
			battleAction.fromEnemyHand = true;
			break;
		case BattleActionType.playActiveAbility:
			battleAction.actingCard = playerAction.actingCardID == 0 ? GetHero(false) : enemyMinionManager.GetCardInPos(playerAction.actingCardID);
			if (battleAction.actingCard == null) {
				CancelMatchResult(true, "No actingCard defined for playActiveAbility action");
				battleAction.actionType = BattleActionType.undefined;
				return battleAction;
			}
			if (playerAction.targetCardID != GameStaticData.nullDummyValue) {
				battleAction.targetCard = playerAction.targetCardID == 0 ? GetHero(!playerAction.targettingOwnUnits) : targetMinionManager.GetCardInPos(playerAction.targetCardID);
				if (battleAction.targetCard == null) {
					CancelMatchResult(true, "No targetCard defined for playActiveAbility action, acting card " + battleAction.actingCard.cardName);
					battleAction.actionType = BattleActionType.undefined;
					return battleAction;
				}
			}
			battleAction.displayInCemeteryFlag = true;
			battleAction.actingCard.SetupActiveAbility();
			break;
		case BattleActionType.endTurn:
			// End-of-turn actions from the remote side are marked as not the player's.
			battleAction.isPlayer = false;
			break;
		case BattleActionType.startPvPTurn:
			break;
		default: 
			// Unknown types cancel the match instead of being guessed at.
			CancelMatchResult(true, "Parsing unrecognized enemy action: " + playerAction.actionType);
			battleAction.actionType = BattleActionType.undefined;
			break;
		}

		return battleAction;
	}

	/// <summary>
	/// Converts to the wire format, which consumes the next sent-action number, and passes the log
	/// flag through.
	/// </summary>
	private void RemoteSendBattleAction(BattleAction battleAction, bool addToLog = true)
	{
		commsManager.RemoteSendPlayerAction(ParsePlayerAction(battleAction), addToLog);
	}

	/// <summary>
	/// Enum.Parse throws on a type name it does not know. The raw action is wrapped, not converted,
	/// in a remotePlayerAction and queued with the sender's priority.
	/// </summary>
	public void ReceivePlayerAction(string actionType, int actingCardID, int targetCardID, bool targettingOwnUnits, Vector2 cardPlayedPos, int priority)
	{
		Debug.Log("Processing ReceivePlayerAction, type " + actionType + ", actingCardID " + actingCardID + ", targetCardID " + targetCardID + ", targettingOwnUnits " + targettingOwnUnits); 
		PlayerAction playerAction = new PlayerAction();  
		playerAction.actionType = (BattleActionType)Enum.Parse(typeof(BattleActionType), actionType);  
		playerAction.actingCardID = actingCardID;
		playerAction.targetCardID = targetCardID;
		playerAction.targettingOwnUnits = targettingOwnUnits;
		playerAction.cardPlayedPos = cardPlayedPos;
		playerAction.priority = priority;
		BattleAction battleAction = new BattleAction();
		battleAction.actionType = BattleActionType.remotePlayerAction;
		battleAction.playerAction = playerAction;

		AddAutoActionToQueue(battleAction, playerAction.priority);
	}

	// PvP ========================
	// Disconnections
	public void DisconnectedDuringBattle(bool isPlayer)
	{
		// After the battle ends, disconnects are ignored; unexpected stages are only logged, and
		// the popup still opens.
		switch(battleStage) {
		case BattleStage.PostBattle:	// don't do anything after game's over
			return;
		case BattleStage.Mulligan:		// will still get disconnected warnings in the mulligan phase, for some off-battle-protocol connection messages
		case BattleStage.MatchProper:	// will still get disconnected warnings in the hero phase, for some off-battle-protocol connection messages
			break;
		default:
			Debug.LogWarning("DisconnectedDuringBattle on unexpected battleStage " + battleStage);
			break;
		}

		disconnectText.text = isPlayer ? LocalizationManager.GetTermTranslation("Battle/HUD/LostConnectionMsg") : LocalizationManager.GetTermTranslation("Battle/HUD/WaitOpponentConnectionMsg");
		// The opponent's timer text starts empty; ForfeitDisconnectedEnemy fills it on its first
		// pass.
		disconnectTimerText.text = isPlayer ? LocalizationManager.GetTermTranslation("Battle/HUD/PleaseWaitConnection") : string.Empty;
		disconnectPopup.gameObject.SetActive(true);
		cardToDisplay.gameObject.SetActive(false);
		StartCoroutine(disconnectPopup.OpenPopup(0.1f, false));
		// The saved state is restored on reconnection, or just before DeadHero when the countdown
		// runs out.
		savedUIState = UIstate;		// UState is suspended until reconnect
		UIstate = UIstateOptions.inactive;

		// Countdown for player; once finished, player loses for disconnection and the battle is terminated
		if (isPlayer) 
			StartCoroutine("AttemptReconnect");
		else		// Countdown for opponent; once finished, player wins for disconnection and the battle is terminated
			StartCoroutine("ForfeitDisconnectedEnemy");
	}

	/// <summary>
	/// Counts down once per second while the connection status stays tryingToReconnect, showing 12
	/// as "0 : 12" and 7 as "0 : 07". A reconnect is tried whenever the remaining seconds divide by
	/// 4. With 30 seconds that gives tries at 28, 24, 20, 16, 12, 8, 4 and 0.
	/// </summary>
	IEnumerator AttemptReconnect()
	{
		int secLeft = globalVars.maxSecToReconnect;
		while (secLeft > 0 && battleNetworkManager.battleConnectionStatus == BattleConnectionStatus.tryingToReconnect) {
			disconnectTimerText.text = secLeft >= 10 ? "0 : " + secLeft : "0 : 0" + secLeft;
			yield return new WaitForSeconds(1.0f);
			secLeft -= 1;
			if (secLeft % 4 == 0) {	// Attempt reconnect every 4 secs
				battleNetworkManager.TryReconnecting();
			}
		}

		Debug.LogWarning("Finished countdown on AttemptReconnect coroutine, with battleConnectionStatus " + battleNetworkManager.battleConnectionStatus);
		if (battleNetworkManager.battleConnectionStatus == BattleConnectionStatus.tryingToReconnect) {	// if it's gotten here, the coroutine has not been interrupted => no reconnection =>  finish the battle
			UIstate = savedUIState; // so DeadHero doesn't get stuck
			DeadHero(true, BattleResult.Disconnect);		// sets inactive UIstate
		}
	}
	
	/// <summary>
	/// Unlike AttemptReconnect, the loop ignores the connection status and always runs the full
	/// time. Only at the end does it check whether the opponent is still missing.
	/// </summary>
	IEnumerator ForfeitDisconnectedEnemy()
	{
		int secLeft = globalVars.maxSecToReconnect;
		while (secLeft > 0) {
			disconnectTimerText.text = secLeft >= 10 ? "0 : " + secLeft : "0 : 0" + secLeft;
			yield return new WaitForSeconds(1.0f);
			secLeft -= 1;
		}
		
		Debug.LogWarning("Finished countdown on ForfeitDisconnectedEnemy coroutine, with battleConnectionStatus " + battleNetworkManager.battleConnectionStatus);
		if (battleNetworkManager.battleConnectionStatus == BattleConnectionStatus.waitingOpponentReconnection) {	// if it's gotten here, the coroutine has not been interrupted => no reconnection =>  finish the battle
			UIstate = savedUIState; // so DeadHero doesn't get stuck
			DeadHero(false, BattleResult.Disconnect);			// sets inactive UIstate
		}
	}

	/// <summary>
	/// Both countdowns are stopped by name because they were started by name. A player whose
	/// mulligan was already chosen resends it, since it may have been lost during the drop.
	/// </summary>
	public void SuccessfulReconnection(bool isPlayerWhoReconnected)
	{
		StopCoroutine("AttemptReconnect");
		StopCoroutine("ForfeitDisconnectedEnemy");
		UIstate = savedUIState;
		Debug.Log("SuccessfulReconnection; setting UIState to " + UIstate);
		StartCoroutine(disconnectPopup.ClosePopup(0.2f));
		
		// If in mulligan phase, resend cards discarded
		if (UIstate == UIstateOptions.mulliganFinished) {
			SendMulliganCards();
		}
		
		if (!IsPlayerTurn()) {	// if it's enemy turn, resend all the actions the player missed while disconnected
			commsManager.ResendLostActions();
		}
	}

	/// <summary>
	/// Sends the player's chosen discards from the mulligan hand.
	/// </summary>
	public void SendMulliganCards()
	{
		commsManager.SendMulliganCards(playerHand.GetMulliganCardsToDiscard());
	}
	
	/// <summary>
	/// Answers a resend request. It sends our mulligan only once the player has left the mulligan
	/// state, and repeats the acknowledgement if the enemy's mulligan has already arrived.
	/// </summary>
	public void ResendMulligan()
	{
		if (UIstate != UIstateOptions.mulligan) {
			SendMulliganCards();
		}
		if (!waitingForEnemyMulligan) {
			commsManager.ConfirmMulliganReceived();
		}
	}

	
	/// <summary>
	/// Cancels the opponent-disconnect countdown and closes its popup before ending the battle
	/// through DeadHero for the enemy side with a Forfeit result.
	/// </summary>
	public void ReceiveEnemyForfeit()
	{
		StopCoroutine("ForfeitDisconnectedEnemy");
		StartCoroutine(disconnectPopup.ClosePopup(0.2f));
		DeadHero(false, BattleResult.Forfeit);
	}
	

	/// <summary>
	/// If UIstate has changed during the delay, nothing happens. Setting inactive before starting
	/// the intro keeps it from being started twice.
	/// </summary>
	private IEnumerator SkipHeroesPhase(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (UIstate == UIstateOptions.showHeroesPhase) {
			UIstate = UIstateOptions.inactive;
			StartCoroutine(ShowHeroesPhase());
		}
	}


	// Initial Heroes phase
	private IEnumerator ShowHeroesPhase()
	{
		// The side going first acts as attacker. Its hero is hidden and dissolved, then lands
		// again after the doors open.
		Debug.Log("Starting ShowHeroesPhase coroutine");
		PlayerManager attacker = playerGoesFirst ? playerManager : enemyManager;
		attacker.heroCard.gameObject.SetActive(false);

		// Initial cleanup
		object[] parms = new object[]{0.1f, true};
		StartCoroutine(attacker.heroCard.DissolveWholeCard(parms));
		camShake.DoDecreasingCameraShake(ShakeOptions.discreet, globalVars.introStageStepTime * 1.5f);
		enemyPrebattle.StartFlares();
		
		// Start tweener to open "doors", revealing battle area behind
		playerPrebattle.transform.DOMoveX(playerPrebattle.transform.position.x - 9.7f, globalVars.introStageStepTime * 2f).SetEase(Ease.OutQuad);
		enemyPrebattle.transform.DOMoveX(enemyPrebattle.transform.position.x + 9.2f, globalVars.introStageStepTime * 2f).SetEase(Ease.OutQuad);
		
		PlaySound(BattleSounds.MetalDoorsOpen);	// can be heard while in mulligan

		// Outside tutorials, the state moves to waitingForMulligan while the doors are still
		// opening, and the side HUDs slide in afterwards.
		if (matchType != MatchType.Tutorial) {
			UIstate = UIstateOptions.waitingForMulligan;
		}
		yield return new WaitForSeconds(globalVars.introStageStepTime * 2f);
		enemyPrebattle.HideFlares();
		
		if (matchType != MatchType.Tutorial) {
			rightHUD.transform.DOMoveX(0f, globalVars.introStageStepTime).SetEase(Ease.OutCirc);
			leftHUD.transform.DOMoveX(0f, globalVars.introStageStepTime).SetEase(Ease.OutCirc);
			
			yield return new WaitForSeconds(globalVars.introStageStepTime * 2f);
		}

		// Start phase proper
		attacker.heroCard.gameObject.SetActive(true);
		yield return StartCoroutine(attacker.heroCard.HeroLandIntoField(true));

		yield return new WaitForSeconds(globalVars.introStageStepTime);

		// attacker's dialog
		if (matchType != MatchType.EventAI && !string.IsNullOrEmpty(GetHero(attacker.isPlayer).rawCardData.GetLocalizedIntroMsg())) {
			DisplayChatMessage(-2, attacker.isPlayer, true);
			yield return new WaitForSeconds(2.0f * globalVars.introStageStepTime);
		}
		// defender's dialog
		DisplayChatMessage(-2, !attacker.isPlayer, true);

		yield return new WaitForSeconds(2.5f * globalVars.introStageStepTime);
		playerPrebattle.gameObject.SetActive(false);
		enemyPrebattle.gameObject.SetActive(false);
		StartCoroutine(FlipCoinPhase());
	}
	

	/// <summary>
	/// Only the side going second draws extra cards. With startingHand 4 and secondExtraCards 1,
	/// the first side draws 4 and the second 5. battleStage becomes Mulligan here, a stage in which
	/// disconnects are handled.
	/// </summary>
	private IEnumerator FlipCoinPhase()
	{
		Debug.Log("playerGoesFirst on when starting FlipCoinPhase = " + playerGoesFirst);
		
		string startTextString = string.Empty;
		int playerExtraCards = 0;
		int enemyExtraCards = 0;
		if (playerGoesFirst) {
			startTextString = LocalizationManager.GetTermTranslation("Battle/Tips/GoFirst");
			enemyExtraCards += scenarioVariables.secondExtraCards;
		} else {
			startTextString = LocalizationManager.GetTermTranslation("Battle/Tips/GoSecond");
			playerExtraCards += scenarioVariables.secondExtraCards;
		}

		battleStage = BattleStage.Mulligan;

		if (matchType != MatchType.Tutorial) {
			ShowTip(startTextString);
			yield return new WaitForSeconds(3 * globalVars.introStageStepTime);
			
			// Prepare PvP variables for mulligan
			if (IsNetworkedGame()) {
				// Both wait flags are raised before any card is dealt. ReceiveEnemyMulligan then
				// accepts the enemy's choice, and the fallback has something to wait on.
				waitingForEnemyMulligan = true;
				waitingForMulliganAck = true;
			}
			
			StartCoroutine(playerHand.AddCardsToMulligan(scenarioVariables.startingHand + playerExtraCards));
			StartCoroutine(enemyHand.AddCardsToMulligan(scenarioVariables.startingHand + enemyExtraCards));
			UIstate = savedUIState = UIstateOptions.mulligan;	// Just to prevent any possible problems if the player skipped heroes phase
			// The wait covers startingHand draws at timeToDrawPlayerCard each.
			yield return new WaitForSeconds(scenarioVariables.startingHand * globalVars.timeToDrawPlayerCard);	// wait until the end of cards arriving
			shade.SwitchShade(true, true);
			Debug.Log("Activating mulliganButton? " + !playerHand.stopMulliganFlag);
			// The button and instructions appear unless the hand has set stopMulliganFlag.
			if (!playerHand.stopMulliganFlag) {
				Debug.Log("Activating mulliganButton");
				mulliganButton.gameObject.SetActive(true);
				mulliganText.text = LocalizationManager.GetTermTranslation("Battle/Mulligan/Instructions") + "\n(" + startTextString + ")";
				mulliganText.gameObject.SetActive(true);
			}
			// Both timers are started by name so they can be stopped by name. The fallback runs
			// only in networked games.
			StartCoroutine("MulliganCountdown");
			// Fallback countdown in case network messages get delayed
			if (IsNetworkedGame()) {
				StartCoroutine("MulliganFallbackCountdown");
			}
		} else {	// Tutorial
			// Tutorials deal fixed starting hands from the stage data and go straight to the
			// battle phase with no mulligan.
			FillInitialPlayerHand(playerData.currentTutorialStage.startingCardsInHandPlayer, true);
			FillInitialPlayerHand(playerData.currentTutorialStage.startingCardsInHandAi, false);
			StartCoroutine(StartBattlePhase());
		}
	}


	/// <summary>
	/// The state guard means only the first of the button click and the countdown expiry finishes
	/// the mulligan. Networked games send the choice, while against the AI the enemy's discards are
	/// chosen locally.
	/// </summary>
	public void ClickMulliganDone()
	{
		Debug.Log("ClickMulliganDone in state " + UIstate);
		if (UIstate != UIstateOptions.mulligan) { // ignore spurious clicks
			return;
		}
		mulliganButton.gameObject.SetActive(false);
		UIstate = UIstateOptions.mulliganFinished;
		
		if (IsNetworkedGame()) {
			SendMulliganCards();
		} else {
			enemyHand.SetMulliganCardsToDiscard(aiManager.GetMulliganCards(enemyHand));
		}
		
		StartCoroutine(FinishMulligan());
	}
	

	private IEnumerator MulliganCountdown()
	{
		// The counter drops only while UIstate is mulligan, so a disconnect popup, which sets
		// inactive, pauses it. The button text is rewritten only below 10 seconds, as "0 : 09" and
		// so on.
		int secondsLeftCounter = (int)globalVars.mulliganTimeLimit;
		while (secondsLeftCounter > 0) {
			if (secondsLeftCounter < 10) {
				mulliganButton.text = "0 : 0" + secondsLeftCounter.ToString();
			}
			yield return new WaitForSeconds(1.0f);
			if (UIstate == UIstateOptions.mulligan) {
				secondsLeftCounter--;
			}
		}
		
		if (UIstate == UIstateOptions.mulligan) {
			Debug.Log("Calling ClickMulliganDone after countdown");
			ClickMulliganDone();
		}
	}

	// In case network messages get damaged/lost
	private IEnumerator MulliganFallbackCountdown()
	{
		// First waits twice the mulligan time limit. Then, every 3 seconds while either flag is
		// still set, it requests a resend and repeats our acknowledgement if we already have the
		// enemy's mulligan. The this != null checks stop it once the object is destroyed. Only a
		// still-missing enemy mulligan cancels the match, after the 11th attempt's wait, roughly 2
		// × limit + 33 seconds in. A missing acknowledgement alone keeps retrying.
		yield return new WaitForSeconds(2.0f * globalVars.mulliganTimeLimit);
		
		int attemptsCount = 0;
		while (this != null && (waitingForEnemyMulligan || waitingForMulliganAck)) {
			attemptsCount++;
			Debug.Log("MulliganFallbackCountdown finished countdown. UIstate " + UIstate + ". Attempt: " + attemptsCount);
			
			commsManager.RequestMulliganResend(attemptsCount);
			
			if (!waitingForEnemyMulligan) {
				commsManager.ConfirmMulliganReceived();
			}
			
			yield return new WaitForSeconds(3.0f);

			if (this != null && attemptsCount > 10 && waitingForEnemyMulligan) {
				CancelMatchResult(true, "Failed MulliganFallbackCountdown after 10 attempts for player " + playerData.playerName + ", opponent " + opponentPlayfabID);
				yield break;
			}
		}
	}

	
}
