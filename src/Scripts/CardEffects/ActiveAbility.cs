/*
 * Holds serializable data for a hero's active ability: level gate, mana cost, targeting, logic
 * steps, and two lists of scoring criteria. Each ScoringCriteria pairs a scoring option with the
 * criteria it reads and separate friend and enemy values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ScoringCriteria
{
    public enum ScoringOption
    {
        FixedValue,
        Count,
        SumValueInPlay,
        SumValueOfDamage,
        SumValueOfHealing,
        ValueOfBuffingAttack,
        CurrentAttack,
        SumValueOfDisenchant,
        RandomValue,
    }
    [Tooltip("baseValue is always added if targetCriteria finds at least one target")]
    public float baseValueFriend = 0;
    public float baseValueEnemy = 0;
    public ScoringOption scoringOption;
    public TargetCriteria targetCriteria;
    public DamageCriteria damageCriteria;
    public HealCriteria healCriteria;
    public CardEffect buffEffect;
    public float multiplyByFriend;
    public float multiplyByEnemy;


    /// <summary>
    /// Gives friend and enemy multipliers opposite signs by default (1 and -1).
    /// </summary>
    public ScoringCriteria()
    {
        multiplyByFriend = 1;
        multiplyByEnemy = -1;
    }
}

[System.Serializable]
public class ActiveAbility
{
    public string abilityName;
    public string abilityDesc;
    public int minHeroLevel;
    public int manaCost;
    public Sprite abilitySprite;
    public bool targeted;
    public bool playAnim;
    public TargetCriteria targetCriteria;
    public List<StandardAbilityLogic> activeAbilityLogic;
    public List<ScoringCriteria> cardTargetScoringCriteria;
    public List<ScoringCriteria> nonTargetScoringCriteria;

    public ActiveAbility ShallowCopy()
    {
        // MemberwiseClone copies only field values, so the copy shares its lists, sprite and
        // criteria objects with this instance; changing a list's contents affects both.
        return (ActiveAbility)this.MemberwiseClone();
    }
}
