/*
 * Works out achievement state from player data and keeps the claimed rank of each achievement.
 * Saved data is a dictionary from each AvailableAchievements name to its claimed rank, 0 to 3,
 * where 3 means completed. GetAchievementProgressList builds one AchievementProgress per enum
 * value. Progress comes from player statistics, while the target, gem prize and numeric-progress
 * flag come from per-rank tables. An achievement is claimable when progress reaches the target for
 * its current rank and the rank is below 3; UpdateAchievementClaim then raises the stored rank by
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Achievements 
{
    /// <summary>
    /// Starts every enum value at rank 0, keyed by its name string.
    /// </summary>
    public static Dictionary<string, int> CreateAchievementsData()
    {
        var newData = new Dictionary<string, int>();
        foreach (AvailableAchievements achievement in Enum.GetValues(typeof(AvailableAchievements)))
        {
            newData.Add(achievement.ToString(), 0);
        }

        return newData;
    }

    /// <summary>
    /// Changes and returns the dictionary passed in, not a copy. For every enum value, a missing
    /// key is added at rank 0, so the result covers the whole enum even from older data. Only the
    /// claimed achievement changes: a rank r from 0 to 2 becomes r + 1.
    /// </summary>
    public static Dictionary<string, int> UpdateAchievementClaim(Dictionary<string, int> currentData, AvailableAchievements achievementClaimed)
    {
        var achievementsData = currentData;
        foreach (AvailableAchievements achievement in Enum.GetValues(typeof(AvailableAchievements)))
        {
            if (!achievementsData.ContainsKey(achievement.ToString()))
            {
                achievementsData.Add(achievement.ToString(), 0);
            }

            if (achievement != achievementClaimed)
            {
                continue;
            }

            var currentRank = achievementsData[achievement.ToString()];
            // Rank 3 or above is already complete and a negative rank is invalid. Both are logged
            // and left unchanged.
            if (currentRank >= 3 || currentRank < 0)
            {
                Debug.LogError("Trying to claim achievement " + achievement + " where current rank is " + currentRank);
                continue;
            }

            achievementsData[achievement.ToString()] = currentRank + 1;
            Debug.Log("UpdateAchievementClaim for " + achievement + " to rank " + achievementsData[achievement.ToString()]);
        }

        return achievementsData;
    }

    public static List<AchievementProgress> GetAchievementProgressList(PlayerDataManager playerData)
    {
        List<AchievementProgress> achievementProgressList = new List<AchievementProgress>();
        foreach (AvailableAchievements achievement in Enum.GetValues(typeof(AvailableAchievements)))
        {
            int currentRank = 0;
            // Null data or a missing key falls back to rank 0, so a player with no saved data sees
            // every achievement at its first rank.
            if (playerData.achievementsData != null && playerData.achievementsData.ContainsKey(achievement.ToString()))
            {
                currentRank = playerData.achievementsData[achievement.ToString()];
            }

            achievementProgressList.Add(GetAchievementProgress(achievement, currentRank, playerData));
        }

        return achievementProgressList;
    }

    /// <summary>
    /// Progress depends only on player data, while target, prize and display flag depend on rank.
    /// The same stats can therefore be claimable at one rank and short of target at the next.
    /// </summary>
    public static AchievementProgress GetAchievementProgress(AvailableAchievements achievement, int currentRank, PlayerDataManager playerData)
    {
        AchievementProgress achievementProgress = new AchievementProgress();
        achievementProgress.achievement = achievement;
        achievementProgress.currentRank = currentRank;
        achievementProgress.currentProgress = GetAchievementProgress(achievement, playerData);
        achievementProgress.currentTarget = GetAchievementTarget(achievement, achievementProgress.currentRank);
        achievementProgress.currentGemsPrize = GetAchievementGems(achievement, achievementProgress.currentRank);
        achievementProgress.showProgress = GetShowAchievementProgress(achievement, achievementProgress.currentRank);

        return achievementProgress;
    }

    /// <summary>
    /// Example: if only WinRank and ArenaRuns are claimable, this returns 2.
    /// </summary>
    public static int GetAchievementsPendingToClaim(PlayerDataManager playerData)
    {
        List<AchievementProgress> achievementProgressList = Achievements.GetAchievementProgressList(playerData);

        int pendingAchievements = 0;
        for (int i = 0; i < achievementProgressList.Count; i++)
        {
            if (CanClaimAchievement(achievementProgressList[i]))
            {
                pendingAchievements++;
            }
        }

        return pendingAchievements;
    }

    public static bool CanClaimAchievement(AchievementProgress achievementProgress)
    {
        // Example: WinRank at rank 0 with 5 wins meets its target of 5. At rank 3 nothing is
        // claimable, whatever the progress.
        bool canClaimAchievement = achievementProgress.currentProgress >= achievementProgress.currentTarget;
        canClaimAchievement &= !AchievementCompleted(achievementProgress);
        return canClaimAchievement;
    }

    public static bool AchievementCompleted(AchievementProgress achievementProgress)
    {
        return achievementProgress.currentRank >= 3;
    }

    /// <summary>
    /// Returns the rank that claiming would reach; rank 2 gives 3.
    /// </summary>
    public static int GetNextRank(AchievementProgress achievementProgress)
    {
        var achievement = achievementProgress.achievement;
        return achievementProgress.currentRank + 1;
    }

    /// <summary>
    /// Picks one of three ids per type: rank 1 gives the _2 id, rank 2 the _3 id, and any other
    /// rank, including 0, the _1 id. A type outside the switch is logged and gets an empty string.
    /// </summary>
    public static string GetGlobalAchievementId(AvailableAchievements achievementType, int rank)
    {
        switch (achievementType)
        {
            case AvailableAchievements.Register:
            {
                switch (rank)
                {
                    case 1:
                        return "GPGS_ACHIEVEMENT_ID_REGISTER_2";
                    case 2:
                        return "GPGS_ACHIEVEMENT_ID_REGISTER_3";
                    default:
                        return "GPGS_ACHIEVEMENT_ID_REGISTER_1";
                }
            }
            case AvailableAchievements.Campaign:
            {
                switch (rank)
                {
                    case 1:
                        return "GPGS_ACHIEVEMENT_ID_CAMPAIGN_2";

                    case 2:
                        return "GPGS_ACHIEVEMENT_ID_CAMPAIGN_3";

                    default:
                        return "GPGS_ACHIEVEMENT_ID_CAMPAIGN_1";
                }
            }
            case AvailableAchievements.CollectCards:
            {
                switch (rank)
                {
                    case 1:
                        return "GPGS_ACHIEVEMENT_ID_COLLECT_CARDS_2";
                    case 2:
                        return "GPGS_ACHIEVEMENT_ID_COLLECT_CARDS_3";
                    default:
                        return "GPGS_ACHIEVEMENT_ID_COLLECT_CARDS_1";
                }
            }
            case AvailableAchievements.PlayRank:
            {
                switch (rank)
                {
                    case 1:
                        return "GPGS_ACHIEVEMENT_ID_PLAY_RANK_2";
                    case 2:
                        return "GPGS_ACHIEVEMENT_ID_PLAY_RANK_3";
                    default:
                        return "GPGS_ACHIEVEMENT_ID_PLAY_RANK_1";
                }
            }
            case AvailableAchievements.WinRank:
            {
                switch (rank)
                {
                    case 1:
                        return "GPGS_ACHIEVEMENT_ID_WIN_RANK_2";
                    case 2:
                        return "GPGS_ACHIEVEMENT_ID_WIN_RANK_3";
                    default:
                        return "GPGS_ACHIEVEMENT_ID_WIN_RANK_1";
                }
            }
            case AvailableAchievements.ArenaRuns:
            {
                switch (rank)
                {
                    case 1:
                        return "GPGS_ACHIEVEMENT_ID_ARENA_RUNS_2";
                    case 2:
                        return "GPGS_ACHIEVEMENT_ID_ARENA_RUNS_3";
                    default:
                        return "GPGS_ACHIEVEMENT_ID_ARENA_RUNS_1";
                }
            }
            case AvailableAchievements.ArenaWins:
            {
                switch (rank)
                {
                    case 1:
                        return "GPGS_ACHIEVEMENT_ID_ARENA_WINS_2";
                    case 2:
                        return "GPGS_ACHIEVEMENT_ID_ARENA_WINS_3";
                    default:
                        return "GPGS_ACHIEVEMENT_ID_ARENA_WINS_1";
                }
            }
        }

        Debug.LogError("Can't find GetGlobalAchievementId for achievementType " + achievementType);
        return string.Empty;
    }

    /// <summary>
    /// Returns the raw value compared against the target. Campaign and Register return a milestone
    /// count from 0 to 3 rather than a running counter, which matches their default target of
    /// currentRank + 1.
    /// </summary>
    private static int GetAchievementProgress(AvailableAchievements achievementType, PlayerDataManager playerData)
    {
        switch (achievementType)
        {
            case AvailableAchievements.Campaign:
            {
                // Checked from the highest event down, so a completed Campaign6 gives 3 whatever
                // the earlier events.
                if (playerData.IsEventCompleted("Campaign6"))
                {
                    return 3;
                }
                else if (playerData.IsEventCompleted("Campaign3"))
                {
                    return 2;
                }
                else if (playerData.IsEventCompleted("Campaign1"))
                {
                    return 1;
                }
                return 0;
            }
            case AvailableAchievements.PlayRank:
            {
                return playerData.rankedMatchesPlayed;
            }
            case AvailableAchievements.WinRank:
            {
                return playerData.rankedMatchesWon;
            }
            case AvailableAchievements.ArenaRuns:
            {
                return playerData.arenaRuns;
            }
            case AvailableAchievements.ArenaWins:
            {
                return playerData.arenaMaxWins;
            }
            case AvailableAchievements.CollectCards:
            {
                // Counts owned-card entries that have at least one copy.
                var numCardsOwned = playerData.ownedCardsCollection.ownedCards.Where(card => card.numberOfCopies > 0).Select(card => card.cardScript.uniqueId).Count();
                return numCardsOwned;
            }
            case AvailableAchievements.Register:
            {
                // Order matters. A guest account scores 0 even with forum posts. Otherwise an
                // unset ratedGameFlag gives 1, a set flag with no forum posts gives 2, and a set
                // flag with a positive forumPostCount gives 3.
                if (playerData.isGuestAccount)
                {
                    return 0;
                }
                else if (!playerData.ratedGameFlag)
                {
                    return 1;
                }
                else if (playerData.forumPostCount <= 0)
                {
                    return 2;
                }
                else
                {
                    return 3;
                }
            }
        }

        Debug.LogError("Undefined GetAchievementProgress for " + achievementType);
        return 0;
    }

    /// <summary>
    /// True only for PlayRank, WinRank and ArenaRuns.
    /// </summary>
    public static bool IsSteppedGPGSAchievement(AvailableAchievements achievementType)
    {
        switch (achievementType)
        {
            case AvailableAchievements.PlayRank:
            case AvailableAchievements.WinRank:
            case AvailableAchievements.ArenaRuns:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Rank 2 and any higher rank share the default value in each table. Campaign and Register fall
    /// through to currentRank + 1, so rank 0 needs milestone 1 and rank 2 needs milestone 3.
    /// Example: ArenaWins at rank 1 needs arenaMaxWins of at least 8.
    /// </summary>
    public static int GetAchievementTarget(AvailableAchievements achievementType, int currentRank)
    {
        switch (achievementType)
        {
            case AvailableAchievements.PlayRank:
            {
                switch (currentRank)
                {
                    case 0: return 3;
                    case 1: return 50;
                    case 2: 
                    default: return 500;
                }
            }
            case AvailableAchievements.WinRank:
            {
                switch (currentRank)
                {
                    case 0: return 5;
                    case 1: return 100;
                    case 2:
                    default: return 1000;
                }
            }
            case AvailableAchievements.ArenaRuns:
            {
                switch (currentRank)
                {
                    case 0: return 1;
                    case 1: return 50;
                    case 2:
                    default: return 500;
                }
            }
            case AvailableAchievements.ArenaWins:
            {
                switch (currentRank)
                {
                case 0: return 3;
                case 1: return 8;
                case 2:
                default: return 12;
                }
            }
            case AvailableAchievements.CollectCards:
            {
                switch (currentRank)
                {
                case 0: return 100;
                case 1: return 150;
                case 2:
                default: return 250;
                }
            }
            default: 
                return currentRank + 1;
        }
    }

    /// <summary>
    /// Gems paid for claiming at the current rank. Rank 2 and higher share the last value, and a
    /// type outside the switch gets 20. ArenaRuns pays 100 at every rank.
    /// </summary>
    private static int GetAchievementGems(AvailableAchievements achievementType, int currentRank)
    {
        switch (achievementType)
        {
            case AvailableAchievements.Campaign:
            {
                switch (currentRank)
                {
                    case 0: return 10;
                    case 1: return 20;
                    case 2:
                    default: return 30;
                }
            }
            case AvailableAchievements.Register:
            {
                switch (currentRank)
                {
                    case 0: return 25;
                    case 1: return 50;
                    case 2:
                    default: return 50;
                }
            }
            case AvailableAchievements.CollectCards:
            {
                switch (currentRank)
                {
                    case 0: return 10;
                    case 1: return 20;
                    case 2:
                    default: return 30;
                }
            }
            case AvailableAchievements.PlayRank:
            {
                switch (currentRank)
                {
                    case 0: return 15;
                    case 1: return 50;
                    case 2:
                    default: return 100;
                }
            }
            case AvailableAchievements.WinRank:
            {
                switch (currentRank)
                {
                    case 0: return 25;
                    case 1: return 100;
                    case 2:
                    default: return 200;
                }
            }
            case AvailableAchievements.ArenaRuns:
            {
                switch (currentRank)
                {
                    case 0: return 100;
                    case 1: return 100;
                    case 2:
                    default: return 100;
                }
            }
            case AvailableAchievements.ArenaWins:
            {
                switch (currentRank)
                {
                    case 0: return 20;
                    case 1: return 25;
                    case 2:
                    default: return 50;
                }
            }
        }
        return 20;
    }

    /// <summary>
    /// Campaign and Register return false. In AchievementUIElement this shows the go-now button
    /// instead of a "progress / target" label while the achievement is unclaimed.
    /// </summary>
    private static bool GetShowAchievementProgress(AvailableAchievements achievementType, int currentRank)
    {
        switch (achievementType)
        {
            case AvailableAchievements.Campaign:
            case AvailableAchievements.Register:
            {
                return false;
            }
        }
        return true;
    }
}

/// <summary>
/// Pairs an achievement id string with a rank.
/// </summary>
public class AchievementOnlineData
{
    public string id;
    public int rank;
}
