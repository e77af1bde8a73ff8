// Ability kinds and contexts, and the damage and heal records passed between cards in battle.
public enum StandardAbility
{
    drawCard, enemyDrawCard, doDamage, doHeal, buffOthers, buffSelf, summonUnit, destroy, disenchant, ensnare,
    createCardInHand, copyUnitInCemetery, buffHand, recallToOwnerHand, recallToCasterHand, transformUnit, transformSelf,
    discardFromHand, buffMana, stealFromHand, exchangeSelfForMinion, exchangeRandomFriendlyMinion, stealMinion
}

/// <summary>
/// Tells whether an ability runs normally or while its card is in hand.
/// </summary>
public enum AbilityContext { Normal, inHand }

/// <summary>
/// Records a hit: the card dealing it, the amount and the kind.
/// </summary>
public class DamageInfo
{
    public CardScript actingCard;
    public int damageValue;
    public DamageType damageType;

    /// <summary>
    /// Leaves the defaults: a null card, 0 damage and DamageType.Attack.
    /// </summary>
    public DamageInfo()
    {
    }

    public DamageInfo(CardScript actingCard, int damageValue, DamageType damageType)
    {
        this.actingCard = actingCard;
        this.damageValue = damageValue;
        this.damageType = damageType;
    }
}

/// <summary>
/// Records a heal: the card giving it, the amount and the kind.
/// </summary>
public class HealInfo
{
    public CardScript actingCard;
    public int healValue;
    public HealType healType;

    /// <summary>
    /// Leaves the defaults: a null card, 0 healing and HealType.None.
    /// </summary>
    public HealInfo()
    {
    }

    public HealInfo(CardScript actingCard, int healValue, HealType healType)
    {
        this.actingCard = actingCard;
        this.healValue = healValue;
        this.healType = healType;
    }
}
