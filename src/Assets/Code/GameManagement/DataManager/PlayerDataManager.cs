/*
 * Loads a player's account from PlayFab and turns it into local game state. DownloadUserInfo
 * fetches the combined account, inventory, currency, user data and character list. ProcessUserInfo
 * then checks the stored profile version, runs the onPlayerConnected cloud script and merges its
 * result with the read-only user data into fields of this partial class. OnPlayerDataDownloaded
 * then rebuilds heroes and decks and picks the current hero and deck, fetching heroes one
 * character request at a time through a recursive chain. The hasDownloadUserData flag lets a later
 * ProcessUserInfo skip the cloud script and go straight to the hero step, and a GPGS group links
 * the account with Google Play Games by comparing the signed-in social id with the custom id saved
 * from the account info.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using I2.Loc;

using UnityEngine.SocialPlatforms;

public partial class PlayerDataManager : MonoBehaviour
{
	/// <summary>
	/// Requests the combined info only when nothing is cached or the cache belongs to a different
	/// PlayFab id; otherwise it reports success at once without a request. On failure the cache is
	/// set to null, so the next call asks the server again.
	/// </summary>
	public void DownloadUserInfo(Action<bool, PlayFabError> callback)
	{
		if (fullUserInfo == null || fullUserInfo.PlayFabId != playFabId)
		{
			fullUserInfo = null;

			// Clearing the flag makes the next ProcessUserInfo run the onPlayerConnected cloud
			// script again for the newly fetched account, instead of reusing data parsed for the
			// previous one.
			hasDownloadUserData = false;

			GetPlayerCombinedInfoRequest getInfoRequest = new GetPlayerCombinedInfoRequest ();
			getInfoRequest.PlayFabId = playFabId;
			getInfoRequest.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams ();
			getInfoRequest.InfoRequestParameters.GetUserAccountInfo = true;
			getInfoRequest.InfoRequestParameters.GetUserInventory = true;
			getInfoRequest.InfoRequestParameters.GetUserVirtualCurrency = true;

			getInfoRequest.InfoRequestParameters.GetUserData = true;
			getInfoRequest.InfoRequestParameters.GetUserReadOnlyData = true;

			// The character list is requested but not character inventories; per-character data is
			// fetched later by DownloadHeroes, one read-only data request per character.
			getInfoRequest.InfoRequestParameters.GetCharacterInventories = false;
			getInfoRequest.InfoRequestParameters.GetCharacterList = true;

			// Title data and statistics are left out; the rating reaches this class through the
			// NewRating field of the cloud script result instead.
			getInfoRequest.InfoRequestParameters.GetTitleData = false;
			getInfoRequest.InfoRequestParameters.GetPlayerStatistics = false;

			PlayFabClientAPI.GetPlayerCombinedInfo(getInfoRequest, (result) =>
			{
				// The result arrives in a later callback, so callers must wait for the callback
				// before reading fullUserInfo.
				fullUserInfo = result;
				callback(true, null);

			}, (error) => {
				fullUserInfo = null;
				callback(false, error);
			});
		}
		else
			callback(true, null);
	}

	/// <summary>
	/// True only when local data holds exactly one hero with exactly 1 experience point, the
	/// main-menu tip flag is unset, and the server side shows no characters. Example: one hero with
	/// expPoints 1, mainMenuTipSeenFlag false and fullUserInfo null gives hasCharList false, so the
	/// result is true.
	/// </summary>
	public bool IsUnregisteredOfflineAccount()
	{
		bool isUnregisteredOfflineAccount = false;
		// A missing fullUserInfo or userInfo counts the same as an empty character list here.
		var hasCharList = fullUserInfo != null
			&& userInfo != null
			&& userInfo.CharacterList != null && userInfo.CharacterList.Count > 0;
		var hasOnlyOneOldHero = ownedHeroCollection != null
			&& ownedHeroCollection.Count == 1
			&& ownedHeroCollection[0].expPoints == 1
			&& !mainMenuTipSeenFlag;
		if (hasOnlyOneOldHero && !hasCharList)
		{
			Debug.LogWarning("Is unregistered but there's local data!");
			isUnregisteredOfflineAccount = true;
		}
		Debug.Log("isUnregisteredOfflineAccount = " + isUnregisteredOfflineAccount);
		return isUnregisteredOfflineAccount;
	}

	/// <summary>
	/// The callback's first argument is success; the third is false only when the stored profile
	/// version is newer than the client, telling the caller to update rather than retry. userInfo,
	/// its AccountInfo and TitleInfo must be present, because they are read without null checks.
	/// </summary>
	public void ProcessUserInfo(Action<bool, PlayFabError, bool> callback)
	{
		Debug.Log("ProcessUserInfo starting");

		// The title display name wins over the login username; the chosen name is written both to
		// this instance and to the static online name.
		if (!string.IsNullOrEmpty(userInfo.AccountInfo.TitleInfo.DisplayName))
		{
			_playerName = GameStaticData.playerNameOnline = userInfo.AccountInfo.TitleInfo.DisplayName;
		}
		else
		{
			_playerName = GameStaticData.playerNameOnline = userInfo.AccountInfo.Username;
		}
		Debug.Log("Set user name to " + userInfo.AccountInfo.Username);

		GameStaticData.loginName = userInfo.AccountInfo.Username;
		// The custom id, when present, becomes the stored Google Play id that
		// IsAlreadyRegisteredToGPGS and ProcessGPGSAccount compare with the signed-in social id.
		if (userInfo.AccountInfo.CustomIdInfo != null)
		{
			GameStaticData.gpgsId = userInfo.AccountInfo.CustomIdInfo.CustomId;
		}
		// Once an online account exists the player is no longer treated as a guest and the account
		// name counts as chosen.
		if (hasOnlineAccount)
		{
			isGuestAccount = false;
			accountNameChosen = true;
		}

		// The version check only runs when ProfileVersion is set and non-empty, so an account
		// without it passes. System.Version compares component by component: client 1.9 against
		// profile 1.10 gives 1.9 < 1.10 and stops here. A malformed string on either side makes
		// the Version constructor throw.
		if (userInfo.UserData.ContainsKey("ProfileVersion") && !string.IsNullOrEmpty(userInfo.UserData["ProfileVersion"].Value))
		{
			Debug.Log("Data.ContainsKey ProfileVersion: " + userInfo.UserData["ProfileVersion"].Value);
			var clientVersion = new System.Version(CustomExecuteCloudScriptRequest.ClientVersion);
			var userInfoVersion = new System.Version(userInfo.UserData["ProfileVersion"].Value);
			Debug.Log("Comparing clientVersion " + clientVersion + " to userInfoVersion " + userInfoVersion);

			if (clientVersion < userInfoVersion)
			{
				Debug.LogWarning("clientVersion " + clientVersion + " < userInfoVersion " + userInfoVersion);
				callback(false, null, false); //Game too old - update first
				return;
			}
		}
		Debug.Log("Finished checking ProfileVersion");

		// The request is built before the branch but only sent when data has not been downloaded
		// yet. It carries the local UTC offset in whole minutes, for example 120 for UTC+2, 330
		// for UTC+5:30 or -300 for UTC-5, plus the local tutorial flag.
		CustomExecuteCloudScriptRequest req = new CustomExecuteCloudScriptRequest("onPlayerConnected");
		req.SetParams(new { clientTimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes, tutorialCompleted = tutorialCompletedFlag });
		req.GeneratePlayStreamEvent = true;

		// After a successful download a repeat call skips the cloud script and only redoes the
		// hero step; DownloadUserInfo resets the flag when it fetches a different account.
		if (hasDownloadUserData)
		{
			Debug.Log("hasDownloadUserData = true");
			OnPlayerDataDownloaded(callback);
		}
		else
		{
			Debug.Log("!hasDownloadUserData");
			PlayFabClientAPI.ExecuteCloudScript(req,
				result =>
				{
					SupportMethods.DisplayCloudScriptLogs(result);
					// A script-level error arrives inside the success callback, so it is turned
					// into a PlayFabError with code Unknown; the third argument stays true so the
					// caller does not read it as an outdated client.
					if (result != null && result.Error != null)
					{
						Debug.LogError("onPlayerConnected error " + result.Error.Message + "\n" + result.Error.StackTrace);
						var errorPD = new PlayFabError();
						errorPD.Error = PlayFabErrorCode.Unknown;
						callback(false, errorPD, true);
					}
					else
					{
						// Marked as soon as the script succeeds, before any field is parsed; any
						// later ProcessUserInfo goes straight to OnPlayerDataDownloaded and reuses
						// whatever onlinePlayerData holds.
						hasDownloadUserData = true;

						Debug.Log("Deserializing onlinePlayerData");
						onlinePlayerData = new OnlinePlayerData();
						// FunctionResult is cast to JsonObject, so the script has to return an
						// object. Each field below is taken out by key, serialized back to JSON
						// and deserialized into its typed form; an absent key leaves the out value
						// null.
						var resultDict = (JsonObject)result.FunctionResult;

						Debug.Log("Deserializing Data");
						object onlineResultData;
						resultDict.TryGetValue("Data", out onlineResultData);
						var onlineResultDataString = JsonWrapper.SerializeObject(onlineResultData);
						Debug.Log("Data:\n" + onlineResultDataString);
						onlinePlayerData.Data = JsonWrapper.DeserializeObject<Dictionary<string,string>>(onlineResultDataString);

						Debug.Log("Deserializing Events");
						object eventsObject;
						resultDict.TryGetValue("Events", out eventsObject);
						var eventsString = JsonWrapper.SerializeObject(eventsObject);
						onlinePlayerData.Events = JsonWrapper.DeserializeObject<List<TimedEventMainData>>(eventsString);


						Debug.Log("Deserializing PackBoxes");
						object onlineResultPackBoxes;
						resultDict.TryGetValue("PackBoxes", out onlineResultPackBoxes);
						var onlineResultPackBoxesString = JsonWrapper.SerializeObject(onlineResultPackBoxes);

						onlinePlayerData.PackBoxes = JsonWrapper.DeserializeObject<List<PackBoxData>>(onlineResultPackBoxesString);

						Debug.Log("Deserializing Rating");
						object ratingObject;
						resultDict.TryGetValue("NewRating", out ratingObject);
						var ratingString = JsonWrapper.SerializeObject(ratingObject);
						// The rating also becomes currentEloRating, which later serves as the
						// fallback for maxRating when no MaxRating is stored.
						onlinePlayerData.NewRating = JsonWrapper.DeserializeObject<int>(ratingString);
						currentEloRating = onlinePlayerData.NewRating;

						Debug.Log("Deserializing VersionValid");
						object versionValidObject;
						resultDict.TryGetValue("VersionValid", out versionValidObject);
						var versionValidString = JsonWrapper.SerializeObject(versionValidObject);
						onlinePlayerData.VersionValid = JsonWrapper.DeserializeObject<bool>(versionValidString);

						Debug.Log("Deserializing ActiveExpansions");
						object activeExpansionsObject;
						resultDict.TryGetValue("ActiveExpansions", out activeExpansionsObject);
						var activeExpansionsString = JsonWrapper.SerializeObject(activeExpansionsObject);
						onlinePlayerData.ActiveExpansions = JsonWrapper.DeserializeObject<int>(activeExpansionsString);

						Debug.Log("Deserializing Promotions");
						object promotionsObject;
						resultDict.TryGetValue("Promotions", out promotionsObject);

						// Promotions, both news lists, the last read time and the season are each
						// wrapped in try/catch, so a malformed value falls back to an empty
						// default instead of aborting the whole load; the fields parsed above have
						// no such guard.
						try
						{
							var promotionsString = JsonWrapper.SerializeObject(promotionsObject);
							onlinePlayerData.Promotions = JsonWrapper.DeserializeObject<List<string>>(promotionsString);
						}
						catch
						{
							Debug.LogWarning("Error deserializing Promotions");
							onlinePlayerData.Promotions = new List<string>();
						}


						Debug.Log("Deserializing News");
						object newsObject;
						resultDict.TryGetValue("NewsGeneral", out newsObject);

						try
						{
							var newsString = JsonWrapper.SerializeObject(newsObject);
							onlinePlayerData.News = JsonWrapper.DeserializeObject<List<NewsPieceData>>(newsString);
						}
						catch
						{
							Debug.LogWarning("Error deserializing NewsGeneral");
							onlinePlayerData.News = new List<NewsPieceData>();
						}
					

						Debug.Log("Deserializing Balance News");
						object balanceNewsObject;
						resultDict.TryGetValue("NewsBalance", out balanceNewsObject); 

						try
						{
							var balanceNewsString = JsonWrapper.SerializeObject(balanceNewsObject);
							onlinePlayerData.BalanceNews = JsonWrapper.DeserializeObject<List<BalanceNewsData>>(balanceNewsString);
						}
						catch
						{
							Debug.LogWarning("Error deserializing NewsBalance");
							onlinePlayerData.BalanceNews = new List<BalanceNewsData>();
						}
					

						Debug.Log("Deserializing LastMessageReadTime");
						object lastMessageReadString;
						resultDict.TryGetValue("LastMessageReadTime", out lastMessageReadString);
						var lastMessageReadTimeString = JsonWrapper.SerializeObject(lastMessageReadString);
						Debug.Log("lastMessageReadString: " + lastMessageReadTimeString);
						try
						{
							// A value that cannot be parsed as a long leaves the read time at 0.
							onlinePlayerData.LastMessageReadTime = JsonWrapper.DeserializeObject<long>(JsonWrapper.SerializeObject(lastMessageReadString));
						}
						catch
						{
							Debug.LogWarning("Error deserializing lastMessageReadString");
							onlinePlayerData.LastMessageReadTime = 0;
						}


						Debug.Log("Deserializing Season Data");
						object currentSeasonData;
						resultDict.TryGetValue("CurrentSeason", out currentSeasonData); 

						try
						{
							var seasonString = JsonWrapper.SerializeObject(currentSeasonData);
							onlinePlayerData.SeasonData = JsonWrapper.DeserializeObject<SeasonData>(seasonString);
						}
						catch
						{
							// A missing or malformed season falls back to season 0 with fixed
							// statistic names, so SeasonData is not left null on this path.
							Debug.LogWarning("Error deserializing CurrentSeason");
							onlinePlayerData.SeasonData = new SeasonData();
							onlinePlayerData.SeasonData.StatisticName = "RatingA";
							onlinePlayerData.SeasonData.PreviousStatisticName = "RatingB";
							onlinePlayerData.SeasonData.SeasonNumber = 0;
						}

					

						if (onlinePlayerData == null)
						{
							Debug.LogError("onlinePlayerData == null");
						}

						// Data has to be non-null before the merge below adds user data keys to
						// it.
						if (onlinePlayerData.Data == null)
						{
							onlinePlayerData.Data = new Dictionary<string, string>();
						}
						Debug.Log("Deserialized onlinePlayerData");

						if (onlinePlayerData.Promotions != null)
						{
							activePromotions = onlinePlayerData.Promotions;
						}
						else
						{
							activePromotions = new List<string>();
						}

						// Keys already returned by the script win and user data only fills in the
						// rest. Example: script Data has currentHero=A, user data has
						// currentHero=B and theme=X, so the result is currentHero=A and theme=X.
						foreach (var k in userInfo.UserData.Keys)
						{
							if (!onlinePlayerData.Data.ContainsKey(k))
								onlinePlayerData.Data.Add(k, userInfo.UserData[k].Value);
						}

						// The inventory and currencies come from the combined info fetched by
						// DownloadUserInfo, not from the script result.
						onlinePlayerData.Inventory = new GetUserInventoryResult
						{
							Inventory = userInfo.UserInventory,
							VirtualCurrency = userInfo.UserVirtualCurrency,
							VirtualCurrencyRechargeTimes = userInfo.UserVirtualCurrencyRechargeTimes,
						};



						// When the key list exists, the pack boxes parsed from the script result
						// are replaced by those named in packBoxDataKeys; a listed name without
						// its own read-only entry is skipped.
						if (userInfo.UserReadOnlyData.ContainsKey("packBoxDataKeys"))
						{
							onlinePlayerData.PackBoxes = new List<PackBoxData>();
							Debug.Log("Deserializing onlinePlayerData.PackBoxes");
							var packBoxDataKeys = JsonWrapper.DeserializeObject<List<string>>(userInfo.UserReadOnlyData["packBoxDataKeys"].Value);
							foreach (var pb in packBoxDataKeys)
							{
								if (userInfo.UserReadOnlyData.ContainsKey(pb))
								{
									onlinePlayerData.PackBoxes.Add(JsonWrapper.DeserializeObject<PackBoxData>(userInfo.UserReadOnlyData[pb].Value));
								}
							}
						}

						#region Achievements
						Debug.Log("Deserializing achievementsData");
						// Achievements are stored as a list of id and rank pairs and become a
						// dictionary keyed by id, where Dictionary.Add throws on a repeated id. A
						// missing key falls back to freshly created achievement data, while a
						// stored null list yields an empty dictionary.
						if (userInfo.UserReadOnlyData.ContainsKey("AchievementsData"))
						{
							Debug.Log("AchievementsData: " + userInfo.UserReadOnlyData["AchievementsData"].Value);
							var achievementsDataDeserialized = JsonWrapper.DeserializeObject<List<AchievementOnlineData>>(userInfo.UserReadOnlyData["AchievementsData"].Value);
							achievementsData = new Dictionary<string, int>();
							if (achievementsDataDeserialized != null)
							{
								for (var i = 0; i < achievementsDataDeserialized.Count; i++)
								{
									achievementsData.Add(achievementsDataDeserialized[i].id, achievementsDataDeserialized[i].rank);
								}
							}
						}
						else
						{
							Debug.LogWarning("Not found achievementsData!");
							achievementsData = Achievements.CreateAchievementsData();
						}
						#endregion Achievements

						Debug.Log("Deserializing PendingReferralGifts");
						// Each optional read-only value below is read only when its key exists;
						// otherwise the field keeps whatever it held before, except maxRating,
						// which then falls back to the current Elo rating.
						if (userInfo.UserReadOnlyData.ContainsKey("PendingReferralGifts"))
						{
							onlinePlayerData.PendingReferralGifts = JsonWrapper.DeserializeObject<List<string>>(userInfo.UserReadOnlyData["PendingReferralGifts"].Value);
						}
						if (userInfo.UserReadOnlyData.ContainsKey("LastSeasonPlayed"))
						{
							lastSeasonPlayed = JsonWrapper.DeserializeObject<int>(userInfo.UserReadOnlyData["LastSeasonPlayed"].Value);
						}
						if (userInfo.UserReadOnlyData.ContainsKey("LastSeasonLogin"))
						{
							lastSeasonLogin = JsonWrapper.DeserializeObject<int>(userInfo.UserReadOnlyData["LastSeasonLogin"].Value);
						}

						if (userInfo.UserReadOnlyData.ContainsKey("post_count"))
						{
							forumPostCount = JsonWrapper.DeserializeObject<int>(userInfo.UserReadOnlyData["post_count"].Value);
						}

						if (userInfo.UserReadOnlyData.ContainsKey("currentClosedDeck"))
						{
							currentClosedDeck = JsonWrapper.DeserializeObject<List<string>>(userInfo.UserReadOnlyData["currentClosedDeck"].Value);
							Debug.LogWarning("currentClosedDeck = " + currentClosedDeck);
						}
						
						if (userInfo.UserReadOnlyData.ContainsKey("HighestPosition"))
						{
							onlineHighestPosition = JsonWrapper.DeserializeObject<OnlineHighestPosition>(userInfo.UserReadOnlyData["HighestPosition"].Value);
						}
						
						if (userInfo.UserReadOnlyData.ContainsKey("LegendPoints"))
						{
                            legendPoints = JsonWrapper.DeserializeObject<int>(userInfo.UserReadOnlyData["LegendPoints"].Value);
						}
						
						if (userInfo.UserReadOnlyData.ContainsKey("MaxRating"))
						{
							maxRating = JsonWrapper.DeserializeObject<int>(userInfo.UserReadOnlyData["MaxRating"].Value);
						}
						else
						{
							maxRating = currentEloRating;
						}

						if (userInfo.UserReadOnlyData.ContainsKey("ArenaMaxWins"))
						{
							arenaMaxWins = JsonWrapper.DeserializeObject<int>(userInfo.UserReadOnlyData["ArenaMaxWins"].Value);
						}

						if (userInfo.UserReadOnlyData.ContainsKey("ArenaRuns"))
						{
							arenaRuns = JsonWrapper.DeserializeObject<int>(userInfo.UserReadOnlyData["ArenaRuns"].Value);
						}

						if (userInfo.UserReadOnlyData.ContainsKey("LastTimeQuestCancelled"))
						{
							// The stored value is milliseconds since the Unix epoch in UTC, so
							// 60000 becomes one minute past the epoch; long.Parse throws on a
							// non-numeric value.
							lastTimeQuestCancel = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(userInfo.UserReadOnlyData["LastTimeQuestCancelled"].Value));
						}

						// Order matters: LoadOnlineData and the shop receive the fully merged data
						// first, then the inventory items are deserialized, and only then are
						// notifications registered when availableMines holds any entries.
						LoadOnlineData(onlinePlayerData);
						shopDatabase.LoadSpecialOffers(onlinePlayerData);
						DeserializeInventory(onlinePlayerData.Inventory.Inventory);

						if (availableMines != null && availableMines.Count > 0)
						{
							RegisterNotifications();
						}

						// Both balances are read with the dictionary indexer, so a currency code
						// missing from the inventory throws KeyNotFoundException. The temp copies
						// start equal to the real balances.
						_playerGems = onlinePlayerData.Inventory.VirtualCurrency["C1"];
						_playerGold = onlinePlayerData.Inventory.VirtualCurrency["C2"];
						// Mines are reordered by their data time, smallest first.
						this.availableMines = availableMines.OrderBy(x => x.mineData.time).ToList();

						tempPlayerGems = _playerGems;
						tempPlayerGold = _playerGold;

						// The same callback continues into the hero step, which finally reports
						// the outcome.
						OnPlayerDataDownloaded(callback);
					}
				},
				errorPlayerData =>
				{
					// Request or API failures land here; the third argument true marks the failure
					// as unrelated to the client version.
					Debug.LogWarning("onPlayerConnected error: " + errorPlayerData.ErrorMessage);
					callback(false, errorPlayerData, true);
				});
		}
	}

	/// <summary>
	/// Downloads heroes, then picks the current hero from the currentHero entry of
	/// onlinePlayerData.Data, matches a deck to it, and finally either restores pending in-app
	/// purchases or reports success. A hero download error is passed on with the third argument
	/// true.
	/// </summary>
	private void OnPlayerDataDownloaded(Action<bool, PlayFabError, bool> callback)
	{
		DownloadHeroes(heroesError =>
		{
			if (heroesError == null)
			{
				Debug.Log("Success on DownloadHeroes, within OnPlayerDataDownloaded");

				if (onlinePlayerData.Data.ContainsKey("currentHero"))
				{
					var currentHeroId = onlinePlayerData.Data["currentHero"];
					// An empty stored id gives no current hero, and so does an id that matches no
					// owned hero.
					currentHero = string.IsNullOrEmpty(currentHeroId) ? null : ownedHeroCollection.Find(x => x.cardScript.uniqueId == currentHeroId);

					if (currentHero != null && !string.IsNullOrEmpty(currentHero.currentDeckId))
					{
						currentPlayerDeck = customDecks.Find(x => x.deckId == currentHero.currentDeckId);
					}
				}
				else//If no hero chosen, select the default first hero
				{
					// An empty collection leaves currentHero null, so no deck is matched below.
					currentHero = ownedHeroCollection.FirstOrDefault();
				}

				if (currentHero != null)
				{
					// The hero's saved deck is kept only if it belongs to that hero; otherwise the
					// first custom deck whose hero card matches is used, which can be null.
					if(currentPlayerDeck == null || currentPlayerDeck.deckHero != currentHero.cardScript)
					{
						currentPlayerDeck = customDecks.Find(x => x.deckHero == currentHero.cardScript);
					}
				}

				// With purchases pending, RestorePurchases receives the callback and has to
				// complete it.
				if(pendingInAppPurchases.Count > 0)
				{
					Debug.LogWarning("pendingInAppPurchases: " + pendingInAppPurchases.Count);
					RestorePurchases(callback);
				}
				else
				{
					callback(true, null, true);
				}
			}
			else
			{
				Debug.LogWarning("Fail on OnPlayerDataDownloaded -> DownloadHeroes");
				callback(false, heroesError, true);
			}
		});
	}

	/// <summary>
	/// Lists the player's characters, fills a map from character id to read-only data through
	/// DownloadHeroesData, then rebuilds ownedHeroCollection and merges each hero's decks into
	/// customDecks. The callback receives null on success or the first PlayFab error.
	/// </summary>
	public void DownloadHeroes(Action<PlayFabError> callback)
	{
		var heroes = new HeroesOnlineData();

		PlayFabClientAPI.GetAllUsersCharacters(new ListUsersCharactersRequest { PlayFabId = playFabId }, (listCharactersResult) =>
		{
			foreach (var character in listCharactersResult.Characters)
			{
				// A null value marks a character whose data has not been downloaded yet;
				// DownloadHeroesData fetches exactly those entries.
				heroes.heroesData.Add(character.CharacterId, null);
				Debug.Log("Found character " + character.CharacterId);
			}

			DownloadHeroesData(heroes, (error) =>
			{
				if (error == null)
				{
					Debug.Log("Download heroes complete");
					// Local heroes are cleared only when the server lists at least one character,
					// so with none the local heroes stay as they are.
					if (heroes.heroesData.Keys.Count > 0)
					{
						ownedHeroCollection.Clear();
					}
					foreach (var characterId in heroes.heroesData.Keys)
					{
						Debug.Log("Deserializing data for characterId " + characterId);

						var charInfo = heroes.heroesData[characterId];

						// CardId, XP and Decks are required: the indexer throws when one is
						// absent, and int.Parse throws on a non-numeric XP.
						var hero = new OwnedHero(heroCollection.GetCard(charInfo["CardId"].Value));
						hero.playFabCharacterId = characterId;
						hero.expPoints = int.Parse(charInfo["XP"].Value);
						// Each missing skill choice defaults to ChosenSkill.First; a stored value
						// is parsed as an integer and cast, so "1" becomes (ChosenSkill)1.
						if (charInfo.ContainsKey("TraitId"))
						{
							hero.chosenHeroTrait = (ChosenSkill)int.Parse(charInfo["TraitId"].Value);
						}
						else
						{
							hero.chosenHeroTrait = ChosenSkill.First;
						}

						if (charInfo.ContainsKey("DefenseBonusId"))
						{
							hero.chosenDefenseBonus = (ChosenSkill)int.Parse(charInfo["DefenseBonusId"].Value);
						}
						else
						{
							hero.chosenDefenseBonus = ChosenSkill.First;
						}

						if (charInfo.ContainsKey("PowerId"))
						{
							hero.chosenHeroPower = (ChosenSkill)int.Parse(charInfo["PowerId"].Value);
						}
						else
						{
							hero.chosenHeroPower = ChosenSkill.First;
						}

						if (charInfo.ContainsKey("MercBonusId"))
						{
							hero.chosenMercBonus = (ChosenSkill)int.Parse(charInfo["MercBonusId"].Value);
						}
						else
						{
							hero.chosenMercBonus = ChosenSkill.First;
						}

						hero.syncedToServer = true;

						if (charInfo.ContainsKey("CurrentDeck"))
						{
							hero.currentDeckId = charInfo["CurrentDeck"].Value;
						}

						ownedHeroCollection.Add(hero);

						var heroDecks = JsonWrapper.DeserializeObject<Dictionary<string, OnlineDeckData>>(charInfo["Decks"].Value);
						// i counts this hero's decks in dictionary order and is passed with the
						// hero's card id into DeserializeDeck.
						var i = 0;
						foreach (var deckId in heroDecks.Keys)
						{
							var deck = DeserializeDeck(hero.cardScript.uniqueId, i++, heroDecks[deckId]);

							// A local deck is matched first by id, then by an id-less deck of the
							// same hero, which adopts the server id so both count as the same
							// deck.
							var removeDeck = customDecks.Find(x => x.deckId == deck.deckId);
							if(removeDeck == null)
							{
								removeDeck = customDecks.Find(x => x.deckId == null && x.deckHero == hero.cardScript);
								if(removeDeck != null)
								{
									removeDeck.deckId = deck.deckId;
								}
							}
							// The server deck replaces the local one when none matched or the
							// local edit time is not newer, so ties go to the server; a newer
							// local deck is kept and the server copy dropped. Removing null when
							// nothing matched changes nothing.
							if (removeDeck == null || removeDeck.lastEditTime <= deck.lastEditTime)
							{
								deck.syncedToServer = true;
								customDecks.Remove(removeDeck);
								// A server deck with fewer than GameStaticData.deckSize cards is
								// topped up from the starter deck and then marked as not synced to
								// the server.
								if (deck.CardCount() < GameStaticData.deckSize)
								{
									Debug.LogWarning("$$ Incomplete deck downloaded, with cards " + deck.CardCount());
									CompleteUnfinishedDeck(ref deck);
									deck.syncedToServer = false;
								}
								customDecks.Add(deck);
							}
						}
					}
					// When heroes were rebuilt, the list ends in reverse order of the server's
					// character listing.
					ownedHeroCollection.Reverse();

					callback(null);
				}
				else
				{
					callback(error);
				}
			});
		},
		(listCharactersError) => {
			callback(listCharactersError);
		}, null);
	}

	/// <summary>
	/// Fills the deck with the first cards of the prebuilt deck named Common Starter until it
	/// reaches deckSize or the starter runs out. Example: deckSize 30, deck with 24 cards and a
	/// 40-card starter adds the starter's first six cards.
	/// </summary>
	private void CompleteUnfinishedDeck(ref CardDeck deck)
	{
		var commonDeck = prebuiltDeckCollection.deckCollection.Find(x => x.deckName == "Common Starter");
		if (commonDeck == null)
		{
			Debug.LogWarning("Can't find common deck");
		}
		else
		{
			Debug.Log("commonDeck cards " + commonDeck.cardLibrary.Count + ", deck.CardCount " + deck.CardCount());
			var count = Mathf.Min(GameStaticData.deckSize - deck.CardCount(), commonDeck.cardLibrary.Count);
			for(var i = 0; i < count; i++)
			{
				deck.AddCard(commonDeck.cardLibrary[i]);
			}
		}
	}

	/// <summary>
	/// Finds the first id whose entry is still null, requests its data, stores it and calls itself
	/// again; when no null entry remains it reports success, so with no characters the callback
	/// fires at once. The break keeps each pass to one request, and the first error ends the chain.
	/// </summary>
	private void DownloadHeroesData(HeroesOnlineData heroes, Action<PlayFabError> callback)
	{
		var allHeroesDataDownloaded = true;
		foreach (var characterId in heroes.heroesData.Keys)
		{
			if(heroes.heroesData[characterId] == null)
			{
				allHeroesDataDownloaded = false;
				Debug.Log("Download " + characterId);
				DownloadHeroData(characterId, (characterResult, error) =>
				{
					if (error != null)
					{
						callback(error);
						return;
					}
					if (characterResult != null)
					{
						// The data is stored under the id from the result; if a result is null
						// without an error, the entry stays null and the next pass requests the
						// same id again.
						heroes.heroesData[characterResult.CharacterId] = characterResult.Data;
					}

					DownloadHeroesData(heroes, callback);
				});
				break;
			}
		}
		if (allHeroesDataDownloaded)
		{
			callback(null);
		}
	}

	/// <summary>
	/// Turns the two PlayFab callbacks into one: the error argument is null on success and the
	/// result argument is null on failure.
	/// </summary>
	private void DownloadHeroData(string characterId, Action<GetCharacterDataResult, PlayFabError> callback)
	{
		PlayFabClientAPI.GetCharacterReadOnlyData(new GetCharacterDataRequest { PlayFabId = playFabId, CharacterId = characterId },
			(characterDataResult) =>
			{
				callback(characterDataResult, null);
			},
			(characterDataError) =>
			{
				callback(null, characterDataError);
			});
	}

	/// <summary>
	/// Sends PlayFab's account recovery email for the given address under this title; the analytics
	/// click event is sent before the request, whatever its outcome.
	/// </summary>
	public void ResetPassword(string email, Action<bool, PlayFabError> callback)
	{
		GameAnalytics.SendClickResetPassword();
		var request = new SendAccountRecoveryEmailRequest { Email = email, TitleId = PlayFabSettings.TitleId };
		PlayFabClientAPI.SendAccountRecoveryEmail(request, (response) =>
		{
			callback(true, null);
		}, (error) =>
		{
			Debug.LogError(error.ErrorMessage);
			callback(false, error);
		}, null);
	}

	#region GPGS
	/// <summary>
	/// Only initializes the Google Play manager; signing in is a separate step through SignInGPGS.
	/// </summary>
	public void ActivateGPGS()
	{
		Debug.Log("ActivateGPGS");
		googlePlayManager.InitializeGPGS();
	}

	/// <summary>
	/// An account counts as linked once ProcessUserInfo has stored a non-empty custom id.
	/// </summary>
	public bool IsAlreadyRegisteredToGPGS()
	{
		return !string.IsNullOrEmpty(GameStaticData.gpgsId);
	}

	/// <summary>
	/// Needs a downloaded PlayFab account and otherwise fails with an empty message. An already
	/// authenticated player goes straight to the account check; otherwise the player signs in first
	/// and, unless preliminarySignIn is set, the same check runs. A preliminary sign-in reports
	/// success without comparing ids.
	/// </summary>
	public void SignInGPGS(Action<bool, string> callback, bool preliminarySignIn = false)
	{
		if (fullUserInfo == null || userInfo == null || userInfo.AccountInfo == null)
		{
			Debug.LogWarning("Stop SignInGPGS due to player not having synced a Playfab account yet");

			callback(false, string.Empty);
			return;
		}

		Debug.Log("Starting SignInGPGS, authenticated " + Social.localUser.authenticated);

		if (IsCurrentlySignedInToGPGS())
		{
			Debug.Log("Player already signed in, id " + Social.localUser.id + ", saved customId: " + GameStaticData.gpgsId);
			ProcessGPGSAccount(callback);
			return;
		}

		googlePlayManager.SignInGPGS(
			(success, errorSignIn) =>
			{
				if (success)
				{
					Debug.Log("SignInGPGS successful. username " + Social.localUser.userName + " and id " + Social.localUser.id + ". preliminarySignIn? " + preliminarySignIn);
					if (preliminarySignIn)
					{
						callback(true, null);
					}
					else
					{
						ProcessGPGSAccount(callback);
					}
				}
				else
				{
					// Failed
					Debug.LogError("Error on SignInGPGS " + errorSignIn);
					// The signed-out flag set here is cleared again by ProcessGPGSAccount when a
					// later sign-in matches the stored id.
					signedOutOfGooglePlayFlag = true;
					callback(false, errorSignIn);
				}
			});
	}

	/// <summary>
	/// No stored custom id means the signed-in account is linked through LinkGPGS; a matching id
	/// clears the signed-out flag and succeeds; a different id signs out and fails with a localized
	/// message. Example: stored id A and social id B give a sign-out and callback(false, message).
	/// </summary>
	private void ProcessGPGSAccount(Action<bool, string> callback)
	{
		Debug.Log("ProcessGPGSAccount. Checking if user signed-in " + Social.localUser.id + " corresponds to existing CustomId " + GameStaticData.gpgsId);

		if (!IsAlreadyRegisteredToGPGS())
		{
			LinkGPGS(callback);
		}
		else if (GameStaticData.gpgsId == Social.localUser.id)
		{
			Debug.Log("Signed in the right GPGS account successfully");
			signedOutOfGooglePlayFlag = false;
			callback(true, "Successfully signed in to Google Play Services");
		}
		else
		{
			Debug.Log("Different ids! Signing out");
			SignOutGPGS();
			callback(false, ScriptLocalization.Get("MainMenu/GooglePlay/AlreadyLinkedToAnotherAccount"));
		}
	}

	/// <summary>
	/// Reflects Unity's Social API authentication state only, independent of the stored custom id.
	/// </summary>
	public bool IsCurrentlySignedInToGPGS()
	{
		return Social.localUser.authenticated;
	}
	#endregion GPGS
}
