// Card enums of the game: armies, races, rarities, card types, expansions, damage/heal/buff kinds, target filters.

public enum CardArmy { None, Neutral = None, Elves = 2, Orcs, Vampires, Undead, Knight, Watcher }

/// <summary>
/// Both None and none have the value 0, so a race read back from its number shows as None, and
/// Human starts at 1.
/// </summary>
public enum CardRace { None, none = None, Human, Elf, Orc, Vampire, Undead, Beast, Dragon }

/// <summary>
/// Lets card data refer to the neutral race by this name while keeping the CardRace type.
/// </summary>
public static class CardRaceOptions
{
    /// <summary>
    /// Neutral is CardRace.None, so a neutral race and no race are the same value.
    /// </summary>
    public const CardRace Neutral = CardRace.None;
}

/// <summary>
/// Keeps the MonsterRace.None name but stores a plain CardRace value.
/// </summary>
public static class MonsterRace
{
    public const CardRace None = CardRace.None;
}

public static class SpellTypeOptions
{
    /// <summary>
    /// Resolves to SpellType.normal at compile time, since it is a const.
    /// </summary>
    public const SpellType Spell = SpellType.normal;
}

public enum CardRarity { basic, common, rare, epic, legend }

/// <summary>
/// unit is an alias of minion, and both have the value 0.
/// </summary>
public enum CardTypeOptions { minion, nonTargetSpell, targetedSpell, hero, heroPower, heroTrait, defenseBonus, mercenaryBonus, building, unit = minion }

public enum CardExpansionType { Default, Expansion1, BlackSky, Kruhh1, Kruhh2, Kruhh3, Kruhh4 }

public enum DamageType { Attack, Magic, Undersupplied }

public enum HealType { None, Normal, BloodLink }

public enum BuffType { addStats, changeCost, addTrait, removeTrait, swapStats, changeRace }

public enum StatFilterOptions { None, EqualTo, EqualOrHigher, EqualOrLower, EqualOrLowerToThisUnitAttack }

public enum TargetSelectMethod { lastAdded, cardTarget, highestAttack, highestValueInPlay, lowestValueInPlay }

/// <summary>
/// Tells an effect which cards it reaches: a single card, the one acting, the ability's owner, or a
/// filtered set on the board, in hand or in the cemetery.
/// </summary>
public enum TargetsAffected { any, self, target, actingCard, abilityOwner, attacker, targetIfMeetsCriteria, allFiltered, inHandFiltered, inCemeteryFiltered }

public enum PlayersAffected { Player, Enemy, Both, Ally, Self }

public enum ChooseValueOptions { Normal, TargetAttack, TargetHealth, ThisCardAttack, ThisCardHealth, TargetDamage, ThisCardDamage }

public enum ActionPriority { Normal, Instant, Interrupt }

/// <summary>
/// Traits are compared by name in the code, so inserting a member shifts the numbers of all the
/// later ones.
/// </summary>
public enum UnitTraits { none, berserk, bodyguard, fear, coward, fearless, haste, ranged, stealth, bloodLink, magicResistance, canAttack, mightAttack, covert, ensnared, cantAttack, tainted, block, flying, condemned, damaged }
