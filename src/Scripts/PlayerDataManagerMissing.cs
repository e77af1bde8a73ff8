// PlayerDataManager: account, local save files, starter data and news methods that the other partial files call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

public partial class PlayerDataManager : MonoBehaviour
{
	/// <summary>
	/// Reads PlayFab's own session state rather than a stored flag, so it turns false as soon as
	/// the SDK reports no client login.
	/// </summary>
	public bool IsLoggedIn
	{
		get { return PlayFabClientAPI.IsClientLoggedIn(); }
	}

	#region Account
	public void LoginToPlayFab(string userName, string password, Action<bool, PlayFabError> callback)
	{
		// Both login paths share this success handler, and whether userName was empty decides
		// which account flags it sets.
		Action<LoginResult> onLogin = result =>
		{
			playFabId = result.PlayFabId;
			loginTime = DateTime.Now;
			if (string.IsNullOrEmpty(userName))
			{
				// A device login counts as a guest when PlayFab just created the account or the
				// player has no online account on record. A known device with an online account is
				// not a guest.
				isGuestAccount = result.NewlyCreated || !hasOnlineAccount;
			}
			else
			{
				isGuestAccount = false;
				accountNameChosen = true;
			}
			Debug.Log("Logged in to PlayFab as " + playFabId + ", guest " + isGuestAccount);
			// The callback runs once per attempt, with a null error on success.
			callback(true, null);
		};
		Action<PlayFabError> onError = error =>
		{
			Debug.LogWarning("LoginToPlayFab failed: " + error.ErrorMessage);
			callback(false, error);
		};

		if (string.IsNullOrEmpty(userName))
		{
			// An empty or null userName logs in by the device's unique identifier and creates the
			// account if needed, so a first launch needs no credentials.
			PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest
			{
				TitleId = PlayFabSettings.TitleId,
				AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
				CreateAccount = true
			}, onLogin, onError);
		}
		else
		{
			PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest
			{
				TitleId = PlayFabSettings.TitleId,
				Username = userName,
				Password = password
			}, onLogin, onError);
		}
	}

	public void RegisterToPlayFab(string userName, string password, string email, Action<bool, PlayFabError> callback)
	{
		// Adding a username needs an active session; without one the callback gets a connection
		// error at once and no request is sent.
		if (!IsLoggedIn)
		{
			callback(false, GetConnectionError());
			return;
		}

		PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest
		{
			Username = userName,
			Password = password,
			Email = email
		}, result =>
		{
			// Prefers the name PlayFab returns and falls back to the requested one; local state is
			// updated and saved before the callback runs.
			SetLoginData(result.Username ?? userName, password);
			isGuestAccount = false;
			accountNameChosen = true;
			SavePlayerData();
			callback(true, null);
		}, error =>
		{
			Debug.LogWarning("RegisterToPlayFab failed: " + error.ErrorMessage);
			callback(false, error);
		});
	}

	public bool IsEmptyOnlineAccount()
	{
		// Returns false rather than true while logged out or before user info is loaded, so true
		// means a loaded account with no characters.
		if (!IsLoggedIn || fullUserInfo == null || userInfo == null)
		{
			return false;
		}
		return userInfo.CharacterList == null || userInfo.CharacterList.Count == 0;
	}

	public void SetPlayfabDisplayName(string displayName, Action<bool, PlayFabError> callback)
	{
		if (!IsLoggedIn)
		{
			callback(false, GetConnectionError());
			return;
		}

		PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, result =>
		{
			// The returned display name wins and an empty one falls back to the requested name;
			// the field and GameStaticData get the same value.
			_playerName = GameStaticData.playerNameOnline = string.IsNullOrEmpty(result.DisplayName) ? displayName : result.DisplayName;
			accountNameChosen = true;
			SavePlayerData();
			callback(true, null);
		}, error =>
		{
			Debug.LogWarning("SetPlayfabDisplayName failed: " + error.ErrorMessage);
			callback(false, error);
		});
	}

	public void UnlinkGPGS()
	{
		if (!IsLoggedIn || string.IsNullOrEmpty(GameStaticData.gpgsId))
		{
			Debug.LogWarning("UnlinkGPGS: no linked Google Play Games id");
			return;
		}

		// The Google Play Games id is held on PlayFab as a custom id, so it is unlinked by that
		// id.
		PlayFabClientAPI.UnlinkCustomID(new UnlinkCustomIDRequest { CustomId = GameStaticData.gpgsId }, result =>
		{
			Debug.Log("Unlinked GPGS id " + GameStaticData.gpgsId);
			// Local link state is cleared only after the server confirms; on error nothing local
			// changes.
			GameStaticData.gpgsId = string.Empty;
			SignOutGPGS();
			signedOutOfGooglePlayFlag = true;
			UploadOnlineTipsStatus();
		}, error =>
		{
			Debug.LogError("UnlinkGPGS error " + error.ErrorMessage);
		});
	}

	public void UnlinkGoogleAccount()
	{
		if (!IsLoggedIn || !IsRegisteredWithGoogle())
		{
			Debug.LogWarning("UnlinkGoogleAccount: no linked Google account");
			return;
		}

		PlayFabClientAPI.UnlinkGoogleAccount(new UnlinkGoogleAccountRequest(), result =>
		{
			Debug.Log("Unlinked Google account");
			// Only the locally cached account info is changed to match the server.
			userInfo.AccountInfo.GoogleInfo = null;
		}, error =>
		{
			Debug.LogError("UnlinkGoogleAccount error " + error.ErrorMessage);
		});
	}
	#endregion

	#region Heroes
	public List<RawCardScript> GetStarterHeroes()
	{
		// Falls back to every non-null hero when none is flagged starterHero, so the list is empty
		// only if the collection has no heroes.
		List<RawCardScript> starters = heroCollection.cardLibrary.Where(x => x != null && x.starterHero).ToList();
		if (starters.Count == 0)
		{
			starters = heroCollection.cardLibrary.Where(x => x != null).ToList();
		}
		return starters;
	}

	public RawCardScript GetHeroCard(string heroId)
	{
		return heroCollection.GetCard(heroId);
	}

	private OwnedHero GetHeroFromCollection(CardDeck deck, List<OwnedHero> heroes)
	{
		// A null or empty list gives null. Otherwise the deck's own hero is returned if owned,
		// else the first owned hero, so a deck whose hero is not owned still gets one.
		if (heroes == null || heroes.Count == 0)
		{
			return null;
		}
		if (deck != null && deck.deckHero != null)
		{
			OwnedHero deckOwner = heroes.Find(x => x.cardScript != null && x.cardScript.uniqueId == deck.deckHero.uniqueId);
			if (deckOwner != null)
			{
				return deckOwner;
			}
		}
		return heroes[0];
	}
	#endregion

	#region News
	public List<NewsPieceData> GetInboxNews()
	{
		List<NewsPieceData> inbox = new List<NewsPieceData>();
		if (onlinePlayerData != null)
		{
			if (onlinePlayerData.News != null)
			{
				inbox.AddRange(onlinePlayerData.News.Where(x => x != null));
			}
			if (onlinePlayerData.BalanceNews != null)
			{
				inbox.AddRange(onlinePlayerData.BalanceNews.Where(x => x != null).Cast<NewsPieceData>());
			}
		}
		// Regular and balance news go into one list, newest first; a null onlinePlayerData gives
		// an empty list.
		return inbox.OrderByDescending(x => x.Timestamp).ToList();
	}

	public List<NewsPieceData> GetPendingNews()
	{
		if (onlinePlayerData == null || onlinePlayerData.News == null)
		{
			return new List<NewsPieceData>();
		}
		// Only news strictly newer than LastMessageReadTime is pending, oldest first, so a message
		// stamped exactly at the read time counts as read.
		return onlinePlayerData.News.Where(x => x != null && x.Timestamp > onlinePlayerData.LastMessageReadTime).OrderBy(x => x.Timestamp).ToList();
	}

	public List<BalanceNewsData> GetPendingBalanceNews()
	{
		if (onlinePlayerData == null || onlinePlayerData.BalanceNews == null)
		{
			return new List<BalanceNewsData>();
		}
		// Balance entries with no balanceChangeSeries are dropped as well.
		return onlinePlayerData.BalanceNews.Where(x => x != null && x.balanceChangeSeries != null && x.Timestamp > onlinePlayerData.LastMessageReadTime).OrderBy(x => x.Timestamp).ToList();
	}
	#endregion

	#region Local files
	private string PlayerDataPath
	{
		// dataVersion is part of every file name, so a different version reads a different file
		// and starts without the earlier save.
		get { return Application.persistentDataPath + "/PlayerDecks" + dataVersion + ".dat"; }
	}

	private string AdditionalDataPath
	{
		get { return Application.persistentDataPath + "/PlayerAdditionalData" + dataVersion + ".dat"; }
	}

	private string ReferralDataPath
	{
		get { return Application.persistentDataPath + "/PlayerReferralData" + dataVersion + ".dat"; }
	}

	private static void WriteJsonFile(FileStream file, object data)
	{
		// Writes at the stream's current position without truncating or closing it; the caller
		// owns the stream.
		byte[] json = Encoding.UTF8.GetBytes(JsonWrapper.SerializeObject(data));
		file.Write(json, 0, json.Length);
	}

	private static T ReadJsonFile<T>(string path) where T : class
	{
		// A missing file and an unreadable or malformed one both give null, so callers cannot tell
		// them apart; the error is only logged.
		if (!File.Exists(path))
		{
			return null;
		}
		try
		{
			return JsonWrapper.DeserializeObject<T>(File.ReadAllText(path));
		}
		catch (Exception e)
		{
			Debug.LogError("Can't read " + path + ": " + e.Message);
			return null;
		}
	}

	private PlayerData ReadDataFromFile()
	{
		return ReadJsonFile<PlayerData>(PlayerDataPath);
	}

	private PlayerAdditionalData ReadAdditionalDataFromFile()
	{
		return ReadJsonFile<PlayerAdditionalData>(AdditionalDataPath);
	}

	private List<string> ReadReferralDataFromFile()
	{
		return ReadJsonFile<List<string>>(ReferralDataPath);
	}

	public void SaveReferralData(string referredUser)
	{
		// Duplicate names are ignored, and the whole list is rewritten to disk on each call, even
		// when nothing was added.
		if (referralData == null)
		{
			referralData = new List<string>();
		}
		if (!referralData.Contains(referredUser))
		{
			referralData.Add(referredUser);
		}
		File.WriteAllText(ReferralDataPath, JsonWrapper.SerializeObject(referralData));
	}
	#endregion

	#region Parsing saved data
	private void LoadStarterData()
	{
		// Resets every in-memory field to a fresh-account state; UpdateCardCollection then fills
		// the owned list with zero-copy entries for album cards.
		_playerName = null;
		_playerGold = 0;
		_playerGems = 0;
		_customDecks = new List<CardDeck>();
		_currentPlayerDeck = null;
		_currentHero = null;
		ownedHeroCollection = new List<OwnedHero>();
		ownedCardsCollection = new FullOwnedCardCollection(GetEmptyOwnedCardsList());
		UpdateCardCollection();
		activeQuests = new List<ActiveQuest>();
		nextQuestIndex = 0;
		maxSeasonRankStars = 0;
		unlockedPracticeDecks = new string[0];
		tutorialCompletedFlag = false;
		tutorialStageIndex = 0;
		activeExpansion = 0;
		inventoryTimestamp = 0;
	}

	private List<CardDeck> ParseDecks(PlayerData data)
	{
		List<CardDeck> decks = new List<CardDeck>();
		if (data.ownedCustomDecks == null)
		{
			return decks;
		}
		foreach (CustomDeckData deckData in data.ownedCustomDecks)
		{
			CustomDeckData deckInfo = deckData;
			// A null card list becomes empty, so the Length passed to CardDeck is 0 instead of
			// throwing.
			if (deckInfo.cardID == null)
			{
				deckInfo.cardID = new string[0];
			}
			CardDeck deck = new CardDeck(deckInfo, fullCardCollection, fullHeroCollection, deckInfo.cardID.Length);
			// Decks whose hero id no longer resolves are dropped from the loaded list.
			if (deck.deckHero == null)
			{
				Debug.LogWarning("Skipping saved deck " + deckInfo.deckName + " with unknown warlord " + deckInfo.heroID);
				continue;
			}
			decks.Add(deck);
		}
		return decks;
	}

	private CustomDeckData ExtractDeckInfo(CardDeck deck)
	{
		// Null entries are skipped and a null library saves as no cards; deckHero must be set
		// because its uniqueId is read without a check.
		string[] cardIds = deck.cardLibrary == null ? new string[0] : deck.cardLibrary.Where(x => x != null).Select(x => x.uniqueId).ToArray();
		return new CustomDeckData(deck.deckId, deck.deckName, deck.deckHero.uniqueId, cardIds, deck.deckIndexForHero, deck.lastEditTime);
	}

	private List<OwnedCard> ParseOwnedCardCollection(PlayerData data)
	{
		// Starts from the full zero-copy list, so cards missing from the save stay listed with 0
		// copies, while saved entries overwrite copies and the new flag.
		List<OwnedCard> ownedCards = GetEmptyOwnedCardsList();
		if (data.ownedCardsData == null)
		{
			return ownedCards;
		}
		foreach (OwnedCardData cardData in data.ownedCardsData)
		{
			OwnedCard ownedCard = ownedCards.Find(x => x.cardScript.uniqueId == cardData.cardID);
			if (ownedCard == null)
			{
				// A saved id missing from the starting list is looked up in cardCollection and
				// added, and ids found nowhere are skipped. When an id appears twice in the save,
				// the later entry's counts win.
				RawCardScript card = cardCollection.GetCard(cardData.cardID);
				if (card == null)
				{
					Debug.LogWarning("Skipping saved card with unknown id " + cardData.cardID);
					continue;
				}
				ownedCard = new OwnedCard(card, 0, false);
				ownedCards.Add(ownedCard);
			}
			ownedCard.numberOfCopies = cardData.numberOfCopies;
			ownedCard.isNewCard = cardData.isNewCard;
		}
		return ownedCards;
	}

	private List<OwnedHero> ParseHeroCollection(PlayerData data)
	{
		List<OwnedHero> heroes = new List<OwnedHero>();
		if (data.ownedHeroesData == null)
		{
			return heroes;
		}
		foreach (OwnedHeroData heroData in data.ownedHeroesData)
		{
			RawCardScript heroCard = GetHeroCard(heroData.cardID);
			if (heroCard == null)
			{
				Debug.LogWarning("Skipping saved warlord with unknown id " + heroData.cardID);
				continue;
			}
			OwnedHero hero = new OwnedHero(heroCard, heroData.chosenHeroPower, heroData.chosenHeroTrait, heroData.chosenDefenseBonus, heroData.expPoints);
			hero.chosenMercBonus = heroData.chosenMercBonus;
			hero.currentDeckId = heroData.currentDeckId;
			heroes.Add(hero);
		}
		return heroes;
	}

	private List<ActiveQuest> ParseActiveQuests(ActiveQuestData[] questsData)
	{
		List<ActiveQuest> quests = new List<ActiveQuest>();
		if (questsData == null)
		{
			return quests;
		}
		foreach (ActiveQuestData questData in questsData)
		{
			BasicQuestScript quest = FindQuest(questData.questID);
			if (quest == null)
			{
				Debug.LogWarning("Skipping saved quest with unknown id " + questData.questID);
				continue;
			}
			quests.Add(new ActiveQuest
			{
				questScript = quest,
				initialRawValue = questData.initialValue,
				lastRawValueShown = questData.lastValueShown,
				isUnique = oneOffQuestCollection != null && oneOffQuestCollection.questCollection != null && oneOffQuestCollection.questCollection.Contains(quest)
			});
		}
		return quests;
	}

	private BasicQuestScript FindQuest(string questId)
	{
		// oneOffQuestCollection is searched first, so an id found in both resolves to the one-off
		// quest, which ParseActiveQuests then marks isUnique.
		foreach (QuestCollection collection in new[] { oneOffQuestCollection, questCollection })
		{
			if (collection != null && collection.questCollection != null)
			{
				BasicQuestScript quest = collection.questCollection.Find(x => x != null && x.uniqueId == questId);
				if (quest != null)
				{
					return quest;
				}
			}
		}
		return null;
	}

	private void UpdateCardCollection()
	{
		if (ownedCardsCollection == null)
		{
			ownedCardsCollection = new FullOwnedCardCollection(GetEmptyOwnedCardsList());
		}
		foreach (RawCardScript card in fullCardCollection)
		{
			// Adds a zero-copy entry for each album card not yet listed, matching by reference
			// rather than id; cards flagged notInAlbum are never added.
			if (card != null && !card.notInAlbum && !ownedCardsCollection.ownedCards.Any(x => x.cardScript == card))
			{
				ownedCardsCollection.ownedCards.Add(new OwnedCard(card, 0, false));
			}
		}
		foreach (OwnedCard ownedCard in ownedCardsCollection.ownedCards)
		{
			// Sets isNew on the card itself, so it shows as new only when flagged and at least one
			// copy is owned.
			ownedCard.cardScript.isNew = ownedCard.isNewCard && ownedCard.numberOfCopies > 0;
		}
	}
	#endregion
}
