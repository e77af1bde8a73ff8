/*
 * Defines the saved player record and part of the player manager that talks to PlayFab for
 * friends, leaderboards, mines, tournament rewards, referrals and match start, plus native
 * notifications, sharing and tips. Server calls run asynchronously and report through a callback.
 * Local state such as the friends list, the current mine, gem and gold totals, pending rewards and
 * the referral flag changes only after the server answers. Some calls rely on earlier ones:
 * CollectMineReward uses the mine set by StartDigMine, and CollectTournamentReward always works on
 * the first entry of the pending reward list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.Networking;
using Tayx.Graphy.Utils.NumString;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Random = UnityEngine.Random;


/// <summary>
/// Holds account details, per-mode match statistics and settings in public fields, which
/// [Serializable] lets Unity and .NET serializers store and restore.
/// </summary>
[Serializable]
class PlayerData
{
    //Player info
    public string playFabId = string.Empty;
    public string playerName;
    public string loginName;
    public string loginPassword;
    public string playerNameOnline;
    public List<CustomDeckData> ownedCustomDecks;
    public List<OwnedCardData> ownedCardsData;
    public List<OwnedHeroData> ownedHeroesData;
    public int lastUsedDeck;
    public int playerGold;
    public int playerGems;
    public int currentRankStars;
    public int maxSeasonRankStars;
    public string[] unlockedPracticeDecks;
    public ActiveQuestData[] activeQuests;
    public int lastQuestAddedIndex;

    //Statistics
    public int rankedMatchesPlayed;
    public int rankedMatchesWon;
    public int casualMatchesPlayed;
    public int casualMatchesWon;
    public int practiceMatchesPlayed;
    public int practiceMatchesWon;
    public int practiceMinionsPlayed;
    public int practiceSpellsPlayed;
    public int practiceMinionsKilled;
    public int casualMinionsPlayed;
    public int casualSpellsPlayed;
    public int casualMinionsKilled;
    public int rankedMinionsPlayed;
    public int rankedSpellsPlayed;
    public int rankedMinionsKilled;

    //Settings
    public bool musicOn;
    public bool soundFxOn;
    public bool notificationsOn;
    public bool tutorialCompletedFlag;
    public int activeExpansion;
    public long inventoryTimestamp;
    public int tutorialStageIndex;
}

public partial class PlayerDataManager : MonoBehaviour
{
    private enum AccountValidationEmailStatus
    {
        NotSent,
        Pending,
        Validated
    }

    /// <summary>
    /// Removes the friend on the server first; the local friends list changes only in the success
    /// callback, so a failed call leaves both sides unchanged and reports false.
    /// </summary>
    public void DeleteFriend(string friendPlayfabId, Action<bool> callback)
    {
        PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest
        {
            FriendPlayFabId = friendPlayfabId
        }, result =>
        {
            friends.Remove(friends.Find(x => x.FriendPlayFabId == friendPlayfabId));

            callback(true);
        }, error =>
        {
            callback(false);
            Debug.LogWarning(error.ErrorMessage);
        });
    }

    /// <summary>
    /// Asks for one entry around the player, which is the player's own row. The callback gets null
    /// both when the list is empty and when the request fails, so callers cannot tell those cases
    /// apart.
    /// </summary>
    public void GetPlayerTournamentLeaderboard(string statName, Action<PlayerLeaderboardEntry> callback)
    {
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
        {
            StatisticName = statName,
            MaxResultsCount = 1
        }, response =>
        {
            if (response.Leaderboard.Count > 0)
            {
                callback(response.Leaderboard[0]);
            }
            else
            {
                callback(null);
            }
        }, error =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Returns up to 20 entries around the player, or null on any error, so callers must check for
    /// null before reading the list.
    /// </summary>
    public void GetLeaderboard(string statName, Action<List<PlayerLeaderboardEntry>> callback)
    {
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
        {
            StatisticName = statName,
            MaxResultsCount = 20
        }, response =>
        {
            callback(response.Leaderboard);
        }, error =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Returns up to the first 50 entries of the statistic from the top rank, or null on error.
    /// </summary>
    public void GetTopLeaderboard(string statName, Action<List<PlayerLeaderboardEntry>> callback)
    {
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
        {
            StatisticName = statName,
            MaxResultsCount = 50
        }, response =>
        {
            callback(response.Leaderboard);
        }, error =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Uses the current season's statistic name, so onlinePlayerData.SeasonData must already be
    /// loaded.
    /// </summary>
    public void GetLeadeboardThisSeason(Action<List<PlayerLeaderboardEntry>> callback)
    {
        GetTopLeaderboard(onlinePlayerData.SeasonData.StatisticName, callback);
    }

    /// <summary>
    /// Same as the current-season query, but uses the statistic name stored for the previous
    /// season.
    /// </summary>
    public void GetLeadeboardPreviousSeason(Action<List<PlayerLeaderboardEntry>> callback)
    {
        GetTopLeaderboard(onlinePlayerData.SeasonData.PreviousStatisticName, callback);
    }

    /// <summary>
    /// Returns up to 50 entries limited to the player's friends, or null on error.
    /// </summary>
    public void GetFriendsLeaderboard(string statName, Action<List<PlayerLeaderboardEntry>> callback)
    {
        PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest
        {
            StatisticName = statName,
            MaxResultsCount = 50
        }, response =>
        {
            callback(response.Leaderboard);
        }, error =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Fetches account info for each id one at a time by calling itself again from the success
    /// callback. It consumes the caller's list as it goes. For ["A","B"] it fetches A, removes it,
    /// fetches B, removes it, and then calls onComplete once the list is empty. The first error
    /// stops the chain and calls onComplete with the remaining ids still in the list.
    /// </summary>
    private void GetUserInfos(List<string> playFabIds, Action onComplete)
    {
        if (playFabIds.Count > 0)
        {
            PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest
            {
                PlayFabId = playFabIds[0]
            },
            result =>
            {
                pendingFriendRequestsUserInfos.Add(result.AccountInfo.PlayFabId, result.AccountInfo);
                playFabIds.RemoveAt(0);
                GetUserInfos(playFabIds, onComplete);
            },
            error =>
            {
                Debug.LogError(error.ErrorMessage);
                onComplete();
            });
        }
        else
        {
            onComplete();
        }
    }

    public void CancelLocalNotifications()
    {
        // Cancels every scheduled local notification, including the mine-return ones scheduled by
        // StartDigMine.
        NPBinding.NotificationService.CancelAllLocalNotification();
    }

    /// <summary>
    /// Starts a mine through the digMine cloud script. The script returns the start time as
    /// milliseconds since the Unix epoch under "Data". On success the mine becomes the current,
    /// active mine, its counter is refreshed, and a return notification is scheduled when
    /// notifications are enabled. Script errors report Unknown, and request failures pass on
    /// PlayFab's own error code.
    /// </summary>
    public void StartDigMine(OnlineMineData mineData, Action<PlayFabErrorCode> callback)
    {
        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("digMine");
        Debug.Log("StartDigMine for mine " + mineData.mineData.name);
        request.SetParams(mineData.mineData);

        PlayFabClientAPI.ExecuteCloudScript(request,
        response =>
        {
            SupportMethods.DisplayCloudScriptLogs(response);

            // Cloud script failures arrive inside the success callback, not the error callback, so
            // they have to be checked here.
            if(response != null && response.Error != null)
            {
                Debug.LogError("digMine error " + response.Error.Message + "\n" + response.Error.StackTrace);
                callback(PlayFabErrorCode.Unknown);
                return;
            }

            JsonObject jsonResult = (JsonObject)response.FunctionResult;
            Debug.Log("Deserializing mine data");

            object mineDataJson;
            // The found flag is ignored; if "Data" is missing, mineDataJson stays null.
            jsonResult.TryGetValue("Data", out mineDataJson);

            // Serializes the loosely typed JSON value and parses it again to turn it into a long.
            string dataString = PlayFab.Json.JsonWrapper.SerializeObject(mineDataJson);
            Debug.Log("dataString: " + dataString);
            long startTime = PlayFab.Json.JsonWrapper.DeserializeObject<long>(dataString);

            // Stores a reference to the caller's object, so the caller's mine instance receives
            // the new start time and active flag too.
            this.currentMine = mineData;
            // Adds the milliseconds to the Unix epoch in UTC; for example 1000 gives 1970-01-01
            // 00:00:01 UTC. ToUniversalTime leaves an already-UTC value unchanged.
            this.currentMine.startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(startTime).ToUniversalTime();

            this.currentMine.mineData.active = true;
            this.currentMine.UpdateCounter();
                                          
            this.GameAnalytics.SendStartMine(this.currentMine.mineData.reward);
            if (GameStaticData.notificationsOn)
            {
                // The mine time is treated as minutes with one extra minute added; a time of 30
                // gives 60 × 31 = 1860 seconds.
                long fireAfterSec = 60L * (mineData.mineData.time + 1);
                CrossPlatformNotification _notification = this.CreateNotification(fireAfterSec, VoxelBusters.NativePlugins.eNotificationRepeatInterval.NONE);
                NPBinding.NotificationService.ScheduleLocalNotification(_notification);
                Debug.LogWarning("Called local notification after sec " + fireAfterSec);
            }


            callback(PlayFabErrorCode.Success);
        }, error =>
        {
            Debug.LogError(error.ErrorMessage);

            callback(error.Error);
        });
    }

    /// <summary>
    /// Builds a one-off mine notification with localized alert text, an iOS action label, and
    /// Android title, ticker and icon. FireDate is local DateTime.Now plus the delay, and the
    /// custom data holds only a fixed text entry.
    /// </summary>
    private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {
        IDictionary _customData                                 = new Dictionary<string, string> ();
        _customData["data"]                                     = "add what is required";

        CrossPlatformNotification.iOSSpecificProperties _iosProperties   = new CrossPlatformNotification.iOSSpecificProperties
        {
            HasAction       = true,
            AlertAction     = ScriptLocalization.Get("MainMenu/Notification/MinesDesc")
        };

        CrossPlatformNotification.AndroidSpecificProperties _androidProperties  = new CrossPlatformNotification.AndroidSpecificProperties
        {
            ContentTitle    = ScriptLocalization.Get("MainMenu/Notification/MinesTitle"),
            TickerText      = "Goblin miner is back!",
            LargeIcon       = "icon512x512.png"
        };
        Debug.Log("Set title of notification to " + ScriptLocalization.Get("MainMenu/Notification/MinesTitle"));
        CrossPlatformNotification _notification = new CrossPlatformNotification()
        {
            AlertBody           = ScriptLocalization.Get("MainMenu/Notification/MinesDesc"),
            FireDate            = DateTime.Now.AddSeconds(_fireAfterSec),
            RepeatInterval      = _repeatInterval,
            UserInfo            = _customData,
            iOSProperties       = _iosProperties,
            AndroidProperties   = _androidProperties
        };

        return _notification;
    }
    
    /// <summary>
    /// Collects the mine stored in currentMine, so StartDigMine must have set it first. The script
    /// returns the base gem reward under "Data", which is added to the gem total before the current
    /// mine is cleared. A script error is only logged; the outcome depends on whether
    /// FunctionResult is present.
    /// </summary>
    public void CollectMineReward(Action<PlayFabErrorCode> callback)
    {
        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("collectMineReward");
        request.SetParams(currentMine.mineData);

        PlayFabClientAPI.ExecuteCloudScript(request,
        response =>
        {
            SupportMethods.DisplayCloudScriptLogs(response);

            if (response != null && response.Error != null)
            {
                Debug.LogError("collectMineReward error " + response.Error.Message + "\n" + response.Error.StackTrace);
            }

            if(response.FunctionResult != null)
            {
                // Marks the mine object itself inactive, since only the currentMine reference is
                // cleared afterwards.
                currentMine.mineData.active = false;

                JsonObject jsonResult = (JsonObject)response.FunctionResult;
                Debug.Log("Deserializing mine data");

                object mineDataJson;
                jsonResult.TryGetValue("Data", out mineDataJson);

                // Uses the same serialize-then-parse round trip as StartDigMine, here to get an
                // int.
                int baseReward = PlayFab.Json.JsonWrapper.DeserializeObject<int>(PlayFab.Json.JsonWrapper.SerializeObject(mineDataJson));

                playerGems += baseReward;

                currentMine = null;

                this.GameAnalytics.SendCollectMine(baseReward);

                callback(PlayFabErrorCode.Success);
            }
            else
            {
                callback(PlayFabErrorCode.Unknown);
            }
        }, error =>
        {
            Debug.LogError(error.ErrorMessage);

            callback(error.Error);
        });
    }

    /// <summary>
    /// Reloads the start time from the inventory item whose instance id matches the mine id. The
    /// item's "StartTime" custom data holds epoch milliseconds as a string and is converted like
    /// the cloud script value in StartDigMine.
    /// </summary>
    public void RefreshMine(OnlineMineData mine, Action<PlayFabErrorCode> callback)
    {
        GetUserInventoryRequest request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request,
        result =>
        {
            ItemInstance mineItem = result.Inventory.Find(x => x.ItemInstanceId == mine.mineData.id);

            mine.startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(mineItem.CustomData["StartTime"])).ToUniversalTime();
            
            mine.UpdateCounter();
            callback(PlayFabErrorCode.Success);
        },
        error =>
        {
            Debug.LogError(error.ErrorMessage);
            callback(error.Error);
        });
    }

    /// <summary>
    /// Returns true at the first mine that is both active and finished; an empty list returns
    /// false.
    /// </summary>
    public bool AnyMineReadyToCollect()
    {
        foreach (var mine in availableMines)
        {
            if(mine.mineData.active && mine.isFinished)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Claims the first pending tournament reward through the collectTournamentReward script, which
    /// returns a list of prizes. Each prize is applied by type, and types not handled in the switch
    /// are skipped. The reward is removed from the pending list only when a result came back, so a
    /// failed claim stays first in line for the next call.
    /// </summary>
    public void CollectTournamentReward(Action<PlayFabErrorCode> callback)
    {
        Debug.Log("CollectTournamentReward");
        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("collectTournamentReward");
        request.SetParams(_pendingTournamentRewards[0]);

        PlayFabClientAPI.ExecuteCloudScript(request,
        response =>
        {
            SupportMethods.DisplayCloudScriptLogs(response);

            if (response != null && response.Error != null)
            {
                Debug.LogError("collectTournamentReward error " + response.Error.Message + "\n" + response.Error.StackTrace);
            }

            if(response.FunctionResult != null)
            {
                List<OnlineRewardResult> result = PlayFab.Json.JsonWrapper.DeserializeObject<List<OnlineRewardResult>>(PlayFab.Json.JsonWrapper.SerializeObject(response.FunctionResult));

                for (int i = 0; i < result.Count; i++)
                {
                    Debug.Log("Rewards " + i + ", type: " + result[i].prizeType + " value: " + result[i].prizeValue);
                    switch (result[i].GetprizeType())
                    {
                        case EventPrizeType.Gems:
                            _playerGems += int.Parse(result[i].prizeValue);
                            break;
                        case EventPrizeType.Gold:
                            // Gold is resynced to the counters right away; the other prize types
                            // have no such step here.
                            playerGold += int.Parse(result[i].prizeValue);
                            SyncGoldCounters();
                            break;
                        case EventPrizeType.Booster:
                            // For boosters, the prize value itself is a JSON document describing
                            // the booster.
                            OnlineBoosterData boosterData = PlayFab.Json.JsonWrapper.DeserializeObject<OnlineBoosterData>(result[i].prizeValue);
                            GrantBooster(boosterData);
                            break;
                        case EventPrizeType.IndividualCard:
                            // Drops the first and last character of the value, such as surrounding
                            // quotes, so "\"card01\"" becomes "card01".
                            string cardId = result[i].prizeValue.Remove(result[i].prizeValue.Length - 1, 1).Remove(0, 1);
                            RawCardScript card = cardCollection.GetCard(cardId);
                            
                            ownedCardsCollection.AddCard(card, true);
                            break;
                    }
                } 

                // Analytics reads the reward before RemoveAt, which then brings the next pending
                // reward to index 0.
                this.GameAnalytics.SendCollectTournamentReward(_pendingTournamentRewards[0].eventId, _pendingTournamentRewards[0].eventVersion, _pendingTournamentRewards[0].position, _pendingTournamentRewards[0].tournamentDataId);
                _pendingTournamentRewards.RemoveAt(0);
            }
            else
            {
                callback(PlayFabErrorCode.Unknown);
                return;
            }
            
            callback(PlayFabErrorCode.Success);
        }, error =>
        {
            Debug.LogError(error.ErrorMessage);

            callback(error.Error);
        });
    }

    /// <summary>
    /// Sends a referral once while hasSentReferralRequest is false. Input containing "@" is looked
    /// up as an email address, anything else as a username. The target is first resolved to a
    /// PlayFab account, then the sendReferralRequest script runs with its id and the sender's name.
    /// A booster is granted when the script returns a result.
    /// </summary>
    public void SendReferralRequest(string user, Action<PlayFabErrorCode> callback)
    {
        if (hasSentReferralRequest)
        {
            callback(PlayFabErrorCode.Unknown);
            return;
        }

        bool areWeUsingMail = user.Contains("@");
        GetAccountInfoRequest accountInfoRequest = new GetAccountInfoRequest();
        if (areWeUsingMail)
        {
            accountInfoRequest.Email = user;
        }
        else
        {
            accountInfoRequest.Username = user;
        }

        PlayFabClientAPI.GetAccountInfo(accountInfoRequest,
        userInfoResponse =>
        {
            // Rejects referring yourself by comparing usernames without regard to case.
            if (userInfoResponse.AccountInfo.Username.ToLower() == playerName.ToLower())
            {
                callback(PlayFabErrorCode.Unknown);
                return;
            }

            CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("sendReferralRequest");
            request.SetParams(new { playFabId = userInfoResponse.AccountInfo.PlayFabId, playerName = playerName });

            PlayFabClientAPI.ExecuteCloudScript(request,
            sendReferralResponse =>
            {
                SupportMethods.DisplayCloudScriptLogs(sendReferralResponse);

                if (sendReferralResponse != null && sendReferralResponse.Error != null)
                {
                    Debug.LogError("sendReferralRequest error " + sendReferralResponse.Error.Message + "\n" + sendReferralResponse.Error.StackTrace);
                }

                if (sendReferralResponse.FunctionResult != null)
                {
                    hasSentReferralRequest = true;

                    OnlineBoosterData boosterData = PlayFab.Json.JsonWrapper.DeserializeObject<OnlineBoosterData>(PlayFab.Json.JsonWrapper.SerializeObject(sendReferralResponse.FunctionResult));

                    GrantBooster(boosterData);

                    this.GameAnalytics.SendReferralRequestEvent(userInfoResponse.AccountInfo.PlayFabId);
                }

                // The flag was false on entry, so it is true here only if this call's script
                // returned a result.
                callback(hasSentReferralRequest ? PlayFabErrorCode.Success : PlayFabErrorCode.Unknown);
            }, sendReferralError =>
            {
                Debug.LogError(sendReferralError.ErrorMessage);

                callback(sendReferralError.Error);
            });
        },
        userInfoError =>
        {
            // A missing account is logged only as a warning, since a mistyped name leads to it,
            // while other failures are logged as errors; both are passed to the callback.
            if (userInfoError.Error != PlayFabErrorCode.AccountNotFound)
            {
                Debug.LogError(userInfoError.ErrorMessage);
            }
            else
            {
                Debug.LogWarning(userInfoError.ErrorMessage);
            }

            callback(userInfoError.Error);
        });
    }

    /// <summary>
    /// Claims the referral gift from the given user through collectReferralGift. On a result it
    /// drops that user from pendingReferralGifts and grants the returned booster; without a result,
    /// Unknown is reported and the entry stays.
    /// </summary>
    public void CollectReferralGift(string user, Action<PlayFabErrorCode> callback)
    {
        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("collectReferralGift");
        request.SetParams(user);

        PlayFabClientAPI.ExecuteCloudScript(request,
        collectReferralResponse =>
        {
            SupportMethods.DisplayCloudScriptLogs(collectReferralResponse);

            if (collectReferralResponse != null && collectReferralResponse.Error != null)
            {
                Debug.LogError("collectReferralGift error " + collectReferralResponse.Error.Message + "\n" + collectReferralResponse.Error.StackTrace);
            }

            if (collectReferralResponse.FunctionResult != null)
            {
                pendingReferralGifts.Remove(user);
                OnlineBoosterData boosterData = PlayFab.Json.JsonWrapper.DeserializeObject<OnlineBoosterData>(PlayFab.Json.JsonWrapper.SerializeObject(collectReferralResponse.FunctionResult));

                GrantBooster(boosterData);

                this.GameAnalytics.SendReferralReceivedEvent(user);
            }
            else
            {
                callback(PlayFabErrorCode.Unknown);
                return;
            }

            callback(PlayFabErrorCode.Success);
        }, collectReferralError =>
        {
            Debug.LogError(collectReferralError.ErrorMessage);

            callback(collectReferralError.Error);
        });
    }

    /// <summary>
    /// Informs the server of the opponent without waiting for the result; failures are only logged.
    /// The user-data update below runs immediately, not after the script.
    /// </summary>
    public void NotifyRankedGameStarted(string opponentPlayFabId, MatchType matchType)
    {
        CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("rankedGameStarted");
        request.SetParams(opponentPlayFabId);

        PlayFabClientAPI.ExecuteCloudScript(request,
        rankedGameStartedResponse =>
        {
            SupportMethods.DisplayCloudScriptLogs(rankedGameStartedResponse);

            if (rankedGameStartedResponse != null && rankedGameStartedResponse.Error != null)
            {
                Debug.LogError("payEventEntrance error " + rankedGameStartedResponse.Error.Message + "\n" + rankedGameStartedResponse.Error.StackTrace);
            }
        }, rankedGameStartedError =>
        {
            Debug.LogError("Error on NotifyRankedGameStarted for " + _playerName + ": " + rankedGameStartedError.Error);
        });

        // Tournament and closed-deck matches also store the selected event's id under
        // "CurrentPlayingEvent", so currentlySelectedEvent must be set for those match types.
        if (BattleManager.IsTournamentGame(matchType) || BattleManager.IsClosedDeckGame(matchType))
        {
            Dictionary<string, string> updatedData = new Dictionary<string, string>();
            updatedData.Add("CurrentPlayingEvent", currentlySelectedEvent.eventMainData.UniqueId);
            UpdateOnlineUserData(updatedData, null);
        }
    }

    public void AddIngameNotification(IngameNotification notification)
    {
        // Notifications are queued and come out in the order they were added.
        _notificationQueue.Enqueue(notification);
    }

    /// <summary>
    /// Checks the Android storage permission before sharing. Both granting and refusing lead to the
    /// share step; refusal only adds a warning.
    /// </summary>
    public void ShareScreenPicture(string message, ShareLocation shareLocation = ShareLocation.Unknown)
    {
        Debug.Log("ShareScreenPicture: " + message);
        if (!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            Debug.Log("Trying to get android permission");
            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE,
            () =>
            {
                Debug.Log("Received android permission");
                FinishShareScreenPicture(message, shareLocation);
            }, () =>
            {
                Debug.LogWarning("Trying to ShareScreenPicture in Android without WRITE_EXTERNAL_STORAGE permission");
                FinishShareScreenPicture(message, shareLocation);
            });
        }
        else
        {
            FinishShareScreenPicture(message, shareLocation);
        }
    }

    public void FinishShareScreenPicture(string message, ShareLocation shareLocation)
    {
        // Analytics is sent before the sheet opens, whatever the user then does.
        this.GameAnalytics.SendShareScreen(shareLocation);

        ShareSheet _shareSheet   = new ShareSheet()
        {
            Text    = message
        };

        // Attaches a screenshot of the current screen to the sheet.
        _shareSheet.AttachScreenShot();

        //Set Popover position
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();

        NPBinding.Sharing.ShowView(_shareSheet, (_result) =>
        {
            //Invoked after native sharing view is dismissed

            //if result is done, its not necessarily mean, that user had shared the content,
            //there is no way to track this
        });
    }

    /// <summary>
    /// Same permission flow as ShareScreenPicture, but shares a fixed link; the refusal warning
    /// text is shared with the picture version.
    /// </summary>
    public void ShareURL(string message, ShareLocation shareLocation = ShareLocation.Unknown)
    {
        Debug.Log("ShareURL: " + message);
        if(!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            Debug.Log("Trying to get android permission");
            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE,
            ()=>{
                Debug.Log("Received android permission"); 
                FinishShareURL(message, shareLocation);
            },()=>{
                Debug.LogWarning("Trying to ShareScreenPicture in Android without WRITE_EXTERNAL_STORAGE permission");
                FinishShareURL(message, shareLocation);
            });
        }
        else
        {
            FinishShareURL(message, shareLocation);
        }
    }

    /// <summary>
    /// Shares the message together with the fixed site URL; analytics is sent first, as with the
    /// picture share.
    /// </summary>
    public void FinishShareURL(string message, ShareLocation shareLocation)
    {
        this.GameAnalytics.SendShareScreen(shareLocation);

        //Create sharing
        ShareSheet _shareSheet   = new ShareSheet()
        {
            Text    = message,
            URL     = "http://www.cardgame.example/"
        };

        //Set Popover position
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();


        NPBinding.Sharing.ShowView(_shareSheet, (_result) =>
        {
            //Invoked after native sharing view is dismissed

            //if result is done, its not necessarily mean, that user had shared the content,
            //there is no way to track this
        });
    }

    /// <summary>
    /// Returns a random tip for the player's highest warlord level, or an empty string when no
    /// group qualifies.
    /// </summary>
    public string GetRandomTip()
    {
        //Find the highest possible tips available
        int highestTipLevel = GetHighestWarlordLevel();

        Tips tipsForLevel = null;
        int lastTipLevelFound = -1;

        foreach(Tips tip in tips)
        {
            // Among groups whose maxHeroLevel is at least the player's level, this keeps the one
            // with the largest maxHeroLevel, and the first of equal ones. With groups 5, 10 and 20
            // and level 7, group 5 is skipped, 10 is taken, and then 20 replaces it.
            if(tip.maxHeroLevel >= highestTipLevel && tip.maxHeroLevel > lastTipLevelFound)
            {
                lastTipLevelFound = tip.maxHeroLevel;
                tipsForLevel = tip;
            }
        }

        if(tipsForLevel != null)
        {
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count
            // - 1 can be chosen.
            string ret = tipsForLevel.tips[Random.Range(0, tipsForLevel.tips.Count)];
            return ret;
        }

        return string.Empty;
    }
}
