/*
 * Serializable data describing a scripted tutorial battle. TutorialStage holds board and UI
 * settings, both decks, starting hands and a list of per-turn scripts. Each TurnScriptedData holds
 * ScriptedActions, which carry timing, sound, localized text and a list of ScriptedActionData.
 * CheckIfMatchesActionData decides whether a battle action matches one scripted step: first the
 * action type must correspond, then the acting card and the target card are filtered.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialStage : ScriptableObject
{
    public Sprite bg;
    public bool playerStarts = false;
    public bool playerOwnWarlord = true;
    public int startingPlayerHealth = 30;
    public bool allowEndTurnWhileActionsAvailable;
    public bool hideCemetery;
    public bool hideCardsLeftInDeck;
    public bool hideLargeCardDisplay;
    public bool hideChat;
    public bool showStatsDefinition;
    public PrebuiltSortedDeck playerDeck;
    public PrebuiltSortedDeck aiDeck;
    public bool showWarlordPassive;
    public bool showWarlordAbility;

    public int startingCardsInHandPlayer;
    public int startingCardsInHandAi;

    public List<TurnScriptedData> turnScriptedData;
}
[System.Serializable]
public class TurnScriptedData
{
    public bool scriptedTurn;
    public bool dontDrawCard;
    public List<ScriptedAction> scriptedActions;
}

[System.Serializable]
public class ScriptedAction
{
    public SoundAsset sound;
    public float waitBefore = 0f;
    public float waitAfter = 0f;
    /// <summary>
    /// Serialized but private; it is only read as the suffix of a localization key.
    /// </summary>
    [SerializeField]
    private string textReference = null;
    public TutorialTipParams smallTipParams;

    public bool playerAction = false;
    public List<ScriptedActionData> scriptedActionData;

    /// <summary>
    /// Builds the key from the "TutorialData/" category plus textReference, so a textReference of
    /// "Intro1" looks up "TutorialData/Intro1" through I2 Localization.
    /// </summary>
    public string GetLocalizedText()
    {
        return I2.Loc.ScriptLocalization.Get("TutorialData/" + textReference);
    }
}

[System.Serializable]
public class ScriptedActionData
{
    public ScriptedActionType actionType;

    public ScriptedActionUnit actingUnitType;
    public RawCardScript actingUnit;
    public ScriptedActionUnit targetUnitType;
    public RawCardScript targetUnit;

    /// <summary>
    /// Returns false at the first failed rule. A null actingCard or targetCard skips its checks
    /// entirely, so a scripted unit requirement is not enforced when no card is passed.
    /// </summary>
    public bool CheckIfMatchesActionData(BattleActionType battleActionType, CardScript actingCard, CardScript targetCard)
    {
        switch (actionType)
        {
            case ScriptedActionType.PlayCard:
                Debug.Log("CheckIfMatchesActionData PlayCard , battleActionType " + battleActionType);
                if(battleActionType != BattleActionType.playCardFromHand) { return false; }
                break;
            case ScriptedActionType.Attack:
                if (battleActionType != BattleActionType.attack) { return false; }
                break;
            case ScriptedActionType.ActiveAbility:
                if (battleActionType != BattleActionType.playActiveAbility) { return false; }
                break;
            case ScriptedActionType.EndTurn:
                if (battleActionType != BattleActionType.endTurn) { return false; }
                break;
            // Any other ScriptedActionType never matches a player action.
            default:
                Debug.Log("Unexpected player actionType in CheckIfMatchesActionData " + actionType);
                return false;                
        }

        if(actingCard != null)
        {
            switch (actingUnitType)
            {
                // None accepts any acting card.
                case ScriptedActionUnit.None:
                    break;
                case ScriptedActionUnit.PlayerWarlord:
                    if(actingCard.cardType != CardTypeOptions.hero) { return false; }
                    break;
                // Both types accept any non-hero card, and when actingUnit is set the card's
                // rawCardData must be that same object. The acting card's owner is not checked.
                case ScriptedActionUnit.PlayerMinion:
                case ScriptedActionUnit.PlayerCardInHand:
                    if (actingCard.cardType == CardTypeOptions.hero) { return false; }                    
                    if(actingUnit != null && actingUnit != actingCard.rawCardData) { return false; }
                    break;
                // Other unit types only log an error; the acting card is still accepted.
                default:
                    Debug.LogError("Unexpected actingUnitType " + actingUnitType);
                    break;
            }
        }

        if(targetCard != null)
        {
            // A value not listed here accepts the target without checks.
            switch (targetUnitType)
            {
                case ScriptedActionUnit.None:
                    break;
                // Warlord targets must be a hero on the matching side: isPlayer true for
                // PlayerWarlord and false for AiWarlord.
                case ScriptedActionUnit.PlayerWarlord:
                    if (targetCard.cardType != CardTypeOptions.hero) { return false; }
                    if (!targetCard.isPlayer) { return false; }
                    break;                    
                case ScriptedActionUnit.AiWarlord:
                    if (targetCard.cardType != CardTypeOptions.hero) { return false; }
                    if (targetCard.isPlayer) { return false; }
                    break;
                // These four types share the non-hero and optional rawCardData checks, then the
                // side check: Player types need isPlayer true and Enemy types need it false. For
                // example, EnemyMinion with a player-owned card returns false.
                case ScriptedActionUnit.PlayerMinion:
                case ScriptedActionUnit.EnemyMinion:
                case ScriptedActionUnit.PlayerCardInHand:
                case ScriptedActionUnit.EnemyCardInHand:
                    if (targetCard.cardType == CardTypeOptions.hero) { return false; }
                    if (targetUnit != null && targetUnit != targetCard.rawCardData) { return false; }
                    if(targetCard.isPlayer) {
                        if(targetUnitType == ScriptedActionUnit.EnemyMinion || targetUnitType == ScriptedActionUnit.EnemyCardInHand)
                        {
                            return false;
                        }
                    }
                    if (!targetCard.isPlayer)
                    {
                        if (targetUnitType == ScriptedActionUnit.PlayerMinion || targetUnitType == ScriptedActionUnit.PlayerCardInHand)
                        {
                            return false;
                        }
                    }
                    break;
            }            
        }

        return true;
    }
}
