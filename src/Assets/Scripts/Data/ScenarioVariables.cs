// The game's battle scenario object (ScriptableObject; default, tutorial and editor): starting hand and mana, hand and mana limits, turn clock.
using UnityEngine;

public class ScenarioVariables : ScriptableObject
{
    public int startingHand = 3;
    public int secondExtraCards = 1;
    public int maxCardsInHand = 10;
    public int startingMana = 0;
    public int maxMana = 10;
    public float clockTimeLimit = 60f;
    public float clockPeriod1Percentage = 0.25f;
    public float clockPeriod2Percentage = 0.5f;
    public float clockPeriod3Percentage = 0.75f;
    public int clockCountdownSec = 10;
}
