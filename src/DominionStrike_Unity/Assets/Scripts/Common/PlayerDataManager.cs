/*
 * Runs a real-money purchase as a chain of asynchronous PlayFab calls. The platform purchase,
 * server validation, consumption and reward grant each run only after the whole pending-purchase
 * list has been saved to user data under "PendingInAppPurchase", with the entry moving through
 * Processing, Purchased, ValidationSuccessful and Consumed. The shared pendingInAppPurchases list
 * is the state that all of these steps change, and the caller learns the outcome only through the
 * callback. The same class also lists and opens pack boxes and boosters, records match results by
 * match type, and raises level-up and rank notifications.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class PlayerDataManager : MonoBehaviour
{
    /// <summary>
    /// The callback receives a success flag, the item, an error object (a PlayFab error, the
    /// platform error, a string or null) and the pending entry. The entry is null when nothing of
    /// this purchase is left to resume.
    /// </summary>
    public void BuyWithMoney(ShopItemInstance shopItem, Action<bool, ShopItemInstance, object, InAppPurchaseData> resultCallback)
    {
        var inAppData = new InAppPurchaseData();
        inAppData.productId = shopItem.id;
        inAppData.platform = Application.platform.ToString();
        inAppData.purchaseState = InAppPurchaseData.EPurchaseState.Processing;
        // Inserted before the first save so that the serialized list already contains this entry;
        // index 0 keeps the newest purchase first.
        pendingInAppPurchases.Insert(0, inAppData);

        var updateRequest = new PlayFab.ClientModels.UpdateUserDataRequest();
        updateRequest.Data = new Dictionary<string, string>();
        // The whole list is serialized, so each save overwrites the key with every pending
        // purchase, not just this one.
        updateRequest.Data.Add("PendingInAppPurchase", PlayFab.Json.JsonWrapper.SerializeObject(pendingInAppPurchases));

        // The platform purchase starts only after the Processing record is stored. If that save
        // fails, no purchase is attempted.
        PlayFab.PlayFabClientAPI.UpdateUserData(updateRequest, updateResult => 
        {
            //Purchase with platform
            inAppPurchase.Purchase(shopItem, shopItem.inAppItem, (result, error, transcationId) => 
            {
                if(result)
                {
                    // inAppData is the same object that sits in the list, so changing it here
                    // changes what the next serialization writes.
                    inAppData.purchaseState = InAppPurchaseData.EPurchaseState.Purchased;
                    inAppData.transactionIdentifier = transcationId;

                    updateRequest = new PlayFab.ClientModels.UpdateUserDataRequest();
                    updateRequest.Data = new Dictionary<string, string>();
                    updateRequest.Data.Add("PendingInAppPurchase", PlayFab.Json.JsonWrapper.SerializeObject(pendingInAppPurchases));

                    PlayFab.PlayFabClientAPI.UpdateUserData(updateRequest, 
                    updatePurchaseResult => 
                    {
                        // Validation starts only once the Purchased state and transaction id are
                        // stored, because validation reads inAppData.transactionIdentifier.
                        ProcessPurchase(shopItem, inAppData, resultCallback);
                    },
                    updatePurchaseError => 
                    {
                        Debug.LogError("Fail to update purchase data" + updatePurchaseError.ErrorMessage);
                        // The entry is handed back and stays in pendingInAppPurchases, so the
                        // caller can tell which stage was reached.
                        resultCallback(false, shopItem, updatePurchaseError, inAppData);
                    });
                }
                else
                {
                    Debug.LogWarning("Purchase call failed");
                    // Removed before saving, so the stored list no longer contains the failed
                    // attempt.
                    pendingInAppPurchases.Remove(inAppData);
                    updateRequest = new PlayFab.ClientModels.UpdateUserDataRequest();
                    updateRequest.Data = new Dictionary<string, string>();
                    updateRequest.Data.Add("PendingInAppPurchase", PlayFab.Json.JsonWrapper.SerializeObject(pendingInAppPurchases));

                    PlayFab.PlayFabClientAPI.UpdateUserData(updateRequest, 
                    updatePurchaseResult => 
                    {
                        Debug.Log("Saved PendingInAppPurchase, after purchase call failed");
                        // Both save outcomes report the platform's error, not the save result. No
                        // entry is returned because it was removed.
                        resultCallback(false, shopItem, error, null);
                    },
                    errorCancel =>
                    {
                        Debug.LogError("Failed to UpdateUserData with PendingInAppPurchase, after purchase call failed");
                        resultCallback(false, shopItem, error, null);
                    });
                }
            });
        },
        updateError => 
        {
            Debug.LogError("Fail to start purchase " + updateError.ErrorMessage);
            // Removed from the in-memory list only; nothing is written, since the first save
            // already failed.
            pendingInAppPurchases.Remove(inAppData);
            resultCallback(false, shopItem, updateError, null);
        });
    }

#region HacksForPlayFabPurchaseValidation
   
    public void UnlinkDeviceID()
    {
        // Unlinks the Android device id equal to this device's SystemInfo.deviceUniqueIdentifier.
        // Both callbacks are null, so the outcome is never reported.
        PlayFab.PlayFabClientAPI.UnlinkAndroidDeviceID(new PlayFab.ClientModels.UnlinkAndroidDeviceIDRequest(){AndroidDeviceId = SystemInfo.deviceUniqueIdentifier},
        null,
        null);
    }
#endregion 

    private void ProcessPurchase(ShopItemInstance shopItem, InAppPurchaseData inAppData, Action<bool, ShopItemInstance, object, InAppPurchaseData> resultCallback)
    {
        Debug.Log("Processing purchase " + shopItem.id);
        // Validates using the transaction id stored by the Purchased step.
        inAppPurchase.ValidatePurchase(shopItem, inAppData.transactionIdentifier, (validationResult, error) =>
        {
            // ReceiptAlreadyUsed is treated like success, so a receipt the server has already
            // accepted still leads on to consumption and the grant instead of stopping the flow.
            if (!validationResult && error.Error != PlayFab.PlayFabErrorCode.ReceiptAlreadyUsed)
            {
                resultCallback(false, shopItem, error, inAppData);
                return;
            }
            
            Debug.Log("Successful purchase " + shopItem.id);
            try
            {
                // PriceValue is parsed twice, as double and as decimal. Any parse or analytics
                // exception is only logged, so analytics can never stop the purchase.
                gameAnalytics.SendRealPurchase(shopItem.localItem.itemName, 1, double.Parse(shopItem.inAppItem.PriceValue), decimal.Parse(shopItem.inAppItem.PriceValue), shopItem.inAppItem.CurrencyCode);
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }
            
            // ValidationSuccessful is saved before consuming, so a stored entry shows that
            // validation passed even if consumption then fails.
            inAppData.purchaseState = InAppPurchaseData.EPurchaseState.ValidationSuccessful; 
            var updateRequest = new PlayFab.ClientModels.UpdateUserDataRequest();
            updateRequest.Data = new Dictionary<string, string>();
            updateRequest.Data.Add("PendingInAppPurchase", PlayFab.Json.JsonWrapper.SerializeObject(pendingInAppPurchases));

            PlayFab.PlayFabClientAPI.UpdateUserData(updateRequest, 
            updatePurchaseResult => 
            {
                ConsumePurchase(inAppData, shopItem, resultCallback);
            },
            updateError =>
            {
                Debug.LogError("Fail to update purchase data" + updateError.ErrorMessage);
                resultCallback(false, shopItem, updateError, inAppData);
            });
        });
    }

    void ConsumePurchase(InAppPurchaseData inAppData, ShopItemInstance shopItem, Action<bool, ShopItemInstance, object, InAppPurchaseData> resultCallback)
    {
        Debug.Log("ConsumePurchase " + shopItem.id);
        // Consumption is keyed by the store SKU, not by the shop item id.
        inAppPurchase.ConsumePurchase(shopItem.inAppItem.Sku, consumeResult =>
        {
            Debug.Log("ConsumePurchase consumeResult " + consumeResult);
            if(consumeResult)
            {
                inAppData.purchaseState = InAppPurchaseData.EPurchaseState.Consumed;
                var updateRequest = new PlayFab.ClientModels.UpdateUserDataRequest();
                updateRequest.Data = new Dictionary<string, string>();
                updateRequest.Data.Add("PendingInAppPurchase", PlayFab.Json.JsonWrapper.SerializeObject(pendingInAppPurchases));

                PlayFab.PlayFabClientAPI.UpdateUserData(updateRequest, 
                updateConsumeResult => 
                {
                    FinalizePurchase(inAppData, shopItem, resultCallback);
                },
                updateConsumeError =>
                {
                    Debug.LogError("Fail to update purchase data" + updateConsumeError.ErrorMessage);
                    resultCallback(false, shopItem, updateConsumeError, inAppData);                    
                });
            }
            else
            {
                // On consume failure the error slot is null and the entry stays
                // ValidationSuccessful in the list.
                resultCallback(false, shopItem, null, inAppData);
            }
        });
    }

    void FinalizePurchase(InAppPurchaseData inAppData, ShopItemInstance shopItem, Action<bool, ShopItemInstance, object, InAppPurchaseData> resultCallback)
    {
        Debug.Log("FinalizePurchase " + shopItem.id);
        // Boosters are checked first, so an item flagged as a booster that also has an
        // individualCard takes the booster path.
        if(shopItem.localItem.itemData.isBooster)
        {
            OnBoosterPurchased(shopItem, inAppData, resultCallback);        
        }
        else if(shopItem.localItem.itemData.individualCard != null)
        {
            OnCardPurchased(shopItem, inAppData, resultCallback);
        }
        else
        {
            // The GrantPrize callback is empty. The entry is removed and the list saved without
            // waiting for the grant result.
            GrantPrize(shopItem.localItem.itemData, (success, error) => { });
            pendingInAppPurchases.Remove(inAppData);
            var updateRequest = new PlayFab.ClientModels.UpdateUserDataRequest();
            updateRequest.Data = new Dictionary<string, string>();
            updateRequest.Data.Add("PendingInAppPurchase", PlayFab.Json.JsonWrapper.SerializeObject(pendingInAppPurchases));

            PlayFab.PlayFabClientAPI.UpdateUserData(updateRequest, 
            updateRemoveResult => 
            {
                // Success returns a null entry because nothing remains pending.
                resultCallback(true, shopItem, null, null);
            },
            updateRemoveError =>
            {
                Debug.LogError("Fail to remove purchase data" + updateRemoveError.ErrorMessage);
                resultCallback(false, shopItem, updateRemoveError, inAppData);                    
            });
        }
    }

    void OnCardPurchased(ShopItemInstance shopItem, InAppPurchaseData inAppData, Action<bool, ShopItemInstance, object, InAppPurchaseData> resultCallback)
    {
        Debug.Log("OnCardPurchased " + shopItem.id);
        var cardGrantedRequest = new CustomExecuteCloudScriptRequest("onCardPurchased");
        cardGrantedRequest.SetParams(new { cardId = shopItem.localItem.itemData.individualCard.uniqueId });
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(cardGrantedRequest,
        grantResult => 
        {
            SupportMethods.DisplayCloudScriptLogs(grantResult);
            if(grantResult != null && grantResult.Error != null) Debug.LogError("onCardPurchased error " + grantResult.Error.Message + "\n" + grantResult.Error.StackTrace);
            // The entry is removed locally whether or not a card came back. This path does not
            // save the list again.
            pendingInAppPurchases.Remove(inAppData);
            if(grantResult.FunctionResult!= null)
            {
                // The untyped FunctionResult is re-serialized to JSON text before being handed to
                // GetCard.
                ownedCardsCollection.AddCard(cardCollection.GetCard(PlayFab.Json.JsonWrapper.SerializeObject(grantResult.FunctionResult)), true);
                resultCallback(true, shopItem, null, null);
            }
            else
            {   
                // The error here is a plain string rather than a PlayFab error, so callers must
                // handle both kinds in the object slot.
                resultCallback(false, shopItem, "No card received from server", inAppData);    
            }
        },
        grantError =>
        {
            Debug.LogError(grantError.ErrorMessage);
            resultCallback(false, shopItem, grantError, inAppData);
        }, null);
    }

    void OnBoosterPurchased(ShopItemInstance shopItem, InAppPurchaseData inAppData, Action<bool, ShopItemInstance, object, InAppPurchaseData> resultCallback)
    {
        var boosterGrantedRequest = new CustomExecuteCloudScriptRequest("onBoosterPurchased");
        // boosterId is set equal to itemName, so the "base" and "edited" ids in the log below
        // always print the same value.
        var boosterId = shopItem.localItem.itemName;
        Debug.Log("OnBoosterPurchased " + shopItem.id + ", packId " + shopItem.localItem.itemData.packBoxId + " , base boosterId " + shopItem.localItem.itemName 
        + ", edited boosterId " + boosterId);
        boosterGrantedRequest.SetParams(new { packId = shopItem.localItem.itemData.packBoxId, boosterId = boosterId });
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(boosterGrantedRequest,
        grantResult => 
        {
            Debug.Log("boosterGrantedRequest");
            SupportMethods.DisplayCloudScriptLogs(grantResult);
            if(grantResult != null && grantResult.Error != null) Debug.LogError("onBoosterPurchased error " + grantResult.Error.Message + "\n" + grantResult.Error.StackTrace);
            // The entry is removed only when the server returned booster data; otherwise it stays
            // pending and is handed back.
            if(grantResult.FunctionResult != null)
            {
                pendingInAppPurchases.Remove(inAppData);
                // A JSON round trip turns the untyped FunctionResult into an OnlineBoosterData.
                var boosterGranted = PlayFab.Json.JsonWrapper.DeserializeObject<OnlineBoosterData>(PlayFab.Json.JsonWrapper.SerializeObject(grantResult.FunctionResult));
                GrantBooster(boosterGranted);
                resultCallback(true, shopItem, null, null);
            }
            else
            {
                resultCallback(false, shopItem, new PlayFab.PlayFabError() { Error = PlayFab.PlayFabErrorCode.Unknown, 
                    ErrorMessage = "Unable to grant booster" }, inAppData);
            }    
        },
        grantError =>
        {
            Debug.LogError(grantError.ErrorMessage);
            resultCallback(false, shopItem, grantError, inAppData);
        }, null);
    }

    /// <summary>
    /// Registers the returned box after Init. For each granted item whose ItemId differs from
    /// catalogItemId, it copies that item's remaining uses, catalog id and instance id onto the box
    /// with the same itemID.
    /// </summary>
    private void GrantBooster(OnlineBoosterData boosterData)
    {
        if(boosterData.boxData != null)
        {
            boosterData.boxData.Init();
            packBoxData.Add(boosterData.boxData);
        }
        for(int i = 0; i < boosterData.grantedBoosters.Count; i++)
        {
            if(boosterData.grantedBoosters[i].ItemId != boosterData.catalogItemId)
            {
                // Find returns the first box with this itemID, which may be an existing box rather
                // than the one just added.
                var packBox = packBoxData.Find(x => x.itemID == boosterData.boxData.itemID);
                if(packBox == null)
                {
                    packBox = boosterData.boxData;
                    packBoxData.Add(boosterData.boxData);
                }

                // The count is overwritten, not added to, so packsUnopened mirrors the server's
                // RemainingUses. Value assumes RemainingUses is set.
                packBox.packsUnopened = boosterData.grantedBoosters[i].RemainingUses.Value;
                packBox.itemCatalogId = boosterData.grantedBoosters[i].ItemId;
                packBox.itemInventoryId = boosterData.grantedBoosters[i].ItemInstanceId;
            }
        }
    }

    /// <summary>
    /// Box 0 is always listed; other boxes are listed only while they hold unopened packs. Example:
    /// packsUnopened [0,3,0,2] lists indices 0, 1 and 3.
    /// </summary>
    public List<PackBoxData> GetShownBoxesData()
    {   
        var boxData = new List<PackBoxData>();
        for(int i = 0; i < packBoxData.Count; i++)
        {
            if(packBoxData[i].packsUnopened > 0 || i == 0) //0 = pack of cards
            {
                boxData.Add(packBoxData[i]);
            }
        }
        return boxData;
    }


    /// <summary>
    /// Reset runs in the success callback even when result.Error is set. Only a transport-level
    /// failure reports false.
    /// </summary>
    public void OpenNewBox(string packBoxId, Action<bool, PlayFab.PlayFabError> callback)
    {
        var packOpenedRequest = new CustomExecuteCloudScriptRequest("createNewBox");
        packOpenedRequest.SetParams(new { packBoxId = packBoxId });
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(packOpenedRequest,
        result => 
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if(result != null && result.Error != null) Debug.LogError("createNewBox error " + result.Error.Message + "\n" + result.Error.StackTrace);   

            // The box is located by itemID, so packBoxId must match a loaded box's itemID.
            packBoxData.Find(x => x.itemID == packBoxId).Reset();  
            callback(true, null);
        },
        error =>
        {
            Debug.LogError(error.ErrorMessage);
            callback(false, error);
        }, null);
    }
    
    /// <summary>
    /// simpleBoxIndex is a position in the GetShownBoxesData list, so it is converted to a
    /// packBoxData index before any lookup.
    /// </summary>
    public void OpenBooster(int simpleBoxIndex, int packOpened, Action<List<RawCardScript>> onOpened)
    {   
        var fullBoxIndex = GetFullBoxIndex(simpleBoxIndex);
        var packOpenedRequest = new CustomExecuteCloudScriptRequest("openBooster");
        Debug.Log("boxId = " + packBoxData[fullBoxIndex].itemID + ", packIndex = " + packOpened + ", itemInstanceId = " + packBoxData[fullBoxIndex].itemInventoryId);
        packOpenedRequest.SetParams(new { boxId = packBoxData[fullBoxIndex].itemID, packIndex = packOpened, itemInstanceId = packBoxData[fullBoxIndex].itemInventoryId });
        Debug.Log("Ready to send RunCloudScript openBooster");
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(packOpenedRequest,
        result => 
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if(result != null && result.Error != null) Debug.LogError("openBooster error " + result.Error.Message + "\n" + result.Error.StackTrace);
            try
            {
                // Falls back to the box's stored catalog id when the cloud script returns no
                // booster id.
                string boosterId = packBoxData[fullBoxIndex].itemCatalogId;
                if(result.FunctionResult != null)
                    boosterId = (string)result.FunctionResult;
                // Runs as a coroutine so UnlockBooster can wait before sending the unlock.
                StartCoroutine(UnlockBooster(boosterId, fullBoxIndex, packOpened, onOpened));
                
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message + " in openBooster cloud script");
                // An empty list is how failure is reported to onOpened.
                onOpened(new List<RawCardScript>());
            }
        },
        error =>
        {
            Debug.LogError(error.ErrorMessage);
            onOpened(new List<RawCardScript>());
        }, null);
        
    }

    /// <summary>
    /// Waits half a second, then unlocks the container. It adds only the newly granted copies of
    /// each card to the collection and to the returned list, then marks the pack slot as opened.
    /// </summary>
    IEnumerator UnlockBooster(string boosterId, int fullBoxIndex, int packOpened, Action<List<RawCardScript>> onOpened)
    {
        Debug.Log("Sending UnlockContainerItem " + boosterId);
        yield return new WaitForSeconds(0.5f);
        List<RawCardScript> cards = new List<RawCardScript>();
        PlayFab.PlayFabClientAPI.UnlockContainerItem(new PlayFab.ClientModels.UnlockContainerItemRequest()
        {
            CatalogVersion = GameStaticData.playFabCatalog,
            ContainerItemId = boosterId
        },
        resultUnlock => 
        {
            try
            {
                
                bool legendaryFound = false;
                for(int i = 0; i < resultUnlock.GrantedItems.Count; i++)
                {
                    Debug.Log(resultUnlock.GrantedItems[i].ItemId);
                    var card = cardCollection.GetCard(resultUnlock.GrantedItems[i].ItemId);
                    int ownedCopies = ownedCardsCollection.GetOwnedCopies(card);
                    // RemainingUses holds the total copies, so only the excess over copies owned
                    // before this loop is added. Example: RemainingUses 3 with 1 owned adds 2
                    // copies. A null RemainingUses makes the comparison false, so nothing is
                    // added.
                    for(int j = 0; j < resultUnlock.GrantedItems[i].RemainingUses - ownedCopies; j++)
                    {
                        ownedCardsCollection.AddCard(card, true);
                        cards.Add(card);
                    }
                    // Any card with rarity above 2 sets legendaryFound, which is then stored on
                    // the box.
                    if(card.cardRarity > 2)
                    {
                        legendaryFound = true;
                        Debug.LogWarning("legendaryFound !!");
                    }
                }
                // The box is updated only after every granted item has been processed.
                UpdatePackBoxData(fullBoxIndex, packOpened, legendaryFound);
                openedBoostersCount++;
                UploadOnlineQuestCountersData(false);
                onOpened(cards);
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message + " in UnlockContainerItem");
                // On an exception, the cards added before the failure are still returned.
                onOpened(cards);
            }
        },
        error =>
        {
            Debug.LogError(error.ErrorMessage);
            if(error.ErrorDetails != null)
                foreach(string key in error.ErrorDetails.Keys)
                    foreach(string errorString in error.ErrorDetails[key])
                        Debug.LogError(key + " - " + errorString);
            onOpened(cards);
        },
        null);
    }


    public void UpdatePackBoxData(int boxIndex, int packOpened, bool legendaryFound)
    {   
        // packOpened indexes emptySlots, so it must be within that array. legendaryFound is only
        // ever set here, never cleared.
        packBoxData[boxIndex].emptySlots[packOpened] = true;
        packBoxData[boxIndex].packsUnopened--;
        
        if(legendaryFound) packBoxData[boxIndex].legendaryFound = true;            
    }
    
    public int GetTotalUnopenedPacks()
    {
        int totalUnopened = 0;
        // A null list or null boxes count as zero packs.
        if(packBoxData == null) return 0;
        for(int i = 0; i < packBoxData.Count; i++)
        {
            if(packBoxData[i] != null)
                totalUnopened += packBoxData[i].packsUnopened;
        }
        return totalUnopened;
    }

    /// <summary>
    /// Applies the same filter as GetShownBoxesData. The counter starts at -1 so the first shown
    /// box maps to 0. Example: packsUnopened [0,0,4,1] with simpleBoxIndex 1 counts box 0 as 0 and
    /// box 2 as 1, returning 2.
    /// </summary>
    private int GetFullBoxIndex(int simpleBoxIndex)
    {
        int numOfActiveBoxes = -1;
        for(int i = 0; i < packBoxData.Count; i++)
        {
            if(packBoxData[i].packsUnopened > 0 || i == 0)
            {
                numOfActiveBoxes++;
                if(numOfActiveBoxes == simpleBoxIndex)
                {
                    return i;   
                }
            }
        }
        Debug.LogError("Can't convert simpleBoxIndex " + simpleBoxIndex + " to GetFullBoxIndex, with packBoxData.Count = " + packBoxData.Count);
        // Falls back to box 0 when no shown box matches.
        return 0;
    }
    

    //-----------------------------------------------------------------------------------------
    public void SaveMatchResult(MatchType matchType, float matchWon, string opponentId, BattleResult battleResult, VarsGlobal varsGlobal, Action<bool, PlayFab.PlayFabError, OnlineRankedMatchResult> callback)
    {   
        // The level is captured before any XP changes, so the skill notification can compare it
        // with the level reached afterwards.
        int initialLevel = globalVars.GetHeroLevel(currentHero.expPoints);

        Debug.Log("SaveMatchResult " + matchType);
        // XP is computed on the client and sent to the server. The XP the server returns is what
        // gets stored.
        int xpEarn = GetXPFromMatch(matchType, matchWon);
        switch(matchType)
        {
            case MatchType.Ranked:
            case MatchType.RankedBot:
            case MatchType.Tournament:
            case MatchType.TournamentBot:
                var matchOverFunction = new CustomExecuteCloudScriptRequest("onRankedMatchOver");
                // matchWon is a float and opponentHasWon is its complement; a win of 1 sends 0 for
                // the opponent.
                matchOverFunction.SetParams(new { matchWon = matchWon, opponentHasWon = 1 - matchWon, xpEarn = xpEarn, opponentId = opponentId, seasonNumber = onlinePlayerData.SeasonData.SeasonNumber });
                matchOverFunction.GeneratePlayStreamEvent = true;
                Debug.Log("Call onRankedMatchOver with params: matchWon " + matchWon + ", opponentHasWon " 
                + (1 - matchWon) + ", xpEarn " + xpEarn + ", opponentId " + opponentId);

                PlayFab.PlayFabClientAPI.ExecuteCloudScript(matchOverFunction,
                result => 
                {
                    SupportMethods.DisplayCloudScriptLogs(result);
                    if(result != null && result.Error != null) Debug.LogError("onRankedMatchOver error " + result.Error.Message + "\n" + result.Error.StackTrace);
                    // A JSON round trip converts FunctionResult into OnlineRankedMatchResult; a
                    // null result reports failure without changing local stats.
                    var matchResult = PlayFab.Json.JsonWrapper.DeserializeObject<OnlineRankedMatchResult>(PlayFab.Json.JsonWrapper.SerializeObject(result.FunctionResult));
                    if(matchResult == null)
                    {
                        callback(false, new PlayFab.PlayFabError() { Error = PlayFab.PlayFabErrorCode.Unknown, ErrorMessage = "No match result received from server" }, null);
                        return;
                    }
                    
                    currentHero.expPoints = matchResult.XP;
                    CheckAndAddSkillNotification(initialLevel);

                    // The rating is assigned before CheckAndAddRankNotification, which reads
                    // currentEloRating.
                    currentEloRating = matchResult.NewRating;
                    CheckAndAddRankNotification();
                    lastSeasonPlayed = matchResult.LastSeasonPlayed;
                    rankedMatchesPlayed ++;
                    // Only a value of exactly 1 counts as a win, and the gem reward is added only
                    // then.
                    if(matchWon == 1)
                    {   
                        rankedMatchesWon ++;
                        playerGems += matchResult.Reward;
                    }
                    UpdateRankedMatchGPGSAchievement(rankedMatchesPlayed, (matchWon == 1), rankedMatchesWon);

                    // Tournament matches report to the caller only after event progress is
                    // updated, passing on that step's outcome.
                    if(BattleManager.IsTournamentGame(matchType))    //Update tournament progress
                    {
                        UpdateEventProgress(matchType, matchWon, (sucess, error)=>
                        {
                            callback(sucess, error, matchResult);
                        });
                    }
                    else
                    {    
                        callback(true, null, matchResult);
                    }
                },
                error => 
                {
                    Debug.LogError("onRankedMatchOver failed: " + error.ErrorMessage);
                    callback(false, error, null);
                }, null);
                break;
            // Offline duels update only local counters, with no server call.
            case MatchType.DirectDuel: //offline
                casualMatchesPlayed ++;
                if(matchWon == 1) casualMatchesWon ++;
                callback(true, null, null);
                break;
            case MatchType.Practice:
            case MatchType.PracticeBot:
            case MatchType.PracticeOffline:
                practiceMatchesPlayed ++;
                if(matchWon == 1) practiceMatchesWon ++;
                callback(true, null, null);
                break;           
            case MatchType.EventAI:
            case MatchType.ClosedDeck:
            case MatchType.ClosedDeckBot:
            {   
                // The skill check runs inside the callback, after event progress has been
                // reported.
                UpdateEventProgress(matchType, matchWon, (sucess, error)=>
                {
                    CheckAndAddSkillNotification(initialLevel);
                    callback(sucess, error, null);
                });
            }
            break;
            case MatchType.Tutorial:
            {   
                if(matchWon >= 1)
                {   
                    tutorialStageIndex ++;
                    // The equality test marks the tutorial complete only at the step where the
                    // index reaches the stage count. The log on the next line prints the flag's
                    // value from before it is set.
                    if(tutorialStageIndex == tutorialStages.Count) //tutorial completed
                    {
                        Debug.LogWarning("Setting tutorialCompletedFlag to " + tutorialCompletedFlag);
                        tutorialCompletedFlag = true; 
                    }

                    UploadOnlineTipsStatus(false);
                }   
                callback(true, null, null);
            }
            break;
            default:
                Debug.Log("Not recording yet match results for playMode " + matchType);
                // Unhandled match types report failure with a null error.
                callback(false, null, null);
                break;
        }
        // SavePlayerData runs as soon as the switch finishes, so for server-recorded matches it
        // runs before the cloud script result is applied.
        SavePlayerData();
    }

    public void ResetTutorial()
    {   
        tutorialStageIndex = 0;
    }

    /// <summary>
    /// Looks for an unlock at exactly the new level in active abilities, then defense bonuses,
    /// traits and mercenary bonuses. A later match replaces an earlier one, but index is set only
    /// by active abilities. So when an ability and a trait both unlock, the trait is shown with the
    /// ability's index.
    /// </summary>
    private void CheckAndAddSkillNotification(int initialLevel)
    {
        var newLevel = globalVars.GetHeroLevel(currentHero.expPoints);
        Debug.Log("CheckAndAddSkillNotification with newLevel " + newLevel + ", and initialLevel " + initialLevel);
        if(initialLevel != newLevel)
        {   
            var cardScriptObj = (RawCardScript)null;
            var index = 0;
            for(int i = 0; i < currentHero.cardScript.activeAbilities.Count; i++)
            {
                if(newLevel == currentHero.cardScript.activeAbilities[i].minHeroLevel)
                {
                    cardScriptObj = currentHero.cardScript;
                    index = i;
                    break;
                }
            }            
            for(int i = 0; i < currentHero.cardScript.defenseBonus.Length; i++)
            {
                if(newLevel == currentHero.cardScript.defenseBonus[i].levelUnlock)
                {
                    cardScriptObj = currentHero.cardScript.defenseBonus[i];
                    break;
                }
            }
            for(int i = 0; i < currentHero.cardScript.heroTrait.Length; i++)
            {
                if(newLevel == currentHero.cardScript.heroTrait[i].levelUnlock)
                {
                    cardScriptObj = currentHero.cardScript.heroTrait[i];
                    break;
                }
            }
            for(int i = 0; i < currentHero.cardScript.mercenaryBonus.Length; i++)
            {
                if(newLevel == currentHero.cardScript.mercenaryBonus[i].levelUnlock)
                {
                    cardScriptObj = currentHero.cardScript.mercenaryBonus[i];
                    break;
                }
            }
            if(cardScriptObj != null)
            {
                AddIngameNotification(new IngameNotification(IngameNotification.EType.NewSkill, cardScriptObj, index));
            }
        }
    }

    /// <summary>
    /// Does nothing while the new rating is below the best so far. Otherwise it compares tiers and
    /// then stores the current rating as the new maxRating.
    /// </summary>
    private void CheckAndAddRankNotification()
    {
        Debug.Log("CheckAndAddRankNotification with currentEloRating " + currentEloRating + ", and maxRating " 
        + maxRating + ", new tier " + GetCurrentTier() + "; previous tier " + GetTierFromElo(maxRating));

        if(currentEloRating < maxRating)
        {
            Debug.Log("currentEloRating " + currentEloRating + " doesn't exceed previous maxRating " + maxRating); 
            return;
        }
        // GetTierFromElo(maxRating) still uses the previous best, since maxRating is updated only
        // at the end.
        if(GetCurrentTier() < GetTierFromElo(maxRating))    //First time reaching tier
        {
            AddIngameNotification(new IngameNotification(IngameNotification.EType.RankUp, GetCurrentTier(), 0));

            // At tier 4, players without an online account also get a localized request to
            // register.
            if(GetCurrentTier() == 4 && !hasOnlineAccount)
            {
                AddIngameNotification(new IngameNotification(IngameNotification.EType.PleaseRegisterMessage, 
                    I2.Loc.ScriptLocalization.Get("MainMenu/Register/PleaseRegister"), 0));
            }
        }
        maxRating = currentEloRating;
    }

    public void CancelMatch(string opponentID, bool matchStarted, string uiState)
    {
        Debug.Log("Cancelling match");
        var submitCancelMatchScriptRequest = new CustomExecuteCloudScriptRequest("onMatchCancelled");
        // The opponent id is passed as the raw parameter rather than wrapped in an anonymous
        // object as in the other calls.
        submitCancelMatchScriptRequest.SetParams(opponentID);
        
        // Analytics is sent before the cloud script call, whatever that call's outcome. The cloud
        // script call itself only logs its result.
        GameAnalytics.SendMatchCancelled(opponentID, matchStarted, uiState);
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(submitCancelMatchScriptRequest,
        (result) => 
        {
            SupportMethods.DisplayCloudScriptLogs(result);
            if(result != null && result.Error != null) Debug.LogError("onMatchCancelled error " + result.Error.Message + "\n" + result.Error.StackTrace);
        },
        (error) =>
        {
            Debug.LogError("Error on CancelMatch for " + _playerName + ": " + error.Error);
        }, null);
    }
    
    public void SetInitialArmy()
    {
        // The hero's army is stored locally and uploaded as its ToString text, with no callback.
        initialArmy = currentHero.cardScript.cardArmy;
        var dataToUpdate = new Dictionary<string, string>();
        dataToUpdate.Add("initialArmy", initialArmy.ToString());
        UpdateOnlineUserData(dataToUpdate, null);
    }
}
