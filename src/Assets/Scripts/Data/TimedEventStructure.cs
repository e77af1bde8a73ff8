/*
 * Serializable data for a timed event and its stages, stored in private [SerializeField] fields
 * that Unity writes and reads. Public properties expose most enum fields as strings: getters
 * return the enum name, and setters turn a name back into the enum with Enum.Parse. Typed Get
 * methods return the raw enum, so callers can skip that string round trip. TimedEventMainData
 * carries the event-wide settings plus a public stageData list. Each entry in that list is a
 * TimedEventStageData describing one stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//serializable object with all the event values
[Serializable]
public class TimedEventMainData
{
	[SerializeField]
	private string uniqueId;

	[SerializeField]
	private string minClientVersion;

	[SerializeField]
	private TimedEventType eventType;

	[SerializeField]
	private int costInGems;

	[SerializeField]
	private int initialChances;

	[SerializeField]
	private EventBattleBg introSprite;

	[SerializeField]
	private string eventTextFrom;

	[SerializeField]
	private EventLocation mapLocation;

	[SerializeField]
	private CardArmy exclusiveForArmy, mustNotOwnArmy;

	[SerializeField]
	private int minWarlordLevel;

	[SerializeField]
	private bool canPlayMultipleTimesFlag, restartFromLastTime;

	[SerializeField]
	private string blockingEventID, epicForId;

	[SerializeField]
	private int xpPerVictory, xpPerDefeat;

	[SerializeField]
	private bool timedDungeonFlag;

	[SerializeField]
	private CrappyDate startDate, endDate;

	[SerializeField]
	private string eventStatName;

	[SerializeField]
	private int eventVersion;

	[SerializeField]
	private int eventVersionPreprod, eventVersionLive;

	/// <summary>
	/// StageTracker treats every entry except the last as a regular stage and counts the last one
	/// as the boss.
	/// </summary>
	public List<TimedEventStageData> stageData;

	/// <summary>
	/// Has no setter and can only be read through IsTestEvent.
	/// </summary>
	[SerializeField]
	private bool testEvent;

	//getters/setters
	public string UniqueId {
		get { return uniqueId; }
		set { uniqueId = value; }
	}

	public string MinClientVersion {
		get { return minClientVersion; }
		set { minClientVersion = value; }
	}

	/// <summary>
	/// Enum.Parse is case-sensitive and throws ArgumentException for a name not in TimedEventType.
	/// A numeric string such as "3" is accepted as that value.
	/// </summary>
	public string EventType {
		get { return eventType.ToString(); }
		set { eventType = (TimedEventType)Enum.Parse (typeof(TimedEventType), value); }
	}

	public string IntroSprite {
		get { return introSprite.ToString (); }
		set { introSprite = (EventBattleBg)Enum.Parse (typeof(EventBattleBg), value); }
	}

	public int CostInGems {
		get { return costInGems; }
		set { costInGems = value; }
	}

	public int InitialChances {
		get { return initialChances; }
		set { initialChances = value; }
	}

	public string EventTextFrom {
		get { return eventTextFrom; }
		set { eventTextFrom = value; }
	}

	/// <summary>
	/// Unlike the other enum setters, an unknown name does not throw here and falls back to City.
	/// </summary>
	public string MapLocation {
		get { return mapLocation.ToString (); }
		set { 
			// With a string argument, Enum.IsDefined needs an exact, case-sensitive name match, so
			// "city" fails the check and gives City through the else branch. A null value makes
			// IsDefined throw.
			if (Enum.IsDefined (typeof(EventLocation), value)) {
				mapLocation = (EventLocation)Enum.Parse (typeof(EventLocation), value); 
			} else {
				mapLocation = EventLocation.City;
			}
		}
	}

	/// <summary>
	/// Throws on an unknown name, the same as the other Enum.Parse setters.
	/// </summary>
	public string ExclusiveForArmy {
		get { return exclusiveForArmy.ToString (); }
		set { exclusiveForArmy = (CardArmy)Enum.Parse (typeof(CardArmy), value); }
	}

	public string MustNotOwnArmy {
		get { return mustNotOwnArmy.ToString (); }
		set { mustNotOwnArmy = (CardArmy)Enum.Parse (typeof(CardArmy), value); }
	}

	public int MinWarlordLevel {
		get { return minWarlordLevel; }
		set { minWarlordLevel = value; }
	}

	public bool CanPlayMultipleTimesFlag {
		get { return canPlayMultipleTimesFlag; }
		set { canPlayMultipleTimesFlag = value; }
	}

	/// <summary>
	/// The property name differs from its field, restartFromLastTime.
	/// </summary>
	public bool RestartFromLastTimeFlag {
		get { return restartFromLastTime; }
		set { restartFromLastTime = value; }
	}

	public string BlockingEventID {
		get { return blockingEventID; }
		set { blockingEventID = value; }
	}

	public string EpicForID {
		get { return epicForId; }
		set { epicForId = value; }
	}

	public int XpPerVictory {
		get { return xpPerVictory; }
		set { xpPerVictory = value; }
	}

	public int XpPerDefeat {
		get { return xpPerDefeat; }
		set { xpPerDefeat = value; }
	}

	public string EventStatName {
		get { return eventStatName; }
		set { eventStatName = value; }
	}

	/// <summary>
	/// Reads and writes eventVersionLive. eventVersion and eventVersionPreprod are not touched by
	/// any accessor in this class.
	/// </summary>
	public int CurrentEventVersion {
		get { return eventVersionLive; }
		set { eventVersionLive = value; }
	}

	public bool TimedDungeonFlag {
		get { return timedDungeonFlag; }
		set { timedDungeonFlag = value; }
	}

	public CrappyDate StartDate {
		get { return startDate; }
		set { startDate = value; }
	}

	public CrappyDate EndDate {
		get { return endDate; }
		set { endDate = value; }
	}

	public CardArmy GetExclusiveForArmy () {
		return exclusiveForArmy;
	}

	public CardArmy GetMustNotOwnArmy () {
		return mustNotOwnArmy;
	}

	public EventLocation GetMapLocation () {
		return mapLocation;
	}

	public TimedEventType GetEventType () {
		return eventType;
	}

	public EventBattleBg GetEventIntroSprite () {
		return introSprite;
	}

	public bool IsTestEvent () {
		return testEvent;
	}
}

/// <summary>
/// One event stage: its type, the enemy and player deck ids, its background and its prize data.
/// </summary>
[Serializable]
public class TimedEventStageData
{
	[SerializeField]
	private TimedEventStageType stageType;

	[SerializeField]
	private string enemyDeckID;

	[SerializeField]
	private EventBattleBg stageBg;

	[SerializeField]
	private string playerDeckID;

	[SerializeField]
	private EventPrizeData prizeData;

	//getters/setters
	public string StageType {
		get { return stageType.ToString (); }
		// Throws ArgumentException for a name that is not in TimedEventStageType.
		set { stageType = (TimedEventStageType)Enum.Parse (typeof(TimedEventStageType), value); }
	}

	public string EnemyDeckID {
		get { return enemyDeckID; }
		set { enemyDeckID = value; }
	}

	public string StageBg {
		get { return stageBg.ToString (); }
		set { stageBg = (EventBattleBg)Enum.Parse (typeof(EventBattleBg), value); }
	}

	public string PlayerDeckID {
		get { return playerDeckID; }
		set { playerDeckID = value; }
	}

	public EventPrizeData PrizeData {
		get { return prizeData; }
		set { prizeData = value; }
	}

	public TimedEventStageType GetStageType () {
		return stageType;
	}

	public EventBattleBg GetStageBg () {
		return stageBg;
	}

	public EventPrizeData GetEventPrizeData () {
		return prizeData;
	}
}
