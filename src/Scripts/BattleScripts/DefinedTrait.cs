// The unit traits a card can show, and the trait filter of the card album.
public enum DefinedTrait
{
    rally, backlash, berserk, block, bloodLink, bodyguard, cantAttack, covert, disenchant, fear, coward, fearless,
    flying, condemned, haste, magicResistance, ranged, root, stealth, tainted, building
}

public enum TraitFilter { None, Block, Backlash, BloodLink, Covert, Flying, Haste, Rally, Ranged, Stealth, Tainted, CantAttack, Coward }
