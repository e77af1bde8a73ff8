/*
 * Quest that can always start; its progress is the player's rankedMinionsPlayed counter, read as
 * it is.
 */
using UnityEngine;

public class QuestPlayXMinionsRanked : BasicQuestScript
{

    public override bool CanBeStarted(PlayerDataManager playerData)
    {
        return true;
    }

    public override int GetCurrentRawValue(PlayerDataManager playerData)
    {
        return playerData.rankedMinionsPlayed;
    }
}
