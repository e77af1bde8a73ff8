/*
 * Builds analytics events for game actions such as login, registration, tutorial, matchmaking,
 * matches, boosters, store purchases, quests and referrals, and sends each one to several
 * backends. Each public Send method packs its fields into a string-keyed dictionary. Every such
 * dictionary carries buildEnv, and most also carry the player's PlayFab id. The method then hands
 * the dictionary to LogCustomEvent, which posts it to Unity Analytics and Amplitude and then to
 * PlayFab. The PlayFab post happens only for a logged-in player. A few methods also track an
 * Adjust event, and SendMatchResultGA and SendRealPurchase call some backends directly.
 */
using Assets.Scripts;
using com.adjust.sdk;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Holds no state of its own; every value it reports is read at call time from the
/// PlayerDataManager singleton, GameStaticData or the arguments, so an event reflects whatever
/// those hold at the moment of the call.
/// </summary>
public class GameAnalytics
{

	/// <summary>
	/// The index is reported as the caller passes it, without being mapped to an army or name.
	/// </summary>
	public void SendChangeWarlordSelect(int newWarlordIndex)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"newWarlordIndex", newWarlordIndex},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("changeWarlordSelect", eventData);
	}

	public void SendClickResetPassword()
	{
		var eventData = new Dictionary<string, object>()
		{
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("clickResetPassword", eventData);
	}

	public void SendClickSignIn()
	{
		var eventData = new Dictionary<string, object>()
		{
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("clickSignIn", eventData);
	}

	public void SendClickSwitchAccount()
	{
		var eventData = new Dictionary<string, object>()
		{
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("clickSwitchAccount", eventData);
	}

	/// <summary>
	/// The username is placed in the event body as given, and LogCustomEvent forwards it to Unity
	/// Analytics, Amplitude and, when logged in, PlayFab.
	/// </summary>
	public void SendSignInAttempt(string username)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"username", username},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("signInAttempt", eventData);
	}

	/// <summary>
	/// Reports a finished match. Player-side fields (army, chosen skills, rating, level) come from
	/// the current hero in PlayerDataManager, and enemy warlord and rating come from
	/// enemyRawBattleData, so both must be set when this runs. A tutorial match stops after the
	/// first matchFinished send. Other matches also emit deckUsedData and a second, card-enriched
	/// matchFinished.
	/// </summary>
	public void SendMatchResultGA(MatchType matchType, bool matchWon, bool PvPmatch,
		BattleResult battleResult, float duration, DeckAndWarlordData enemyRawBattleData, string opponentPlayfabID, CardDeck deck)
	{

		Debug.Log("$$$$$ SendMatchResult to analytics");

		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"PvP", PvPmatch},
			{"matchWon", matchWon},
			{"playMode", matchType.ToString()},
			{"battleResult", battleResult.ToString()}, // won, lost, surrendered, disconnected, matchAbandoned
			{"playerWarlord" , PlayerDataManager.singletonManager.currentHero.cardScript.cardArmy.ToString()}, // = human player warlord
			{"enemyWarlord" , enemyRawBattleData.deckWarlord.cardArmy.ToString()}, // = enemy warlord
			{"passiveSkill", PlayerDataManager.singletonManager.currentHero.chosenHeroTrait.ToString()},
			{"activeSkill", PlayerDataManager.singletonManager.currentHero.chosenHeroPower.ToString()},
			{"defenseSkill", PlayerDataManager.singletonManager.currentHero.chosenDefenseBonus.ToString()},
			{"duration", duration},
			{"playerRating", PlayerDataManager.singletonManager.currentEloRating.ToString()},
			{"enemyRating", enemyRawBattleData.eloRating.ToString()},
			{"opponentName", opponentPlayfabID},
			{"buildEnv", GameStaticData.buildEnv}
		};
		// This first matchFinished goes only to Unity Analytics and Amplitude, with no level or
		// deck fields, and is not posted to PlayFab.
		Analytics.CustomEvent("matchFinished", eventData);
		global::Amplitude.Instance.logEvent("matchFinished", eventData);

		// event is sent anyway, but since we need to know info about the deck, we need to change the content of the event here
		// see analytics request, point D1.1 for details
		if (matchType == MatchType.Tutorial)
		{
			// A tutorial match therefore produces one matchFinished in Unity Analytics and
			// Amplitude and none in PlayFab.
			return;
		}

		// The field is added to the same dictionary that was just sent, so from here on eventData
		// becomes the richer payload for the second matchFinished send.
		eventData.Add("warlordLevel", PlayerDataManager.singletonManager.globalVars.GetHeroLevel(PlayerDataManager.singletonManager.currentHero.expPoints));

		// A slimmer payload with the player-side match fields plus warlord level, but no enemy,
		// skill or duration fields; card ids are appended to it below.
		var deckUsedData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"PvP", PvPmatch},
			{"matchWon", matchWon},
			{"playMode", matchType.ToString()},
			{"battleResult", battleResult.ToString()}, // won, lost, surrendered, disconnected, matchAbandoned
			{"playerWarlord" , PlayerDataManager.singletonManager.currentHero.cardScript.cardArmy.ToString()}, // = human player warlord
			{"playerRating", PlayerDataManager.singletonManager.currentEloRating.ToString()},
			{"warlordLevel", PlayerDataManager.singletonManager.globalVars.GetHeroLevel(PlayerDataManager.singletonManager.currentHero.expPoints) },
			{"buildEnv", GameStaticData.buildEnv}
		};

		// Adds one key per card slot, numbered from zero. A three-card library gives cardID_0 to
		// cardID_2 in both dictionaries, plus card_0 to card_2 holding card names in eventData
		// only. Each index yields distinct keys, so the Add calls do not collide.
		for (int i = 0; i < deck.cardLibrary.Count; i++)
		{
			deckUsedData.Add("cardID_" + i, deck.cardLibrary[i].uniqueId);
			eventData.Add("cardID_" + i, deck.cardLibrary[i].uniqueId);
			eventData.Add("card_" + i, deck.cardLibrary[i].cardName);
		}


		// deckUsedData is sent straight to Unity Analytics and Amplitude; it does not pass through
		// LogCustomEvent and never reaches PlayFab.
		Analytics.CustomEvent("deckUsedData", deckUsedData);
		global::Amplitude.Instance.logEvent("deckUsedData", deckUsedData);

		// This is the second matchFinished send, so Unity Analytics and Amplitude receive the
		// event again, now with level and cards. The true flag routes the PlayFab post through
		// LogEvent instead of WritePlayerEvent.
		LogCustomEvent("matchFinished", eventData, true);
	}

	/// <summary>
	/// Reported as matchStarted. playMode is stored as the enum's name string, and aiEnemy and
	/// humanDesired are stored as given.
	/// </summary>
	public void SendStartBattle(MatchType playMode, bool aiEnemy, bool humanDesired, string playerWarlord, string opponentName)
	{
		Debug.Log("$$$$$ SendStartBattle to analytics");

		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"playMode", playMode.ToString()},
			{"aiEnemy", aiEnemy},
			{"humanDesired", humanDesired},
			{"playerWarlord" , PlayerDataManager.singletonManager.currentHero.cardScript.cardArmy.ToString()}, // = human player warlord
			{"buildEnv", GameStaticData.buildEnv},
			{"opponent", opponentName}
		};
		LogCustomEvent("matchStarted", eventData);
	}
	
	/// <summary>
	/// For a new player, an Adjust event is tracked in addition to the custom event; a returning
	/// player produces only the custom event.
	/// </summary>
	public void SendEnterLoginScreen(bool newPlayer)
	{
        var eventData = new Dictionary<string, object>()
        {
			{"newPlayer", newPlayer},
			{"buildEnv", GameStaticData.buildEnv}
		};
        LogCustomEvent("enterLoginScreen", eventData);
        if (newPlayer)
        {
            // Adjust events in this class carry only a name and are tracked without the IsLoggedIn
            // check that gates the PlayFab post.
            var adjustEvent = new AdjustEvent("enterLoginScreen");
            Adjust.trackEvent(adjustEvent);
        }

	}
	
	public void SendFirstWarlord(int warlordChosen, bool hasAccount)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"warlordChosen", warlordChosen},
			{"hasAccount", hasAccount},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("firstWarlordChosen", eventData);

		// The Adjust event is tracked on each call; nothing here checks whether one was sent
		// before.
		var adjustEvent = new AdjustEvent("firstWarlordChosen");
		Adjust.trackEvent(adjustEvent);


	}
	
	/// <summary>
	/// The attempt counter comes from the caller, and the username and email go into plain event
	/// fields sent to each backend.
	/// </summary>
	public void SendRegistrationAttempt(int attemptsCounter, string regUsername, string regEmail)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"attemptCounter", attemptsCounter},
			{"username", regUsername},
			{"email", regEmail},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("registrationAttempt", eventData);

		var adjustEvent = new AdjustEvent("registrationAttempt");
		Adjust.trackEvent(adjustEvent);


	}
	
	public void SendRegistrationPopupOpened()
	{
		var eventData = new Dictionary<string, object>()
		{
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("registrationPopupOpened", eventData);
	}

	/// <summary>
	/// Carries the same fields as SendRegistrationAttempt under a different event name, and also
	/// tracks its own Adjust event.
	/// </summary>
	public void SendRegistrationSuccessful(int attemptsCounter, string regUsername, string regEmail)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"attemptCounter", attemptsCounter},
			{"username", regUsername},
			{"email", regEmail},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("registrationSuccessful", eventData);

		var adjustEvent = new AdjustEvent("registrationSuccessful") ;
		Adjust.trackEvent(adjustEvent);


	}

	/// <summary>
	/// Sends one custom event name with turn and stage as fields, but a separate Adjust event name
	/// for each turn.
	/// </summary>
	public void SendTutorialTurnStarted(int tutorialTurn, int tutorialStage)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"tutorialTurn", tutorialTurn},
			{"tutorialStage", tutorialStage},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("tutorialTurnStarted", eventData);

		// The turn number is appended to the Adjust event name, so tutorialTurn 3 gives
		// tutorialTurnStarted3.
		var adjustEvent = new AdjustEvent("tutorialTurnStarted" + tutorialTurn); 
		Adjust.trackEvent(adjustEvent);
	}

	/// <summary>
	/// offline defaults to false when the caller omits it.
	/// </summary>
	public void SendTutorialFinished(int turn, bool playerWin, int tutorialStage, bool offline = false)
	{
		// firstTime is true when GameStaticData.loginName is null or empty, and false once any
		// login name is stored.
		var eventData = new Dictionary<string, object>()
		{
			{"finishedTurn", turn},
			{"firstTime", string.IsNullOrEmpty(GameStaticData.loginName)},
			{"playerWin", playerWin },
			{"tutorialStage", tutorialStage },
			{"offline", offline },
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("tutorialFinished", eventData);

		var adjustEvent = new AdjustEvent("tutorialFinished"); 
		Adjust.trackEvent(adjustEvent);
	}
	
	/// <summary>
	/// isRanked and matchType are both reported; matchType is stored as its name string.
	/// </summary>
	public void SendOpponentSearchAttempt(bool isRanked, MatchType matchType)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"Ranked", isRanked },
			{"MatchType", matchType.ToString() },
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("opponentSearchAttempt", eventData);

	}
	
	/// <summary>
	/// When the caller omits them, matchType defaults to Ranked and closedDeckWins to -1, so such
	/// calls report wins as -1. matchType is put in the body as the enum value itself rather than
	/// its ToString result.
	/// </summary>
	public void SendMatchMakingJoinRoomFailed(int ratingRange, int numLobbyPlayers, int numLobbyRooms, MatchType matchType = MatchType.Ranked, int closedDeckWins=-1)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"ratingRange", ratingRange},
			{"numLobbyPlayers", numLobbyPlayers},
			{"numLobbyRooms", numLobbyRooms },
			{"buildEnv", GameStaticData.buildEnv},
			{"matchType", matchType },
			{"wins", closedDeckWins }
		};
		LogCustomEvent("matchMakingJoinRoomFailed", eventData);
	}
	
	/// <summary>
	/// Unlike the failure event, this one carries no matchType or wins fields.
	/// </summary>
	public void SendMatchMakingJoinRoomSuccess(int ratingRange, int numLobbyPlayers, int numLobbyRooms)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"ratingRange", ratingRange},
			{"numLobbyPlayers", numLobbyPlayers},
			{"numLobbyRooms", numLobbyRooms},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("matchMakingJoinRoomSuccess", eventData);
	}
	
	/// <summary>
	/// Both names are sent as passed, alongside the caller's PlayFab id.
	/// </summary>
	public void SendDirectChallengeAttempt(string playerName, string opponentName)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"playerName", playerName},
			{"opponentName", opponentName},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("directChallengeAttempt", eventData);
	}

	/// <summary>
	/// Details (id, name, rarity) are sent for the first five cards only, while totalCardsGranted
	/// records the full count. A seven-card grant therefore shows cards six and seven only in that
	/// count.
	/// </summary>
	public void SendOpenBooster(bool legendBooster, int leftInBox, int sumRarity, int rarityCode, List<RawCardScript> newCards, CardArmy army)
	{
		// A null list, or one with fewer than five cards, logs an error and sends nothing, because
		// the dictionary below indexes newCards[0] through newCards[4].
		if ((newCards == null) || (newCards.Count < 5))
		{
			Debug.LogError("Trying to SendOpenBooster to analytics, but newCards == null (" + (newCards==null) + "), or newCards.Count < 5");
			return;
		}

		
		Dictionary<string, object> eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId },
			{"legendBooster", legendBooster },
			{"leftInBox", leftInBox},
			{"sumRarity", sumRarity},
			{"rarityCode", rarityCode},
			{"buildEnv", GameStaticData.buildEnv},
			//following rows: mimic analytics request
			{"card1", newCards[0].uniqueId },
			{"card2", newCards[1].uniqueId },
			{"card3", newCards[2].uniqueId  },
			{"card4", newCards[3].uniqueId },
			{"card5", newCards[4].uniqueId },
			{"army",  army.ToString() },
			{"totalCardsGranted",  newCards.Count },

			{"card1Name", newCards[0].cardName },
			{"card2Name", newCards[1].cardName },
			{"card3Name", newCards[2].cardName  },
			{"card4Name", newCards[3].cardName },
			{"card5Name", newCards[4].cardName },

			{"card1Rarity", newCards[0].cardRarity },
			{"card2Rarity", newCards[1].cardRarity },
			{"card3Rarity", newCards[2].cardRarity },
			{"card4Rarity", newCards[3].cardRarity },
			{"card5Rarity", newCards[4].cardRarity }
		};
		LogCustomEvent("openBooster", eventData);
	}

	/// <summary>
	/// numInBoxLeft is reported as the caller passes it.
	/// </summary>
	public void SendOpenNewBox(int numInBoxLeft)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"numInBoxLeft", numInBoxLeft},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("openNewBox", eventData);
	}

	/// <summary>
	/// The quest id is sent as given.
	/// </summary>
	public void SendQuestFinished(string questID)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"questID", questID},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("questFinished", eventData);
	}

	/// <summary>
	/// eventStarted and eventCompleted carry the same fields and differ only in event name.
	/// </summary>
	public void SendEventStarted(string eventID)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"eventID", eventID},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("eventStarted", eventData);
	} 

	public void SendEventCompleted(string eventID)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"eventID", eventID},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("eventCompleted", eventData);
	} 

	/// <summary>
	/// Reports the run's win count against its maximum, along with the arena run count and the deck
	/// id.
	/// </summary>
	public void SendClosedDeckCompleted(string eventID, string deckID, int winsCount, int maxWins, int arenaRuns)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"eventID", eventID},
			{"deckID", deckID},
			{"winsCount", winsCount},
			{"maxWins", maxWins },
			{"arenaRuns", arenaRuns },
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("closedDeckCompleted", eventData);
	} 

	/// <summary>
	/// The booster and gem counts are reported as the caller passes them.
	/// </summary>
	public void SendEnterStore(int bostersLeft, int gemsLeft)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"bostersLeft", bostersLeft},
			{"gemsLeft", gemsLeft},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("enterStore", eventData);
	}

	/// <summary>
	/// submenu is a free string chosen by the caller.
	/// </summary>
	public void SendEnterCardsMenu(string submenu)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"submenu", submenu},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("enterCardsMenu", eventData);
	}

	
	/// <summary>
	/// gemsCost and gemsLeft come from the caller.
	/// </summary>
	public void SendGemsPurchase(int gemsCost, int gemsLeft, string purchasedItem)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"gemsCost", gemsCost},
			{"gemsLeft", gemsLeft},
			{"purchasedItem", purchasedItem},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("gemsPurchase", eventData);
	}

	/// <summary>
	/// bulkTransaction and purchasedItem are reported as given; the sale flag is derived below.
	/// </summary>
	public void SendGoldTransaction(int goldCost, int goldLeft, bool bulkTransaction, string purchasedItem)
	{
		// sale is computed as goldCost > 0: a cost of 50 gives true, while 0 or a negative cost
		// gives false.
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"goldCost", goldCost},
			{"goldLeft", goldLeft},
			{"bulkTransaction", bulkTransaction },
			{"sale", goldCost>0 },
			{"purchasedItem", purchasedItem},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("goldTransaction", eventData);
	}
	
	/// <summary>
	/// Reports a real-money purchase to four places with different price types. Unity Analytics
	/// Transaction takes decimalPrice with currency, Amplitude logRevenue takes quantity with the
	/// double realPrice, Adjust gets realPrice as revenue, and the custom event records realPrice,
	/// quantity, currency and the running platform.
	/// </summary>
	public void SendRealPurchase(string purchasedItem, int quantity, double realPrice, decimal decimalPrice, string currency)
	{
		Debug.Log ("Logging RM purchase with purchasedItem " + purchasedItem + ", quantity " + quantity + ", realPrice " + realPrice + ", decimalPrice " + decimalPrice + " currency " + currency);

		Analytics.Transaction(purchasedItem, decimalPrice, currency);
		Amplitude.Instance.logRevenue(purchasedItem, quantity, realPrice);


		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"purchasedItem", purchasedItem},

			{"quantity", quantity},
			{"realPrice", realPrice}, // = Amount in the AdjustEvent
			{"currency", currency},

			{"platform", UnityEngine.Application.platform.ToString() },
			{"buildEnv", GameStaticData.buildEnv}
		};

		// Adjust receives realPrice and currency as the event revenue; quantity is not passed to
		// it.
		var adjustEvent = new AdjustEvent("realMoneyTransaction");
		adjustEvent.setRevenue(realPrice, currency);
		Adjust.trackEvent(adjustEvent);



		// Going through LogCustomEvent, realMoneyTransaction also reaches Unity Analytics and
		// Amplitude as a plain event, alongside the revenue calls above.
		LogCustomEvent("realMoneyTransaction", eventData);

	}

	/// <summary>
	/// The coupon code is sent as entered, together with whether redemption succeeded.
	/// </summary>
	public void SendRedeemCoupon(string couponCode, bool successful)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"couponCode", couponCode},
			{"successful", successful},
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("RedeemCoupon", eventData);
	}
	
	/// <summary>
	/// Sends the same fields as SendReferralReceivedEvent and differs only in event name.
	/// </summary>
	public void SendReferralRequestEvent(string friendPlayFabId)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"Friend", friendPlayFabId},
			{"buildEnv", GameStaticData.buildEnv}
		};

		LogCustomEvent("referFriendSent", eventData);
	}

	/// <summary>
	/// matchStarted and uiState record how far the match flow had got when the cancel happened.
	/// </summary>
	public void SendMatchCancelled(string opponentID, bool matchStarted, string uiState)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"opponentID", opponentID}, // = playerID = who clicks on cancel
			{"matchStarted", matchStarted },
			{"uiState", uiState },
			{"buildEnv", GameStaticData.buildEnv}
		};
		LogCustomEvent("matchCancelled", eventData);
	}
	
	/// <summary>
	/// The friend's PlayFab id is stored under the Friend key, as in the sent-referral event.
	/// </summary>
	public void SendReferralReceivedEvent(string friendPlayFabId)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"Friend", friendPlayFabId},
			{"buildEnv", GameStaticData.buildEnv}
		};
		var eventName = "referFriendReceived";
		LogCustomEvent(eventName, eventData);
	}
	
	/// <summary>
	/// eventVersion and position are reported with the event id; dataId is a caller-supplied
	/// string.
	/// </summary>
	public void SendCollectTournamentReward(string eventId, int eventVersion, int position, string dataId)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"eventId", eventId},
			{"eventVersion", eventVersion},
			{"position", position},
			{"buildEnv", GameStaticData.buildEnv},
			{"dataId", dataId}
		};
		var eventName = "collectTournamentReward";
		LogCustomEvent(eventName, eventData);
	}
	
	
	/// <summary>
	/// startMine and collectMine carry the same fields; gems is whatever amount the caller passes.
	/// </summary>
	public void SendStartMine(int gems)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"gems", gems},
			{"buildEnv", GameStaticData.buildEnv}
		};
		var eventName = "startMine";
		LogCustomEvent(eventName, eventData);
	}
	
	/// <summary>
	/// Uses the same fields as SendStartMine under the collectMine name.
	/// </summary>
	public void SendCollectMine(int gems)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"gems", gems},
			{"buildEnv", GameStaticData.buildEnv}
		};
		var eventName = "collectMine";
		LogCustomEvent(eventName, eventData);
	}
	
	/// <summary>
	/// type is stored as the QuestEventType value itself, not its name string.
	/// </summary>
	public void SendQuestEvent(string questId, QuestEventType type)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"questId", questId},
			{"eventType", type},
			{"buildEnv", GameStaticData.buildEnv}
		};
		var eventName = "questEvent";
		LogCustomEvent(eventName, eventData);
	}
	
	/// <summary>
	/// achievementProgress is dereferenced, so it must be non-null; its achievement and current
	/// rank are read at call time.
	/// </summary>
	public void SendAchievementClaimedEvent(AchievementProgress achievementProgress, int gemsReceived)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"achievement", achievementProgress.achievement},
			{"currentRank", achievementProgress.currentRank},
			{"gemsReceived", gemsReceived},
			{"buildEnv", GameStaticData.buildEnv}
		};
		var eventName = "achievementClaimed";
		LogCustomEvent(eventName, eventData);
	}
	
	/// <summary>
	/// The offer identifier is sent under the specialOffer event name.
	/// </summary>
	public void SendSpecialOfferStarted(string specialOffer)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"specialOffer", specialOffer},
			{"buildEnv", GameStaticData.buildEnv}
		};
		var eventName = "specialOffer";
		LogCustomEvent(eventName, eventData);
	}

	/// <summary>
	/// The share location is reported by its enum name through ToString.
	/// </summary>
	public void SendShareScreen(ShareLocation shareType)
	{
		var eventData = new Dictionary<string, object>()
		{
			{"playerID", PlayerDataManager.singletonManager.playFabId},
			{"screenShared", shareType.ToString() },
			{"buildEnv", GameStaticData.buildEnv}
		};
		var eventName = "shareScreen";
		LogCustomEvent(eventName, eventData);
	}
	
	/// <summary>
	/// Central dispatch for events. Unity Analytics and Amplitude always receive the event first,
	/// and then PlayFab receives it through one of two calls chosen by oldFormat. The matchFinished
	/// call in SendMatchResultGA is the one call in this class that passes true.
	/// </summary>
	private void LogCustomEvent(string eventName, Dictionary<string, object> eventData, bool oldFormat = false)
	{
		Analytics.CustomEvent(eventName, eventData);
		global::Amplitude.Instance.logEvent(eventName, eventData);
		if (oldFormat)
		{
			LogPlayfabEventLong(eventName, eventData);
		}
		else
		{
			LogPlayfabEvent(eventName, eventData);
		}
	}

    /// <summary>
    /// Posts through PlayFab WritePlayerEvent. Without a login, the event is dropped for PlayFab
    /// only, with a warning; the other backends have already received it. No success callback is
    /// passed, and a failure only logs the error message.
    /// </summary>
    void LogPlayfabEvent(string eventName, Dictionary<string, object> eventData)
    {
        if (!PlayerDataManager.singletonManager.IsLoggedIn)
        {
            Debug.LogWarning("Trying to WritePlayerEvent " + eventName + " but not logged in");
            return;
        }

		PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest()
		{
			EventName = eventName,
			Body = eventData
		}, null, (PlayFabError error) => { Debug.LogError("WritePlayerEvent error in event " + eventName + " : " + error.ErrorMessage); return; });

	}
	
	/// <summary>
	/// Uses the same login gate and error logging as LogPlayfabEvent, but posts the same name and
	/// body through the LogEvent client call.
	/// </summary>
	private void LogPlayfabEventLong(string eventName, Dictionary<string, object> eventData)
	{
		if (!PlayerDataManager.singletonManager.IsLoggedIn)
		{
			Debug.LogWarning("Trying to LogPlayfabEvent " + eventName + " but not logged in");
			return;
		}
		
		PlayFabClientAPI.LogEvent(new LogEventRequest()
		{
			EventName = eventName,
			Body = eventData

		}, null, (PlayFabError error) => { Debug.LogError("LogPlayfabEvent error in event " + eventName + " : " + error.ErrorMessage); return; });

	}
}
