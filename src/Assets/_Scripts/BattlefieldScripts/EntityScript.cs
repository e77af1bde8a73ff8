// Base of CardScript: a unit's stats and traits as the battle reads them (base values changed by active effects).
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Holds a unit's base stats and trait flags and derives the values the battle reads by layering
/// activeEffects over them. Every getter re-reads the effect list on each access, so results follow
/// effects added or removed since the last read. Most getters read rawCardData without a null check
/// and need it set first; only cardName falls back to the GameObject name.
/// </summary>
public class EntityScript : MonoBehaviour
{
    public SpriteRenderer cardImage;
    public TextMeshPro placeholderArt;

    public RawCardScript rawCardData { get; set; }
    public bool isPlayer;
    /// <summary>
    /// Order matters only for cardRace, where later entries win; the sums and trait checks ignore
    /// order.
    /// </summary>
    public List<CardEffect> activeEffects = new List<CardEffect>();

    public int currentHealth;
    public int currentMaxHealth;
    public int currentBaseAttack;
    public int attacksThisTurn;
    public int orderInPlay;
    public bool disenchanted;
    public bool summonSickness;
    public bool root;
    public bool waitToMissRootedTurn;
    public bool showCustomAbility;

    /// <summary>
    /// Base trait flags; each currentX property ORs its flag with any addTrait effect of the same
    /// DefinedTrait, so an effect can add a trait but never clear one set here.
    /// </summary>
    public bool berserk, bodyguard, covert, haste, ranged, fear, coward, fearless, stealth;
    public bool bloodLink, cantAttack, tainted, block, flying, condemned, backlash;
    public int magicResistance;

    public string cardName { get { return rawCardData != null ? rawCardData.cardName : name; } }
    public CardTypeOptions cardType { get { return rawCardData.cardType; } }
    public int cardRarity { get { return rawCardData.cardRarity; } }
    public CardArmy cardArmy { get { return rawCardData.cardArmy; } }
    public SpellType spellType { get { return rawCardData.spellType; } }
    public DamageType attackDamageType { get { return rawCardData.attackDamageType; } }
    public bool targeted { get { return rawCardData.targeted; } }

    public CardRace cardRace
    {
        get
        {
            // Scans from the end so the most recently added changeRace effect wins: effects
            // [changeRace to A, changeRace to B] give B, and with none the printed race is used.
            for (int i = activeEffects.Count - 1; i >= 0; i--)
            {
                if (activeEffects[i].buffType == BuffType.changeRace)
                {
                    return activeEffects[i].newRace;
                }
            }
            return rawCardData.cardRace;
        }
    }

    public int currentCost
    {
        get
        {
            int cost = rawCardData.manaCost;
            // Every changeCost delta is added to the printed cost before flooring at 0, so
            // manaCost 3 with costChange -5 gives 0, not -2.
            for (int i = 0; i < activeEffects.Count; i++)
            {
                if (activeEffects[i].buffType == BuffType.changeCost)
                {
                    cost += activeEffects[i].costChange;
                }
            }
            return Mathf.Max(0, cost);
        }
    }

    public int currentAttack
    {
        // Counts both intrinsic and extrinsic addStats changes: base 2, intrinsic +1, extrinsic -5
        // gives max(0, -2) = 0.
        get { return Mathf.Max(0, currentBaseAttack + SumAttackChange(true, true)); }
    }

    public int currentIntrinsicAttack
    {
        // Leaves out extrinsic changes, so the same example gives max(0, 2 + 1) = 3.
        get { return Mathf.Max(0, currentBaseAttack + SumAttackChange(true, false)); }
    }

    public int currentIntrinsicHealth
    {
        get
        {
            // Health is stored with every buff already in it, unlike attack, so the intrinsic
            // value comes from subtracting extrinsic healthChange: currentHealth 5 with an
            // extrinsic +3 gives 2, and damage that leaves less than the buff clamps to 0.
            int extrinsicHealth = 0;
            for (int i = 0; i < activeEffects.Count; i++)
            {
                if (activeEffects[i].buffType == BuffType.addStats && activeEffects[i].extrinsic)
                {
                    extrinsicHealth += activeEffects[i].healthChange;
                }
            }
            return Mathf.Max(0, currentHealth - extrinsicHealth);
        }
    }

    private int SumAttackChange(bool intrinsic, bool extrinsic)
    {
        int sum = 0;
        for (int i = 0; i < activeEffects.Count; i++)
        {
            // Each addStats effect falls in exactly one bucket: extrinsic ones count when
            // extrinsic is true, the rest when intrinsic is true, and (true, true) sums them all.
            if (activeEffects[i].buffType == BuffType.addStats && (activeEffects[i].extrinsic ? extrinsic : intrinsic))
            {
                sum += activeEffects[i].attackChange;
            }
        }
        return sum;
    }

    public bool HasTraitEffect(DefinedTrait trait)
    {
        // Stops at the first match, so duplicate effects of one trait count once; base flags and
        // disenchanted are not looked at here.
        for (int i = 0; i < activeEffects.Count; i++)
        {
            if (activeEffects[i].buffType == BuffType.addTrait && activeEffects[i].trait == trait)
            {
                return true;
            }
        }
        return false;
    }

    public bool currentBerserk { get { return berserk || HasTraitEffect(DefinedTrait.berserk); } }
    public bool currentBodyguard { get { return bodyguard || HasTraitEffect(DefinedTrait.bodyguard); } }
    public bool currentCovert { get { return covert || HasTraitEffect(DefinedTrait.covert); } }
    public bool currentRanged { get { return ranged || HasTraitEffect(DefinedTrait.ranged); } }
    public bool currentFear { get { return fear || HasTraitEffect(DefinedTrait.fear); } }
    public bool currentCoward { get { return coward || HasTraitEffect(DefinedTrait.coward); } }
    public bool currentFearless { get { return fearless || HasTraitEffect(DefinedTrait.fearless); } }
    public bool currentBloodLink { get { return bloodLink || HasTraitEffect(DefinedTrait.bloodLink); } }
    public bool currentCantAttack { get { return cantAttack || HasTraitEffect(DefinedTrait.cantAttack); } }
    public bool currentTainted { get { return tainted || HasTraitEffect(DefinedTrait.tainted); } }
    public bool currentBlock { get { return block || HasTraitEffect(DefinedTrait.block); } }
    public bool currentFlying { get { return flying || HasTraitEffect(DefinedTrait.flying); } }
    public bool currentCondemned { get { return condemned || HasTraitEffect(DefinedTrait.condemned); } }

    public int currentMagicResistance
    {
        get
        {
            // Magic resistance stacks, unlike the boolean traits: base 1 plus two effects of 2
            // gives 5. The sum is not clamped, so negative effect values can take it below 0.
            int value = magicResistance;
            for (int i = 0; i < activeEffects.Count; i++)
            {
                if (activeEffects[i].buffType == BuffType.addTrait && activeEffects[i].trait == DefinedTrait.magicResistance)
                {
                    value += activeEffects[i].magicResistance;
                }
            }
            return value;
        }
    }

    private bool RawShows(bool rawFlag)
    {
        // Printed card flags are hidden once the unit is disenchanted, while runtime flags and
        // effects still show through the currentX term.
        return rawFlag && !disenchanted;
    }

    public bool showRally { get { return RawShows(rawCardData.showRally); } }
    public bool showBacklash { get { return backlash || RawShows(rawCardData.showBacklash); } }
    public bool showBerserk { get { return currentBerserk || RawShows(rawCardData.showBerserk); } }
    public bool showBlock { get { return currentBlock || RawShows(rawCardData.showBlock); } }
    public bool showBloodLink { get { return currentBloodLink || RawShows(rawCardData.showBloodLink); } }
    public bool showBodyguard { get { return currentBodyguard || RawShows(rawCardData.showBodyguard); } }
    public bool showCantAttack { get { return currentCantAttack || RawShows(rawCardData.showCantAttack); } }
    public bool showCovert { get { return currentCovert || RawShows(rawCardData.showCovert); } }
    public bool showDisenchant { get { return RawShows(rawCardData.showDisenchant); } }
    public bool showFear { get { return currentFear || RawShows(rawCardData.showFear); } }
    public bool showCoward { get { return currentCoward || RawShows(rawCardData.showCoward); } }
    public bool showFearless { get { return currentFearless || RawShows(rawCardData.showFearless); } }
    public bool showFlying { get { return currentFlying || RawShows(rawCardData.showFlying); } }
    public bool showCondemned { get { return currentCondemned || RawShows(rawCardData.showCondemned); } }
    /// <summary>
    /// Haste has no currentHaste property, so its base flag is masked by disenchanted here; the
    /// other base flags show whatever disenchanted is.
    /// </summary>
    public bool showHaste { get { return (haste && !disenchanted) || HasTraitEffect(DefinedTrait.haste) || RawShows(rawCardData.showHaste); } }
    /// <summary>
    /// Shows whenever the stacked value is positive, so negative effects can hide it unless the
    /// printed flag is set.
    /// </summary>
    public bool showMagicResistance { get { return currentMagicResistance > 0 || RawShows(rawCardData.showMagicResistance); } }
    public bool showRanged { get { return currentRanged || RawShows(rawCardData.showRanged); } }
    /// <summary>
    /// Root and stealth are read from the bare fields, with no addTrait check, so an addTrait
    /// effect for either does not show here.
    /// </summary>
    public bool showRoot { get { return root || RawShows(rawCardData.showRoot); } }
    public bool showStealth { get { return stealth || RawShows(rawCardData.showStealth); } }
    public bool showTainted { get { return currentTainted || RawShows(rawCardData.showTainted); } }
}
