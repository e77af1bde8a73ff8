/*
 * Asset that holds a tournament's two ids and its reward tiers, where each tier gives a list of
 * prizes to the ranks from startRank to endRank.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentData : ScriptableObject
{
    public string tournamentEventId;
    public string tournamentDataId;
    public List<TournamentReward> rewards = new List<TournamentReward>();

    [System.Serializable]
    public class TournamentReward
    {
        public int startRank;
        public int endRank;
        public List<EventPrizeData> prizes = new List<EventPrizeData>();
    }
}
