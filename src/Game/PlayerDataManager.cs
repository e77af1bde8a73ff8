/*
 * Sends this player's game state to PlayFab and reads it back, mostly by naming a CloudScript
 * function in a CustomExecuteCloudScriptRequest and running it with
 * PlayFabClientAPI.ExecuteCloudScript. Each of those calls logs the script output through
 * SupportMethods.DisplayCloudScriptLogs and then reports through the caller's callback. The
 * closed-deck methods share currentClosedDeck: it holds three offered deck names after
 * GetClosedDecksToChooseFrom and one name after ChooseClosedDeck, and IsClosedDeckChosen and
 * GetPlayerClosedDeck read that state. The friend methods share the friends, friendsRequestsSent,
 * pendingFriendRequests and pendingFriendResponses collections, which GetFriends and
 * RefreshFriendRequests fill from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

public partial class PlayerDataManager : MonoBehaviour {
  /// <summary>
  /// Copies the ten quest counters into a QuestCountersDataA and stores them as one JSON string
  /// under the "QuestCounters" user data key. With deleteOldFields set, it also passes two lists of
  /// older per-counter key names to UpdateOnlineUserData.
  /// </summary>
  public void UploadOnlineQuestCountersData(bool deleteOldFields = false) {

    // Returns without uploading or logging when there is no session, so counters changed while
    // offline go up only on a later call.
    if (!IsLoggedIn) {
      return;
    }

    QuestCountersDataA questCountersData = new QuestCountersDataA();
    questCountersData.rankedMatchesPlayed = rankedMatchesPlayed;
    questCountersData.rankedMatchesWon = rankedMatchesWon;
    questCountersData.casualMatchesPlayed = casualMatchesPlayed;
    questCountersData.casualMatchesWon = casualMatchesWon;
    questCountersData.practiceMatchesPlayed = practiceMatchesPlayed;
    questCountersData.practiceMatchesWon = practiceMatchesWon;
    questCountersData.rankedMinionsPlayed = rankedMinionsPlayed;
    questCountersData.rankedSpellsPlayed = rankedSpellsPlayed;
    questCountersData.rankedMinionsKilled = rankedMinionsKilled;
    questCountersData.openedBoostersCount = openedBoostersCount;

    Dictionary<string, string> updateData = new Dictionary<string, string>();
    Dictionary<string, string> deleteData = new Dictionary<string, string>();
    string serializedData = JsonWrapper.SerializeObject(questCountersData);
    Debug.Log("Uploading questCountersData: " + serializedData);
    updateData.Add("QuestCounters", serializedData);
    if (!deleteOldFields) {
      //Previously this data was stored in the root UserData, so we need to delete older (deprecated) fields.
      UpdateOnlineUserData(updateData);
    } else {
      // These names match the fields copied into questCountersData above. They go out in the same
      // UpdateOnlineUserData call as the new "QuestCounters" value.
      List<string> oldDeprecatedFields = new List<string>();
      oldDeprecatedFields.Add("rankedMatchesPlayed");
      oldDeprecatedFields.Add("rankedMatchesWon");
      oldDeprecatedFields.Add("casualMatchesPlayed");
      oldDeprecatedFields.Add("casualMatchesWon");
      oldDeprecatedFields.Add("practiceMatchesPlayed");
      oldDeprecatedFields.Add("practiceMatchesWon");
      oldDeprecatedFields.Add("rankedMinionsPlayed");
      oldDeprecatedFields.Add("rankedSpellsPlayed");
      oldDeprecatedFields.Add("rankedMinionsKilled");
      oldDeprecatedFields.Add("openedBoostersCount");
      // These keys have no counterpart in QuestCountersDataA. They are sent in a second call whose
      // update dictionary, deleteData, stays empty.
      List<string> deprecatedFieldsNoLongerUsed = new List<string>();
      deprecatedFieldsNoLongerUsed.Add("practiceMinionsPlayed");
      deprecatedFieldsNoLongerUsed.Add("practiceSpellsPlayed");
      deprecatedFieldsNoLongerUsed.Add("practiceMinionsKilled");
      deprecatedFieldsNoLongerUsed.Add("casualMinionsPlayed");
      deprecatedFieldsNoLongerUsed.Add("casualSpellsPlayed");
      deprecatedFieldsNoLongerUsed.Add("casualMinionsKilled");
      UpdateOnlineUserData(updateData, oldDeprecatedFields);
      UpdateOnlineUserData(deleteData, deprecatedFieldsNoLongerUsed);
    }
  }

  /// <summary>
  /// Asks the "validateDeck" script to check a deck for a given PlayFab id, and passes the deck as
  /// a JSON string. The callback gets false when the script reports an error, and it gets the
  /// PlayFabError when the request itself fails.
  /// </summary>
  public void ValidatePlayerDeck(string playerPlayfabId, System.Object deck, Action<bool, PlayFabError> callback) {
    CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("validateDeck");
    request.SetParams(new { playerPlayfabId, deck = JsonWrapper.SerializeObject(deck) });
    PlayFabClientAPI.ExecuteCloudScript(request, validationResponse => {
      SupportMethods.DisplayCloudScriptLogs(validationResponse);
      if (validationResponse != null && validationResponse.Error != null) {
        Debug.LogError("validateDeck error " + validationResponse.Error.Message + "\n" + validationResponse.Error.StackTrace);
        callback(false, null);
        return;
      }
      // The script result is serialized back to JSON and parsed as a bool. A JSON true becomes
      // "true" and then true. Any result that is not a JSON boolean makes Boolean.Parse throw
      // inside this handler.
      callback(Boolean.Parse(JsonWrapper.SerializeObject(validationResponse.FunctionResult)), null);
    }, error => {
      Debug.LogError(error.ErrorMessage);
      callback(false, error);
    });
  }

  /// <summary>
  /// Sends the name of the offered deck at deckNumber to the "chooseClosedDeck" script. On success
  /// it keeps that single name as currentClosedDeck, which is the state IsClosedDeckChosen tests
  /// for.
  /// </summary>
  public void ChooseClosedDeck(int deckNumber, Action<bool, PlayFabError> callback) {
    if (!IsLoggedIn) {
      Debug.LogWarning("Trying to chooseClosedDeck but !IsLoggedIn");
      callback(false, null);
      return;
    }
    CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("chooseClosedDeck");
    List<string> chosenDeck = new List<string>();
    //Player might choose slot disabled for gold purchase
    string deckChoosenOnUnlockedSlot = GetClosedDecksToChooseFrom()[deckNumber].deckName;
    Debug.Log("Start ChooseClosedDeck for deckNumber " + deckNumber + ", deckId " + deckChoosenOnUnlockedSlot);
    chosenDeck.Add(deckChoosenOnUnlockedSlot);
    request.SetParams(new { deckIdChoosed = deckChoosenOnUnlockedSlot });
    PlayFabClientAPI.ExecuteCloudScript(request, result => {
      SupportMethods.DisplayCloudScriptLogs(result);
      if (result != null && result.Error != null) {
        Debug.LogError("chooseClosedDeck error " + result.Error.Message + "\n" + result.Error.StackTrace);
        callback(false, null);
        return;
      }
      Debug.Log("Finished ChooseClosedDeck " + chosenDeck[0]);
      // chosenDeck is the one-element list built before the request, so currentClosedDeck changes
      // only once the script succeeds.
      currentClosedDeck = chosenDeck;
      callback(true, null);
    }, error => {
      Debug.LogError(error.ErrorMessage);
      callback(false, error);
    });
  }

  /// <summary>
  /// True only for a list of exactly one non-empty name. A list of three offered names, a null list
  /// or an empty list all count as not chosen.
  /// </summary>
  public bool IsClosedDeckChosen() {
    return currentClosedDeck != null && currentClosedDeck.Count == 1 && !String.IsNullOrEmpty(currentClosedDeck[0]);
  }

  /// <summary>
  /// Pays gems through the "payRefreshClosedDecks" script for the currently selected event, and
  /// then draws a new trio that leaves out the decks offered before.
  /// </summary>
  public void RefreshClosedDecksToChooseFrom(Action<bool, PlayFabError> callback) {
    //Shouldn't happen, we are checking this before!
    if (GameStaticData.costOfRefreshClosedDecks > playerGems) {
      Debug.LogWarning("Trying to RefreshClosedDecksToChooseFrom, but only " + playerGems + " available");
      callback(false, null);
      return;
    }
    CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("payRefreshClosedDecks");
    request.SetParams(currentlySelectedEvent.eventMainData.UniqueId);
    PlayFabClientAPI.ExecuteCloudScript(request, response => {
      SupportMethods.DisplayCloudScriptLogs(response);
      // A script error is logged here but does not end the handler. The outcome is decided by
      // FunctionResult below.
      if (response != null && response.Error != null) {
        Debug.LogError("payRefreshClosedDecks error " + response.Error.Message + "\n" + response.Error.StackTrace);
      }

      if (response.FunctionResult != null) {
        var jsonResult = (JsonObject)response.FunctionResult;
        object payedAmountObj;
        jsonResult.TryGetValue("PayedAmount", out payedAmountObj);
        // The paid amount is converted through a JSON round trip into an int and then taken from
        // the local balance. Example: 50 gems with a PayedAmount of 10 leaves 40, and that 40 is
        // the balance reported to GameAnalytics.
        int payedAmount = JsonWrapper.DeserializeObject<int>(JsonWrapper.SerializeObject(payedAmountObj));
        _playerGems -= payedAmount;
        GameAnalytics.SendGemsPurchase(payedAmount, _playerGems, "RefreshClosedDecks");
        // The previous names are copied before currentClosedDeck is emptied. The empty list then
        // makes GetClosedDecksToChooseFrom draw again, and the copy tells it which decks to skip.
        List<string> decksToExclude = new List<string>(currentClosedDeck);
        currentClosedDeck = new List<string>();
        GetClosedDecksToChooseFrom(decksToExclude);
        callback(true, null);
        return;
      }
      Debug.LogError("Failed to payRefreshClosedDecks because response.Results = null");
      callback(false, null);
    }, error => {
      Debug.LogError(error.ErrorMessage);
      callback(false, error);
    });
  }

  /// <summary>
  /// Returns the offered closed decks. When currentClosedDeck holds exactly three names and all of
  /// them resolve, those decks come back in stored order with no upload. Otherwise a new trio is
  /// drawn, stored in currentClosedDeck and uploaded.
  /// </summary>
  public List<PrebuiltDeck> GetClosedDecksToChooseFrom(List<string> decksToExclude = null) {
    List<PrebuiltDeck> decks = new List<PrebuiltDeck>();
    bool mustCreateNewDecks = false;
    //We don't have the deck stored yet! We need to create 3 random decks, saving them for this player
    if (currentClosedDeck != null && currentClosedDeck.Count == 3) {
      for (int i = 0; i < currentClosedDeck.Count; i++) {
        PrebuiltDeck deck = GetClosedDeckById(currentClosedDeck[i]);
        if (deck != null) {
          decks.Add(deck);
        } else {
          mustCreateNewDecks = true;
        }
      }
    } else {
      mustCreateNewDecks = true;
    }

    if (mustCreateNewDecks) {
      // The three draws take a starter warlord deck, then an advanced deck from a different hero,
      // then a deck from nonWarlordDecks. Each draw skips the names in decksToExclude.
      currentClosedDeck = new List<string>();
      //First, we need a random starter deck from one of the available warlords.
      PrebuiltDeck warlordDeck = GetRandomDeck(closedDeckSettings.starterWarlordDecks, decksToExclude);
      currentClosedDeck.Add(warlordDeck.deckName);
      //Now we need to determine wich other decks we can get (all advanced decks except the one from the warlord we received)
      decks.Add(warlordDeck);
      //The idea is that a player can also get a random starter deck, it doesn't need to be from the recieved warlord
      List<PrebuiltDeck> nonWarlordDecks = closedDeckSettings.GetAdvancedDecksExcludingWarlord(warlordDeck.deckHero);


      PrebuiltDeck randomAdvancedDeck = GetRandomDeck(nonWarlordDecks, decksToExclude);
      currentClosedDeck.Add(randomAdvancedDeck.deckName);
      decks.Add(randomAdvancedDeck);
      PrebuiltDeck magicicianDeck = GetRandomDeck(closedDeckSettings.nonWarlordDecks, decksToExclude);
      currentClosedDeck.Add(magicicianDeck.deckName);
      decks.Add(magicicianDeck);
      Debug.Log("Created new random deck list: " + currentClosedDeck[0]
                + ", " + currentClosedDeck[1]
                + ", " + currentClosedDeck[2]);
      //Here we upload those recently chosen deck
      Dictionary<string, string> updateData = new Dictionary<string, string>();
      // The three names are stored as a JSON array under "currentClosedDeck" through
      // UpdateOnlineUserData, and they are kept locally in the same order as decks.
      updateData["currentClosedDeck"] = JsonWrapper.SerializeObject(currentClosedDeck);
      UpdateOnlineUserData(updateData);
    }
    return decks;
  }

  /// <summary>
  /// Filters out the excluded names and then picks one of the remaining decks uniformly. A null
  /// decksToExclude keeps every deck.
  /// </summary>
  private PrebuiltDeck GetRandomDeck(List<PrebuiltDeck> availableDecks, List<string> decksToExclude = null) {
    List<PrebuiltDeck> filteredAvailableDecks = new List<PrebuiltDeck>();
    for (int i = 0; i < availableDecks.Count; i++) {
      if (decksToExclude == null || !decksToExclude.Contains(availableDecks[i].deckName)) {
        filteredAvailableDecks.Add(availableDecks[i]);
      } else {
        Debug.Log("Excluding deck " + availableDecks[i].deckName);
      }
    }
    // The integer overload of UnityEngine.Random.Range excludes its maximum. Example: four decks
    // with one excluded leaves three, so the index is 0, 1 or 2. At least one deck must survive
    // the filter, or the indexing on the next line throws.
    int randomDeckIndex = UnityEngine.Random.Range(0, filteredAvailableDecks.Count);
    return filteredAvailableDecks[randomDeckIndex];
  }

  /// <summary>
  /// Resolves the single chosen name through GetClosedDeckById, and returns null with a warning
  /// when no deck has been chosen yet.
  /// </summary>
  public PrebuiltDeck GetPlayerClosedDeck() {
    if (IsClosedDeckChosen() == false) {
      Debug.LogWarning("undefined currentClosedDeck");
      return null;
    }
    return GetClosedDeckById(currentClosedDeck[0]);
  }

  /// <summary>
  /// Matches deckId against deckName in allClosedDecks. It returns the first match, or null when no
  /// deck has that name.
  /// </summary>
  public PrebuiltDeck GetClosedDeckById(string deckId) {
    PrebuiltDeck deckFound = allClosedDecks.availableDecks.Where(x => x.deckName == deckId).FirstOrDefault();
    return deckFound;
  }

  /// <summary>
  /// Indexes into GetClosedDecksToChooseFrom, so this call can also draw and upload a new trio.
  /// </summary>
  public PrebuiltDeck GetClosedDeckByIndex(int deckIndex) {
    Debug.Log("GetClosedDeckByIndex with index " + deckIndex);
    return GetClosedDecksToChooseFrom()[deckIndex];
  }

  /// <summary>
  /// Uploads a custom deck through the "updateDecks" script under the PlayFab character of the
  /// deck's hero. syncedToServer is set only after the script succeeds.
  /// </summary>
  public void UploadUnsyncedDeck(CardDeck deckData, Action<bool, PlayFabError> callback) {
    if (deckData.syncedToServer) {
      //This shouldn't happen. When we add a new deck, we call UpdateOnlineUserData passing a callback to set syncedToServer = true, but we also call UploadUnsyncedDeck after that, so it's retrying.
      Debug.LogWarning("Called UploadUnsyncedDeck but deck is synced");
      callback(true, null);
      return;
    }

    // Cards become a map from card id to copy count. Example: a library of ids A, A and B gives
    // {A: 2, B: 1}. The edit time is sent as DateTime ticks.
    var onlineDeck = new { Id = deckData.deckId, Name = deckData.deckName, Cards = new Dictionary<string, int>(), LastEditTicks = deckData.lastEditTime.Ticks };
    for (int i = 0; i < deckData.cardLibrary.Count; i++) {
      string id = deckData.cardLibrary[i].uniqueId;
      if (onlineDeck.Cards.ContainsKey(id)) {
        onlineDeck.Cards[id] = onlineDeck.Cards[id] + 1;
      } else {
        onlineDeck.Cards.Add(id, 1);
      }
    }
    CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("updateDecks");
    // The hero is matched by uniqueId against the owned heroes. The deck's hero must be in
    // ownedHeroCollection, or Find returns null and reading playFabCharacterId throws.
    string charId = ownedHeroCollection.Find(x => x.cardScript.uniqueId == deckData.deckHero.uniqueId).playFabCharacterId;
    Debug.Log("deckData.deckHero.uniqueId " + deckData.deckHero.uniqueId + "; name " + deckData.deckHero.cardName);
    for (int i = 0; i < ownedHeroCollection.Count; i++) {
      Debug.Log(i + ": name " + ownedHeroCollection[i].cardScript.cardName + "; uniqueId " + ownedHeroCollection[i].cardScript.uniqueId);
    }
    Debug.Log("charId " + charId);
    string deckDataAsString = JsonWrapper.SerializeObject(onlineDeck);
    request.SetParams(new {
      characterId = charId,
      deckJson = deckDataAsString,
      deckId = onlineDeck.Id
    });
    Debug.LogWarning("uploadDecksRequest CharacterId " + charId + ", deck.Id " + onlineDeck.Id);
    PlayFabClientAPI.ExecuteCloudScript(request, uploadResult => {
      SupportMethods.DisplayCloudScriptLogs(uploadResult);
      if (uploadResult != null && uploadResult.Error != null) {
        Debug.LogError("updateDecks error " + uploadResult.Error.Message + "\n" + uploadResult.Error.StackTrace);
        callback(false, null);
        return;
      }
      deckData.syncedToServer = true;
      callback(true, null);
    }, error => {
      Debug.LogError(error.ErrorMessage);
      callback(false, error);
    });
  }
  /// <summary>
  /// Sends a coupon code to the "redeemCoupon" script, turns the granted items into local prizes,
  /// and passes the granted cards to the callback. A script error, a null result or a missing
  /// "grantedItems" entry reports false with no analytics event.
  /// </summary>
  public void RedeemCoupon(string coupon, Action<bool, PlayFabError, List<OwnedCard>> callback)
  {
	CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("redeemCoupon");
    request.SetParams(coupon);
    PlayFabClientAPI.ExecuteCloudScript(request, response =>  {
      SupportMethods.DisplayCloudScriptLogs(response);
      if (response != null && response.Error != null) {
        Debug.LogError("redeemCoupon error " + response.Error.Message + "\n" + response.Error.StackTrace);
        callback(false, null, null);
        return;
      }
      if (response.FunctionResult == null) {
        Debug.LogError("redeemCoupon error, FunctionResult = null");
        callback (false, null, null);
        return;
      }
      JsonObject jsonResult = (JsonObject)response.FunctionResult;
      object grantedItemsObj;
      jsonResult.TryGetValue("grantedItems", out grantedItemsObj);
      if (grantedItemsObj == null) {
        Debug.LogError("Try RedeemCoupon " + coupon + " but grantedItems = null");
        callback(false, null, null);
        return;
      }
      GameAnalytics.SendRedeemCoupon(coupon, true);
      // The JSON round trip converts the loosely typed "grantedItems" value into CouponPrizeData
      // objects.
      List<CouponPrizeData> couponPrizes = JsonWrapper.DeserializeObject<List<CouponPrizeData>> (JsonWrapper.SerializeObject(grantedItemsObj));
      ProcessCouponPrizes (couponPrizes, callback);
    }, error =>{
      Debug.LogError(error.ErrorMessage);
      GameAnalytics.SendRedeemCoupon(coupon, false);
      callback(false, error, null);
    });
  }

  /// <summary>
  /// Handles each prize by ItemClass. "Booster" entries with booster data are granted locally,
  /// "Gems" entries are matched to a shop gems item by name, and any other class is treated as a
  /// card id. Unknown card ids are logged and skipped.
  /// </summary>
  private void ProcessCouponPrizes(List<CouponPrizeData> couponPrizes, Action<bool, PlayFabError, List<OwnedCard>> callback) {
    bool errorFound = false;
    List<OwnedCard> ownedCards = new List<OwnedCard>();
    for (int i = 0; i < couponPrizes.Count; i++) {
      Debug.Log("Processing couponPrizes " + i + ", class " + couponPrizes[i].ItemClass + ", type " + couponPrizes[i].ItemId
      + ", quantity " + couponPrizes[i].Quantity);
      if (couponPrizes[i].ItemClass == "Booster") {
        if (couponPrizes[i].OnlineBoosterData != null) {
          //It adds boosters locally, but do not upload right away. Instead, a LocalGameController is started in the client, which upload
          //those boosters at once to the server, avoinding concurrency issues.
          GrantBooster(couponPrizes[i].OnlineBoosterData);
        }
      } else if(couponPrizes[i].ItemClass == "Gems") {
        // The prize ItemId is compared with localItem.itemName, so a gems prize whose name is not
        // in the shop is dropped without setting errorFound.
        ShopItemInstance gemsItem = shopDatabase.gems.Find(x => x.localItem.itemName == couponPrizes[i].ItemId);
        Debug.Log("Searching gems item " + couponPrizes[i].ItemId);
        if (gemsItem != null) {
          Debug.Log("Found gemsItem");
          // errorFound is set only inside the GrantPrize callback. It changes the result below
          // only if that callback has run before the loop finishes.
          GrantPrize(gemsItem.localItem.itemData, (successGrantingGems, errorGrantingGems) => {
            if (!successGrantingGems) {
              errorFound = true;
              Debug.LogError("errorGrantingGems " + errorGrantingGems.Error);
            }
          });
        }
      } else {
        RawCardScript cardFound = cardCollection.GetCard(couponPrizes[i].ItemId);
        if (cardFound != null) {
          // AddCard is called once per prize entry, while the OwnedCard given to the caller
          // carries the prize's Quantity.
          ownedCardsCollection.AddCard(cardFound, true);
          RawCardScript card = fullCardCollection.Where(chosenCard => chosenCard.uniqueId == couponPrizes[i].ItemId).FirstOrDefault();
          if (card != null) {
            ownedCards.Add(new OwnedCard(card, couponPrizes[i].Quantity, true));
          }
        } else {
          //This would happen if user add a coupon with a card that doesn't exist
          Debug.LogWarning("Item received in coupon that can't be processed: class " + couponPrizes[i].ItemClass
          + ", type " + couponPrizes[i].ItemId + ", quantity " + couponPrizes[i].Quantity);
        }
      }
    }
    // The callback is invoked on the same call path as the loop, with the cards collected so far,
    // or with false and no list when errorFound was set.
    if (!errorFound) {
      callback (true, null, ownedCards);
    } else {
      callback (false, null, null);
    }
  }
  /// <summary>
  /// Deletes a custom deck through the "deleteDeck" script, and finds the hero's character by
  /// reference equality with deckHero. Any completed script call removes the deck from customDecks
  /// and reports true, even when it logged a script error. Only a failed request reports false.
  /// </summary>
  public void DeleteDeck(CardDeck deckData, Action<bool> callback) {
    CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("deleteDeck");
    request.SetParams(new { characterId = ownedHeroCollection.Find(x => x.cardScript == deckData.deckHero).playFabCharacterId, deckId = deckData.deckId });
    PlayFabClientAPI.ExecuteCloudScript(request, deleteResult => {
      SupportMethods.DisplayCloudScriptLogs(deleteResult);
      if (deleteResult != null && deleteResult.Error != null) {
        Debug.LogError("deleteDeck error " + deleteResult.Error.Message + "\n" + deleteResult.Error.StackTrace);
      }
      customDecks.Remove(deckData);
      callback(true);
    }, error => {
      Debug.LogError(error.ErrorMessage);
      callback(false);
    });
  }

  /// <summary>
  /// Passes the callback straight to shopDatabase.DownloadOnlineContent, which carries out the
  /// download.
  /// </summary>
  public void DownloadShop(Action<bool, System.Object> callback) {
    Debug.Log("**** Calling DownloadShop");
    shopDatabase.DownloadOnlineContent(callback);
  }

  /// <summary>
  /// Resolves a user by email when the text contains "@" and by username otherwise, then asks the
  /// "sendFriendRequest" script to send a request. The callback gets UsersAlreadyFriends for an
  /// existing friend. It gets Unknown for the player's own account, a name already in
  /// friendsRequestsSent, a script error or a false script result, and Success when the request is
  /// sent.
  /// </summary>
  public void SendFriendRequest(string user, Action<PlayFabErrorCode> callback) {
    bool isEmail = user.Contains("@");
    var request = new GetAccountInfoRequest();
    if (isEmail) {
      request.Email = user;
    } else {
      request.Username = user;
    }

    //Dirty, but allows us to avoid an useless request
    PlayFab.ClientModels.FriendInfo friendInfo = friends.Find(x => x.Username.ToLower() == user.ToLower());
    if (friendInfo != null) {
      callback(PlayFabErrorCode.UsersAlreadyFriends);
      return;
    }

    PlayFabClientAPI.GetAccountInfo(request, userInfoResponse => {
      //Can't point to self!
      if (userInfoResponse.AccountInfo.Username.ToLower() == playerName.ToLower()) {
        callback(PlayFabErrorCode.Unknown);
        return;
      }
      friendInfo = friends.Find(x => x.Username.ToLower() == userInfoResponse.AccountInfo.Username.ToLower());
      if (friendInfo != null) {
        callback(PlayFabErrorCode.UsersAlreadyFriends);
        return;
      }
      if (friendsRequestsSent.Contains(userInfoResponse.AccountInfo.Username)) {
        callback(PlayFabErrorCode.Unknown);
        return;
      }

      CustomExecuteCloudScriptRequest sendFriendRequest = new CustomExecuteCloudScriptRequest("sendFriendRequest");
      sendFriendRequest.SetParams(userInfoResponse.AccountInfo.PlayFabId);
      PlayFabClientAPI.ExecuteCloudScript(sendFriendRequest, sendFriendResponse => {
        SupportMethods.DisplayCloudScriptLogs(sendFriendResponse);
        if (sendFriendResponse != null && sendFriendResponse.Error != null) {
          Debug.LogError("sendFriendRequest error " + sendFriendResponse.Error.Message + "\n" + sendFriendResponse.Error.StackTrace);
          callback(PlayFabErrorCode.Unknown);
          return;
        }
        // The script returns a JSON boolean, parsed the same way as in ValidatePlayerDeck. Only a
        // true result adds the target's PlayFabId to friendsRequestsSent.
        bool requestFailed = !Boolean.Parse(JsonWrapper.SerializeObject(sendFriendResponse.FunctionResult));
        if (!requestFailed) {
          friendsRequestsSent.Add(userInfoResponse.AccountInfo.PlayFabId);
        }
        callback(requestFailed ? PlayFabErrorCode.Unknown : PlayFabErrorCode.Success);
      }, sendFriendError => {
        Debug.LogError(sendFriendError.ErrorMessage);
        callback(sendFriendError.Error);
      });


    }, userInfoError => {
      Debug.LogError(userInfoError.ErrorMessage);
      callback(userInfoError.Error);
    }, null);
  }

  /// <summary>
  /// Accepting first adds the friend with AddFriend and then clears the request through
  /// OnFriendRequestAccepted. Declining goes straight to OnFriendRequestAccepted with accept set to
  /// false.
  /// </summary>
  public void AcceptFriendRequest(string friendPlayFabId, bool accept, Action<PlayFabErrorCode> callback) {
    if (accept) {
      var request = new AddFriendRequest { FriendPlayFabId = friendPlayFabId };
      PlayFabClientAPI.AddFriend(request, friendResponse => {
        // A response whose Created flag is false is reported as Unknown, and the request is left
        // pending.
        if (friendResponse.Created) {
          OnFriendRequestAccepted(friendPlayFabId, accept, callback);
        } else {
          callback(PlayFabErrorCode.Unknown);
        }
      }, friendError => {
        if (friendError.Error == PlayFabErrorCode.UsersAlreadyFriends) {
          //As per playfab documentation, AddOrUpdateFriend is broken and might return errors
          OnFriendRequestAccepted(friendPlayFabId, accept, callback);
        } else {
          callback(friendError.Error);
        }
      });
    } else {
      OnFriendRequestAccepted(friendPlayFabId, accept, callback);
    }
  }

  /// <summary>
  /// Tells the "updateFriendRequest" script the decision, then removes every copy of the id from
  /// pendingFriendRequests and drops its cached account info. Success is reported whenever the
  /// script call completes, even when it logged a script error.
  /// </summary>
  private void OnFriendRequestAccepted(string friendPlayFabId, bool accept, Action<PlayFabErrorCode> callback) {
    //Now delete the request
    CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("updateFriendRequest");
    request.SetParams(new { friendId = friendPlayFabId, accept = accept });
    PlayFabClientAPI.ExecuteCloudScript(request, result => {
      SupportMethods.DisplayCloudScriptLogs(result);
      if (result != null && result.Error != null) {
        Debug.LogError("updateFriendRequest error " + result.Error.Message + "\n" + result.Error.StackTrace);
      }
      pendingFriendRequests.RemoveAll(x => x == friendPlayFabId);
      if (pendingFriendRequestsUserInfos.ContainsKey(friendPlayFabId)) {
        pendingFriendRequestsUserInfos.Remove(friendPlayFabId);
      }
      callback(PlayFabErrorCode.Success);
    }, error => {
      callback(error.Error);
    });
  }

  /// <summary>
  /// Handles only the first queued response per call. OnFriendAdded removes that id once its script
  /// call completes, so a later call moves on to the next entry. The id in the callbacks is read
  /// from the list when they run. Errors other than UsersAlreadyFriends leave the entry queued.
  /// </summary>
  public void UpdateFriendsResponses() {
    if (pendingFriendResponses.Count > 0) {
      var request = new AddFriendRequest { FriendPlayFabId = pendingFriendResponses[0] };
      PlayFabClientAPI.AddFriend(request, friendResponse => {
        OnFriendAdded(pendingFriendResponses[0]);
      }, friendError => {
        if (friendError.Error == PlayFabErrorCode.UsersAlreadyFriends) {
          //As per playfab documentation, AddOrUpdateFriend is broken and might return errors
          OnFriendAdded(pendingFriendResponses[0]);
        }
      });
    }
  }

  /// <summary>
  /// Runs the "onFriendAdded" script and then removes the id from both the queued responses and the
  /// sent requests. No error callback is passed, so a failed request leaves both lists unchanged.
  /// </summary>
  void OnFriendAdded(string friendPlayFabId) {
    CustomExecuteCloudScriptRequest request = new CustomExecuteCloudScriptRequest("onFriendAdded");
    request.SetParams(friendPlayFabId);
    PlayFabClientAPI.ExecuteCloudScript(request, result => {
      SupportMethods.DisplayCloudScriptLogs(result);
      if (result != null && result.Error != null) {
        Debug.LogError("onFriendAdded error " + result.Error.Message + "\n" + result.Error.StackTrace);
      }
      pendingFriendResponses.Remove(friendPlayFabId);
      friendsRequestsSent.Remove(friendPlayFabId);
    }, null);
  }

  /// <summary>
  /// Replaces the cached friends list that SendFriendRequest checks against. On error the callback
  /// gets null and the cache is left as it was.
  /// </summary>
  public void GetFriends(Action<List<PlayFab.ClientModels.FriendInfo>> callback) {
    var request = new GetFriendsListRequest();
    PlayFabClientAPI.GetFriendsList(request, result => {
      friends = result.Friends;
      callback(friends);
    }, error => {
      callback(null);
    });
  }

  /// <summary>
  /// Asks GetUserInfos only for pending ids that are not cached yet, then passes the whole cache,
  /// old and new entries together, to the callback.
  /// </summary>
  public void GetPendingFriendRequestsUserInfo(Action<Dictionary<string, UserAccountInfo>> callback) {
    List<string> pendingUserInfos = pendingFriendRequests.FindAll(x => pendingFriendRequestsUserInfos.ContainsKey(x) == false);
    GetUserInfos(pendingUserInfos, () => {
      callback(pendingFriendRequestsUserInfos);
    });
  }

  /// <summary>
  /// Reloads both pending friend lists from user data. A key that is absent leaves the matching
  /// list unchanged. OnComplete runs after both success and error, so callers cannot tell the two
  /// apart.
  /// </summary>
  public void RefreshFriendRequests(Action OnComplete) {
    var request = new GetUserDataRequest();
    request.Keys = new List<string> { "pendingFriendsRequest", "pendingFriendsResponse" };
    PlayFabClientAPI.GetUserData(request, result => {
      if (result.Data.ContainsKey("pendingFriendsRequest")) {
        pendingFriendRequests = JsonWrapper.DeserializeObject<List<string>>(result.Data["pendingFriendsRequest"].Value);
      }
      if (result.Data.ContainsKey("pendingFriendsResponse")) {
        pendingFriendResponses = JsonWrapper.DeserializeObject<List<string>>(result.Data["pendingFriendsResponse"].Value);
      }
      OnComplete();
    }, error => {
      OnComplete();
    });
  }
}
