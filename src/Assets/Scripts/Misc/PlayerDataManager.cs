/*
 * Loads the player's state into PlayerDataManager's fields and settles finished timed events and
 * seasons through PlayFab cloud scripts. LoadPlayerData reads the local saved files (main,
 * additional and referral) and falls back to starter data when the main file is missing.
 * LoadOnlineData then merges a downloaded OnlinePlayerData on top of those values: tip flags are
 * OR-ed, the tutorial stage takes the higher value, and currency, quests, counters and event lists
 * are replaced. It reads activeQuests.Count, so activeQuests must already hold the locally loaded
 * list. The Refresh methods and GetLeaguePrizes call cloud scripts for ended tournaments,
 * closed-deck runs and seasons, store any returned rewards in _pendingTournamentRewards, and push
 * a reward notification.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using PlayFab.Json;
using PlayFab.ClientModels;
using Google2u;
using PlayFab;
using ExitGames.Client.Photon.LoadBalancing;

public partial class PlayerDataManager : MonoBehaviour
{
    /// <summary>
    /// Rebuilds player state from local files. The event lists are recreated first so entries from
    /// an earlier load don't carry over. finishedLoading is set only after every branch, including
    /// the referral read, has run.
    /// </summary>
    private void LoadPlayerData()
	{
		playerEventData = new List<PlayerTimedEventData>();
		
		availableEventsList = new List<DisplayedEvent>();

		// A null result means no usable main save, and the else branch treats it as a new account.
		PlayerData dataToLoad = ReadDataFromFile();
		
		if (dataToLoad != null)
		{
			_playerName = dataToLoad.playerName;
			
			GameStaticData.playerNameOnline = dataToLoad.playerNameOnline;

			Debug.Log("playerName " + _playerName + ", playerNameOnline " + GameStaticData.playerNameOnline);
			
            SetLoginData(dataToLoad.loginName, dataToLoad.loginPassword);
            
			_playerGold = dataToLoad.playerGold;
			_playerGems = dataToLoad.playerGems;
			_playFabId = dataToLoad.playFabId;

			_customDecks = ParseDecks(dataToLoad);
			
			int deckIndex = dataToLoad.lastUsedDeck;
			
			// An out-of-range saved index falls back to deck 0. For example, lastUsedDeck 5 with 3
			// decks gives 0. The non-short-circuit | evaluates both plain comparisons, which has
			// no side effects here.
			if (dataToLoad.lastUsedDeck >= customDecks.Count | dataToLoad.lastUsedDeck < 0)
			{
				deckIndex = 0;
			}
			
			// With no decks, indexing is skipped even though deckIndex is 0, and
			// _currentPlayerDeck keeps its previous value.
			if (customDecks.Count > 0)
			{
				_currentPlayerDeck = customDecks[deckIndex];
				Debug.Log("_currentPlayerDeck == null? " + (_currentPlayerDeck == null));
			}
			
			ownedCardsCollection = new FullOwnedCardCollection(ParseOwnedCardCollection(dataToLoad));
			UpdateCardCollection();

            ownedHeroCollection = ParseHeroCollection(dataToLoad);
            // When the hero collection is null or empty, _currentHero keeps whatever value it
            // already had.
            if (ownedHeroCollection != null && ownedHeroCollection.Count > 0)
            {
                _currentHero = GetHeroFromCollection(currentPlayerDeck, ownedHeroCollection);
            }
            Debug.Log("After GetHeroFromCollection, _currentHero == null? " + (_currentHero == null));

			// The hero's own currentDeckId overrides the last-used deck. Find returns null when no
			// deck has that id, so _currentPlayerDeck can end up null even when decks exist.
			if (_currentHero != null && customDecks != null && customDecks.Count > 0 && !string.IsNullOrEmpty(_currentHero.currentDeckId))
			{
				_currentPlayerDeck = customDecks.Find(x => x.deckId == _currentHero.currentDeckId);
			}

            maxSeasonRankStars = dataToLoad.maxSeasonRankStars;
            unlockedPracticeDecks = dataToLoad.unlockedPracticeDecks;
            activeQuests = ParseActiveQuests(dataToLoad.activeQuests);
            nextQuestIndex = dataToLoad.lastQuestAddedIndex;

            rankedMatchesPlayed = dataToLoad.rankedMatchesPlayed;
            rankedMatchesWon = dataToLoad.rankedMatchesWon;
            casualMatchesPlayed = dataToLoad.casualMatchesPlayed;
            casualMatchesWon = dataToLoad.casualMatchesWon;
            practiceMatchesPlayed = dataToLoad.practiceMatchesPlayed;
            practiceMatchesWon = dataToLoad.practiceMatchesWon;

            practiceMinionsPlayed = dataToLoad.practiceMinionsPlayed;
            practiceSpellsPlayed = dataToLoad.practiceSpellsPlayed;
			practiceMinionsKilled = dataToLoad.practiceMinionsKilled;
            casualMinionsPlayed = dataToLoad.casualMinionsPlayed;
            casualSpellsPlayed = dataToLoad.casualSpellsPlayed;
			casualMinionsKilled = dataToLoad.casualMinionsKilled;

            rankedMinionsPlayed = dataToLoad.rankedMinionsPlayed;
            rankedSpellsPlayed = dataToLoad.rankedSpellsPlayed;
			rankedMinionsKilled = dataToLoad.rankedMinionsKilled;

			// These settings live in static GameStaticData fields and are shared with the rest of
			// the game rather than held on this instance.
			GameStaticData.musicOn = dataToLoad.musicOn;
			GameStaticData.soundFxOn = dataToLoad.soundFxOn;
            GameStaticData.notificationsOn = dataToLoad.notificationsOn;

            tutorialCompletedFlag = dataToLoad.tutorialCompletedFlag;
			tutorialStageIndex = dataToLoad.tutorialStageIndex;

			activeExpansion = dataToLoad.activeExpansion;
			
			inventoryTimestamp = dataToLoad.inventoryTimestamp;
		}
		else
		{
			//default data, new account;
			Debug.Log("Can't load player data. Loading default data");
			
			LoadStarterData();
		}
		
		// The additional file is read whether or not the main file loaded, so a new account can
		// still pick up saved tip flags.
		PlayerAdditionalData dataAdditionalToLoad = ReadAdditionalDataFromFile();
		if (dataAdditionalToLoad != null)
		{
            deckTipSeenFlag = dataAdditionalToLoad.deckTipSeenFlag;
            mainMenuTipSeenFlag = dataAdditionalToLoad.mainMenuTipSeenFlag;
            skillsTipSeenFlag = dataAdditionalToLoad.skillsTipSeenFlag;
            questsTipSeenFlag = dataAdditionalToLoad.questsTipSeenFlag;
            changeWarlordTipSeenFlag = dataAdditionalToLoad.changeWarlordTipSeenFlag;
            lastOneOffQuestShown = dataAdditionalToLoad.lastOneOffQuestShown;

            openedBoostersCount = dataAdditionalToLoad.openedBoostersCount;

            ratedGameFlag = dataAdditionalToLoad.ratedGameFlag;

            isGuestAccount = dataAdditionalToLoad.isGuestAccount;
            accountNameChosen = dataAdditionalToLoad.accountNameChosen;
        }
		else
		{
            // Defaults for a missing additional file. openedBoostersCount, isGuestAccount and
            // accountNameChosen are not touched here and keep their current values.
            deckTipSeenFlag = false;
            mainMenuTipSeenFlag = false;
            skillsTipSeenFlag = false;
            questsTipSeenFlag = false;
            changeWarlordTipSeenFlag = false;
            ratedGameFlag = false;
	        
	        lastOneOffQuestShown = 0;
		}

		// The temp copies are taken after both branches, so they match whichever source last set
		// gold and gems, file or starter data.
		tempPlayerGems = playerGems;
		tempPlayerGold = playerGold;

		// A missing referral file becomes an empty list, so later code can use referralData
		// without a null check.
		referralData = ReadReferralDataFromFile();
		if (referralData == null)
		{
			referralData = new List<string>();
		}
		
		finishedLoading = true;
	}
	
	
	/// <summary>
	/// Merges server data over the locally loaded state. Tip data comes from a single TipsData JSON
	/// when present, otherwise from older per-key values. Most keys are optional, and an absent key
	/// either keeps the local value or resets it, depending on the section.
	/// </summary>
	private void LoadOnlineData(OnlinePlayerData playerData)
	{
		#region TipsData

		if (playerData.Data.ContainsKey("TipsData"))
		{
			Debug.Log("Processing TipsData");
			Debug.Log("TipsData " + playerData.Data["TipsData"]);
			
			TipsData tipsDataToLoad = JsonWrapper.DeserializeObject<TipsData>(playerData.Data["TipsData"]);
			
			// The OR merge keeps a flag set if either side has it (local true, online false gives
			// true). The stage takes the higher value: local 3 and online 5 give 5.
			tutorialCompletedFlag |= tipsDataToLoad.tutorialCompletedFlag;

			tutorialStageIndex = Mathf.Max(tutorialStageIndex, tipsDataToLoad.tutorialStageIndex);

			// This flag is overwritten from the server rather than merged.
			signedOutOfGooglePlayFlag = tipsDataToLoad.signedOutOfGooglePlayFlag;
			
            deckTipSeenFlag |= tipsDataToLoad.deckTipSeenFlag;
            mainMenuTipSeenFlag |= tipsDataToLoad.mainMenuTipSeenFlag;
            skillsTipSeenFlag |= tipsDataToLoad.skillsTipSeenFlag;
            questsTipSeenFlag |= tipsDataToLoad.questsTipSeenFlag;
            changeWarlordTipSeenFlag |= tipsDataToLoad.changeWarlordTipSeenFlag;

            ratedGameFlag |= tipsDataToLoad.ratedGameFlag;

            deckEditedFlag |= tipsDataToLoad.deckEditedFlag;
		}
		else
		{
			// Per-key fallback. A missing tutorial key keeps the local value, while every tip flag
			// below resets to false when absent. bool.Parse and int.Parse throw FormatException on
			// text they can't read.
			if (playerData.Data.ContainsKey("tutorialCompleted"))
			{
				tutorialCompletedFlag = bool.Parse(playerData.Data["tutorialCompleted"]);
			}
			
			if (playerData.Data.ContainsKey("tutorialStageIndex"))
			{
				tutorialStageIndex = int.Parse(playerData.Data["tutorialStageIndex"]);
			}

			if (playerData.Data.ContainsKey("signedOutOfGooglePlayFlag"))
			{
				signedOutOfGooglePlayFlag = bool.Parse(playerData.Data["signedOutOfGooglePlayFlag"]);
			}
			else
			{
				signedOutOfGooglePlayFlag=false;
			}

			if(playerData.Data.ContainsKey("deckTipSeenFlag"))
			{
                deckTipSeenFlag = bool.Parse(playerData.Data["deckTipSeenFlag"]);
			}
			else
			{
                deckTipSeenFlag = false;
			}

            if (playerData.Data.ContainsKey("mainMenuTipSeenFlag"))
            {
                mainMenuTipSeenFlag = bool.Parse(playerData.Data["mainMenuTipSeenFlag"]);
            }
            else
            {
                mainMenuTipSeenFlag = false;
            }

            if (playerData.Data.ContainsKey("skillsTipSeenFlag"))
            {
                skillsTipSeenFlag = bool.Parse(playerData.Data["skillsTipSeenFlag"]);
            }
            else
            {
                skillsTipSeenFlag = false;
            }

            if (playerData.Data.ContainsKey("questsTipSeenFlag"))
            {
                questsTipSeenFlag = bool.Parse(playerData.Data["questsTipSeenFlag"]);
            }
            else
            {
                questsTipSeenFlag = false;
            }

            if (playerData.Data.ContainsKey("changeWarlordTipSeenFlag"))
            {
                changeWarlordTipSeenFlag = bool.Parse(playerData.Data["changeWarlordTipSeenFlag"]);
            }
            else
            {
                changeWarlordTipSeenFlag = false;
            }

            if (playerData.Data.ContainsKey("ratedGameFlag"))
            {
                ratedGameFlag = bool.Parse(playerData.Data["ratedGameFlag"]);
            }
            else
            {
                ratedGameFlag = false;
            }

            if (playerData.Data.ContainsKey("deckEditedFlag"))
            {
                deckEditedFlag = bool.Parse(playerData.Data["deckEditedFlag"]);
            }
            else
            {
                deckEditedFlag = false;
            }
		}
		
		Debug.Log("loaded currentHero " + (currentHero != null));
		
		if (playerData.Data.ContainsKey("initialArmy"))
		{
			// Enum.Parse throws ArgumentException when the stored name matches no CardArmy member.
			initialArmy = (CardArmy) Enum.Parse(typeof(CardArmy), playerData.Data["initialArmy"]);
			Debug.Log("Set initialArmy to " + initialArmy);
		}
		else
		{
			initialArmy = CardArmy.Neutral;
		}
		
		if (playerData.Data.ContainsKey("currentClosedDeck"))
		{
			// currentClosedDeck is replaced only when the key exists, otherwise the earlier list
			// stays.
			currentClosedDeck = JsonWrapper.DeserializeObject<List<string>>(playerData.Data["currentClosedDeck"]);
			Debug.LogWarning("currentClosedDeck set to " + (currentClosedDeck.Count > 0 ? currentClosedDeck[0] : "") + ", items " + currentClosedDeck.Count);
		}
		
		#endregion
		
		#region PackBoxes

		// The server list replaces the whole collection, and every box gets Init before use.
		packBoxData = playerData.PackBoxes;
		foreach(var packBox in packBoxData)
		{
            packBox.Init();
        }

        #endregion
		
		#region Timed Events

		availableTimedEvents = playerData.Events;

		// Without the ActiveEvents key, playerEventData stays the empty list created in
		// LoadPlayerData. The dictionary keys are ignored; only the values are used.
		if (playerData.Data.ContainsKey("ActiveEvents"))
		{
			playerEventData = new List<PlayerTimedEventData>();
			
			Dictionary<string, PlayerTimedEventData> eventsDictionary = JsonWrapper.DeserializeObject<Dictionary<string, PlayerTimedEventData>>(playerData.Data["ActiveEvents"]);
			
			foreach(PlayerTimedEventData playerEvent in eventsDictionary.Values)
			{
				// Progress is kept only for events the server still lists, matched by TimedEventID
				// against UniqueId.
				if (availableTimedEvents.Find(x => x.UniqueId == playerEvent.TimedEventID) != null)
				{
					playerEventData.Add(playerEvent);
				}	
			}
		}
		
		Debug.Log("loaded playerEventData");

		#endregion
		
		#region Tournament Data

		_tournamentData = playerData.TournamentData;
		
		// Pending rewards are overwritten only when the key exists, otherwise the current list
		// stays.
		if (playerData.Data.ContainsKey("PendingRewards"))
		{
			_pendingTournamentRewards = JsonWrapper.DeserializeObject<List<OnlineTournamentReward>>(playerData.Data["PendingRewards"]);
		}
		
		Debug.Log("loaded tournamentData");
		#endregion
		
		#region pendingInAppPurchases

		if (playerData.Data.ContainsKey("PendingInAppPurchase"))
		{
			pendingInAppPurchases = JsonWrapper.DeserializeObject<List<InAppPurchaseData>>(playerData.Data["PendingInAppPurchase"]);
		}

		Debug.Log("checked pending IAP");

		#endregion
		
		#region QuestProgress
		if (playerData.Data.ContainsKey("activeQuests"))
		{
			List<OnlineActiveQuest> quests = JsonWrapper.DeserializeObject<List<OnlineActiveQuest>>(playerData.Data["activeQuests"]);

			// This is computed before the clear, as online count minus local count. For example, 3
			// online and 2 local give 1. It is negative when the server holds fewer quests.
			newQuestAvailable = quests.Count - activeQuests.Count;
			
			activeQuests.Clear();
			
			for(int i = 0; i < quests.Count; i++)
			{
				// The one-off collection is searched first, then the regular one. A quest whose id
				// appears in neither is dropped from activeQuests.
				BasicQuestScript questSearched = oneOffQuestCollection.questCollection.Find(x => x.uniqueId == quests[i].uniqueId);
				if(questSearched == null)
				{
					questSearched = questCollection.questCollection.Find(x => x.uniqueId == quests[i].uniqueId);
				}

				if(questSearched != null)
				{
					activeQuests.Add (new ActiveQuest() 
					{
						questScript = questSearched, 
						initialRawValue = quests[i].initialRawValue,
						lastRawValueShown = quests[i].lastRawValueShown,
						isUnique = quests[i].isUnique
					});	
				}	
			}
		}
		Debug.Log("loaded activeQuests");
		#endregion
		
		#region Friends

		if (playerData.Data.ContainsKey("friendsRequestsSent"))
		{
			friendsRequestsSent = JsonWrapper.DeserializeObject<List<string>>(playerData.Data["friendsRequestsSent"]);
		}

        if (playerData.Data.ContainsKey("pendingFriendsRequest"))
        {
            pendingFriendRequests = JsonWrapper.DeserializeObject<List<string>>(playerData.Data["pendingFriendsRequest"]);
        }

		if (playerData.Data.ContainsKey("pendingFriendsResponse"))
		{
			pendingFriendResponses = JsonWrapper.DeserializeObject<List<string>>(playerData.Data["pendingFriendsResponse"]);
		}

		// Only the key's presence matters; its value is not read.
		hasSentReferralRequest = playerData.Data.ContainsKey("ReferredPerson");

		// A null gift list from the server leaves the current _pendingReferralGifts in place.
		if (playerData.PendingReferralGifts != null)
		{
			_pendingReferralGifts = playerData.PendingReferralGifts;
		}
		
		Debug.Log("loaded friends info");
		#endregion
		
		#region Money

		// The C1 balance goes to gems and C2 to gold. The dictionary indexer throws
		// KeyNotFoundException if either code is missing. Only tempPlayerGems is resynced here.
		_playerGems = playerData.Inventory.VirtualCurrency["C1"];
		
		_playerGold = playerData.Inventory.VirtualCurrency["C2"];
		
		tempPlayerGems = _playerGems;

		Debug.Log("loaded currency info");
		#endregion
		
		#region Counters and Flags

        // The bundled counters cover match counts, ranked minion and spell counters, and boosters.
        // Practice and casual minion, spell and kill counters keep their local values in this
        // branch.
        if (playerData.Data.ContainsKey("QuestCounters"))
        {
            Debug.Log("Processing QuestCounters");
            Debug.Log("QuestCounters " + playerData.Data["QuestCounters"]);
            QuestCountersDataA questCountersToLoad = JsonWrapper.DeserializeObject<QuestCountersDataA>(playerData.Data["QuestCounters"]);

            rankedMatchesPlayed = questCountersToLoad.rankedMatchesPlayed;
            rankedMatchesWon = questCountersToLoad.rankedMatchesWon;
            casualMatchesPlayed = questCountersToLoad.casualMatchesPlayed;
            casualMatchesWon = questCountersToLoad.casualMatchesWon;
            practiceMatchesPlayed = questCountersToLoad.practiceMatchesPlayed;
            practiceMatchesWon = questCountersToLoad.practiceMatchesWon;

            rankedMinionsPlayed = questCountersToLoad.rankedMinionsPlayed;
            rankedSpellsPlayed = questCountersToLoad.rankedSpellsPlayed;
            rankedMinionsKilled = questCountersToLoad.rankedMinionsKilled;

            openedBoostersCount = questCountersToLoad.openedBoostersCount;
        }
        else
        {
            #region PerFunction counters loop
            // Per-key fallback. Every counter resets to 0 when its key is absent.
            if (playerData.Data.ContainsKey("openedBoostersCount"))
            {
                openedBoostersCount = int.Parse(playerData.Data["openedBoostersCount"]);
            }
			else
			{
				openedBoostersCount = 0;
			}
			
			if (playerData.Data.ContainsKey("rankedMatchesPlayed"))
			{
				rankedMatchesPlayed = int.Parse(playerData.Data["rankedMatchesPlayed"]);
			}
			else
			{
				rankedMatchesPlayed = 0;
			}
			
			if (playerData.Data.ContainsKey("rankedMatchesWon"))
			{
				rankedMatchesWon = int.Parse(playerData.Data["rankedMatchesWon"]);
			}
			else
			{
				rankedMatchesWon = 0;
			}
			
			if (playerData.Data.ContainsKey("casualMatchesPlayed"))
			{
				casualMatchesPlayed = int.Parse(playerData.Data["casualMatchesPlayed"]);
			}
			else
			{
				casualMatchesPlayed = 0;
			}
			
			if (playerData.Data.ContainsKey("casualMatchesWon"))
			{
				casualMatchesWon = int.Parse(playerData.Data["casualMatchesWon"]);
			}
			else
			{
				casualMatchesWon = 0;
			}
			
			if (playerData.Data.ContainsKey("practiceMatchesPlayed"))
			{
				practiceMatchesPlayed = int.Parse(playerData.Data["practiceMatchesPlayed"]);
			}
			else
			{
				practiceMatchesPlayed = 0;
			}
			
			if (playerData.Data.ContainsKey("practiceMatchesWon"))
			{
				practiceMatchesWon = int.Parse(playerData.Data["practiceMatchesWon"]);
			}
			else
			{
				practiceMatchesWon = 0;
			}

            if (playerData.Data.ContainsKey("practiceMinionsPlayed"))
            {
                practiceMinionsPlayed = int.Parse(playerData.Data["practiceMinionsPlayed"]);
            }
            else
            {
                practiceMinionsPlayed = 0;
            }
            
			if (playerData.Data.ContainsKey("practiceSpellsPlayed"))
            {
                practiceSpellsPlayed = int.Parse(playerData.Data["practiceSpellsPlayed"]);
            }
            else
            {
                practiceSpellsPlayed = 0;
            }
			
			if (playerData.Data.ContainsKey("practiceMinionsKilled"))
			{
				practiceMinionsKilled = int.Parse(playerData.Data["practiceMinionsKilled"]);
			}
			else
			{
				practiceMinionsKilled = 0;
			}

            if (playerData.Data.ContainsKey("casualMinionsPlayed"))
            {
                casualMinionsPlayed = int.Parse(playerData.Data["casualMinionsPlayed"]);
            }
            else
            {
                casualMinionsPlayed = 0;
            }

            if (playerData.Data.ContainsKey("casualSpellsPlayed"))
            {
                casualSpellsPlayed = int.Parse(playerData.Data["casualSpellsPlayed"]);
            }
            else
            {
                casualSpellsPlayed = 0;
            }
            
			if (playerData.Data.ContainsKey("casualMinionsKilled"))
			{
				casualMinionsKilled = int.Parse(playerData.Data["casualMinionsKilled"]);
			}
			else
			{
				casualMinionsKilled = 0;
			}

            if (playerData.Data.ContainsKey("rankedMinionsPlayed"))
            {
                rankedMinionsPlayed = int.Parse(playerData.Data["rankedMinionsPlayed"]);
            }
            else
            {
                rankedMinionsPlayed = 0;
            }

            if (playerData.Data.ContainsKey("rankedSpellsPlayed"))
            {
                rankedSpellsPlayed = int.Parse(playerData.Data["rankedSpellsPlayed"]);
            }
            else
            {
                rankedSpellsPlayed = 0;
            }
            
			if (playerData.Data.ContainsKey("rankedMinionsKilled"))
			{
				rankedMinionsKilled = int.Parse(playerData.Data["rankedMinionsKilled"]);
			}
			else
			{
				rankedMinionsKilled = 0;
			}
            #endregion
        }

		Debug.Log("loaded flags and counters");
		#endregion
		
		// Each tournament victory total is overwritten only when its key exists.
		if (playerData.Data.ContainsKey("CurrentTournamentTotalVictories"))
		{
			tournamentTotalVictories = int.Parse(playerData.Data["CurrentTournamentTotalVictories"]);
		}
		
		if (playerData.Data.ContainsKey("BestTournamentVictories"))
		{
			tournamentBestVictories = int.Parse(playerData.Data["BestTournamentVictories"]);
		}
		
		if (playerData.Data.ContainsKey("CurrentTournamentVictories"))
		{
			tournamentCurrentVictories = int.Parse(playerData.Data["CurrentTournamentVictories"]);
		}
		
		Debug.Log("loaded tournament victories");

		activeExpansion = playerData.ActiveExpansions;
		Debug.Log("activeExpansion set to " + activeExpansion);
	}

	/// <summary>
	/// Closes every tournament the player has progress in that has ended or changed version. It
	/// sends one updateEndTournament cloud script call per tournament and calls onComplete once all
	/// of them have answered, whether with success or error. When nothing needs closing, onComplete
	/// runs immediately.
	/// </summary>
	public void RefreshTournamentFinished(Action onComplete)
	{
		Debug.Log("RefreshTournamentFinished");

		if (!IsLoggedIn)
		{
			Debug.LogWarning("Trying to RefreshTournamentFinished when !IsLoggedIn");
			onComplete();
			return;
		}

		// numTournamentToFinish rises inside the loop as requests are sent. Each callback bumps
		// numTournamentToReceived, and the callback that makes the two equal fires onComplete.
		int numTournamentToFinish = 0;
		int numTournamentToReceived = 0;

		foreach (PlayerTimedEventData playerEvent in playerEventData)
		{
			TimedEventMainData eventData = availableTimedEvents.Find(x => x.UniqueId == playerEvent.TimedEventID);
			
			if (eventData != null && eventData.GetEventType() == TimedEventType.Tournament)
			{
				// The end time is built from the event's hour with minutes at zero and compared
				// with UTC now. With an end hour of 18, the tournament counts as finished from
				// just after 18:00 UTC on that day.
				DateTime dateNow = DateTime.Now.ToUniversalTime();
				DateTime endDate = new DateTime(eventData.EndDate.crappyYear, eventData.EndDate.crappyMonth, eventData.EndDate.crappyDay, eventData.EndDate.crappyHour, 0, 0, 0);

				Debug.Log("!!££££ RefreshTournamentFinished with timedEvent.CurrentEventVersion = " + eventData.CurrentEventVersion + " playerEvent.EventVersion " + playerEvent.EventVersion);
				// A server version differing from the player's stored version also counts as
				// finished, even before the end date.
				if (dateNow > endDate || eventData.CurrentEventVersion != playerEvent.EventVersion)
				{
					Debug.Log("It seems a tournament has finished");
					numTournamentToFinish++;

					CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("updateEndTournament");
					
					request.SetParams(eventData.UniqueId);
					
					PlayFabClientAPI.ExecuteCloudScript(request,
                    (ExecuteCloudScriptResult endTournamentResponse) =>
                    {
                        SupportMethods.DisplayCloudScriptLogs(endTournamentResponse);
                        if (endTournamentResponse != null && endTournamentResponse.Error != null)
                        {
                            Debug.LogError("updateEndTournament error " + endTournamentResponse.Error.Message + "\n" + endTournamentResponse.Error.StackTrace);
                        }
						
						Debug.Log("Finished updateEndTournament cloudscript");

                        if (endTournamentResponse.FunctionResult != null)
                        {
							Debug.Log("A tournament has ended, checking rewards");
							// FunctionResult is serialized and deserialized again to turn the
							// untyped result into the reward list. Victory totals reset only when
							// a result came back.
							_pendingTournamentRewards = JsonWrapper.DeserializeObject<List<OnlineTournamentReward>>(JsonWrapper.SerializeObject(endTournamentResponse.FunctionResult));
							
							Debug.Log(_pendingTournamentRewards.ToString());

							tournamentBestVictories = 0;
							tournamentCurrentVictories = 0;
							tournamentTotalVictories = 0;
						}
						
						// The counter is bumped whether or not the script reported an error, so
						// onComplete still fires for the batch.
						numTournamentToReceived++;
						
						if(numTournamentToReceived == numTournamentToFinish)
						{
							onComplete();
						}
					},
                    (PlayFabError endTournamentError) =>
                    {
						Debug.Log("endTournamentError");
						
                        Debug.LogError(endTournamentError.ErrorMessage);
                        numTournamentToReceived++;
						
						if(numTournamentToReceived == numTournamentToFinish)
						{
							onComplete();
						}
					}
					);
				}
			}
		}
		
		if(numTournamentToFinish == 0)
		{
			onComplete();
		}
	}
	
	/// <summary>
	/// Ends the closed-deck run for currentlySelectedEvent via the updateEndClosedDeck cloud
	/// script. Each path, including the login check, the wrong event type, a script error and a
	/// request failure, calls onComplete once.
	/// </summary>
	public void RefreshClosedDeckFinished(Action onComplete)
	{
		Debug.Log("RefreshClosedDeckFinished");
		if (!IsLoggedIn)
		{
			Debug.LogWarning("Trying to RefreshClosedDeckFinished when !IsLoggedIn");
			onComplete();
			return;
		}

		TimedEventMainData eventData = currentlySelectedEvent.eventMainData;

		if (eventData.GetEventType() != TimedEventType.ClosedDeck)
		{
			Debug.LogError("Trying to RefreshClosedDeckFinished but currentlySelectedEvent is " + eventData.UniqueId);
			onComplete();
			return;
		}
		
		CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("updateEndClosedDeck");
		
		request.SetParams(eventData.UniqueId);
		
		PlayFabClientAPI.ExecuteCloudScript(request,
		(ExecuteCloudScriptResult endClosedDeckResponse) =>
		{
			SupportMethods.DisplayCloudScriptLogs(endClosedDeckResponse);
			if (endClosedDeckResponse != null && endClosedDeckResponse.Error != null)
			{
				Debug.LogError("updateEndClosedDeck error " + endClosedDeckResponse.Error.Message + "\n" + endClosedDeckResponse.Error.StackTrace);
				onComplete();
				return;
			}
			
			if (endClosedDeckResponse.FunctionResult != null)
			{
				// The typed response carries the run's win count plus the player's best arena wins
				// and total runs, which are stored on the manager.
				OnlineUpdateClosedDeckResponse updateResponse = JsonWrapper.DeserializeObject<OnlineUpdateClosedDeckResponse>(JsonWrapper.SerializeObject(endClosedDeckResponse.FunctionResult));
				int victories = updateResponse.WinCount;
				arenaMaxWins = updateResponse.ArenaMaxWins;
				arenaRuns = updateResponse.ArenaRuns;

				Debug.LogWarning("Received WinCount " + victories + ", ArenaMaxWins " + arenaMaxWins + ", ArenaRuns" + arenaRuns);
				UpdateArenaRunsGPGSAchievement(arenaRuns);

				// Only the first reward entry is logged and turned into an in-game notification.
				if (updateResponse.Rewards != null)
				{
					_pendingTournamentRewards = updateResponse.Rewards;
					Debug.LogWarning("Received Rewards");
					for (int i = 0; i < _pendingTournamentRewards[0].prizes.Count; i++)
					{
						Debug.LogWarning(i + ": " + _pendingTournamentRewards[0].prizes[i].PrizeType + ", " + _pendingTournamentRewards[0].prizes[i].CatalogItem);
					}
					
					AddIngameNotification(new IngameNotification(IngameNotification.EType.TournamentReward, pendingTournamentRewards[0]));
				}
				
				// currentClosedDeck[0] is read for analytics before the list is cleared on the
				// next line, ending the run locally.
				gameAnalytics.SendClosedDeckCompleted(currentlySelectedEvent.eventMainData.UniqueId, currentClosedDeck[0], victories, arenaMaxWins, arenaRuns);
				
				currentClosedDeck = new List<string>();
			}
			else
			{
				Debug.LogWarning("Finished updateEndClosedDeck without rewards");
			}
			
			onComplete();
		},
		(PlayFabError endSeasonError) =>
		{
			Debug.Log("updateEndClosedDeck Error");
			Debug.LogError(endSeasonError.ErrorMessage);
			onComplete();
		}
		);
	}
	
	/// <summary>
	/// Checks whether a new season started since the last login and, if so, claims league prizes.
	/// On the first menu load it uses the cached SeasonData. Otherwise it fetches only the
	/// CurrentSeason title data first.
	/// </summary>
	public void RefreshSeason(bool isFirstMenuLoad)
	{
		if(onlinePlayerData == null || onlinePlayerData.SeasonData == null)
		{
			Debug.LogWarning("Can't RefreshSeason because onlinePlayerData = null? " + (onlinePlayerData == null));
			return;
		}
		
		Debug.Log("RefreshSeason");

		if(isFirstMenuLoad)
		{
			// A claim needs the season number above lastSeasonLogin and lastSeasonPlayed at least
			// lastSeasonLogin. With season 5, lastSeasonLogin 4 and lastSeasonPlayed 4 it claims;
			// with lastSeasonPlayed 3 it does not.
			if (onlinePlayerData.SeasonData.SeasonNumber > lastSeasonLogin && lastSeasonPlayed >= lastSeasonLogin)
			{
				GetLeaguePrizes();
			}
		}
		else
		{
			GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest();
			request.PlayFabId = playFabId;
			// Every payload section except title data is switched off, and TitleDataKeys narrows
			// the title data to the single CurrentSeason key.
			request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
			request.InfoRequestParameters.GetUserAccountInfo = false;
			request.InfoRequestParameters.GetUserInventory = false;
			request.InfoRequestParameters.GetUserVirtualCurrency = false;
			request.InfoRequestParameters.GetUserData = false;
			request.InfoRequestParameters.GetUserReadOnlyData = false;
			request.InfoRequestParameters.GetCharacterInventories = false;
			request.InfoRequestParameters.GetCharacterList = false;
			request.InfoRequestParameters.GetTitleData = true;
			request.InfoRequestParameters.TitleDataKeys = new List<string>(){"CurrentSeason"};				
			request.InfoRequestParameters.GetPlayerStatistics = false;
			
			PlayFabClientAPI.GetPlayerCombinedInfo(request,
            (GetPlayerCombinedInfoResult result) =>
            {
                if (result.InfoResultPayload.TitleData.ContainsKey("CurrentSeason"))
                {
					Debug.Log("Deserializing new check on CurrentSeason");
                    // The downloaded season replaces the cached one, so later checks use the new
                    // number.
                    onlinePlayerData.SeasonData = JsonWrapper.DeserializeObject<SeasonData>(result.InfoResultPayload.TitleData["CurrentSeason"]);
					Debug.Log("Downloaded new seasonData, with season " + onlinePlayerData.SeasonData.SeasonNumber);

					if (onlinePlayerData.SeasonData.SeasonNumber > lastSeasonLogin && lastSeasonPlayed >= lastSeasonLogin)
					{
						GetLeaguePrizes();
					}
				}
			},
            (PlayFabError error) =>
            {
                Debug.LogError("RefreshSeason error " + error.ErrorMessage);
			}
			);
		}
	}
	
	/// <summary>
	/// Runs updateEndSeason with no parameters. lastSeasonLogin is taken from the response, which
	/// stops RefreshSeason from claiming the same season again once it matches.
	/// </summary>
	private void GetLeaguePrizes()
	{
		Debug.LogWarning("GetLeaguePrizes");
		if (!IsLoggedIn)
		{
			Debug.LogWarning("Trying to GetLeaguePrizes when !IsLoggedIn");
			return;
		}

		CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("updateEndSeason");
		
		PlayFabClientAPI.ExecuteCloudScript(request,
		(ExecuteCloudScriptResult endSeasonResponse) =>
		{
			SupportMethods.DisplayCloudScriptLogs(endSeasonResponse);
			if (endSeasonResponse != null && endSeasonResponse.Error != null)
			{
				Debug.LogError("updateEndTournament error " + endSeasonResponse.Error.Message + "\n" + endSeasonResponse.Error.StackTrace);
			}
			
			if (endSeasonResponse.FunctionResult != null)
			{
				OnlineUpdateEndSeasonResponse updateResponse = JsonWrapper.DeserializeObject<OnlineUpdateEndSeasonResponse>(JsonWrapper.SerializeObject(endSeasonResponse.FunctionResult));
				Debug.LogWarning("A season has ended. lastSeasonLogin updated to " + updateResponse.LastSeasonLogin + "; checking rewards");
				lastSeasonLogin = updateResponse.LastSeasonLogin;
				// A new rating below legendElo leaves currentEloRating unchanged.
				if (updateResponse.NewRating >= legendElo)
				{
					Debug.LogWarning("Reset ELO!!!");
					currentEloRating = updateResponse.NewRating;
				}
				
				if (updateResponse.HighestPosition != null)
				{
					Debug.LogWarning("Received new HighestPosition " + updateResponse.HighestPosition.Position);
				}
				
				// As with closed decks, only the first reward entry becomes an in-game
				// notification.
				if (updateResponse.Rewards != null)
				{
					_pendingTournamentRewards = updateResponse.Rewards;
					
					AddIngameNotification(new IngameNotification(IngameNotification.EType.TournamentReward, pendingTournamentRewards[0]));
				}
			}
			else
			{
				Debug.LogWarning("Finished updateEndSeason without rewards. Updating lastSeasonLogin anyway");
			}
		},
		(PlayFabError endSeasonError) =>
		{
			Debug.Log("endSeasonError");
			Debug.LogError(endSeasonError.ErrorMessage);
		}
		);
	}
}
