/*
 * Serializable record of one player's progress in one timed event, linked to the event by its
 * unique id. The parameterless constructor leaves every property at its default, and the other
 * constructor ties the record to an event and zeroes its counters.
 */
using UnityEngine;

[System.Serializable]
public class PlayerTimedEventData
{
    public PlayerTimedEventData()
    {

    }
    /// <summary>
    /// EventCompletedOnceFlag, StagesLost and EventVersion are not set here and keep their defaults
    /// of false, null and 0.
    /// </summary>
    public PlayerTimedEventData(TimedEventMainData timedEventData)
    {
        TimedEventID = timedEventData.UniqueId;
        AlreadySeenFlag = false;
        EventCompletedFlag = false;
        CurrentStage = 0;
        AttemptsLeft = 0;
        RankedScore = 0;
        NonRankedScore = 0;
        AmountPaid = 0;
    }

    public string TimedEventID { get; set; }
    public bool AlreadySeenFlag { get; set; }
    public bool EventCompletedFlag { get; set; }
    public bool EventCompletedOnceFlag { get; set; }
    public int CurrentStage { get; set; }
    public int AttemptsLeft { get; set; }
    public int RankedScore { get; set; }
    public int NonRankedScore { get; set; }
    public int AmountPaid { get; set; }
    public int[] StagesLost { get; set; }
    public int EventVersion { get; set; }
}
