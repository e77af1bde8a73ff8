using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Internal;
using System;
using System.Linq;
using PlayFab.Json;
#if UNITY_IOS
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.SocialPlatforms.GameCenter;
#endif

public partial class PlayerDataManager : MonoBehaviour
{
    public int GetXPFromMatch(MatchType playMode, float matchWon)
    {
        switch (playMode)
        {
            case MatchType.Ranked:
            case MatchType.RankedBot:
            case MatchType.Tournament:
            case MatchType.TournamentBot:
                return (matchWon == 1f) ? 140 : 70;
            case MatchType.ClosedDeck:
            case MatchType.ClosedDeckBot:
                return 0;
            case MatchType.EventAI:
                {
                    var xpValue = matchWon == 1f ? currentlySelectedEvent.eventMainData.XpPerVictory : currentlySelectedEvent.eventMainData.XpPerDefeat;
                    if (xpValue < 0)
                    {
                        Debug.LogError("Getting negative XP " + xpValue + " for event " + currentlySelectedEvent.eventMainData.UniqueId);
                        xpValue = matchWon == 1f ? 120 : 60;
                    }
                    return xpValue;
                }
        }
        return 0;
    }

    public void PlayedCard(PlayModes playMode, RawCardScript cardPlayed)
    {
        switch (cardPlayed.cardType)
        {
            case CardTypeOptions.nonTargetSpell:
                AddSpellPlayed(playMode);
                break;
            case CardTypeOptions.targetedSpell:
                AddSpellPlayed(playMode);
                break;
            case CardTypeOptions.minion:
                AddMinionPlayed(playMode);
                break;
        }
        SavePlayerData();
    }


    public void KilledUnit(PlayModes playMode, RawCardScript cardKilled)
    {
        switch (cardKilled.cardType)
        {
            case CardTypeOptions.minion:
                AddMinionKilled(playMode);
                break;
        }
        SavePlayerData();
    }

    private void AddSpellPlayed(PlayModes playMode)
    {
        switch (playMode)
        {
            case PlayModes.Practice:
                practiceSpellsPlayed++;
                break;
            case PlayModes.Casual:
                casualSpellsPlayed++;
                break;
            case PlayModes.Ranked:
                rankedSpellsPlayed++;
                break;
        }
    }

    private void AddMinionPlayed(PlayModes playMode)
    {
        switch (playMode)
        {
            case PlayModes.Practice:
                practiceMinionsPlayed++;
                break;
            case PlayModes.Casual:
                casualMinionsPlayed++;
                break;
            case PlayModes.Ranked:
                rankedMinionsPlayed++;
                break;
        }
    }

    private void AddMinionKilled(PlayModes playMode)
    {
        switch (playMode)
        {
            case PlayModes.Practice:
                practiceMinionsKilled++;
                break;
            case PlayModes.Casual:
                casualMinionsKilled++;
                break;
            case PlayModes.Ranked:
                rankedMinionsKilled++;
                break;
        }
    }

    public void SyncGemCounters()
    {
        tempPlayerGems = playerGems;
    }

    public void SyncGoldCounters()
    {
        tempPlayerGold = playerGold;
    }

    #region QUESTS
    public void CancelQuest(QuestProgress questProgress, Action<bool> callback)
    {

        var request = new CustomExecuteCloudScriptRequest("cancelQuest");
        request.SetParams(new
        {
            questId = questProgress.questScript.uniqueId,
        });

        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if (result != null && result.Error != null)
            {
                Debug.LogError("cancelQuest error " + result.Error.Message + "\n" + result.Error.StackTrace);
            }
            if (result.FunctionResult != null)
            {
                GameAnalytics.SendQuestEvent(questProgress.questScript.uniqueId, QuestEventType.Cancelled);
                lastTimeQuestCancel = DateTime.UtcNow;
                var tempQuests = JsonWrapper.DeserializeObject<List<OnlineActiveQuest>>(JsonWrapper.SerializeObject(result.FunctionResult));

                activeQuests.Clear();
                List<object> updatedActiveQuests = new List<object>();

                for (int i = 0; i < tempQuests.Count; i++)
                {
                    BasicQuestScript foundQuest = oneOffQuestCollection.questCollection.Find(x => x.uniqueId == tempQuests[i].uniqueId);
                    if (foundQuest == null)
                    {
                        foundQuest = questCollection.questCollection.Find(x => x.uniqueId == tempQuests[i].uniqueId);
                    }
                    if (foundQuest != null)
                    {
                        if (tempQuests[i].isNew)
                        {
                            activeQuests.Add(new ActiveQuest()
                            {
                                questScript = foundQuest,
                                initialRawValue = foundQuest.GetCurrentRawValue(this),
                                lastRawValueShown = foundQuest.GetCurrentRawValue(this),
                                isUnique = tempQuests[i].isUnique,
                                isNew = true
                            });
                            updatedActiveQuests.Add(new
                            {
                                uniqueId = activeQuests[activeQuests.Count - 1].questScript.uniqueId,
                                lastRawValueShown = activeQuests[activeQuests.Count - 1].lastRawValueShown,
                                initialRawValue = activeQuests[activeQuests.Count - 1].initialRawValue,
                                isUnique = activeQuests[activeQuests.Count - 1].isUnique
                            });
                        }
                        else
                        {
                            activeQuests.Add(new ActiveQuest()
                            {
                                questScript = foundQuest,
                                initialRawValue = tempQuests[i].initialRawValue,
                                lastRawValueShown = tempQuests[i].lastRawValueShown,
                                isUnique = tempQuests[i].isUnique
                            });
                        }
                    }
                }

                if (updatedActiveQuests.Count > 0)
                {
                    UpdateQuestsProgress(updatedActiveQuests, () =>
                    {
                        callback(true);
                        SavePlayerData();
                    });
                }
                else
                {
                    callback(true);
                }
            }
            else
            {
                callback(false);
            }
        }, (PlayFabError error) =>
        {
            callback(false);
        }, null);
    }


    public void UpdateQuests(Action<List<QuestProgress>> callback)
    {
        List<object> onlineQuest = new List<object>();
        List<QuestProgress> questProgressList = new List<QuestProgress>();
        if (activeQuests != null)
        {
            for (int i = activeQuests.Count - 1; i >= 0; i--)
            {
                int currentRawValue = activeQuests[i].questScript.GetCurrentRawValue(this);
                if (currentRawValue > activeQuests[i].lastRawValueShown || currentRawValue >= activeQuests[i].initialRawValue + activeQuests[i].questScript.targetValue)
                {
                    var questResult = new QuestProgress();
                    questResult.questScript = activeQuests[i].questScript;
                    questResult.currentValue = Mathf.Min(activeQuests[i].questScript.targetValue, currentRawValue - activeQuests[i].initialRawValue);
                    questResult.targetValue = activeQuests[i].questScript.targetValue;
                    questProgressList.Add(questResult);
                    activeQuests[i].lastRawValueShown = currentRawValue;
                }
                onlineQuest.Add(new { uniqueId = activeQuests[i].questScript.uniqueId, lastRawValueShown = activeQuests[i].lastRawValueShown, initialRawValue = activeQuests[i].initialRawValue, isUnique = activeQuests[i].isUnique });
            }
        }

        if (!IsLoggedIn)
        {
            Debug.LogWarning("Trying to SellCard when !IsLoggedIn");
            callback(questProgressList);
            return;
        }

        var request = new CustomExecuteCloudScriptRequest("updatePlayerQuests");
        request.SetParams(JsonWrapper.SerializeObject(onlineQuest));
        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if (result != null && result.Error != null)
            {
                Debug.LogError("updatePlayerQuests error " + result.Error.Message + "\n" + result.Error.StackTrace);
            }
            string serializedResult = JsonWrapper.SerializeObject(result.FunctionResult);
            OnlineQuestUpdateResult deserialized = JsonWrapper.DeserializeObject<OnlineQuestUpdateResult>(serializedResult);

            for (int i = 0; i < deserialized.completedQuests.Count; i++)
            {
                _playerGems += deserialized.completedQuests[i].reward;
                GameAnalytics.SendQuestEvent(deserialized.completedQuests[i].uniqueId, QuestEventType.Completed);
            }

            List<OnlineActiveQuest> tempQuests = deserialized.currentQuests;

            //UpdateActiveQuestsFromLastToFirst
            tempQuests.Reverse();
            newQuestAvailable = 0;
            activeQuests.Clear();
            onlineQuest.Clear();
            for (int i = 0; i < tempQuests.Count; i++)
            {
                BasicQuestScript foundQuest = oneOffQuestCollection.questCollection.Find(x => x.uniqueId == tempQuests[i].uniqueId);
                if (foundQuest == null)
                {
                    foundQuest = questCollection.questCollection.Find(x => x.uniqueId == tempQuests[i].uniqueId);
                }
                if (foundQuest != null)
                {
                    if (tempQuests[i].isNew)
                    {
                        activeQuests.Add(new ActiveQuest()
                        {
                            questScript = foundQuest,
                            initialRawValue = foundQuest.GetCurrentRawValue(this),
                            lastRawValueShown = foundQuest.GetCurrentRawValue(this),
                            isUnique = tempQuests[i].isUnique,
                            isNew = true
                        });
                        onlineQuest.Add(new
                        {
                            uniqueId = activeQuests[activeQuests.Count - 1].questScript.uniqueId,
                            lastRawValueShown = activeQuests[activeQuests.Count - 1].lastRawValueShown,
                            initialRawValue = activeQuests[activeQuests.Count - 1].initialRawValue,
                            isUnique = activeQuests[activeQuests.Count - 1].isUnique
                        });

                        GameAnalytics.SendQuestEvent(activeQuests[activeQuests.Count - 1].questScript.uniqueId, QuestEventType.Created);
                    }
                    else
                    {
                        activeQuests.Add(new ActiveQuest()
                        {
                            questScript = foundQuest,
                            initialRawValue = tempQuests[i].initialRawValue,
                            lastRawValueShown = tempQuests[i].lastRawValueShown,
                            isUnique = tempQuests[i].isUnique
                        });
                    }
                }
            }
            newQuestAvailable = onlineQuest.Count;

            if (onlineQuest.Count > 0)
            {
                UpdateQuestsProgress(onlineQuest, () =>
                {
                    callback(questProgressList);
                    SavePlayerData();
                });
            }
            else
            {
                callback(questProgressList);
                SavePlayerData();
            }
        }, (PlayFabError error) =>
        {
            callback(null);
            Debug.LogError("Error in UpdateQuestStatus: " + error.ErrorMessage);
        }, null);
    }

    void UpdateQuestsProgress(List<object> onlineQuest, System.Action callback)
    {
        if (!IsLoggedIn)
        {
            Debug.LogWarning("Trying to UpdateQuestsProgress when !IsLoggedIn");
            return;
        }

        var request = new CustomExecuteCloudScriptRequest("updateQuestsProgress");
        request.SetParams(JsonWrapper.SerializeObject(onlineQuest));
        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if (result != null && result.Error != null)
            {
                Debug.LogError("updateQuestsProgress error " + result.Error.Message + "\n" + result.Error.StackTrace);
            }
            callback();
        }, (PlayFabError error) =>
        {
            callback();
            Debug.LogError("Error in UpdateQuestStatus: " + error.ErrorMessage);
        }, null);
    }

    public int GetNumberOfActiveQuests()
    {
        return activeQuests.Count;
    }
    #endregion

    #region ACHIEVEMENTS
    public void ClaimAchievement(AchievementProgress achievementProgress, Action<bool, AchievementProgress> callback)
    {
        Debug.Log("Tyring to claim achievement " + achievementProgress.achievement + ", currentrank " + achievementProgress.currentRank);
        if (!IsLoggedIn)
        {
            Debug.LogWarning("Trying to ClaimAchievement when !IsLoggedIn");
            callback(false, achievementProgress);
            return;
        }

        var request = new CustomExecuteCloudScriptRequest("claimAchievement");
        request.SetParams(new
        {
            achievementName = achievementProgress.achievement.ToString(),
            currentRank = achievementProgress.currentRank,
            gemsPrize = achievementProgress.currentGemsPrize
        });

        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if (result != null && result.Error != null)
            {
                Debug.LogError("claimAchievement error " + result.Error.Message + "\n" + result.Error.StackTrace);
            }
            if (result.FunctionResult != null)
            {
                Debug.Log("Claimed achievement " + achievementProgress.achievement);
                SupportMethods.DisplayCloudScriptLogs(result);
                if (result != null && result.Error != null)
                {
                    Debug.LogError("updatePlayerQuests error " + result.Error.Message + "\n" + result.Error.StackTrace);
                }

                var resultObject = (JsonObject)result.FunctionResult;

                object gemsValue;
                resultObject.TryGetValue("Gems", out gemsValue);
                Debug.Log("gemsValue: " + JsonWrapper.SerializeObject(gemsValue));
                int gems = JsonWrapper.DeserializeObject<int>(JsonWrapper.SerializeObject(gemsValue));
                GameAnalytics.SendAchievementClaimedEvent(achievementProgress, gems);
                Debug.Log("Deserializing gems received " + gems);
                if (gems > 0)
                {
                    playerGems += gems;

                    if (!achievementsData.ContainsKey(achievementProgress.achievement.ToString()))
                    {
                        achievementsData.Add(achievementProgress.achievement.ToString(), 0);
                    }

                    if (Achievements.IsSteppedGPGSAchievement(achievementProgress.achievement))
                    {
                        Debug.Log("Skip sending achievement complete data to GPGS because it's " + achievementProgress.achievement);
                    }
                    else
                    {
                        GrantCompleteGPGSAchievement(achievementProgress);
                    }

                    int nextRank = Achievements.GetNextRank(achievementProgress);
                    achievementsData[achievementProgress.achievement.ToString()] = nextRank;
                    Debug.LogWarning("Update achievementsData for " + achievementProgress.achievement + " to new rank " + achievementsData[achievementProgress.achievement.ToString()]);
                    achievementProgress.currentRank = nextRank;
                }
                callback((gems > 0), Achievements.GetAchievementProgress(achievementProgress.achievement, achievementProgress.currentRank, this));
            }
            else
            {
                Debug.Log("claimAchievement result.FunctionResult = null");
                callback(false, null);
            }
        }, (PlayFabError error) =>
        {
            Debug.LogError("claimAchievement error " + error.ErrorMessage);
            callback(false, null);
        }, null);
    }
    #endregion


    public void SellCard(RawCardScript card, Action<bool, PlayFabError> callback)
    {
        if (!CanBeSold(card))
        {
            Debug.Log("Cancelling SellCard because !CanBeSold");
            callback(false, null);
            return;
        }

        if (!IsLoggedIn)
        {
            Debug.LogWarning("Trying to SellCard when !IsLoggedIn");
            callback(false, GetConnectionError());
            return;
        }

        var request = new CustomExecuteCloudScriptRequest("sellCard");
        request.SetParams(new { cardID = card.uniqueId });

        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            Debug.Log("SellCard call was successful");
            SupportMethods.DisplayCloudScriptLogs(result);
            if (result != null && result.Error != null)
            {
                Debug.LogError("sellCardBulk error " + result.Error.Message + "\n" + result.Error.StackTrace);
            }
            if (result.FunctionResult != null)
            {
                var resultObject = (JsonObject)result.FunctionResult;
                Debug.Log("Deserializing Gold value");
                object goldValue;
                resultObject.TryGetValue("Gold", out goldValue);
                int gold = JsonWrapper.DeserializeObject<int>(JsonWrapper.SerializeObject(goldValue));
                playerGold += gold;
                ownedCardsCollection.RemoveCard(card);
                GameAnalytics.SendGoldTransaction(gold, playerGold, false, card.cardName);
                SavePlayerData();
                callback(true, null);
            }
            else
            {
                Debug.LogError("SellCard call was successful but didn't return the gold amount!!");
                callback(false, null);
            }
        }, (PlayFabError error) =>
        {
            Debug.LogError("Error in SellCard: " + error.ErrorMessage);
            callback(false, error);
        }, null);
    }

    public void SellBulkCard(Dictionary<string, int> cardsToSell, Action<bool, PlayFabError> callback, bool savePlayerData = true)
    {
        if (!IsLoggedIn)
        {
            Debug.LogWarning("Trying to SellBulkCard when !IsLoggedIn");
            callback(false, GetConnectionError());
            return;
        }

        var request = new CustomExecuteCloudScriptRequest("sellCard");
        request.SetParams(new { cards = cardsToSell });

        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if (result != null && result.Error != null)
            {
                Debug.LogError("sellCard error " + result.Error.Message + "\n" + result.Error.StackTrace);
            }
            if (result.FunctionResult != null)
            {
                foreach (var cardID in cardsToSell.Keys)
                {
                    ownedCardsCollection.RemoveCard(cardID, cardsToSell[cardID]);
                }
                var resultObject = (JsonObject)result.FunctionResult;
                object goldValue;
                resultObject.TryGetValue("Gold", out goldValue);
                int gold = JsonWrapper.DeserializeObject<int>(JsonWrapper.SerializeObject(goldValue));
                playerGold += gold;
                GameAnalytics.SendGoldTransaction(gold, playerGold, true, string.Empty);
                if (savePlayerData)
                {
                    SavePlayerData();
                }
                callback(true, null);
            }
            else
            {
                Debug.LogError("Trying to SellBulkCard but result = null");
                callback(false, null);
            }
        }, (PlayFabError error) =>
        {
            Debug.LogError(error.ErrorMessage);
            callback(false, error);
        }, null);
    }

    PlayFabError GetConnectionError()
    {
        return new PlayFabError() { Error = PlayFabErrorCode.ServiceUnavailable };
    }

    public void BuyCard(RawCardScript card, Action<bool, PlayFabError> callback)
    {
        if (!CanBeBought(card))
        {
            callback(false, null);
            return;
        }

        if (!IsLoggedIn)
        {
            Debug.LogWarning("Trying to BuyCard when !IsLoggedIn");
            callback(false, GetConnectionError());
            return;
        }

        var request = new CustomExecuteCloudScriptRequest("buyCard");
        request.SetParams(new { cardID = card.uniqueId });

        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if (result != null && result.Error != null)
            {
                Debug.LogError("buyCard error " + result.Error.Message + "\n" + result.Error.StackTrace);
            }
            if (result.FunctionResult != null)
            {
                var resultObject = (JsonObject)result.FunctionResult;
                object goldValue;
                resultObject.TryGetValue("Gold", out goldValue);
                int gold = JsonWrapper.DeserializeObject<int>(JsonWrapper.SerializeObject(goldValue));
                playerGold -= gold;
                ownedCardsCollection.AddCard(card, false);
                SavePlayerData();
                GameAnalytics.SendGoldTransaction(-gold, playerGold, false, card.cardName);
                callback(true, null);
            }
            else
            {
                callback(false, null);
            }
        }, (PlayFabError error) =>
        {
            Debug.LogError(error.ErrorMessage);
            callback(false, error);
        }, null);
    }

    public bool CanBeSold(RawCardScript card)
    {
        return true;
    }

    public bool CanBeBought(RawCardScript card)
    {
        if (playerGold < GameStaticData.cardBuyValue[card.cardRarity])
        {
            return false;
        }
        return true;
    }

    public void SetLoginData(string loginName, string loginPassword)
    {
        GameStaticData.loginName = loginName;
        GameStaticData.loginPassword = loginPassword;
    }

    public string GetPlayerRankText()
    {
        if (currentEloRating > 0)
        {
            return currentEloRating.ToString();
        }
        return "?";
    }

    public string GetRankText(int eloRating)
    {
        if (eloRating > 0)
        {
            return eloRating.ToString();
        }
        return "?";
    }

    public Sprite GetPlayerRankSprite()
    {
        return GetRankSprite(currentEloRating);
    }

    public Sprite GetRankSprite(int eloRating)
    {
        return rankSprites[GetTierFromElo(eloRating)];
    }


    public int GetTierFromElo(int eloRating)
    {
        int tier = 0;

        if (eloRating < legendElo)
        {
            tier = 1;
        }
        if (eloRating < platinumElo)
        {
            tier = 2;
        }
        if (eloRating < goldElo)
        {
            tier = 3;
        }
        if (eloRating < silverElo)
        {
            tier = 4;
        }
        if (eloRating < bronzeElo)
        {
            tier = 5;
        }
        return tier;
    }

    public int GetCurrentTier()
    {
        int currentTier = GetTierFromElo(currentEloRating);
        return currentTier;
    }


    public void LogoutPlayfab()
    {
        PlayFabHttp.SetAuthKey(string.Empty);
    }

    public IEnumerator ClearLocalPlayerData(bool clearOnlineData = false)
    {
        Debug.Log("ClearLocalPlayerData, dataVersion" + dataVersion);
        if (File.Exists(Application.persistentDataPath + "/PlayerDecks" + dataVersion + ".dat"))
        {
            Debug.Log("Deleting data file found for dataVersion " + dataVersion);
            File.Delete(Application.persistentDataPath + "/PlayerDecks" + dataVersion + ".dat");
        }

        yield return new WaitForSeconds(0.2f);
        if (File.Exists(Application.persistentDataPath + "/PlayerAdditionalData" + dataVersion + ".dat"))
        {
			Debug.Log("Deleting additional data file found for dataVersion " + dataVersion);
			File.Delete(Application.persistentDataPath + "/PlayerAdditionalData" + dataVersion + ".dat");
        }

        yield return new WaitForSeconds(0.2f);
        Debug.Log("LoadPlayerData");
        LoadPlayerData();

        if (clearOnlineData)
        {
            ClearOnlineData();
        }
    }

    public void ClearOnlineData()
    {
        Debug.Log("ClearOnlineData");
        GameStaticData.ClearLoginDetails(true);

        Debug.Log("Calling PlayFabClientAPI.Logout " + IsLoggedIn);
        if (IsLoggedIn)
        {
            LogoutPlayfab();
        }

        fullUserInfo = null;
        hasDownloadUserData = false; //Set it to false so next time the welcome back data is retrieved
    }

    public void SavePlayerData()
    {
        if (Application.isWebPlayer)
        {
            Debug.LogError("SavePlayerData method not implemented for WebPlayer");
            return;
        }
        FileStream file = File.Open(Application.persistentDataPath + "/PlayerDecks" + dataVersion + ".dat", FileMode.Create);
        List<CustomDeckData> savedDecks = new List<CustomDeckData>();
        if (customDecks != null)
        {
            for (int i = 0; i < customDecks.Count; i++)
            {
                if (customDecks[i].deckHero != null)
                {
                    savedDecks.Add(ExtractDeckInfo(customDecks[i]));
                }
            }
        }

        List<OwnedCardData> savedCards = new List<OwnedCardData>();
        if (ownedCardsCollection != null)
        {
            for (int i = 0; i < ownedCardsCollection.ownedCards.Count; i++)
            {
                OwnedCardData newOwnedCardData = new OwnedCardData();
                newOwnedCardData.cardID = ownedCardsCollection.ownedCards[i].cardScript.uniqueId;
                newOwnedCardData.numberOfCopies = ownedCardsCollection.ownedCards[i].numberOfCopies;
                newOwnedCardData.isNewCard = ownedCardsCollection.ownedCards[i].isNewCard;
                savedCards.Add(newOwnedCardData);
            }
        }

        List<OwnedHeroData> savedHeroes = new List<OwnedHeroData>();
        if (ownedHeroCollection != null)
        {
            for (int i = 0; i < ownedHeroCollection.Count; i++)
            {
                savedHeroes.Add(ownedHeroCollection[i].GetSerialData());
            }
        }

        PlayerData data = new PlayerData();
        data.playerName = playerName;

        data.loginName = GameStaticData.loginName;
        data.loginPassword = GameStaticData.loginPassword;
        data.playerNameOnline = GameStaticData.playerNameOnline;
        data.playFabId = _playFabId;

        data.ownedCustomDecks = savedDecks;
        data.lastUsedDeck = (customDecks != null && currentPlayerDeck != null) ? customDecks.IndexOf(currentPlayerDeck) : 0;
        data.playerGold = playerGold;
        data.playerGems = playerGems;
        data.ownedCardsData = savedCards;
        data.ownedHeroesData = savedHeroes;
        data.maxSeasonRankStars = maxSeasonRankStars;

        data.unlockedPracticeDecks = unlockedPracticeDecks;
        data.activeExpansion = activeExpansion;

        data.inventoryTimestamp = inventoryTimestamp;

        //Quests
        ActiveQuestData[] tempActiveQuestData = new ActiveQuestData[activeQuests.Count];
        for (int i = 0; i < activeQuests.Count; i++)
        {
            tempActiveQuestData[i] = new ActiveQuestData();
            tempActiveQuestData[i].questID = activeQuests[i].questScript.uniqueId;
            tempActiveQuestData[i].initialValue = activeQuests[i].initialRawValue;
            tempActiveQuestData[i].lastValueShown = activeQuests[i].lastRawValueShown;
        }
        data.activeQuests = tempActiveQuestData;

        data.lastQuestAddedIndex = nextQuestIndex;

        data.rankedMatchesPlayed = rankedMatchesPlayed;
        data.rankedMatchesWon = rankedMatchesWon;

        data.casualMatchesPlayed = casualMatchesPlayed;
        data.casualMatchesWon = casualMatchesWon;

        data.practiceMatchesPlayed = practiceMatchesPlayed;
        data.practiceMatchesWon = practiceMatchesWon;

        data.practiceMinionsPlayed = practiceMinionsPlayed;
        data.practiceSpellsPlayed = practiceSpellsPlayed;
        data.practiceMinionsKilled = practiceMinionsKilled;
        data.casualMinionsPlayed = casualMinionsPlayed;
        data.casualSpellsPlayed = casualSpellsPlayed;
        data.casualMinionsKilled = casualMinionsKilled;
        data.rankedMinionsPlayed = rankedMinionsPlayed;
        data.rankedSpellsPlayed = rankedSpellsPlayed;
        data.rankedMinionsKilled = rankedMinionsKilled;



        data.musicOn = GameStaticData.musicOn;
        data.soundFxOn = GameStaticData.soundFxOn;
        data.notificationsOn = GameStaticData.notificationsOn;

        data.tutorialCompletedFlag = tutorialCompletedFlag;
        data.tutorialStageIndex = tutorialStageIndex;

        WriteJsonFile(file, data);
        file.Close();
        SaveAdditionalData();
    }

    void SaveAdditionalData()
    {
        FileStream file = File.Open(Application.persistentDataPath + "/PlayerAdditionalData" + dataVersion + ".dat", FileMode.Create);
        PlayerAdditionalData data = new PlayerAdditionalData();
        data.mainMenuTipSeenFlag = mainMenuTipSeenFlag; //bool
        data.skillsTipSeenFlag = skillsTipSeenFlag;
        data.questsTipSeenFlag = questsTipSeenFlag;
        data.changeWarlordTipSeenFlag = changeWarlordTipSeenFlag;
        data.deckTipSeenFlag = deckTipSeenFlag;

        data.lastOneOffQuestShown = lastOneOffQuestShown; //string - can be null
        data.openedBoostersCount = openedBoostersCount;
        data.isGuestAccount = isGuestAccount;
        data.ratedGameFlag = ratedGameFlag;

        WriteJsonFile(file, data);
        file.Close();
    }
}
