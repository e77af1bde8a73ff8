/*
 * Quest that can always start; its progress is the player's practiceMinionsPlayed counter, read as
 * it is.
 */
using UnityEngine;

public class QuestPlayXMinionsPractice : BasicQuestScript
{

    public override bool CanBeStarted(PlayerDataManager playerData)
    {
        return true;
    }

    public override int GetCurrentRawValue(PlayerDataManager playerData)
    {
        return playerData.practiceMinionsPlayed;
    }
}
