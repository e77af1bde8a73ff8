/*
 * Keeps the player's PlayFab account and in-memory state in step, covering Google Play Games
 * linking and achievements, granting warlords, restoring pending in-app purchases, rebuilding
 * owned cards, boosters and mines from the inventory, and pushing user data. Most server calls are
 * asynchronous and report through callbacks. Multi-step flows chain each next call inside the
 * previous success callback and report the first failure, so steps always run in order. Results
 * are written into shared fields such as ownedHeroCollection, ownedCardsCollection, customDecks,
 * currentHero and the cached fullUserInfo, which later calls read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using I2.Loc;
using UnityEngine.SocialPlatforms;

public partial class PlayerDataManager : MonoBehaviour
{
	/// <summary>
	/// Uses the Social.localUser id as a PlayFab custom id, so Social must already be authenticated
	/// before this runs.
	/// </summary>
	private void LinkGPGS(System.Action<bool, string> callback)
	{
		// If the user accepts to login with GooglePlayGames, link the account with playfab and sync the achievements

		Debug.Log("Linking GPGS id " + Social.localUser.id);

		var linkRequest = new PlayFab.ClientModels.LinkCustomIDRequest
		{
			CustomId = Social.localUser.id
		};

		PlayFabClientAPI.LinkCustomID(linkRequest,
			(linkResult) =>
			{
				Debug.Log("LinkCustomID successful. Syncing achievements now");

				// Update playername, pull last achievements status
				SyncAllGPGSAchievements();

				// Set only after linking succeeds, so gpgsId is never left holding an id PlayFab
				// refused.
				GameStaticData.gpgsId = Social.localUser.id;

				// The Google Play user name is adopted only when no online name exists yet, so a
				// name chosen earlier is kept.
				if(string.IsNullOrEmpty(GameStaticData.playerNameOnline))
				{
					Debug.Log("Changing player name from " + playerName + " to "+ Social.localUser.userName);
					_playerName = Social.localUser.userName;
				}

				// Clearing this flag records that the player is signed in again;
				// UploadOnlineTipsStatus sends it to the server.
				signedOutOfGooglePlayFlag = false;
				callback(true, string.Empty);
			},
			errorLinkAccount =>
			{
				Debug.LogError("LinkCustomID error " + errorLinkAccount.ErrorMessage + ". " + errorLinkAccount.Error);
				if (errorLinkAccount != null && errorLinkAccount.ErrorDetails != null)
				{
					foreach (var pair in errorLinkAccount.ErrorDetails)
					{
						foreach (var msg in pair.Value)
							Debug.Log(msg);
					}
				}

				// On any link failure the Google session is ended, and the caller always gets the
				// localized LinkedIdentifierAlreadyClaimed message, whatever error code PlayFab
				// returned.
				SignOutGPGS();
                callback(false, GameStaticData.GetLocalizedPlayfabError(PlayFabErrorCode.LinkedIdentifierAlreadyClaimed));
			}, null);
	}

    public void SignOutGPGS()
    {
        // Called when the user signs out from the game
        Debug.Log("SignOutGPGS");
        googlePlayManager.SignOutGPGS();
    }

	/// <summary>
	/// Each of the three achievement ranks gets one step while its count is still at or below that
	/// rank's target. With targets of 10, 50 and 100, a 20th match advances only ranks 1 and 2.
	/// </summary>
	private void UpdateRankedMatchGPGSAchievement(int matchesPlayed, bool matchWon, int matchesWon)
	{
		if (Social.localUser == null || !Social.localUser.authenticated)
			return;

		Debug.Log("GrantRankedMatchAchievement, matchesPlayed " + matchesPlayed + ", matchWon " + matchWon + " matchesWon " + matchesWon);
		 
		for (int i = 0; i < 3; i++)
		{
			var target = Achievements.GetAchievementTarget(AvailableAchievements.PlayRank, i);
			if (matchesPlayed <= target)
				googlePlayManager.ReportGPGSIncrementAchievement(Achievements.GetGlobalAchievementId(AvailableAchievements.PlayRank, i), 1);
		}

		// Win achievements advance only when this match was won, and they are checked against
		// matchesWon rather than matchesPlayed.
		if (!matchWon)
			return;

		for (int i = 0; i < 3; i++)
		{
			var target = Achievements.GetAchievementTarget(AvailableAchievements.WinRank, i);
			if (matchesWon <= target)
				googlePlayManager.ReportGPGSIncrementAchievement(Achievements.GetGlobalAchievementId(AvailableAchievements.WinRank, i), 1);
		}
	}

	/// <summary>
	/// Follows the same per-rank rule as ranked matches: every rank whose target is at least
	/// arenaRuns gets one step.
	/// </summary>
	private void UpdateArenaRunsGPGSAchievement(int arenaRuns)
	{
		if (Social.localUser == null || !Social.localUser.authenticated)
			return;

		Debug.Log("GrantArenaRunsAchievement, arenaRuns " + arenaRuns);

		for (int i = 0; i < 3; i++)
		{
			var target = Achievements.GetAchievementTarget(AvailableAchievements.ArenaRuns, i);
			if (arenaRuns <= target)
				googlePlayManager.ReportGPGSIncrementAchievement(Achievements.GetGlobalAchievementId(AvailableAchievements.ArenaRuns, i), 1);
		}
	}

	private void GrantCompleteGPGSAchievement(AchievementProgress achievementGranted)
	{
		if (Social.localUser == null || !Social.localUser.authenticated)
			return;

		Debug.Log("GrantCompleteGPGSAchievement, achievementGranted " + achievementGranted.achievement + ", rank " + achievementGranted.currentRank);

		// The rank reached is passed as the rank index, so the achievement id matches that
		// specific rank.
		googlePlayManager.ReportGPGSAchievementComplete(Achievements.GetGlobalAchievementId(achievementGranted.achievement, achievementGranted.currentRank));
	}
	
	/// <summary>
	/// Replays local achievement state to Google Play Games, for example right after linking. Ranks
	/// already earned are reported complete, and stepped achievements push their current progress
	/// to every rank not yet earned.
	/// </summary>
	private void SyncAllGPGSAchievements()
	{
		if (Social.localUser == null || !Social.localUser.authenticated)
			return;

		Debug.LogWarning("SyncAllGPGSAchievements");

		var fullAchievementsList = Achievements.GetAchievementProgressList(this);

		foreach (var achievement in fullAchievementsList)
		{
			if (achievement.currentRank > 0)
			{
				// Ranks below currentRank are finished. With currentRank 2, ranks 0 and 1 are
				// reported complete.
				for (int rank = 0; rank < achievement.currentRank; rank++)
				{
					googlePlayManager.ReportGPGSAchievementComplete(Achievements.GetGlobalAchievementId(achievement.achievement, rank));
				}
			}

			Debug.Log("Report progress on stepped achievements");
			if (Achievements.IsSteppedGPGSAchievement(achievement.achievement) && achievement.currentProgress > 0)
			{
				// Progress applies to each unfinished rank. With currentRank 1 and progress 7,
				// ranks 1 and 2 each get an increment of 7.
				for (int rank = achievement.currentRank; rank < 3; rank++)
				{
					googlePlayManager.ReportGPGSIncrementAchievement(Achievements.GetGlobalAchievementId(achievement.achievement, rank), achievement.currentProgress);
				}
			}
		}
	}
	
	public bool IsRegisteredWithGoogle()
	{
		// Requires a non-empty Google id in the cached account info; a missing object at any level
		// gives false instead of throwing.
		return fullUserInfo != null
				&& userInfo.AccountInfo != null
				&& userInfo.AccountInfo.GoogleInfo != null
				&& !string.IsNullOrEmpty(userInfo.AccountInfo.GoogleInfo.GoogleId);
	}

	public bool IsRegisteredWithPassword()
	{
		return !string.IsNullOrEmpty(GameStaticData.loginPassword);
	}
	
	/// <summary>
	/// Runs four steps in order: the server grants the starter cards for the warlord's prebuilt
	/// deck, the server creates the warlord character, a default deck is built and uploaded, and
	/// then hero skills are uploaded. The callback receives the first error, or the
	/// UploadHeroSkills result.
	/// </summary>
	public void GrantWarlord(RawCardScript warlord, bool firstHero, System.Action<bool, PlayFabError> callback)
	{
		// The prebuilt deck is matched to the warlord by reference, and its name tells the server
		// which starter cards to grant.
		var prebuiltDeck = prebuiltDeckCollection.deckCollection.Find(x => x.deckHero == warlord);
		var deckName = prebuiltDeck.deckName;
		Debug.Log("%%% Calling grantBasicHeroCards with deckName " + deckName);

		var request = new CustomExecuteCloudScriptRequest("grantBasicHeroCards");
		request.SetParams(new { deckName });
		PlayFabClientAPI.ExecuteCloudScript(request,
		(result) =>
		{
			SupportMethods.DisplayCloudScriptLogs(result);
			if (result != null && result.Error != null)
			{
				Debug.LogError("grantBasicHeroCards error " + result.Error.Message + "\n" + result.Error.StackTrace);
			}

			Debug.Log("@@ grantBasicHeroCards ExecutionTimeSeconds " + result.ExecutionTimeSeconds);
			// A missing function result counts as failure with a localized message, because the
			// card grant list is needed for the later steps.
			if (result.FunctionResult == null)
			{
				callback(false, new PlayFabError { Error = PlayFabErrorCode.Unknown, ErrorMessage = ScriptLocalization.Get("MenuLogin/Error/InitializeHero") });
				return;
			}
			// FunctionResult comes back as an untyped object. Serializing it and reading it back
			// gives a card id to count map.
			var serializedStarterCards = JsonWrapper.SerializeObject(result.FunctionResult);
			var starterCards = JsonWrapper.DeserializeObject<Dictionary<string, int>>(serializedStarterCards);

			// Starter cards enter the local collection before the warlord is granted, so they are
			// owned even if a later step fails.
			ProcessNewWarlordDeck(starterCards);

			GrantOnlineWarlord(warlord, firstHero, (successGrantWarlord, errorGrantWarlord) =>
			{
				if (successGrantWarlord)
				{
					CreateWarlordDefaultDeck(warlord, firstHero, (successCreateDeck, errorCreateDeck) =>
					{
						if (successCreateDeck)
						{
							UploadHeroSkills(callback);
						}
						else
						{
							callback(false, errorCreateDeck);
						}
					});
				}
				else
				{
					callback(false, errorGrantWarlord);
				}
			});
		},
		(errorHero) =>
		{
			callback(false, errorHero);
		});
	}
	
	private void GrantOnlineWarlord(RawCardScript warlord, bool firstHero, System.Action<bool, PlayFabError> callback)
	{
		Debug.Log("GrantOnlineWarlord " + warlord.cardName + ", firstHero " + firstHero);

		var request = new CustomExecuteCloudScriptRequest("grantNewWarlord");
		// The race is sent as its enum name string, along with the card name, unique id and
		// first-hero flag.
		request.SetParams(new { warlord.cardName, warlord.uniqueId, firstHero, cardRace = warlord.cardRace.ToString() });
		PlayFabClientAPI.ExecuteCloudScript(request,
		(result) =>
		{
			SupportMethods.DisplayCloudScriptLogs(result);
			if (result != null && result.Error != null)
			{
				Debug.LogError("grantNewWarlord error " + result.Error.Message + "\n" + result.Error.StackTrace);
			}

			Debug.Log("@@ grantNewWarlord ExecutionTimeSeconds " + result.ExecutionTimeSeconds);
			if (result.FunctionResult == null)
			{
				callback(false, new PlayFabError { Error = PlayFabErrorCode.Unknown, ErrorMessage = ScriptLocalization.Get("MenuLogin/Error/InitializeHero") });
				return;
			}

			// The script returns the id of the new PlayFab character, and that id is stored on the
			// OwnedHero for later calls such as UploadHeroSkills.
			var newWarlordPlayFabId = (string)result.FunctionResult;
			ProcessNewWarlordGained(warlord, firstHero, newWarlordPlayFabId);
			callback(true, null);
		},
		(errorHero) =>
		{
			callback(false, errorHero);
		});
	}

	private void CreateWarlordDefaultDeck(RawCardScript warlord, bool firstHero, System.Action<bool, PlayFabError> callback)
	{
		Debug.Log("CreateWarlordDefaultDeck. warlord == null? " + (warlord == null));
		Debug.Log("warlord.uniqueId " + warlord.uniqueId);
		Debug.Log("prebuiltDeckCollection.deckCollection.Count " + prebuiltDeckCollection.deckCollection.Count);

		// Here the prebuilt deck is matched by uniqueId, skipping decks without a hero.
		var warlordPrebuiltDeck = prebuiltDeckCollection.deckCollection.Where(x => x.deckHero != null && x.deckHero.uniqueId == warlord.uniqueId).FirstOrDefault();
		var defaultDeck = new CardDeck(warlordPrebuiltDeck);
		// The deck is marked unsynced and then completed before being added, so the uploaded
		// version already holds the finished card list.
		defaultDeck.syncedToServer = false;
		this.CompleteUnfinishedDeck(ref defaultDeck);
		customDecks.Add(defaultDeck);
		// Only a first hero's deck becomes the active deck; decks for later heroes are just added
		// to customDecks.
		if (firstHero) currentPlayerDeck = defaultDeck;

		Debug.Log("Upload defaultDeck, warlord " + defaultDeck.deckHero.cardName + "; owned heroes " + ownedHeroCollection.Count);
		UploadUnsyncedDeck(defaultDeck, callback);
	}
	
	/// <summary>
	/// Adds the granted warlord to ownedHeroCollection unless one with the same uniqueId is already
	/// there. A first warlord replaces the whole list, sets initialArmy and becomes currentHero.
	/// </summary>
	private void ProcessNewWarlordGained(RawCardScript warlord, bool firstWarlord, string charPlayfabId)
	{
		Debug.Log("ProcessNewWarlordGained " + warlord.cardName + ", firstWarlord " + firstWarlord);
		
		var hasWarlord = false;

		if (firstWarlord)
		{
			// Cleans up the hero list, in case there's a loose warlord there
			ownedHeroCollection.Clear();
			initialArmy = warlord.cardArmy;
		}
		else if (ownedHeroCollection.Count > 0)
		{
			// The loop does not stop at the first match. It only sets hasWarlord, which blocks a
			// second copy from being added.
			for (int i = 0; i < ownedHeroCollection.Count; i++)
			{
				if (ownedHeroCollection[i].cardScript.uniqueId == warlord.uniqueId)
				{
					Debug.LogWarning("Trying to add warlord already in ownedCollection " + ownedHeroCollection[i].cardScript.cardArmy);
					hasWarlord = true;
				}
			}
		}

		if (!hasWarlord)
		{
			var onlineHero = new OwnedHero(warlord);
			ownedHeroCollection.Add(onlineHero);
			onlineHero.playFabCharacterId = charPlayfabId;

			Debug.LogWarning("Added " + warlord.cardName + " to ownedHeroCollection with charPlayfabId " + charPlayfabId);

			if (firstWarlord)
				currentHero = onlineHero;
		}
	}

	/// <summary>
	/// Each key is a card id and its value is how many copies to add. For example, {"a":2} adds two
	/// copies of card a, none flagged as new, and the collection is refreshed once at the end.
	/// </summary>
	private void ProcessNewWarlordDeck(Dictionary<string, int> cards)
	{
		Debug.Log("$$$ ProcessNewWarlordDeck");
		foreach(var card in cards.Keys)
		{
			var cardScript = cardCollection.GetCard(card);
			for (int i = 0; i < cards[card]; i++)
			{
				ownedCardsCollection.AddCard(cardScript, false);
			}
		}

		UpdateCardCollection();
	}

	/// <summary>
	/// Offline path with no server calls. The warlord is looked up by reference in the hero
	/// library, made current and saved through SavePlayerData.
	/// </summary>
	public void GrantOfflineWarlord(RawCardScript chosenWarlord)
	{
		var playerHero = new OwnedHero(heroCollection.cardLibrary.Where(x => x == chosenWarlord).FirstOrDefault());
		ownedHeroCollection.Add(playerHero);

		currentHero = playerHero;
		Debug.Log("Granted offline warlord " + playerHero.cardScript.cardName);

		SavePlayerData();
	}

	/// <summary>
	/// Handles one pending purchase per call, namely the first for the running platform, and calls
	/// itself again while entries remain. The saved state picks the step to resume from: Started or
	/// Purchased go to ProcessPurchase, ReceiptValidated to ConsumePurchase and Consumed to
	/// FinalizePurchase.
	/// </summary>
	private void RestorePurchases(System.Action<bool, PlayFabError, bool> callback)
	{
		Debug.Log("Starting RestorePurchases");

		for (int i = 0; i < pendingInAppPurchases.Count; i++)
		{
			Debug.Log(i + ") platform:" + pendingInAppPurchases[i].platform + ", productId: " + pendingInAppPurchases[i].productId + ", purchaseState: " + pendingInAppPurchases[i].purchaseState);
		}

		Debug.Log("Filtering RestorePurchases for " + Application.platform);
		// Entries are matched by the platform's enum name. Once only other platforms' entries
		// remain, Find returns null and the method ends with success.
		var inAppData = pendingInAppPurchases.Find(x => x.platform == Application.platform.ToString());

		// An entry whose product id is not in the shop database is treated the same as having
		// nothing to restore.
		if (inAppData != null && shopDatabase.allItems.ContainsKey(inAppData.productId))
		{
			var item = shopDatabase.allItems[inAppData.productId];
			
			var inAppProductId = inAppPurchase.GetPurchases().Find(x => x == item.inAppItem.Sku);
			Debug.Log("Previous inAppProductId: " + inAppProductId);
			// Whatever the store lookup returned, the shop item's Sku is the id used from here on.
			inAppProductId = item.inAppItem.Sku;
			Debug.Log("Final inAppProductId: " + inAppProductId);

			switch ((InAppPurchaseData.PurchaseState)inAppData.purchaseState)
			{
				case InAppPurchaseData.PurchaseState.Started:
				case InAppPurchaseData.PurchaseState.Purchased:
					if(!string.IsNullOrEmpty(inAppProductId))
					{
						ProcessPurchase(item, inAppData, (result, shopItem, error, inAppDataObject) =>
						{
							if(result)
							{
								// The entry is removed before recursing. Without this the same
								// purchase would be found again and retried without end.
								pendingInAppPurchases.Remove(inAppData);
								if (pendingInAppPurchases.Count > 0)
								{
									RestorePurchases(callback);
								}
								else
								{
									callback(true, null, true);
								}
							}
							else
							{
								// A failed step is logged and dropped, not kept for later, and the
								// overall result stays true.
								Debug.LogError("Fail to restore purchase " + inAppData.productId + " Step " + inAppData.purchaseState);

								pendingInAppPurchases.Remove(inAppData);
								if (pendingInAppPurchases.Count > 0)
								{
									RestorePurchases(callback);
								}
								else
								{
									callback(true, null, true);
								}
							}
						});
					}
					else
					{
						// Only a missing product id ends the restore with a failure, and that
						// leaves the remaining entries in the list.
						callback(false, new PlayFabError { Error = PlayFabErrorCode.Unknown }, true);
					}
					break;
				case InAppPurchaseData.PurchaseState.ReceiptValidated:
					ConsumePurchase(inAppData, item, (result, shopItem, error, inAppDataObject) =>
					{
						if(result)
						{
							pendingInAppPurchases.Remove(inAppData);

							if (pendingInAppPurchases.Count > 0)
							{
								RestorePurchases(callback);
							}
							else
							{
								callback(true, null, true);
							}
						}
						else
						{
							Debug.LogError("Fail to retore purchase " + inAppData.productId + " Step " + inAppData.purchaseState);
							pendingInAppPurchases.Remove(inAppData);
							if (pendingInAppPurchases.Count > 0)
							{
								RestorePurchases(callback);
							}
							else
							{
								callback(true, null, true);
							}
						}
					});
					break;
				case InAppPurchaseData.PurchaseState.Consumed:
					FinalizePurchase(inAppData, item, (result, shopItem, error, inAppDataObject) =>
					{
						if(result)
						{
							pendingInAppPurchases.Remove(inAppData);
							if(pendingInAppPurchases.Count > 0)
							{
								RestorePurchases(callback);
							}
							else
							{
								callback(true, null, true);
							}
						}
						else
						{
							Debug.LogError("Fail to retore purchase " + inAppData.productId + " Step " + inAppData.purchaseState);
							pendingInAppPurchases.Remove(inAppData);
							if (pendingInAppPurchases.Count > 0)
							{
								RestorePurchases(callback);
							}
							else
							{
								callback(true, null, true);
							}
						}
					});
					break;
			}
		}
		else
		{
			callback(true, null, true);
		}
	}

	/// <summary>
	/// Builds one zero-count OwnedCard for each album card, skipping notInAlbum cards, so inventory
	/// items are added onto a complete starting list.
	/// </summary>
	List<OwnedCard> GetEmptyOwnedCardsList()
	{
		var ownedCardsList = new List<OwnedCard>();

		// Adds cards into the collections
		for (int i = 0; i < fullCardCollection.Count; i++)
		{
			// If notInAlbum == true, don't save it in the collection
			if (fullCardCollection[i].notInAlbum)
				continue;

			var ownedCard = new OwnedCard(fullCardCollection[i], 0, false);
			ownedCardsList.Add(ownedCard);
		}
		return ownedCardsList;
	}

	void DeserializeInventory(List<PlayFab.ClientModels.ItemInstance> inventory)
	{
		// The previous collection is kept only to carry each card's isNewCard flag over into the
		// rebuilt collection.
		var origOwnedCards = ownedCardsCollection ?? new FullOwnedCardCollection(GetEmptyOwnedCardsList());
		ownedCardsCollection = new FullOwnedCardCollection(GetEmptyOwnedCardsList());

		PlayFab.ClientModels.ItemInstance onlineItem = null;

		for (int i = 0; i < inventory.Count; i++)
		{
			if (inventory[i] == null)
			{
				Debug.Log("Missing inventory item in pos: " + i);
				continue;
			}

			onlineItem = inventory[i];

			if (onlineItem.ItemClass == "Card")
			{
				var card = cardCollection.GetCard(onlineItem.ItemId);
				if (card != null)
				{
					var origOwnedCard = origOwnedCards.ownedCards.Find(x => x.cardScript.uniqueId == card.uniqueId);
					// A card item's RemainingUses is its copy count, so an item with 3 uses adds
					// three copies.
					for (int j = 0; j < onlineItem.RemainingUses; j++)
					{
						ownedCardsCollection.AddCard(card, origOwnedCard != null && origOwnedCard.isNewCard);
					}
				}
				else
				{
					card = heroCollection.GetCard(onlineItem.ItemId);
				}
			}
			else if (onlineItem.ItemClass == "Booster")
			{
				// Booster ids are read as underscore-separated parts, with the second and third
				// parts parsed as enum names; Enum.Parse throws if a name does not match. With
				// category value 2 and army value 3 the box id is "2:3".
				var packNameSplit = onlineItem.ItemId.Split('_');
				if (packNameSplit.Length >= 3)
				{
					var itemType = (int)Enum.Parse(typeof(ShopItemCategory), packNameSplit[1]);
					var itemArmy = (int)Enum.Parse(typeof(CardArmy), packNameSplit[2]);
					var boxId = string.Format("{0}:{1}", itemType, itemArmy);
					var boxData = packBoxData.Find(x => x.itemID == boxId);

					if (boxData == null)
					{
						Debug.LogWarning("Failed to load boxData with id " + boxId);
						// When no box matches, a fresh PackBoxData takes the item values so the
						// steps below still run.
						boxData = new PackBoxData();
					}

					if(onlineItem!=null)
					{
						boxData.packsUnopened = onlineItem.RemainingUses.Value;
						boxData.itemCatalogId = onlineItem.ItemId;
						boxData.itemInventoryId = onlineItem.ItemInstanceId;
					}
					else
					{
						Debug.LogError("Failed to load itemInstance for boxid " + boxId);
					}
				}
				else
				{
					// Booster ids with fewer than three parts are unlocked as containers, with no
					// callbacks and no waiting for the result.
					var unlockContainerRequest = new UnlockContainerItemRequest
					{
						ContainerItemId = onlineItem.ItemId
					};

					PlayFabClientAPI.UnlockContainerItem(unlockContainerRequest, null, null, null);
				}
			}
			else if (onlineItem.ItemClass == "Mine")
			{
				// Wraps the offline mine definition with the same uniqueId together with the live
				// inventory item.
				var mine = new OnlineMineData(
					offlineMineCollection.mines.Find(x => x.uniqueId == onlineItem.ItemId),
					onlineItem);

                var localMine = availableMines.Find(x => x.mineData.id == mine.mineData.id);
				// Tenta remover caso o player tenha o mesmo item amarrado na conta
				if (localMine != null)
				{
					Debug.LogError("Found duplicated mine " + mine.mineData.id + " for " + _playerName);

					// Mantém o online quando true
					if(mine.mineData.active)
					{
						availableMines.Remove(localMine);
						availableMines.Add(mine);
					}
				}
				else
				{
					availableMines.Add(mine);
				}

				// An active mine becomes currentMine. If several are active, the last one in
				// inventory order is kept.
				if(mine.mineData.active)
				{
					currentMine = mine;
				}
			}
		}
	}
	
	///  Deck Management

	public void UploadHeroSkills(System.Action<bool, PlayFabError> callback = null)
	{
		// When logged out this returns at once and the callback is not invoked.
		if (!IsLoggedIn)
			return;

		var skillsRequest = new CustomExecuteCloudScriptRequest("updateHeroSkills");
		Debug.Log("@@ UploadHeroSkills; currentHero == null? " + (currentHero == null));
		// The four chosen skill enums are sent as integers along with the hero's PlayFab character
		// id.
		skillsRequest.SetParams(new { currentHero.playFabCharacterId, heroTrait = (int)currentHero.chosenHeroTrait,
			defenseBonus = (int)currentHero.chosenDefenseBonus, heroPower = (int)currentHero.chosenHeroPower, mercBonus = (int)currentHero.chosenMercBonus });
		PlayFabClientAPI.ExecuteCloudScript(skillsRequest,
		(response) =>
		{
			SupportMethods.DisplayCloudScriptLogs(response);
			if (response != null && response.Error != null)
			{
				Debug.LogError("updateHeroSkills error " + response.Error.Message + "\n" + response.Error.StackTrace);
			}
			// Script errors are only logged. The callback gets true whenever a response arrives,
			// and false only from the transport error handler.
			if (callback != null)
				callback(true, null);
		},
		(error) =>
		{
			Debug.LogError("UploadHeroSkills error: " + error.ErrorMessage);
			if (callback != null)
				callback(false, error);
		});
	}
	
	/// <summary>
	/// Turns a server deck, stored as id-to-count pairs, into a CardDeck for the given hero and
	/// index.
	/// </summary>
	private CardDeck DeserializeDeck(string heroId, int deckIndex, OnlineDeckData onlineDeckData)
	{
		var customDeckData = new CustomDeckData();

		customDeckData.heroID = heroId;
		customDeckData.deckIndex = deckIndex;
		customDeckData.deckName = onlineDeckData.Name;
		customDeckData.uniqueId = onlineDeckData.Id;

		var _cardList = new List<string>();

		// Counts are expanded into a flat id list. For example, {"a":2,"b":1} becomes a, a, b, and
		// that length is passed as the deck size.
		foreach (string card in onlineDeckData.Cards.Keys)
		{
			for (int i = 0; i < onlineDeckData.Cards[card]; i++)
			{
				_cardList.Add(card);
			}
		}

		customDeckData.cardID = _cardList.ToArray();
		// LastEditTime is read as a tick count by the DateTime(long) constructor.
		return new CardDeck(customDeckData, fullCardCollection, fullHeroCollection, customDeckData.cardID.Length) { lastEditTime = new DateTime(onlineDeckData.LastEditTime) };
	}

	// Online user data for Globals right now. At least this values don't depende on the heroId being chosen.
	public void UpdateOnlineUserData(Dictionary<string, string> values, List<string> keysToRemove = null)
	{
		if (!IsLoggedIn)
		{
			Debug.LogWarning("Trying to UpdateOnlineUserData but !IsLoggedIn " + values.Keys.ToList().ToString());
			return;
		}

		// The write runs in a coroutine so a failed request can be retried on later frames.
		StartCoroutine(UpdateOnlineUserDataQueue(values, keysToRemove));
	}

	private IEnumerator UpdateOnlineUserDataQueue(Dictionary<string, string> values, List<string> keysToRemove = null)
	{
		Debug.Log("Updating UserData: " + values.Keys.ToList().ToString());
		// The same request is sent again until it succeeds. The only failure that stops the
		// retries is AccountDeleted.
		var queueFlag = true;

		while (queueFlag)
		{
			queueFlag = false;
			var pending = true;
			var request = new UpdateUserDataRequest { Data = values };
			if (keysToRemove != null) request.KeysToRemove = keysToRemove;

			PlayFabClientAPI.UpdateUserData(request,
				result =>
				{
					pending = false;
					// The cached copy is updated only for keys it already holds. New keys reach
					// the server but not fullUserInfo until the data is loaded again.
					if (fullUserInfo == null || fullUserInfo.InfoResultPayload == null || fullUserInfo.InfoResultPayload.UserData == null) return;
					foreach (var key in values.Keys)
					{
						if (!fullUserInfo.InfoResultPayload.UserData.ContainsKey(key))
							continue;

						fullUserInfo.InfoResultPayload.UserData[key].Value = values[key];
						Debug.Log("UpdateOnlineUserData, " + key + " OK");
					}

					if (keysToRemove != null)
					{
						foreach (var key in keysToRemove)
						{
							fullUserInfo.InfoResultPayload.UserData.Remove(key);
							Debug.Log("UpdateOnlineUserData, " + key + " OK");
						}
					}
				},
				error =>
				{
					pending = false;
					Debug.LogError(error.Error);
					if (error.Error == PlayFabErrorCode.AccountDeleted)
					{
					}
					else
					{
						queueFlag = true;
					}
				});

			// Yields one frame at a time until either PlayFab handler clears pending, so only one
			// request is in flight at once.
			while (pending)
				yield return null;

			// After a failure, one extra frame passes before the retry.
			if (queueFlag)
				yield return null;
		}
	}

	private void UpdateCurrentCharacterDeck()
	{
		var skillsRequest = new CustomExecuteCloudScriptRequest("updateCurrentCharacterDeck");
		// Sends the current hero's character id and the active deck id, so both currentHero and
		// _currentPlayerDeck must be set. No error handler is passed.
		skillsRequest.SetParams(new { currentHero.playFabCharacterId, _currentPlayerDeck.deckId });
		PlayFabClientAPI.ExecuteCloudScript(skillsRequest,
		(response) =>
		{
			SupportMethods.DisplayCloudScriptLogs(response);
			if (response != null && response.Error != null)
			{
				Debug.LogError("updateCurrentCharacterDeck error " + response.Error.Message + "\n" + response.Error.StackTrace);
			}
		},
		null);
	}
		
	// User client status arround the game
	private void UpdateOnlineTip(string tipLabel, bool tipValue)
	{
		var data = new Dictionary<string, string>();
		// bool.ToString() stores the value as "True" or "False".
		data.Add(tipLabel, tipValue.ToString());
		UpdateOnlineUserData(data, null);
	}

	// Online user client counters
	private void UpdateOnlineCounter(string tipLabel, int tipValue)
	{
		var data = new Dictionary<string, string>();
		data.Add(tipLabel, tipValue.ToString());
		UpdateOnlineUserData(data, null);
	}

	// User client string strorage 
	private void UpdateOnlineString(string tipLabel, string tipValue)
	{
		var data = new Dictionary<string, string>();
		data.Add(tipLabel, tipValue);
		UpdateOnlineUserData(data, null);
	}

	public void UpdateLastMessageReadDate()
	{
		if (!IsLoggedIn)
		{
			Debug.LogWarning("Trying to UpdateLastMessageReadDate but !IsLoggedIn");
			return;
		}

		var skillsRequest = new CustomExecuteCloudScriptRequest("updatePlayerLastMessageRead");
		PlayFabClientAPI.ExecuteCloudScript(skillsRequest,
		(result) =>
		{
			SupportMethods.DisplayCloudScriptLogs(result);
			if (result != null && result.Error != null)
			{
				Debug.LogError("updatePlayerLastMessageRead error " + result.Error.Message + "\n" + result.Error.StackTrace);
			}
		},
		(error) =>
		{
			Debug.LogError(error.ErrorMessage);
		});
	}

	/// ---------------------------------------

	public void UploadOnlineTipsStatus(bool deleteOldFields = false)
	{
		if (!IsLoggedIn)
			return;

		var tips = new TipsData();

		tips.tutorialCompletedFlag = tutorialCompletedFlag;
		tips.tutorialStageIndex = tutorialStageIndex;
		tips.signedOutOfGooglePlayFlag = signedOutOfGooglePlayFlag;
		tips.deckTipSeenFlag = deckTipSeenFlag;
		tips.mainMenuTipSeenFlag = mainMenuTipSeenFlag;
		tips.skillsTipSeenFlag = skillsTipSeenFlag;
		tips.questsTipSeenFlag = questsTipSeenFlag;
		tips.changeWarlordTipSeenFlag = changeWarlordTipSeenFlag;
		tips.ratedGameFlag = ratedGameFlag;
		tips.deckEditedFlag = deckEditedFlag;

		var data = new Dictionary<string, string>();
		var serializedTipsData = JsonWrapper.SerializeObject(tips);

		Debug.Log("Uploading serializedTipsData: " + serializedTipsData);

		data.Add("TipsData", serializedTipsData);

		if (!deleteOldFields)
		{
			UpdateOnlineUserData(data);
		}
		else
		{
			// With deleteOldFields, the older per-flag keys are removed in the same request that
			// writes TipsData, so the removal and the new value go in one update.
			var keys = new List<string>();
			keys.Add("tutorialCompleted");
			keys.Add("tutorialCompletedFlag");
			keys.Add("tutorialStageIndex");
			keys.Add("deckTipSeenFlag");
			keys.Add("mainMenuTipSeenFlag");
			keys.Add("skillsTipSeenFlag");
			keys.Add("questsTipSeenFlag");
			keys.Add("changeWarlordTipSeenFlag");
			keys.Add("ratedGameFlag");
			keys.Add("deckEditedFlag");
			UpdateOnlineUserData(data, keys);
		}		
	}

}
