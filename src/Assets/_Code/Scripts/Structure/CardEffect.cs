// An effect on a card (stat buff, trait, cost, race) and an effect on every card of a hand, with their timing.
using System;

/// <summary>
/// One buff on a card. The until flags and permanentBuff set how long it lasts, and enchantingCard
/// records the card that applied it.
/// </summary>
[Serializable]
public class CardEffect
{
    public string effectName = string.Empty;
    public string effectText = string.Empty;
    public BuffType buffType;
    public int attackChange;
    public ChooseValueOptions attackValueOptions;
    public int healthChange;
    public ChooseValueOptions healthValueOptions;
    public int costChange;
    public DefinedTrait trait;
    public int magicResistance;
    public CardRace newRace;
    public bool untilEndOfTurn;
    public bool untilPlayerTurnStart;
    public bool untilFollowingPlayerTurnStart;
    public bool permanentBuff;
    public bool doNotStack;
    public bool extrinsic;
    public bool triggerEnchantAnim = true;

    /// <summary>
    /// Left out of serialization, so after a save or copy by serializer this reference is null.
    /// </summary>
    [NonSerialized]
    public CardScript enchantingCard;

    /// <summary>
    /// MemberwiseClone makes a shallow copy. Value fields are copied, while reference fields such
    /// as trait and enchantingCard still point to the same objects.
    /// </summary>
    public CardEffect GetNewInstanceOfThisEffect()
    {
        return (CardEffect)MemberwiseClone();
    }

    /// <summary>
    /// Two effects match when every timing flag and extrinsic are equal. A null other returns
    /// false.
    /// </summary>
    public bool SameTimingAsEffect(CardEffect other)
    {
        return other != null
            && untilEndOfTurn == other.untilEndOfTurn
            && untilPlayerTurnStart == other.untilPlayerTurnStart
            && untilFollowingPlayerTurnStart == other.untilFollowingPlayerTurnStart
            && permanentBuff == other.permanentBuff
            && extrinsic == other.extrinsic;
    }
}

/// <summary>
/// Holds a card effect for the cards in a hand, which cards and players it reaches, and an optional
/// use limit.
/// </summary>
[Serializable]
public class HandEffect
{
    public CardEffect cardEffect = new CardEffect();
    public TargetCriteria targetCriteria = new TargetCriteria();
    public PlayersAffected playersAffected;
    public bool limitedUses;
    /// <summary>
    /// Counts uses and is read together with limitedUses.
    /// </summary>
    public int numberOfUses = 1;

    /// <summary>
    /// The inner CardEffect is cloned so changes to the copy's buff don't reach the original.
    /// targetCriteria is still shared, and a null cardEffect becomes a new default one.
    /// </summary>
    public HandEffect GetNewInstanceOfThisEffect()
    {
        HandEffect copy = (HandEffect)MemberwiseClone();
        copy.cardEffect = cardEffect != null ? cardEffect.GetNewInstanceOfThisEffect() : new CardEffect();
        return copy;
    }
}
