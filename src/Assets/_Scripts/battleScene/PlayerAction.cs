// A player's battle action in the raw form sent to the opponent.
using UnityEngine;

public class PlayerAction
{
    public BattleActionType actionType;
    public int actingCardID;
    public int targetCardID;
    public bool targettingOwnUnits;
    public Vector2 cardPlayedPos;
    public int priority;
    public int actionCounter;
    public int actionTurn;
}
