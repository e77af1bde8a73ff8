/*
 * Quest that can always start; its progress reads 1 once the player's deck-edited flag is set,
 * otherwise 0.
 */
using UnityEngine;

public class QuestChangeCardInDeck : BasicQuestScript {

    public override bool CanBeStarted(PlayerDataManager playerData)
    {
        return true;
    }

    public override int GetCurrentRawValue(PlayerDataManager playerData)
    {
        return playerData.deckEditedFlag ? 1 : 0;
    }
}
