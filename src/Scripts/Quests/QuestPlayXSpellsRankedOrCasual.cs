/*
 * Quest that can always start; its progress adds the ranked and casual spells-played counters, so
 * 3 and 4 give 7.
 */
using UnityEngine;

public class QuestPlayXSpellsRankedOrCasual : BasicQuestScript
{

    public override bool CanBeStarted(PlayerDataManager playerData)
    {
        return true;
    }

    public override int GetCurrentRawValue(PlayerDataManager playerData)
    {
        return playerData.rankedSpellsPlayed + playerData.casualSpellsPlayed;
    }
}
