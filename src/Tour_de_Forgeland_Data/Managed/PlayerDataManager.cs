using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.ServerModels;
using VoxelBusters.NativePlugins;

public partial class PlayerDataManager : MonoBehaviour
{
    #region EVENTS - PAY ENTRANCE
    /// <summary>
    /// Gems are checked locally before calling the server. An insufficient balance reports failure
    /// with a null error, as opposed to a PlayFab error.
    /// </summary>
    public void PayEventEntrance(Action<bool, PlayFabError> callback)
    {
        //Check if player has enough gems
        if (currentlySelectedEvent.eventMainData.CostInGems > playerGems)
        {
            Debug.LogWarning("Trying to start event " + currentlySelectedEvent.eventMainData.UniqueId + 
                " costing " + currentlySelectedEvent.eventMainData.CostInGems + 
                " gems, but only " + playerGems + " available");
            callback(false, null);
            return;
        }

        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("payEventEntrance");

        request.SetParams(currentlySelectedEvent.eventMainData.UniqueId);

        PlayFabClientAPI.ExecuteCloudScript(request, response => {
            SupportMethods.DisplayCloudScriptLogs(response);

            if (response != null && response.Error != null)
            {
                Debug.LogError("payEventEntrance error " + response.Error.Message + "\n" + response.Error.StackTrace);
            }

            if (response.FunctionResult != null)
            {
                PlayerTimedEventData responseEventData = JsonWrapper.DeserializeObject<PlayerTimedEventData>(
                    JsonWrapper.SerializeObject(response.FunctionResult));

                currentlySelectedEvent.eventPlayerData.AttemptsLeft = responseEventData.AttemptsLeft;
                currentlySelectedEvent.eventPlayerData.StagesLost = responseEventData.StagesLost;
                currentlySelectedEvent.eventPlayerData.CurrentStage = responseEventData.CurrentStage;
                currentlySelectedEvent.eventPlayerData.EventVersion = responseEventData.EventVersion;
                // Paying for an event also marks it seen locally.
                currentlySelectedEvent.eventPlayerData.AlreadySeenFlag = true;
                currentlySelectedEvent.eventPlayerData.EventCompletedFlag = responseEventData.EventCompletedFlag;
                currentlySelectedEvent.eventPlayerData.EventCompletedOnceFlag = responseEventData.EventCompletedOnceFlag;
                currentlySelectedEvent.eventPlayerData.AmountPaid = responseEventData.AmountPaid;

                // The amount deducted is the AmountPaid reported by the server, not the local
                // CostInGems.
                _playerGems -= responseEventData.AmountPaid;

                GameAnalytics.SendEventStarted(currentlySelectedEvent.eventMainData.UniqueId);
                GameAnalytics.SendGemsPurchase(responseEventData.AmountPaid, _playerGems, "Event: " + currentlySelectedEvent.eventMainData.UniqueId);

                if (currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.Tournament)
                {
                    // The finished run's victories are folded into the best score before the
                    // counter is reset for the new run.
                    if(tournamentCurrentVictories > tournamentBestVictories)
                    {
                        tournamentBestVictories = tournamentCurrentVictories;
                    }

                    tournamentCurrentVictories = 0;
                }

                callback(true, null);
            }
            else
            {
                Debug.LogError("Failed to PayEventEntrance because response.Results = null");
                callback(false, null);
            }
        }, error => {
            Debug.LogError(error.ErrorMessage);
            callback(false, error);
        });
    }

    /// <summary>
    /// Returns null when no entrance item has this purchase id.
    /// </summary>
    public ShopItemInstance GetClosedDeckArenaEntranceItem()
    {
        return
        shopDatabase.eventsEntrance.Where(x => x.localItem.inAppPurchaseId == "arena_entrance")
            .FirstOrDefault();
    }

    /// <summary>
    /// Returns null when no entrance item has this purchase id.
    /// </summary>
    public ShopItemInstance GetAdventureEntranceItem()
    {
        return
        shopDatabase.eventsEntrance.Where(x => x.localItem.inAppPurchaseId == "adventure_entrance")
            .FirstOrDefault();
    }

    public void MarkEventSeen(Action<bool, PlayFabError> callback)
    {
        if (currentlySelectedEvent.eventPlayerData.AlreadySeenFlag)
        {
            callback(true, null);
            return;
        }

        // The flag is set before the request, so later calls return at once even while this
        // request is pending or if it fails.
        currentlySelectedEvent.eventPlayerData.AlreadySeenFlag = true;

        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("markEventSeen");

        request.SetParams(currentlySelectedEvent.eventMainData.UniqueId);

        PlayFabClientAPI.ExecuteCloudScript(request, response => {
            SupportMethods.DisplayCloudScriptLogs(response);

            if (response != null && response.Error != null)
            {
                Debug.LogError("markEventSeen error " + response.Error.Message + "\n" + response.Error.StackTrace);
            }

            if (response.FunctionResult != null)
            {
                callback(true, null);
            }
        }, error => {
            Debug.LogError(error.ErrorMessage);
            callback(false, error);
        });
    }
    #endregion



    public void ClickEventSelect(DisplayedEvent clickedEvent)
    {
        Debug.Log("ClickEventSelect to new event " + clickedEvent.eventMainData.UniqueId);
        // IndexOf gives -1 if clickedEvent is not in availableEventsList.
        currentlySelectedEventIndex = availableEventsList.IndexOf(clickedEvent);
        Debug.Log("currentlySelectedEventIndex set to " + currentlySelectedEventIndex);

        // Events above the player's highest warlord level are not marked seen.
        if (GetHighestWarlordLevel() >= currentlySelectedEvent.eventMainData.MinWarlordLevel)
        {
            MarkEventSeen((bool success, PlayFabError error) => {
                if(error != null)
                {
                    Debug.LogError(error.ErrorMessage);
                }
            });
        }
    }

    /// <summary>
    /// The argument's EpicForID names the event that gets selected. If nothing matches, the index
    /// is left unchanged.
    /// </summary>
    public void ClickNonEpicModeOfEvent(DisplayedEvent basicEvent)
    {
        for(int x = 0; x < availableEventsList.Count; x++)
        {
            if(availableEventsList[x].eventMainData.UniqueId == basicEvent.eventMainData.EpicForID)
            {
                currentlySelectedEventIndex = x;
                return;
            }
        }
        Debug.LogError("Couldn't find basic mode of event " + basicEvent.eventMainData.UniqueId);
    }

    /// <summary>
    /// The first event whose EpicForID is the argument's UniqueId is selected. If nothing matches,
    /// the index is left unchanged.
    /// </summary>
    public void ClickEpicModeOfEvent(DisplayedEvent basicEvent)
    {
        for (int x = 0; x < availableEventsList.Count; x++)
        {
            if (availableEventsList[x].eventMainData.EpicForID == basicEvent.eventMainData.UniqueId)
            {
                currentlySelectedEventIndex = x;
                return;
            }
        }
        Debug.LogError("Couldn't find epic mode of event " + basicEvent.eventMainData.UniqueId);
    }

    /// <summary>
    /// Returns -1 for non-timed events. An event that has ended also gives a negative value, e.g.
    /// ended 1 minute ago gives -1.0. EndDate is compared against the current UTC time; if it ends
    /// at 18:30 and it is 18:00, the result is 30.0.
    /// </summary>
    public double GetTimedEventMinsLeft(DisplayedEvent timedEvent)
    {
        if (!timedEvent.eventMainData.TimedDungeonFlag)
        {
            return -1;
        }

        DateTime endDate = timedEvent.eventMainData.EndDate.GetNormalDate();
        TimeSpan timeLeft = endDate.Subtract(DateTime.Now.ToUniversalTime());

        double minsLeft = timeLeft.TotalMinutes;

        return minsLeft;
    }

    /// <summary>
    /// Null entries are skipped and the first deck with a matching name wins. Returns null when no
    /// deck matches.
    /// </summary>
    public PrebuiltDeck GetEnemyAIDeck(string deckName)
    {
        for (int x = 0; x < availableEventDecks.availableDecks.Count; x++)
        {
            if (availableEventDecks.availableDecks[x] != null && deckName == availableEventDecks.availableDecks[x].deckName)
            {
                return availableEventDecks.availableDecks[x];
            }
        }
        Debug.LogError("Can't find enemy AI deck for event; searching for " + deckName);
        return null;
    }

    /// <summary>
    /// The prize type comes from the local prizeData, and the server result is read according to
    /// it. Both sides must agree on the shape of PrizeResult for each type.
    /// </summary>
    public void GrantEventStagePrize(string eventId, int eventStage, EventPrizeData prizeData, Action<bool, PlayFabError, List<RawCardScript>> callback)
    {
        EventPrizeType prizeType = prizeData.GetPrizeType();
        Debug.Log("Calling GrantEventStagePrize with eventId " + eventId + ", eventStage " + eventStage +
            ", prizeType " + prizeType);
        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("onEventStageCompleted");
        request.SetParams((eventId, eventStage));

        List<RawCardScript> grantedCards = new List<RawCardScript>();

        PlayFabClientAPI.ExecuteCloudScript(request, response => {
            SupportMethods.DisplayCloudScriptLogs(response);

            if (response != null && response.Error != null)
            {
                Debug.LogError("onEventStageCompleted error " + response.Error.Message + "\n" + response.Error.StackTrace);
            }

            if (response.FunctionResult != null)
            {
                JsonObject fResult = (JsonObject)response.FunctionResult;

                Debug.Log("Deserializing PrizeResult");
                fResult.TryGetValue("PrizeResult", out object prizeResult);

                Debug.Log("PrizeResult: " + JsonWrapper.SerializeObject(prizeResult));

                bool completedSuccess = false;

                switch(prizeType)
                {
                    case EventPrizeType.Booster:
                    case EventPrizeType.ArmyBooster:
                        OnlineBoosterData boosterData = JsonWrapper.DeserializeObject<OnlineBoosterData>(JsonWrapper.SerializeObject(prizeResult));
                        GrantBooster(boosterData);
                        completedSuccess = true;
                        break;
                    case EventPrizeType.RandomCard:
                        List<GrantedItemInstance> randomCards = JsonWrapper.DeserializeObject<List<GrantedItemInstance>>(JsonWrapper.SerializeObject(prizeResult));
                        foreach(GrantedItemInstance randomCard in randomCards)
                        {
                            // Items of class RandomCard are not looked up as cards; only the other
                            // granted items are added and returned.
                            if (randomCard.ItemClass != "RandomCard")
                            {
                                RawCardScript obtainedCard = cardCollection.GetCard(randomCard.ItemId);
                                grantedCards.Add(obtainedCard);

                                ownedCardsCollection.AddCard(obtainedCard, true);
                            }
                        }
                        completedSuccess = true;
                        break;
                    case EventPrizeType.IndividualCard:
                        // The server returns a single card id; the local PrizeQuantity decides how
                        // many copies are added. These cards are not put in grantedCards.
                        for (int x = 0; x < prizeData.PrizeQuantity; x++)
                        {
                            ownedCardsCollection.AddCard(cardCollection.GetCard((string)prizeResult), true);
                        }
                        completedSuccess = true;
                        break;
                    case EventPrizeType.Gems:
                        // The prize result is serialized back to JSON and parsed as an int, so a
                        // numeric result of 50 becomes "50" and then 50. A non-numeric result
                        // makes Int32.Parse throw.
                        playerGems += Int32.Parse(JsonWrapper.SerializeObject(prizeResult));
                        completedSuccess = true;
                        break;
                    case EventPrizeType.Gold:
                        playerGold += Int32.Parse(JsonWrapper.SerializeObject(prizeResult));
                        SyncGoldCounters();
                        completedSuccess = true;
                        break;
                    case EventPrizeType.WarlordUnlock:
                        Debug.Log("WarlordUnlock prizeValue " + prizeResult);
                        // The prize result must be a CardArmy enum name, or Enum.Parse throws.
                        CardArmy warlordArmy = (CardArmy)Enum.Parse(typeof(CardArmy), (string)prizeResult);
                        RawCardScript unlockedWarlord = heroCollection.cardLibrary.Find(x => x.cardArmy == warlordArmy);

                        Debug.Log("Calling playfab to InitializeNewHero " + unlockedWarlord.cardName);
                        // Stage advance and the caller's callback wait for GrantWarlord, and the
                        // caller gets the grant's own success and error. grantedCards stays empty
                        // for this prize type.
                        GrantWarlord(unlockedWarlord, false, (bool grantWarlordSuccess, PlayFabError grantWarlordError) => {
                            MoveToNextStage(null);
                            callback(grantWarlordSuccess, grantWarlordError, grantedCards);
                        });
                        return; //Return to avoid waiting for another playfab call
                    case EventPrizeType.MineUnlock:
                        PlayFab.ClientModels.ItemInstance mineItem = JsonWrapper.DeserializeObject<PlayFab.ClientModels.ItemInstance>(JsonWrapper.SerializeObject(prizeResult));
                        // Matching on ItemInstanceId keeps a mine that is already owned from being
                        // added twice.
                        OnlineMineData mineData = availableMines.Find(x => x.mineData.id == mineItem.ItemInstanceId);

                        //Is there already a mine with the same item id?
                        if(mineData == null)
                        {
                            mineData = new OnlineMineData(offlineMineCollection.mines.Find(x => x.uniqueId == mineItem.ItemId), mineItem);

                            availableMines.Add(mineData);
                        }

                        //Whenever we unlock a new mine, set the flag to avoid tutorial even if for some reason the first mine is removed later
                        if (availableMines.Count == 1)
                        {
                            firstMineUnlocked = true;
                        }

                        // The list is kept sorted by mineData.time after every insert.
                        availableMines = availableMines.OrderBy(x => x.mineData.time).ToList();
                        completedSuccess = true;
                        break;
                }

                // A prize type with no case above leaves completedSuccess false, so the stage is
                // not advanced and an Unknown error is reported.
                if (completedSuccess)
                {
                    MoveToNextStage(null);
                    callback(true, null, grantedCards);
                }
                else
                {
                    callback(false, new PlayFabError() { Error = PlayFabErrorCode.Unknown }, null);
                }
            }
            else
            {
                Debug.LogError("Failed GrantEventStagePrize, response.Results = null, prizeType " + prizeType);
                callback(false, new PlayFabError() { Error = PlayFabErrorCode.Unknown }, null);
            }
        }, error => {
            Debug.LogError(error.ErrorMessage);
            callback(false, error, null);
        });
    }

    public void RegisterNotifications()
    {
        Debug.Log("£££ RegisterNotifications");
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert |
                                                                    NotificationType.Badge);
    }

    /// <summary>
    /// callback may be null; GrantEventStagePrize passes null because it reports to its own caller
    /// afterwards. Example with 3 stages: CurrentStage 2 becomes 3, which reaches stageData.Count,
    /// so the event counts as completed.
    /// </summary>
    private void MoveToNextStage(Action<bool, PlayFabError> callback)
    {
        Debug.LogWarning("MoveToNextStage");

        //Move to next stage
        if (!(currentlySelectedEvent.eventMainData.GetEventType() == TimedEventType.Tournament && 
            currentlySelectedEvent.eventPlayerData.CurrentStage >= currentlySelectedEvent.eventMainData.stageData.Count))
        {
            currentlySelectedEvent.eventPlayerData.CurrentStage++;
        }

        //Check if event is completed
        if (currentlySelectedEvent.eventPlayerData.CurrentStage >= currentlySelectedEvent.eventMainData.stageData.Count &&
            currentlySelectedEvent.eventMainData.GetEventType() != TimedEventType.ClosedDeck)
        {
            currentlySelectedEvent.eventPlayerData.EventCompletedFlag = true;
            currentlySelectedEvent.eventPlayerData.EventCompletedOnceFlag = true;

            if (currentlySelectedEvent.eventMainData.GetEventType() != TimedEventType.Tournament)
            {
                currentlySelectedEvent.eventPlayerData.CurrentStage = 0;

                GameAnalytics.SendEventCompleted(currentlySelectedEvent.eventMainData.UniqueId);

                currentlySelectedEvent.eventPlayerData.AttemptsLeft = 0;

                if (!currentlySelectedEvent.eventMainData.CanPlayMultipleTimesFlag)
                {
                    Debug.Log("Removing from availableEventsList: " + currentlySelectedEvent.eventMainData.UniqueId);
                    // The removed event was the selected one, so the index must be reset to a
                    // valid entry. If the list is now empty, the index is left as it was.
                    availableEventsList.Remove(currentlySelectedEvent);

                    //Fix the first event to avoid errors
                    if (availableEventsList.Count > 0)
                    {
                        currentlySelectedEventIndex = 0;
                        ChangeCurrentEventToCampaign();
                    }
                }
            }

            // Cleared so that timed event data is synced again after a completion.
            timedEventsSynced = false;
        }

        if(callback != null)
        {
            callback(true, null);
        }
    }

    /// <summary>
    /// Only local player data is reset; no server call is made.
    /// </summary>
    public void CompleteClosedDeckEvent()
    {
        Debug.Log("CompleteClosedDeckEvent");

        if(currentlySelectedEvent == null || currentlySelectedEvent.eventMainData.GetEventType() != TimedEventType.ClosedDeck)
        {
            Debug.LogWarning("Trying to CompleteClosedDeckEvent but currentlySelectedEvent is not ClosedDeck");

            // The loop does not stop at the first match, so the last ClosedDeck event in the list
            // is selected.
            for(int x = 0; x < availableEventsList.Count; x++)
            {
                if(availableEventsList[x].eventMainData.GetEventType() == TimedEventType.ClosedDeck)
                {
                    currentlySelectedEventIndex = x;
                }
            }

            // Re-checked because the list may hold no ClosedDeck event at all.
            if(currentlySelectedEvent == null || currentlySelectedEvent.eventMainData.GetEventType() != TimedEventType.ClosedDeck)
            {
                Debug.LogWarning("Couldn't find data for any ClosedDeck event");
                return;
            }
        }

        currentlySelectedEvent.eventPlayerData.CurrentStage = 0;

        currentlySelectedEvent.eventPlayerData.AttemptsLeft = 0;

        currentlySelectedEvent.eventPlayerData.AmountPaid = 0;
    }

    private void LogPlayerEventsStatus()
    {
        for (int x = 0; x < playerEventData.Count; x++)
        {
            Debug.Log("Event " + playerEventData[x].TimedEventID + ", completed " + playerEventData[x].EventCompletedFlag);
        }
    }

    #region MATCH RESULT
    private void UpdateEventProgress(MatchType matchType, float matchWon, Action<bool, PlayFabError> callback)
    {
        // Only exactly 1f counts as a win; every other value is handled as a loss.
        if (matchWon == 1f)
        {
            matchWonAnimPending = true;
            matchLostAnimPending = false;
        }
        else
        {
            matchWonAnimPending = false;
            matchLostAnimPending = true;
        }

        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("onBattleEventStageFinished");

        // With no selected event the request is still sent, with an empty event id and
        // restartFromBeginning true.
        string eventIdparam = string.Empty;
        bool restartFromBeginningParam = true;

        if (currentlySelectedEvent != null && currentlySelectedEvent.eventMainData != null)
        {
            eventIdparam = currentlySelectedEvent.eventMainData.UniqueId;
            // The server takes the inverse of RestartFromLastTimeFlag.
            restartFromBeginningParam = !currentlySelectedEvent.eventMainData.RestartFromLastTimeFlag;
        }
        else
        {
            Debug.LogError("Error on UpdateEventProgress for player " + playerName +
                ", currentlySelectedEvent == null " + (currentlySelectedEvent == null));
        }

        bool winParam = matchWon == 1f;
        int xpParam = GetXPFromMatch(matchType, matchWon);
        bool isTournamentParam = matchType == MatchType.Tournament || matchType == MatchType.TournamentBot;
        Debug.Log("onBattleEventStageFinished with params: eventId " + eventIdparam + ", win " +
            matchWon + ", xp " + xpParam + ", restartFromBeginning " + restartFromBeginningParam +
            ", tournament " + isTournamentParam);

        // The tuple order must match the parameter order that onBattleEventStageFinished expects.
        request.SetParams((eventIdparam, winParam, xpParam, restartFromBeginningParam, isTournamentParam));
        request.GeneratePlayStreamEvent = true;

        PlayFabClientAPI.ExecuteCloudScript(request, response => {
            SupportMethods.DisplayCloudScriptLogs(response);

            if (response != null && response.Error != null)
            {
                Debug.LogError("onBattleEventStageFinished error " + response.Error.Message + "\n" + response.Error.StackTrace);
            }

            if (response == null || response.FunctionResult == null)
            {
                Debug.LogError("endBattleRequest received null result with eventId " + eventIdparam + ", winParam " + winParam + ", restartFromBeginningParam " + restartFromBeginningParam +
                    ", isTournamentParam " + isTournamentParam + "; is response = null? " + (response == null));
                callback(false, null);
            }
            else
            {
                EventMatchResult result = JsonWrapper.DeserializeObject<EventMatchResult>(JsonWrapper.SerializeObject(response.FunctionResult));

                currentlySelectedEvent.eventPlayerData.AttemptsLeft = result.attempts;

                // Tournament counters and StagesLost are only taken from the result for tournament
                // matches.
                if (isTournamentParam)
                {
                    currentlySelectedEvent.eventPlayerData.StagesLost = result.StagesLost;
                    tournamentBestVictories = result.BestTournamentVictories;
                    tournamentTotalVictories = result.TournamentTotalVictories;
                    tournamentCurrentVictories = result.CurrentTournamentVictories;
                    tournamentRank = result.TournamentRank;
                }

                Debug.Log("$$$$$ UpdateEventProgress with AttemptsLeft = " + currentlySelectedEvent.eventPlayerData.AttemptsLeft);
                currentHero.expPoints = result.XP;
                Debug.Log("Update AttemptsLeft to " + currentlySelectedEvent.eventPlayerData.AttemptsLeft);

                // Tournament matches always advance, win or lose; other events advance only on a
                // win with attempts still left. Any other outcome leaves CurrentStage as the
                // server's attempts count allows.
                if (BattleManager.IsTournamentGame(matchType) || (currentlySelectedEvent.eventPlayerData.AttemptsLeft > 0 && matchWon == 1f))
                {
                    //Player can play againts the next enemy AI with the same deck?
                    MoveToNextStage(callback);
                }
                else if (currentlySelectedEvent.eventPlayerData.AttemptsLeft == 0 &&
                        !currentlySelectedEvent.eventMainData.RestartFromLastTimeFlag &&
                        currentlySelectedEvent.eventMainData.GetEventType() != TimedEventType.ClosedDeck)
                {
                    //Player has lost, and the event has to be completely restarted
                    currentlySelectedEvent.eventPlayerData.CurrentStage = 0;
                    Debug.Log("Event lost and !restartFromLastTime, reverting to stage " + currentlySelectedEvent.eventPlayerData.CurrentStage);
                    callback(true, null);
                }
                else
                {
                    //Player has lost, but the battle can be played again with different stage for the enemy AI deck
                    callback(true, null);
                }
            }
        }, error => {
            Debug.LogError(error.ErrorMessage);
            callback(false, error);
        });

        // Set as soon as the request is sent, before any response arrives.
        GameMenuManager.reloadDungeonsAfterMatch = true;
    }

    public void ClearActiveEventFlags()
    {
        matchWonAnimPending = false;
        matchLostAnimPending = false;
    }
    #endregion

    /// <summary>
    /// Returns 0 when no heroes are owned.
    /// </summary>
    public int GetHighestWarlordLevel()
    {
        int highestLevel = 0;
        for (int x = 0; x < ownedHeroCollection.Count; x++)
        {
            int level = globalVars.GetHeroLevel(ownedHeroCollection[x].expPoints);

            if (level > highestLevel)
            {
                highestLevel = level;
            }
        }

        return highestLevel;
    }

    public int GetCompletedEventsCount()
    {
        int completedEvents = 0;
        for (int x = 0; x < playerEventData.Count; x++)
        {
            if (playerEventData[x].EventCompletedFlag)
            {
                completedEvents++;
            }
        }

        return completedEvents;
    }

    /// <summary>
    /// Every category except WarlordUnlock calls back synchronously. Unrecognized categories still
    /// report success.
    /// </summary>
    private void GrantPrize(ItemData itemData, Action<bool, PlayFabError> callback)
    {
        Debug.Log("GrantPrize " + itemData.itemCategory);
        switch (itemData.itemCategory)
        {
            case ShopItemCategory.Gems:
                Debug.Log("Adding gems: " + itemData.itemQuantity + " to initial quantity " + _playerGems);
                _playerGems += itemData.itemQuantity;
                callback(true, null);
                break;
            case ShopItemCategory.Gold:
                _playerGold += itemData.itemQuantity;
                SyncGoldCounters();
                callback(true, null);
                break;
            case ShopItemCategory.IndividualCards:
                ownedCardsCollection.AddCard(itemData.individualCard, true);
                callback(true, null);
                break;
            case ShopItemCategory.WarlordUnlock:
                RawCardScript newHero = heroCollection.cardLibrary.Find(x => x.cardArmy == itemData.itemArmy);

                Debug.Log("Calling playfab to InitializeNewHero " + newHero.cardName);
                GrantWarlord(newHero, false, callback);
                break;
            default:
                Debug.LogWarning("Trying to buy unrecognized shopItem: " + itemData.itemCategory);
                callback(true, null);
                break;
        }

        // This runs as soon as the switch returns, which for WarlordUnlock may be before
        // GrantWarlord calls back.
        SavePlayerData();
    }

    /// <summary>
    /// Heroes are matched by uniqueId, and only the armies of unowned ones are queued.
    /// </summary>
    public void UnlockAllHeroes(BlockingOverlay overlay)
    {
        List<CardArmy> missingWarlords = new List<CardArmy>();
        for (int x = 0; x < fullHeroCollection.Count; x++)
        {
            if (ownedHeroCollection.Find(y => y.cardScript.uniqueId == fullHeroCollection[x].uniqueId) == null)
            {
                missingWarlords.Add(fullHeroCollection[x].cardArmy);
            }
        }
        StartCoroutine(AddHeroList(missingWarlords, overlay));
        SavePlayerData();
    }

    /// <summary>
    /// Heroes are granted one at a time. The wait flag is cleared by each grant's callback before
    /// the next one starts.
    /// </summary>
    private IEnumerator AddHeroList(List<CardArmy> missingWarlords, BlockingOverlay overlay)
    {
        overlay.StartSpinning(true, true, false);


        int index = 0;
        if (missingWarlords.Count > 0)
        {
            bool wait = false;

            while (index < missingWarlords.Count)
            {
                if (wait)
                {
                    yield return null;
                }
                else
                {
                    wait = true;
                    AddHero(missingWarlords[index], result =>
                    {
                        wait = false;
                        index++;
                    });
                }
            }
        }
        else
        {
            // With nothing to grant, the overlay still spins for one frame.
            yield return null;
        }

        overlay.StopSpinning();
    }

    private void AddHero(CardArmy heroArmy, Action<bool> callback)
    {
        GrantPrize(new ItemData()
        {
            itemCategory = ShopItemCategory.WarlordUnlock,
            itemArmy = heroArmy
        }, (bool success, PlayFabError error) =>
        {
            // The result is passed on, but AddHeroList advances on failure too, so a failed hero
            // is skipped rather than retried.
            callback(success);

            if (!success)
            {
                Debug.LogWarning("GrantPrize error: " + error.ErrorMessage);
            }
        });
    }

    /// <summary>
    /// Gems are checked locally first. A purchase returning no items reports failure with a null
    /// error.
    /// </summary>
    public void BuyWithGems(ShopItemInstance shopItem, Action<bool, PlayFabError, ShopItemInstance> resultCallback)
    {
        if (shopItem.localItem.gemsPrice > playerGems)
        {
            Debug.LogError("Trying to buy item " + shopItem.localItem.itemName + " costing " + shopItem.localItem.gemsPrice +
                " gems, but only " + playerGems + " available");
            resultCallback(false, null, null);
            return;
        }

        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest
        {
            CatalogVersion = GameStaticData.playFabCatalog,
            ItemId = shopItem.localItem.itemName,
            Price = shopItem.localItem.gemsPrice,
            StoreId = "MainStore",
            VirtualCurrency = "C1"
        }, result =>
        {
            if (result.Items != null && result.Items.Count > 0)
            {
                if (shopItem.localItem.itemData.isBooster)
                {
                    for (int x = 0; x < result.Items.Count; x++)
                    {
                        // Only granted items other than the shop item itself update the pack box:
                        // the unopened count, catalog id and instance id.
                        if (shopItem.id != result.Items[x].ItemId)
                        {
                            PackBoxData correspondingBox = packBoxData.Find(y => y.itemID == shopItem.localItem.itemData.packBoxId);

                            correspondingBox.packsUnopened = result.Items[x].RemainingUses.Value;
                            correspondingBox.itemCatalogId = result.Items[x].ItemId;
                            correspondingBox.itemInventoryId = result.Items[x].ItemInstanceId;
                        }
                    }
                }
                else
                {
                    // The result of GrantPrize is not used here; the purchase is reported as
                    // successful regardless.
                    GrantPrize(shopItem.localItem.itemData, (bool success, PlayFabError error) => {

                    });
                }

                // The callback runs before playerGems is reduced, so listeners still see the
                // balance from before the purchase.
                resultCallback(true, null, shopItem);

                playerGems -= shopItem.localItem.gemsPrice;
                GameAnalytics.SendGemsPurchase(shopItem.localItem.gemsPrice, _playerGems, shopItem.localItem.itemName);
            }
            else
            {
                resultCallback(false, null, shopItem);
            }
        }, error =>
        {
            Debug.LogError(error.ErrorMessage);
            resultCallback(false, error, shopItem);
        });
    }
}
