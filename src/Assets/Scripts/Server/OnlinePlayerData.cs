/*
 * Declares the records used for PlayFab results, cloud script calls and serialized player state,
 * plus a few types that carry logic. OnlineMineData turns a catalog entry and an inventory item's
 * CustomData into a countdown, and FullOwnedCardCollection tracks copy counts for OwnedCard
 * entries. PackBoxData packs its category and army into an itemID of the form "category:army",
 * which Init parses back. CustomExecuteCloudScriptRequest wraps every parameter object together
 * with a shared client version. PlayerRank moves a player up and down a ladder where smaller
 * wholeRank numbers are better and rank 0 uses elite positions instead of stars.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;

public class OnlinePlayerData
{
	public List<PackBoxData> PackBoxes { get; set;}
	public List<OnlineHeroData> Heroes { get; set;}
	public GetUserInventoryResult Inventory { get; set;}
	public Dictionary<string, string> Data { get; set;}
	public Dictionary<string, string> ReadOnlyData { get; set;}
	public Dictionary<string, TournamentData> TournamentData { get; set;}
	public List<string> PendingReferralGifts { get; set;}
	public List<TimedEventMainData> Events { get; set;}
	public int ActiveExpansions {get; set;}
	public string Username { get; set; }
	public bool VersionValid { get; set; }
	public List<string> Promotions {get; set;}
	public List<NewsPieceData> News {get; set;}
	public List<BalanceNewsData> BalanceNews {get; set;}
	public double ServerTime {get; set;}
	public long LastMessageReadTime {get; set;}
	public int NewRating {get; set;}
	public SeasonData SeasonData {get; set;}

	/// <summary>
	/// The OwnedHero constructor that takes this type copies CharacterId into playFabCharacterId
	/// and XP into expPoints.
	/// </summary>
	public class OnlineHeroData
	{
		public string CharacterId { get; set; }
		public string HeroId { get; set; }
		public int XP { get; set; }
	}

}

public class HeroesOnlineData
{
	//HeroId, then stat, then data
	public Dictionary<string, Dictionary<string, UserDataRecord>> heroesData = new Dictionary<string, Dictionary<string, UserDataRecord>>();
}

public class OnlineActiveQuest
{
	public string uniqueId { get; set; }
	public int initialRawValue { get; set; }
	public int lastRawValueShown { get; set; }
	public bool isUnique { get; set; } //if the quest is only given once per account
	public bool isNew { get; set; }//If the quest is new and previous quest needs to move down
}

public class OnlineRegistrationData
{
	public OnlineBoosterData BoosterData { get; set; }
	public int NumberGranted { get; set; }
}

public class OnlineDeckData
{
	public string Id { get; set; }
	public string Name { get; set; }
	public long LastEditTime { get; set; }
	public Dictionary<string, int> Cards { get; set; }
}

public class OnlineCardData
{
	public string CardType { get; set; }
	public string CardRace { get; set; }
	public int Rarity { get; set; }
	public string InAppProductId { get; set; }
}

public class CouponPrizeData
{
	public string ItemClass { get; set; }
	public string ItemId { get; set; }
	public int Quantity { get; set; }
	//May be null, but always set if a boss pack is granted
	public OnlineBoosterData OnlineBoosterData { get; set; }
}

public class OnlineBoosterData
{
	public PackBoxData boxData { get; set; }
	public List<PlayFab.ServerModels.GrantedItemInstance> grantedBoosters { get; set; }
	public string catalogItemId { get; set; }
}

public class OnlineQuestResult
{
	public string uniqueId { get; set; }
	public int reward { get; set; }
}

public class OnlineQuestUpdateResult
{
	public List<OnlineQuestResult> completedQuests { get; set; }
	public List<OnlineActiveQuest> currentQuests { get; set; }
}

public class OnlineTournamentReward
{
	public string tournamentDataId { get; set; }
	public string eventId { get; set; } //Just for debug
	public List<EventPrizeData> prizes { get; set; }
	public int position { get; set; }
	public CrappyDate startDate { get; set; }
	public CrappyDate endDate { get; set; }
	public int eventVersion { get; set; }
	public int tier { get; set; }
}

public class OnlineUpdateEndSeasonResponse
{
	public int LastSeasonLogin { get; set; }
	public int NewRating { get; set; }
	public List<OnlineTournamentReward> Rewards { get; set; }
	public int LegendPoints { get; set; }
	public LeaguePositionRecord HighestPosition { get; set; }
}

public class OnlineUpdateClosedDeckResponse
{
	public List<OnlineTournamentReward> Rewards { get; set; }
	public int WinCount { get; set; }
	public int ArenaMaxWins { get; set; }
	public int ArenaRuns { get; set; }
}

public class LeaguePositionRecord
{
	public int Position { get; set; }
	public int Rating { get; set; }
	public int Season { get; set; }
}

public class OnlineRewardResult
{
	public string prizeType { get; set; }
	public string prizeValue { get; set; }

	public EventPrizeType GetprizeType()
	{
		// Enum.Parse accepts a member name, matched case-sensitively, or a numeric string. A
		// numeric string such as "7" yields (EventPrizeType)7 even when no member has that value.
		// A null prizeType throws ArgumentNullException, and an unknown name throws
		// ArgumentException.
		EventPrizeType returnValue = (EventPrizeType)System.Enum.Parse(typeof(EventPrizeType), this.prizeType);
		return returnValue;
	}
}

public class OnlineMineDataSerialized
{	
	public string id { get; set; }
	public string name { get; set; }
	public int reward { get; set; }
	public int time { get; set; }
	public bool active { get; set; }
}

public class OnlineMineData
{
	public OnlineMineDataSerialized mineData;

	/// <summary>
	/// Reward, time and name (the catalog uniqueId) come from the catalog entry, while id, Active
	/// and StartTime come from the inventory item when it is present. Without a StartTime key,
	/// startTime stays DateTime.MinValue and isFinished stays false until UpdateCounter is called.
	/// </summary>
	public OnlineMineData( MineCollection.MineData catalogItem, ItemInstance itemInstance )
	{
		mineData = new OnlineMineDataSerialized();
		if( itemInstance != null )
			mineData.id = itemInstance.ItemInstanceId;
		mineData.reward = catalogItem.reward;
		mineData.name = catalogItem.uniqueId;
		mineData.time = catalogItem.time;
        if (itemInstance != null && itemInstance.CustomData != null)
        {
            if (itemInstance.CustomData.ContainsKey("Active"))
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws
                // FormatException on anything else.
                mineData.active = bool.Parse(itemInstance.CustomData["Active"]);
            }
            if (itemInstance.CustomData.ContainsKey("StartTime"))
            {
                // StartTime holds milliseconds since the Unix epoch in UTC, so "90000" is the
                // epoch plus 90 seconds. ToUniversalTime leaves this UTC value unchanged.
                startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(itemInstance.CustomData["StartTime"])).ToUniversalTime();
                UpdateCounter();
            }
        }
	}

	public DateTime startTime
	{
		get;
		set;
	}

	public bool isFinished
	{
		get;
		private set;
	}

	/// <summary>
	/// Remaining time is mineData.time minutes minus the time elapsed since startTime. For example,
	/// time 60 with a start 45 minutes ago returns 15 minutes with isFinished false, and 61 minutes
	/// after the start it returns minus one minute with isFinished true. isFinished is refreshed
	/// only by calling this method.
	/// </summary>
	public TimeSpan UpdateCounter()
	{
		TimeSpan timeToFinish = new TimeSpan( 0, mineData.time, 0 ) - ( DateTime.Now.ToUniversalTime() - startTime );
		isFinished = ( timeToFinish.TotalSeconds <= 0);
        return timeToFinish;
	}
}

public class InAppPurchaseData
{
	public string productId { get; set; }
	public EPurchaseState purchaseState { get; set; }
	public string platform { get; set; }
	public string transactionIdentifier { get; set; }

	public enum EPurchaseState { Processing = 0, Purchased = 1, ValidationSuccessful = 2, Consumed = 4 }

	/// <summary>
	/// The implicit values 0 to 4 match EPurchaseState by number for Started, Purchased,
	/// ReceiptValidated and Consumed. ProductGranted is 3, a value no EPurchaseState member has,
	/// since that enum jumps from 2 to 4.
	/// </summary>
	public enum PurchaseState 
	{
		Started,
		Purchased,
		ReceiptValidated,
		ProductGranted,
		Consumed
	}
}

[System.Serializable]
class PlayerAdditionalData
{
	public bool deckTipSeenFlag;
	public bool shopTipSeenFlag;
	public bool mainMenuTipSeenFlag;
	public bool skillsTipSeenFlag;
	public bool questsTipSeenFlag;
	public bool changeWarlordTipSeenFlag;
	public bool playTipSeenFlag;
	public bool ratedGameFlag;

	public int openedBoostersCount;
	public int lastOneOffQuestShown;

	public bool isGuestAccount;
	//Needs explicit choice. There may be no companion choice, but account name is free.
	public bool accountNameChosen;
}

[System.Serializable]
public struct CustomDeckData
{
	public string deckName;
	public string uniqueId;
	public string heroID;
	public string[] cardID;
	public int deckIndex;
	public DateTime lastEditTime;

	public CustomDeckData(string deckId, string deckName, string heroID, string[] cardID, int deckIndex, DateTime lastEditTime)
	{
		this.deckName = deckName;
		this.heroID = heroID;
		this.cardID = cardID;
		this.uniqueId = deckId;
		this.deckIndex = deckIndex;
		this.lastEditTime = lastEditTime;
	}
}

[System.Serializable]
struct OwnedCardData
{

	public string cardID;
	public int numberOfCopies;
	public bool isNewCard;

	public OwnedCardData(string cardID, int numberOfCopies, bool isNewCard)
	{
		this.cardID = cardID;
		this.numberOfCopies = numberOfCopies;
		this.isNewCard = isNewCard;
	}

}

public class OwnedCard
{
	public RawCardScript cardScript;
	public int numberOfCopies;
	public bool isNewCard;
	
	/// <summary>
	/// A card counts as new only when it starts with exactly one copy and newCard is true. In that
	/// case isNew is also set on the referenced RawCardScript, so every holder of that card script
	/// sees the flag.
	/// </summary>
	public OwnedCard(RawCardScript cardScript, int numberOfCopies, bool newCard)
	{
		this.cardScript = cardScript;
		this.numberOfCopies = numberOfCopies;
		
		if(this.numberOfCopies == 1 && newCard)
		{
			isNewCard = true;
			cardScript.isNew = true;
		}
	}

	public bool active
	{
		get
		{
			// For example, expansionPack 2 with activeExpansion 1 is inactive.
			return ((int)cardScript.expansionPack <= PlayerDataManager.singletonManager.activeExpansion);
		}
	}
}

public class OwnedHero
{
	public RawCardScript cardScript; //To sort them by race (class actually)
	public int expPoints; // XP to next level
	//Chosen bonus
	public ChosenSkill chosenHeroPower;
	public ChosenSkill chosenHeroTrait;
	public ChosenSkill chosenDefenseBonus;
	public ChosenSkill chosenMercBonus;
	public string currentDeckId;
	public bool syncedToServer;

    //PlayfabData
    public string playFabCharacterId;
	
	//Original chosen bonuses will be the ones with a +0
	public OwnedHero(RawCardScript cardScript)
	{
		this.cardScript = cardScript;
		// A fresh hero starts with expPoints 1 and the first choice for all four skills.
		this.expPoints = 1; // XP to next level
		this.chosenHeroPower = ChosenSkill.First;
		this.chosenHeroTrait = ChosenSkill.First;
		this.chosenDefenseBonus = ChosenSkill.First;
		this.chosenMercBonus = ChosenSkill.First;

    }
	
    /// <summary>
    /// onlineHeroData must not be null; only XP and the character id come from it, and all four
    /// skills start at First.
    /// </summary>
    public OwnedHero(RawCardScript cardScript, OnlinePlayerData.OnlineHeroData onlineHeroData )
    {
        this.cardScript = cardScript;
        this.expPoints = onlineHeroData.XP;
        this.chosenHeroPower = ChosenSkill.First;
        this.chosenHeroTrait = ChosenSkill.First;
        this.chosenDefenseBonus = ChosenSkill.First;
        this.chosenMercBonus = ChosenSkill.First;
        playFabCharacterId = onlineHeroData.CharacterId;
        Debug.Log("Created OwnedHero with playFabCharacterId " + playFabCharacterId);
    }


	/// <summary>
	/// The merc bonus is not a parameter, so this constructor sets it to First.
	/// </summary>
	public OwnedHero(RawCardScript cardScript, ChosenSkill chosenPower, ChosenSkill chosenTrait, ChosenSkill chosenDefense, int expPoints)
	{
		this.cardScript = cardScript;
		this.expPoints = expPoints;
		this.chosenHeroPower = chosenPower;
		this.chosenHeroTrait = chosenTrait;
		this.chosenDefenseBonus = chosenDefense;
		this.chosenMercBonus = ChosenSkill.First;
	}

	/// <summary>
	/// Copies the card's uniqueId, XP, the four chosen skills and currentDeckId; playFabCharacterId
	/// and syncedToServer are not part of the result.
	/// </summary>
	public OwnedHeroData GetSerialData()
	{
		return new OwnedHeroData() {
			cardID = cardScript.uniqueId, 
			expPoints = this.expPoints, 
			chosenHeroPower = this.chosenHeroPower, 
			chosenHeroTrait = this.chosenHeroTrait,
			chosenDefenseBonus = this.chosenDefenseBonus,
			chosenMercBonus = this.chosenMercBonus,
			currentDeckId = this.currentDeckId };
	}
}


public class FullOwnedCardCollection
{

	public List<OwnedCard> ownedCards;
	
	/// <summary>
	/// The list is kept by reference, so changes made here show in the caller's list and the other
	/// way round.
	/// </summary>
	public FullOwnedCardCollection(List<OwnedCard> cards)
	{
		this.ownedCards = cards;
	}
	
	/// <summary>
	/// Cards are matched by reference to their RawCardScript. An existing entry gains one copy and
	/// is flagged new only if it had zero copies and newCard is true, as happens after every copy
	/// was removed. A card with no entry gets a new OwnedCard with one copy.
	/// </summary>
	public void AddCard(RawCardScript card, bool newCard = false)
	{
		if(card == null)
		{
			Debug.LogError("Trying to add null card");
			return;
		}

		OwnedCard existingCopies = ownedCards.Where(x => x.cardScript == card).FirstOrDefault();
		if(existingCopies != null)
		{
			if(existingCopies.numberOfCopies == 0 && newCard)
			{
				existingCopies.isNewCard = true;
				card.isNew = true;
			}

			existingCopies.numberOfCopies = existingCopies.numberOfCopies + 1;
		}
		else
		{
			ownedCards.Add(new OwnedCard(card, 1,newCard));
		}
	}

	/// <summary>
	/// Matches by uniqueId and removes numCards copies only when at least that many are owned;
	/// otherwise nothing changes, so removing 3 from 2 copies leaves 2. Entries stay in the list
	/// even at zero copies.
	/// </summary>
	public void RemoveCard(string cardId, int numCards)
	{
		OwnedCard existingCopies = ownedCards.Where(x => x.cardScript.uniqueId == cardId).FirstOrDefault();

		Debug.Log("Removing card " + cardId + ", numCopies " + (existingCopies != null ? existingCopies.numberOfCopies : 0));
		if (existingCopies != null && existingCopies.numberOfCopies >= numCards)
		{
			existingCopies.numberOfCopies -= numCards;
		}
		else
		{
			Debug.Log("Can't find card in collection to remove: " + cardId);
		}
	}
	
	/// <summary>
	/// Removes one copy by reference match and never goes below zero. card must not be null,
	/// because its name is read for the log before the check.
	/// </summary>
	public void RemoveCard(RawCardScript card)
	{
		OwnedCard existingCopies = ownedCards.Where(x => x.cardScript == card).FirstOrDefault();

		Debug.Log("Removing card " + card.cardName + ", numCopies " + (existingCopies != null ? existingCopies.numberOfCopies : 0));
		if(existingCopies != null && existingCopies.numberOfCopies > 0)
		{
			existingCopies.numberOfCopies = existingCopies.numberOfCopies - 1;
		}
		else
		{
			Debug.Log("Can't find card in collection to remove: " + card.cardName);
		}
	}
	
	/// <summary>
	/// Returns 0 both for a card with no entry and for an entry whose copies were all removed.
	/// </summary>
	public int GetOwnedCopies(RawCardScript card)
	{
		OwnedCard existingCopies = ownedCards.Where(x => x.cardScript == card).FirstOrDefault();
		if(existingCopies != null)
		{
			return existingCopies.numberOfCopies;
		}
		
		return 0;
	}

}


public class PackBoxData
{
    
	public string itemCatalogId;
	public string itemInventoryId;
	
    /// <summary>
    /// Sets only slotSpriteIndexes; emptySlots stays null and itemID stays unset, so itemID must be
    /// assigned before Init.
    /// </summary>
    public PackBoxData()
    {
		slotSpriteIndexes = SupportMethods.GetNewBoxData();
	}

	public PackBoxData(ShopItemCategory category, int unopenedPacks, int boxIndex, bool alwaysShown, CardArmy boxArmy)
	{
		this.packsUnopened = unopenedPacks;
		this.emptySlots = new bool[GameStaticData.packBoxSize];
		this.slotSpriteIndexes = SupportMethods.GetNewBoxData();
		this.armyColor = boxArmy;
		// Category and army are stored as integers, so category 3 with army 1 gives "3:1". The
		// category property itself is filled later by Init.
		this.itemID = string.Format("{0}:{1}", (int)category, (int)boxArmy);
		this.legendaryFound = false;
	}

	public PackBoxData(ItemData shopItem)
	{
		this.packsUnopened = shopItem.itemQuantity;
		this.slotSpriteIndexes = SupportMethods.GetNewBoxData();
		this.emptySlots = new bool[GameStaticData.packBoxSize];
		this.itemID = string.Format("{0}:{1}", (int)shopItem.itemCategory, (int)shopItem.itemArmy);
		this.armyColor = shopItem.itemArmy;
	}

	public string itemID { get; set; }
	public bool[] emptySlots { get; set; }
	public bool legendaryFound { get; set; }
	public int[] slotSpriteIndexes { get; set; }
	public int packsUnopened { get; set; }
	public CardArmy armyColor { get; set; }
	public ShopItemCategory category { get; set; }

	/// <summary>
	/// Reverses the itemID encoding, so "3:1" gives (ShopItemCategory)3 and (CardArmy)1. An itemID
	/// without a colon throws IndexOutOfRangeException when the second part is read.
	/// </summary>
	public void Init()
	{
		string[] _itemParts = itemID.Split(':');
		
		category = (ShopItemCategory)System.Enum.Parse(typeof(ShopItemCategory), _itemParts[0]);
		armyColor = (CardArmy)System.Enum.Parse(typeof(CardArmy), _itemParts[1]);
	}	

	/// <summary>
	/// Refreshes slot sprites and clears the slot and legendary flags, keeping itemID,
	/// packsUnopened, category and army.
	/// </summary>
	public void Reset()
	{
		this.slotSpriteIndexes = SupportMethods.GetNewBoxData();
		this.emptySlots = new bool[GameStaticData.packBoxSize];
		this.legendaryFound = false;
	}
}

public class OnlineRankedMatchResult
{
	public int XP { get; set; }

	public int NewRating { get; set; }
	public int EarnedRating { get; set; }
	public int NewOpponentRating { get; set; }
	public int EarnedOpponentRating { get; set; }
	public int Reward { get; set; }
	public int LastSeasonPlayed { get; set; }
}

public class EventMatchResult
{
	public int attempts { get; set; }
	public int XP { get; set; }

	public int TournamentTotalVictories { get; set; }
	public int CurrentTournamentVictories { get; set; }
	public int BestTournamentVictories { get; set; }
	
	public int TournamentRank { get; set; }
	public int[] StagesLost { get; set; }
}

public class CustomExecuteCloudScriptRequest : ExecuteCloudScriptRequest
{

	/// <summary>
	/// Static, so every request shares one value, which SetParams reads at call time.
	/// </summary>
	public static string ClientVersion = string.Empty;

	public CustomExecuteCloudScriptRequest(string action)
	{
		this.FunctionName = action;
	}

	public void SetParams(object param)
	{
		// The caller's object is nested under clientData next to clientVersion, not sent at the
		// top level.
		this.FunctionParameter = new { clientVersion = ClientVersion, clientData = param };
	}

}

[System.Serializable]
public class MailchimpData
{

	public string email_address;
	public string language;
	public MailchimpMergeFields merge_fields;
	public string status = "subscribed";

	public MailchimpData(string email, string playerName, string languageCode)
	{
		this.email_address = email;
		this.merge_fields = new MailchimpMergeFields(playerName);
		this.language = languageCode;
	}

}

[System.Serializable]
public class OnlineHighestPosition
{
    public int Position { get; set; }
    public int Season { get; set; }
    public int Rating { get; set; }
}

[System.Serializable]
public class MailchimpMergeFields
{

	public string FNAME;

	public MailchimpMergeFields(string playerName)
	{
		this.FNAME = playerName;
	}

}

[System.Serializable]
public class Tips
{
    public Tips()
    {
    }

    public int maxHeroLevel;
	public List<string> tips = new List<string>();
}

[System.Serializable]
public class SeasonData
{
    public int SeasonNumber;
    public string StatisticName;
    public string PreviousStatisticName;
}

[System.Serializable]
public class TipsData
{
	public TipsData()
	{
	}
	
	public bool tutorialCompletedFlag{ get; set; }
	public int tutorialStageIndex{ get; set; }
	public bool signedOutOfGooglePlayFlag{ get; set; } //this flag is TRUE if the player started out the process of disassociate.
	public bool deckTipSeenFlag{ get; set; }
	public bool mainMenuTipSeenFlag{ get; set; }
	public bool skillsTipSeenFlag{ get; set; }
	public bool questsTipSeenFlag{ get; set; }
	public bool changeWarlordTipSeenFlag{ get; set; }
	public bool ratedGameFlag{ get; set; }
	public bool deckEditedFlag{ get; set; }
}

//Here, define all "counters" being tracked for the server, and that you need to be updated on match end results for quest purposes
[System.Serializable]
public class QuestCountersDataA
{
    public QuestCountersDataA()
    {
    }
    
	public int rankedMatchesPlayed{ get; set; }
	public int rankedMatchesWon{ get; set; }

    public int casualMatchesPlayed { get; set; }
    public int casualMatchesWon { get; set; }
    public int practiceMatchesPlayed { get; set; }
    public int practiceMatchesWon { get; set; }

    public int rankedMinionsPlayed { get; set; }
    public int rankedSpellsPlayed { get; set; }
	public int rankedMinionsKilled { get; set; }

	public int openedBoostersCount { get; set; }
}

[System.Serializable]
public class QuestCountersDataB
{
    public QuestCountersDataB()
    {
    }

    public int practiceMinionsPlayed { get; set; }
    public int practiceSpellsPlayed { get; set; }
    public int practiceMinionsKilled { get; set; }
    public int casualMinionsPlayed { get; set; }
    public int casualSpellsPlayed { get; set; }
    public int casualMinionsKilled { get; set; }
}

public class PlayerRank
{
	/// <summary>
	/// Smaller is better. At rank 0, elitePos orders players; at any other rank, numStars counts
	/// progress within it.
	/// </summary>
	public int wholeRank;
	public int numStars;
	public int elitePos;

    public PlayerRank(int wholeRank, int numStars, int elitePos)
    {
        this.wholeRank = wholeRank;
        this.numStars = numStars;
        this.elitePos = elitePos;
    }

	public int GetRankTier()
	{
		// Integer division groups ranks in fives: 0 gives tier 0, 1 to 5 tier 1, 6 to 10 tier 2,
		// 11 to 15 tier 3, 16 to 20 tier 4 and 21 to 25 tier 5. For example, rank 12 gives 16 / 5
		// = 3.
		int tier = (this.wholeRank + 4) / 5;

		return tier;
	}

	/// <summary>
	/// Returns the entry rank of the next better tier, which is the largest rank number in that
	/// tier, so rank 12 (tier 3) gives rank 10. At rank 0 the target is elite position 10 when
	/// elitePos is above 10, and position 1 otherwise. Tiers above 5 log an error and return elite
	/// position 1.
	/// </summary>
	public PlayerRank GetNextRankTier()
	{
		switch (this.GetRankTier())
		{
            //Unranked
		    case 0:
                    if (this.elitePos > 10) {
                        return new PlayerRank(0, 0, 10);
                    }
                    return new PlayerRank(0, 0, 1);
                //Legendary
		    case 1:
		    	return new PlayerRank (0, 0, GameStaticData.eliteRankEntryPoint);
		    	//Gold 4
		    case 2:
		    	return new PlayerRank (5, 0, 0);
		    	//Silver 3
		    case 3:
		    	return new PlayerRank (10, 0, 0);
		    	//Bronze 2
		    case 4:
		    	return new PlayerRank (15, 0, 0);
		    	//Bronze 1
		    case 5:
		    	return new PlayerRank (20, 0, 0);
		    default:
		    	Debug.LogError ("Can't find next rank for rank " + this.wholeRank + ", stars " + this.numStars + ", elitePos " + this.elitePos);
		    	return new PlayerRank (0, 0, 1);
		}
	}

	/// <summary>
	/// Stars per rank by tier: 0 for rank 0, 5 for ranks 1 to 5, then 4 and 3, and 2 for both tiers
	/// 4 and 5. Any other tier logs an error and returns 2.
	/// </summary>
	public int GetMaxStarsForTier()
	{
		switch (this.GetRankTier())
		{
        //Unranked
		case 0:
            return 0;
        //Legendary
        case 1:
			return 5;
		//Gold 4
		case 2:
			return 4;
		//Silver 3
		case 3:
			return 3;
		//Bronze 2
		case 4:
			return 2;
        //Bronze 1
        case 5:
			return 2;//Can't go any lower
		default:
			Debug.LogError ("Can't find number of stars for tier " + this.GetRankTier ());
			return 2;
		}
	}

	/// <summary>
	/// At rank 0, elitePos moves one place toward 1 and stops there. Elsewhere the full check uses
	/// the current tier's maximum before wholeRank changes: rank 7 with 4 stars becomes rank 6 with
	/// 1 star, while rank 7 with 2 stars gains a star.
	/// </summary>
	public void IncreaseRank()
	{
		//Legendary
		if (wholeRank == 0)
		{
			if (elitePos > 1)
			{
				elitePos--;
			}
		}
		// Ranked or worse
		else
		{
			//Top of the rank. Need to increase rank
			if(this.numStars == GetMaxStarsForTier())
			{
				this.wholeRank--;

				// Reaching rank 0 sets elitePos but leaves numStars unchanged.
				if (wholeRank == 0) {
					this.elitePos = GameStaticData.eliteRankEntryPoint;
				}
				else {

					this.numStars = 1; //Always need 1 star to progress to a higher tier.
				}

			}
			else
			{
				this.numStars++;
			}
		}
	}
	
	/// <summary>
	/// At rank 0 the player drops only from exactly the elite entry position, going to rank 1 with
	/// that tier's 5 stars; other elite positions are left unchanged. Elsewhere, a drop from 1 star
	/// takes the new tier's maximum, computed after the increment, so rank 10 with 1 star becomes
	/// rank 11 with 3 stars.
	/// </summary>
	public void DecreaseRank()
	{
		//Legendary
		if (wholeRank == 0)
		{
			if (elitePos == GameStaticData.eliteRankEntryPoint)
			{
				this.wholeRank++;
				this.numStars = GetMaxStarsForTier();
			}
		}
		else
		{
			//Times to get demoted a rank
			if(numStars == 1)
			{
				this.wholeRank++;
				this.numStars = GetMaxStarsForTier();
			}
			else
			{
				this.numStars--;
			}
		}
	}

	public bool CanLoseStars()
	{
		// False for any rank above 20 and for rank 20 at 1 star, while rank 20 with 2 stars can
		// still drop. DecreaseRank makes no such check itself.
		return !(this.wholeRank > 20
		       	|| (this.wholeRank == 20 && this.numStars == 1));
	}

	/// <summary>
	/// Returns true when this rank is better: a smaller wholeRank first, then a smaller elitePos at
	/// rank 0, or more stars at the same other rank. Equal ranks return false. For example, (7, 1,
	/// 0) beats (8, 4, 0), and (5, 3, 0) beats (5, 2, 0).
	/// </summary>
	public bool IsHigherThan(PlayerRank otherRank)
	{
		if(otherRank.wholeRank > this.wholeRank)
		{
			return true;
		}
		else if(otherRank.wholeRank < this.wholeRank)
		{
			return false;
		}
		else
		{
			//Both are Legend
			if(otherRank.wholeRank == 0)
			{
				//Lower is better/more rank(1 is the best and on the rank list top)
				return otherRank.elitePos > this.elitePos;
			}
			//This rank is within normal ranks
			else
			{
				//Lower is better
				return otherRank.numStars < this.numStars;
			}
		}
	}

}
