/*
 * Holds data that ability handling and AI scoring pass around. AbilityData carries the cards, turn
 * side, damage and priority of one ability use. The Serializable classes hold inspector-set
 * settings for damage, healing, mana, targeting, summoning and power replacement. DamageCriteria
 * and HealCriteria turn their min/max range into one number through
 * StandardAbilityLogic.GetAverageValue, which the AI calls for each target when it sums damage or
 * healing scores.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityData {

	public CardScript thisCard;
	public CardScript actingCard;
	public CardScript targetCard;
	public bool isPlayerTurn;
	public DamageInfo damageInfo;
	public bool whileInPlay;
	public int priority;

	/// <summary>
	/// Builds a new AbilityData with every field set from this one. Reassigning the copy's fields,
	/// such as targetCard or priority, leaves this instance untouched, but the CardScript fields
	/// still point to the same cards.
	/// </summary>
	public AbilityData GetAbilityInstance(){
		AbilityData returnAbil = new AbilityData();
		returnAbil.thisCard = thisCard;
		returnAbil.actingCard = actingCard;
		returnAbil.targetCard = targetCard;
		returnAbil.isPlayerTurn = isPlayerTurn;
		returnAbil.damageInfo = damageInfo;
		returnAbil.whileInPlay = whileInPlay;
		returnAbil.priority = priority;
		return returnAbil;
	}
}

[System.Serializable]
public class DamageCriteria {
	public ChooseValueOptions valueOptions;
	public DamageType damageType;
	public int minDamage = 1;
	public int maxDamage = 1;

    /// <summary>
    /// Passes the value option, the min/max range and both cards to the shared averaging logic, so
    /// the result can depend on the target. The AI's damage-sum scoring calls this once per target
    /// and wraps the result in a DamageInfo that carries damageType.
    /// </summary>
    public int GetAverageDamage(CardScript thisCard, CardScript targetCard) {
        return StandardAbilityLogic.GetAverageValue(valueOptions, minDamage, maxDamage, thisCard, targetCard);
    }
}

[System.Serializable]
public class HealCriteria {
	public ChooseValueOptions valueOptions;
    public int minValue = 1;
	public int maxValue = 1; // final value depends on target's max health if target option is full restore
    
    /// <summary>
    /// The AI's healing-sum scoring calls this for each target, then ScoreFromHealingUnit caps it
    /// at the target's missing health, so overhealing adds no score.
    /// </summary>
    public int GetAverageValue(CardScript thisCard, CardScript targetCard) {
        return StandardAbilityLogic.GetAverageValue(valueOptions, minValue, maxValue, thisCard, targetCard);
    }
}

[System.Serializable]
public class ManaBuff {
	public bool friendlyPlayer;
	public bool enemyPlayer;
	public bool untilEndOfTurn;
	public int manaAmount = 1;
	public bool createMana = true;
	public bool refillMana = true;
}

[System.Serializable]
public class TargetCriteria {
    [Tooltip("'Any' disregards all other filters")]
    public TargetsAffected targetsAffected;
    public bool friendlyUnits;
	public bool enemyUnits;
	public bool includeHero;
    public bool includeMinions;
    public bool includeBuildings;
    public bool includeSpells;
    public bool includeSelf;
    public bool excludeSimilarCards;
    public bool excludeTargetted;
    public CardRace raceFilter;
    [Tooltip("False => target units with this Race; True => target units without this race")]
    public bool excludeRace; 
    public UnitTraits traitsFilter;
    [Tooltip("False => Filter units with Trait; True => without trait")]
    public bool excludeTrait;
    [Tooltip("Ignored if equal or lower than 0")]
    public int maxTargets;
    [Tooltip("Only applies if more available targets than maxTargets")]
    public TargetSelectMethod targetSelectMethod;
    [Tooltip("Only applies if attackFilterOption different from NotApplicable")]
    public int attackFilter; 
    public StatFilterOptions attackFilterOption;
    [Tooltip("Only applies if healthFilterOption different from NotApplicable")]
    public int currentHealthFilter;
    public StatFilterOptions currentHealthFilterOption;
    public SpellType spellType;
    public List<RawCardScript> filterSpecificCards;
}

[System.Serializable]
public class SummonCriteria {
    [Header("Only one will be created each time")]
    public bool isForEnemy; //always use isResponsible = isPlayer of Character
    [Tooltip("If >1, one will be chosen at random")]
    public RawCardScript[] unitsToSummon;
	public PositionOption createAtPos;
    public PositionOption moveToPos;    
	public bool chooseCardInPlay;
}

[System.Serializable]
public class ReplacePowerCriteria {
    public bool isForEnemy;
    public RawCardScript newPower;
    [Tooltip("In case power is already equal to first option")]
    public RawCardScript alternativePower;
}
