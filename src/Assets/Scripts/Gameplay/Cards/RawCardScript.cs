/*
 * Stores the authored data for one card as a Unity ScriptableObject, and turns battle events into
 * ability resolution for a live CardScript that uses this asset. The battle code calls the public
 * hooks: card played, while-in-play update, active ability, attack, death, turn start and end,
 * damage and heal. Each hook checks its trigger flag and any TargetCriteria through
 * CheckIfMeetsCriteria, fills an AbilityData with owner, acting card, target, turn owner and
 * priority, and may play an icon or cast animation. It then passes the matching standard and
 * custom ability lists to ResolveAbilities. Trait getters gate raw flags by card type, and the
 * localization and sound getters build keys or pick audio, deferring to reference cards when set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset keeps no battle state. Every hook receives the live CardScript as thisCard, so the
/// same asset can be called for different CardScript instances. None of the shown methods write the
/// serialized fields; OnEnable only sets hideFlags.
/// </summary>
public class RawCardScript : ScriptableObject
{

    /// <summary>
    /// Base of the localization keys for name, description, flavour, ability texts and chat lines,
    /// unless a reference id overrides it. For example, with id "abc" the name key is
    /// "Card_Name/abc" and the flavour key is "Card_Flavour/abc".
    /// </summary>
    public string uniqueId;
    public bool notInAlbum = false;
    public Sprite cardSprite;
    public Sprite cemeterySprite;
    public bool placeholderArt = true;
    /// <summary>
    /// CheckIfRawCardMeetsCriteria compares this as an integer against the player's active
    /// expansion. Cards marked Default are never filtered out by that check.
    /// </summary>
    public CardExpansionType expansionPack = CardExpansionType.Default;
    public bool craftable = true;
    public bool sellable = true;
    public DamageType attackDamageType = DamageType.Attack;

    public string cardName;
	public int manaCost;
	public string cardDesc;
	public string artistName;
    /// <summary>
    /// Matched against TargetCriteria.raceFilter in both criteria checks. With excludeRace set, the
    /// match is inverted.
    /// </summary>
    public CardRace cardRace;
    /// <summary>
    /// Must equal a criteria's spellType whenever that spellType is not None. This applies to every
    /// card type, not only spells.
    /// </summary>
    public SpellType spellType;
    /// <summary>
    /// Drives most behaviour in this class. It decides whether a trait getter keeps its raw flag,
    /// whether a play runs the spell effect or the rally, and whether OnUnitAttacking forwards to
    /// the hero trait. IsUnit and IsHeroSkill also read it.
    /// </summary>
    public CardTypeOptions cardType;
    public CardArmy cardArmy;
	public int cardRarity; // 0 white, 1 blue, 2 purple, 3 red, 4 gold
    public int maxHealth;
    public int attack;
    public string flavorText;

    public SoundAsset summonAudio;
    public SoundAsset attackAudio;
    public SoundAsset deathAudio;
    public int levelUnlock;
    public bool emptyCard = true;

    /// <summary>
    /// Unity does not serialize this field. It is never stored in the asset and starts as false
    /// each time the object is loaded.
    /// </summary>
    [System.NonSerialized]
    public bool isNew = false;
	/// <summary>
	/// For hero cards, GetLocalizedCardName uses this card's uniqueId in place of the hero's own
	/// id.
	/// </summary>
	public RawCardScript referenceCard;

    public Sprite fullHeroSprite;
    public SoundAsset chatAudio;

    public Sprite headerSprite;

    public GameObject targetedSpellAnim;
    public GameObject nonTargetedSpellAnim;

    public RawCardScript [] heroTrait;
    public RawCardScript [] defenseBonus;
    public RawCardScript [] mercenaryBonus;

    public bool nonHeroSprite = false;

    public bool starterHero = false;

    // hero data starter
    public int starterWarlordIndex; // this is not used anymore
    public Sprite battleBgSprite;
    public bool specialBossMusic = false;
    /// <summary>
    /// When non-empty, this id replaces uniqueId in the chat, forfeit and intro localization keys.
    /// </summary>
    public string chatMessagesReferenceId;
    public string[] chatMessages;
    public string forfeitChatMessage;
    /// <summary>
    /// When set, GetChatSound and the summon, attack and death sound getters return the referenced
    /// card's result. This card's own sound fields are then ignored. If the referenced card has its
    /// own reference, the lookup keeps following the chain.
    /// </summary>
    public RawCardScript chatAudioReferenceCard;
    /// <summary>
    /// GetChatSound falls back to this sound when an index has no case, or when the chosen sound or
    /// its clip is null.
    /// </summary>
    public SoundAsset defaultChatSound;
    public SoundAsset introChatSound;
    public SoundAsset chat1Sound;
    public SoundAsset chat2Sound;
    public SoundAsset chat3Sound;
    public SoundAsset chat4Sound;
    public SoundAsset chat5Sound;
    public SoundAsset chat6Sound;
    public SoundAsset forfeitChatSound;
    // hero data end

    // unit traits start
    public ActionPriority actsOnRallyPriority = ActionPriority.Instant;
    /// <summary>
    /// Each trigger casts its own priority to int and stores it in AbilityData.priority;
    /// actsOnRallyPriority above works the same way. The active ability and spell effect paths
    /// ignore these fields and always use Instant.
    /// </summary>
    public ActionPriority actsOnCardPlayedPriority = ActionPriority.Instant;
    public ActionPriority actsWhileInPlayPriority = ActionPriority.Instant;
    public ActionPriority actsOnAttackPriority = ActionPriority.Instant;
    public ActionPriority actsOnTurnStartPriority = ActionPriority.Instant;
    public ActionPriority actsOnTurnEndPriority = ActionPriority.Instant;
    public ActionPriority actsOnBacklashPriority = ActionPriority.Instant;
    public ActionPriority actsOnUnitDeathPriority = ActionPriority.Instant;
    public ActionPriority actsWhenDamagedPriority = ActionPriority.Instant;
    public ActionPriority actsWhenHealedPriority = ActionPriority.Instant;

    /// <summary>
    /// Raw inspector flags. Read them through the same-named properties below, which drop traits
    /// that do not fit the card type. In this class, only CheckIfRawCardMeetsCriteria reads the raw
    /// values directly.
    /// </summary>
    public bool _showRally = false;
    public bool _showBacklash = false;
    public bool _berserk = false;
    public bool _bodyguard = false;
    public bool _covert = false;
    public bool _fear = false;
    public bool _coward = false;
    public bool _fearless = false;
    public bool _haste = false;
    public bool _ranged = false;
    public bool _stealth = false;
    public bool _bloodLink = false;
    public bool _cantAttack = false;
    public bool _tainted = false;
    public bool _block = false;
    public bool _flying = false;
    /// <summary>
    /// This is an amount, not a flag. Any value above zero counts as having the trait, both in
    /// CountTraits and in the criteria checks.
    /// </summary>
    public int _magicResistance = 0;
    public bool _condemned = false;

    /// <summary>
    /// True when the rally icon is forced on or the card really acts on rally. A rally card
    /// therefore shows the icon without setting the flag.
    /// </summary>
    public bool showRally
    {
        get { return (_showRally || actsOnRally); }
    }
    public bool showBacklash
    {
        get { return (_showBacklash || actsOnBacklash); }
    }
    /// <summary>
    /// Covers every trigger except rally and backlash, which have their own icons through showRally
    /// and showBacklash.
    /// </summary>
    public bool showCustomAbilityIcon
    {
        get { return (actsOnCardPlayed || actsWhileInPlay || actsOnAttack || actsOnTurnStart || actsOnTurnEnd || actsOnUnitDeath || actsWhenDamaged || actsWhenHealed); }
    }

    /// <summary>
    /// Plain display flags, separate from the type-gated trait properties. CountShowTraits tallies
    /// them.
    /// </summary>
    public bool showHaste;
    public bool showBerserk;
    public bool showBodyguard;
    public bool showCovert;
    public bool showStealth;
    public bool showRanged;
    public bool showFear;
    public bool showCoward;
    public bool showFearless;
    public bool showBloodLink;
    public bool showCantAttack;
    public bool showTainted;
    public bool showBlock;
    public bool showFlying;
    public bool showMagicResistance;
    public bool showRoot;
    public bool showDisenchant;
    public bool showCondemned;

    /// <summary>
    /// Only minions keep berserk. A building with _berserk set still returns false.
    /// </summary>
    public bool berserk
    {
        get { return _berserk && cardType == CardTypeOptions.minion; }
    }
    public bool bodyguard
    {
        get { return _bodyguard && cardType == CardTypeOptions.minion; }
    }
    /// <summary>
    /// Only spells lose this trait. Heroes, buildings, minions and hero skills all keep the raw
    /// flag.
    /// </summary>
    public bool covert
    {
        get { return _covert && cardType != CardTypeOptions.targetedSpell && cardType != CardTypeOptions.nonTargetSpell; }
    }
    public bool fear
    {
        get { return _fear && cardType != CardTypeOptions.targetedSpell && cardType != CardTypeOptions.nonTargetSpell; }
    }
    public bool coward
    {
        get { return _coward && cardType != CardTypeOptions.targetedSpell && cardType != CardTypeOptions.nonTargetSpell; }
    }
    public bool fearless
    {
        get { return _fearless && cardType != CardTypeOptions.targetedSpell && cardType != CardTypeOptions.nonTargetSpell; }
    }
    /// <summary>
    /// Haste, ranged, stealth and tainted follow the same minion-only rule as berserk and
    /// bodyguard.
    /// </summary>
    public bool haste
    {
        get { return _haste && cardType == CardTypeOptions.minion; }
    }
    public bool ranged
    {
        get { return _ranged && cardType == CardTypeOptions.minion; }
    }
    public bool stealth
    {
        get { return _stealth && cardType == CardTypeOptions.minion; }
    }
    public bool bloodLink
    {
        get { return _bloodLink && cardType != CardTypeOptions.targetedSpell && cardType != CardTypeOptions.nonTargetSpell; }
    }
    /// <summary>
    /// Gated by IsUnit, so heroes, minions and buildings keep the flag while spells and hero skills
    /// drop it. Block and flying use the same gate.
    /// </summary>
    public bool cantAttack
    {
        get { return _cantAttack && IsUnit(); }
    }
    public bool tainted
    {
        get { return _tainted && cardType == CardTypeOptions.minion; }
    }
    public bool block
    {
        get { return _block && IsUnit(); }
    }
    public bool flying
    {
        get { return _flying && IsUnit(); }
    }
    /// <summary>
    /// Returns the raw amount for non-spells and 0 for spells. A spell with _magicResistance 3
    /// therefore reports 0.
    /// </summary>
    public int magicResistance
    {
        get { return (cardType != CardTypeOptions.targetedSpell && cardType != CardTypeOptions.nonTargetSpell) ? _magicResistance : 0; }
    }
    public bool condemned
    {
        get { return _condemned && cardType != CardTypeOptions.targetedSpell && cardType != CardTypeOptions.nonTargetSpell; }
    }
    // unit traits end

    public string activeAbilitiesTextReferenceId;
    /// <summary>
    /// When non-empty, GetLocalizedCardDesc reads this key instead of one built from uniqueId.
    /// activeAbilitiesTextReferenceId above plays the same role for ability names and descriptions.
    /// </summary>
    public string cardDescriptionTextReferenceId;

    // cast start
    public List<ActiveAbility> activeAbilities;
    /// <summary>
    /// A targeted rally fires only when a target was supplied and that target is not the card
    /// itself. IsTargetedCard also treats this flag as marking a targeted card.
    /// </summary>
    public bool targeted;
    public string targetingText; // no longer used
    /// <summary>
    /// Used by IsValidTarget and GetValidTargets. Both log an error and return a refusal when it is
    /// null.
    /// </summary>
    public TargetCriteria cardTargetCriteria;
    public bool castSpellAnim;
    public bool randomAbilitySpell; // if there are several standardEffects only play one, randomize which one
    /// <summary>
    /// SpellEffect resolves this list when a spell or hero power is played, and again when
    /// TriggerDefenseBonus fires.
    /// </summary>
    public List<StandardAbilityLogic> standardEffect;
    public List<CustomAbilityLogic> customEffect;
    // cast end

	// active ability start
    public bool hasActiveAbility;
    // active ability end

    // rally start
    public bool actsOnRally = false;
    public bool randomAbilityOnRally; // if there are more than one standardAbilityOnRally, randomize which one is triggered
    // cardPlayedCriteria must be anything other than abilityOwner, actingCard or target in this line ^^
    public List<StandardAbilityLogic> standardAbilityRally;
    public List<CustomAbilityLogic> customAbilityRally;
    // rally end

    // card played start
    public bool actsOnCardPlayed = false;
    /// <summary>
    /// Tested with the played card as the evaluated card and the played card's target as
    /// targetCard.
    /// </summary>
    public TargetCriteria cardPlayedCriteria;
    // cardPlayedCriteria must be anything other than abilityOwner or actingCard in this line ^^
    public TargetCriteria cardPlayedTargetCriteria = null;
    // cardPlayedTargetCriteria must be anything other than actingCard in this line ^^
    public bool playIconCardPlayed;
    public bool randomAbilityCardPlayed; // if there are more than one standardAbilityCardPlayed, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityCardPlayed;
    public List<CustomAbilityLogic> customAbilityCardPlayed;
    // card played end

    // WhileInPlay start
    public bool actsWhileInPlay = false;
    /// <summary>
    /// These run on every card play through OnCardPlayedWithTarget and on each UpdateWhileInPlay.
    /// They are never randomized, and AbilityData.whileInPlay is set to true.
    /// </summary>
    public List<StandardAbilityLogic> standardAbilityWhileInPlay;
    public List<CustomAbilityLogic> customAbilityWhileInPlay;
    // active start

    public bool actsOnAttack = false;
    /// <summary>
    /// Checked against the attacking card, while defenderCriteria is checked against the attack
    /// target. Both must pass before the on-attack abilities run.
    /// </summary>
    public TargetCriteria attackerCriteria;
    public TargetCriteria defenderCriteria; // defenderCriteria must be anything other than actingCard in this line ^^
    public bool playIconOnAttack;
    public bool randomAbilityOnAttack; // if there are more than one standardAbilityAttack, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityOnAttack;
    public List<CustomAbilityLogic> customAbilityOnAttack;

    public bool actsOnTurnStart = false;
    /// <summary>
    /// With Ally the trigger fires only on the owner's turns, with Enemy only on the opponent's.
    /// OnTurnStart applies the filter.
    /// </summary>
    public PlayersAffected actsOnTurnStartPlayer = PlayersAffected.Ally;
    public bool playIconTurnStart;
    public bool randomAbilityOnTurnStart; // if there are more than one standardAbilityTurnStart, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityTurnStart;
    public List<CustomAbilityLogic> customAbilityTurnStart;

    public bool actsOnTurnEnd = false;
    public PlayersAffected actsOnTurnEndPlayer = PlayersAffected.Ally;
    public bool playIconTurnEnd;
    public bool randomAbilityOnTurnEnd; // if there are more than one standardAbilityTurnEnd, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityTurnEnd;
    public List<CustomAbilityLogic> customAbilityTurnEnd;
    
    public bool actsOnBacklash = false;
    public bool playIconBacklash;
    public bool randomAbilityOnBacklash; // if there are more than one standardAbilityBacklash, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityBacklash;
    public List<CustomAbilityLogic> customAbilityBacklash;

    public bool actsOnUnitDeath = false;
    /// <summary>
    /// Evaluated with a null target. A criteria mode that compares against the target therefore
    /// fails for any non-null dead card.
    /// </summary>
    public TargetCriteria deadUnitCriteria;
    public bool playIconUnitDeath;
    public bool randomAbilityOnUnitDeath; // if there are more than one standardAbilityUnitDeath, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityUnitDeath;
    public List<CustomAbilityLogic> customAbilityUnitDeath;

    public bool actsWhenDamaged = false;
    /// <summary>
    /// Checks the card that dealt the damage. damagedUnitCriteria checks the damaged card, which is
    /// passed as both evaluated card and target.
    /// </summary>
    public TargetCriteria damagingCardCriteria;
    public TargetCriteria damagedUnitCriteria;
    public bool playIconWhenDamaged;
    public bool randomAbilityWhenDamaged; // if there are more than one standardAbilityDamaged, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityWhenDamaged;
    public List<CustomAbilityLogic> customAbilityWhenDamaged;

    public bool actsWhenHealed = false;
    /// <summary>
    /// Same split as for damage: this checks the healer and healedUnitCriteria checks the healed
    /// card.
    /// </summary>
    public TargetCriteria healerCardCriteria;
    public TargetCriteria healedUnitCriteria;
    public bool playIconWhenHealed;
    public bool randomAbilityWhenHealed; // if there are more than one standardAbilityHealed, randomize which one is triggered
    public List<StandardAbilityLogic> standardAbilityWhenHealed;
    public List<CustomAbilityLogic> customAbilityWhenHealed;
    // active end
    // WhileInPlay end
    
    // AI BRAIN

    public bool overrideDefaultValueInPlay;
    public float manualValueInPlay;
    public float extraScoreFromDamaging;
    public float extraScoreFromKilling;
    public float extraScoreFromHealing;
    public float extraScoreFromAttacking;
    public float extraScoreFromTargetingOnAttack;
    public float extraScoreFromDisenchanting;
    public List<ScoringCriteria> cardTargetScoringCriteria;
    public List<ScoringCriteria> nonTargetScoringCriteria;
    public bool specialAttackScoringCriteria;
    public ScoringCriteria attackScoringCriteria;


    // AI BRAIN END

    public MapTile bossMapTile;
    public MapTile minionsMapTile;
    public MapTile outputMapTile;

    // general start
    public virtual void OnCardPlayedWithTarget(BattleManager manager, CardScript thisCard, CardScript cardPlayed, CardScript targetCard)
    {

        // check if card has to play immediate spell effect
        if (thisCard == cardPlayed && (cardType == CardTypeOptions.targetedSpell || cardType == CardTypeOptions.nonTargetSpell || cardType == CardTypeOptions.heroPower))
        {
            // Spells and hero powers resolve their effect only when this card is itself the one
            // played. No target validation happens at this point.
            SpellEffect(manager, thisCard, cardPlayed, targetCard);
        }

        // check if card played has the corresponding type and rally conditions to trigger rally effect
        if (thisCard == cardPlayed && actsOnRally && SupportMethods.IsUnitType(cardType) && (!targeted || targetCard != null))
        {
            // Units rally only when they themselves are played, and a targeted rally needs a
            // non-null target. Rally then drops the call if the target is the card itself.
            Rally(manager, thisCard, cardPlayed, targetCard);
        }

        // Hero traits go through the same rally path as units, under the same target rule.
        if (thisCard == cardPlayed && actsOnRally && cardType == CardTypeOptions.heroTrait && (!targeted || targetCard != null))
        {
            Rally(manager, thisCard, cardPlayed, targetCard);
        }
        
        // check if card has an effect when other card is played
        if (thisCard != cardPlayed && actsOnCardPlayed && CheckIfMeetsCriteria(thisCard, cardPlayed, targetCard, cardPlayedCriteria))
        {
            // Unless cardPlayedTargetCriteria is any, the played card's target must exist and pass
            // it. This field must be non-null whenever this branch is reached. The return leaves
            // the whole method, so the while-in-play step below is also skipped for this call.
            if (cardPlayedTargetCriteria.targetsAffected != TargetsAffected.any && (targetCard == null || !CheckIfMeetsCriteria(thisCard, targetCard, targetCard, cardPlayedTargetCriteria)))
            {
                return;
            }
            CardPlayed(manager, thisCard, cardPlayed, targetCard);
        }

        // check if card has a effect while in play
        if (actsWhileInPlay)
        {
            // Runs on every card play, own or other, whenever the method gets this far. The played
            // card and its target are passed on.
            WhileInPlay(manager, thisCard, cardPlayed, targetCard);
        }

    }

    /// <summary>
    /// Reruns the while-in-play abilities outside a card play. actingCard becomes the acting card
    /// and no target is passed.
    /// </summary>
    public virtual void UpdateWhileInPlay(BattleManager manager, CardScript thisCard, CardScript actingCard)
    {
        if (actsWhileInPlay)
        {
            WhileInPlay(manager, thisCard, actingCard, null);
        }
    }

    /// <summary>
    /// Untargeted plays take the same path with a null target. That fails any targeted rally and
    /// any cardPlayedTargetCriteria other than any.
    /// </summary>
    public virtual void OnCardPlayed(BattleManager manager, CardScript thisCard, CardScript cardPlayed)
    {
        OnCardPlayedWithTarget(manager, thisCard, cardPlayed, null);
    }

    /// <summary>
    /// activeAbilityIndex must be a valid index into activeAbilities. Neither this method nor
    /// ActiveAbility checks it.
    /// </summary>
    public virtual void OnActiveAbilityPlayed(BattleManager manager, CardScript thisCard, CardScript cardPlayed, CardScript targetCard, int activeAbilityIndex)
    {
        ActiveAbility(manager, thisCard, cardPlayed, targetCard, activeAbilityIndex);
    }

    /// <summary>
    /// Runs this asset's standard and custom effects with the hero as both owner and acting card
    /// and no target. It uses the same random flag as a spell, and plays the cast animation for the
    /// hero's side when castSpellAnim is set.
    /// </summary>
    public void TriggerDefenseBonus(BattleManager manager, CardScript thisHero)
    {
        Debug.Log("TriggerDefenseBonus " + cardName + " for " + thisHero.cardName);
        SpellEffect(manager, thisHero, thisHero, null);
    }

    private void ActiveAbility(BattleManager manager, CardScript thisCard, CardScript cardPlayed, CardScript targetCard, int activeAbilityIndex)
    {
        // Active abilities always resolve at Instant priority. The same int goes to the animation
        // call.
        ActionPriority priority = ActionPriority.Instant;
        Debug.Log("ActiveAbility for " + thisCard.cardName + " with priority " + priority + ", "+ (int)priority);
        if (activeAbilities[activeAbilityIndex].playAnim)
        {
            manager.PlayActiveAbilityAnim(thisCard, true, (int)priority);
        }
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = cardPlayed;
        abilityData.targetCard = targetCard;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)priority;
        // An empty custom list is passed because ResolveAbilities iterates both lists and needs
        // them non-null. The random flag is left false, so every entry of the chosen
        // activeAbilityLogic runs.
        ResolveAbilities(activeAbilities[activeAbilityIndex].activeAbilityLogic, new List<CustomAbilityLogic>(), manager, abilityData);
    }

    private void SpellEffect(BattleManager manager, CardScript thisCard, CardScript cardPlayed, CardScript targetCard)
    {
        // Spell effects also resolve at Instant priority, whatever the trigger priority fields
        // say.
        ActionPriority priority = ActionPriority.Instant;
        if (castSpellAnim)
        {
            // The cast animation is chosen by the side of thisCard, not by the card object.
            manager.PlayCastSpellAnim(thisCard.isPlayer, (int)priority);
        }
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = cardPlayed;
        abilityData.targetCard = targetCard;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)priority;
        ResolveAbilities(standardEffect, customEffect, manager, abilityData, randomAbilitySpell);
    }

    private void Rally(BattleManager manager, CardScript thisCard, CardScript cardPlayed, CardScript targetCard)
    {
        // A targeted rally cannot pick its own card. Such a call is dropped with only a log line.
        if (targeted && thisCard == targetCard)
        {
            Debug.Log("Rally action for "+thisCard.cardName+" ignored because it can't target itself");
            return;
        }
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = cardPlayed;
        abilityData.targetCard = targetCard;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)actsOnRallyPriority;
        ResolveAbilities(standardAbilityRally, customAbilityRally, manager, abilityData, randomAbilityOnRally);
    }

    private void CardPlayed(BattleManager manager, CardScript thisCard, CardScript cardPlayed, CardScript targetCard)
    {
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = cardPlayed;
        abilityData.targetCard = targetCard;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)actsOnCardPlayedPriority;
        if (playIconCardPlayed)
        {
            manager.PlayIconAnim(thisCard, true, (int)actsOnAttackPriority);
        }
        ResolveAbilities(standardAbilityCardPlayed, customAbilityCardPlayed, manager, abilityData, randomAbilityCardPlayed);
    }

    private void WhileInPlay(BattleManager manager, CardScript thisCard, CardScript cardPlayed, CardScript targetCard)
    {
        Debug.Log("£££  WhileInPlay for " + thisCard.cardName);
        // WhileInPlay passes false for the random flag, so all standard entries and then all
        // custom entries run each time. The acting and target cards come straight from the caller.
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = cardPlayed;
        abilityData.targetCard = targetCard;
        abilityData.whileInPlay = true;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)actsWhileInPlayPriority;
        ResolveAbilities(standardAbilityWhileInPlay, customAbilityWhileInPlay, manager, abilityData, false);
    }

    /// <summary>
    /// thisCard is the card whose reactions are checked, actingCard the attacker and targetCard the
    /// defender. In the defender check the defender is both the evaluated card and the target.
    /// </summary>
    public void OnUnitAttacking(BattleManager manager, CardScript thisCard, CardScript actingCard, CardScript targetCard)
    {
        if (actsOnAttack && CheckIfMeetsCriteria(thisCard, actingCard, targetCard, attackerCriteria) && CheckIfMeetsCriteria(thisCard, targetCard, targetCard, defenderCriteria))
        {
            if (playIconOnAttack)
            {
                manager.PlayIconAnim(thisCard, true, (int)actsOnAttackPriority);
            }
            AbilityData abilityData = new AbilityData();
            abilityData.thisCard = thisCard;
            abilityData.actingCard = actingCard;
            abilityData.targetCard = targetCard;
            abilityData.isPlayerTurn = manager.IsPlayerTurn();
            abilityData.priority = (int)actsOnAttackPriority;
            ResolveAbilities(standardAbilityOnAttack, customAbilityOnAttack, manager, abilityData, randomAbilityOnAttack);
        }

        // A hero also forwards the event to its hero trait asset, passing its own CardScript as
        // thisCard. The trait's criteria and abilities then act as if the hero owned them. The
        // nested call reaches this branch again only if the returned asset's cardType is also
        // hero.
        if (cardType == CardTypeOptions.hero)
        {
            RawCardScript trait = manager.GetHeroTrait(thisCard.isPlayer);
            trait.OnUnitAttacking(manager, thisCard, actingCard, targetCard);
        }
    }

    public virtual void OnMinionDeath(BattleManager manager, CardScript thisCard, CardScript deadCard)
    {
        // The two branches exclude each other. The dying card runs its own backlash, and every
        // other card checks its unit-death reaction. A dying card with actsOnBacklash false skips
        // both, because thisCard equals deadCard fails the second test.
        if (thisCard == deadCard && actsOnBacklash)
        {
            Backlash(manager, thisCard, deadCard);
        }
        else if (thisCard != deadCard && actsOnUnitDeath && CheckIfMeetsCriteria(thisCard, deadCard, null, deadUnitCriteria))
        {
            OnUnitDeath(manager, thisCard, deadCard);
        }
    }

    private void Backlash(BattleManager manager, CardScript thisCard, CardScript deadCard)
    {
        // The dead card is both acting card and target, since it triggered the backlash itself.
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = deadCard;
        abilityData.targetCard = deadCard;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)actsOnBacklashPriority;
        // Unless at least one backlash ability reports it can play, nothing happens, not even the
        // icon. When one can, ResolveAbilities still runs the whole list, or one random standard
        // entry.
        if (CanPlayAbilities(standardAbilityBacklash, customAbilityBacklash, manager, abilityData))
        {
            if (playIconBacklash)
            {
                manager.PlayIconAnim(thisCard, true, abilityData.priority);
            }
            ResolveAbilities(standardAbilityBacklash, customAbilityBacklash, manager, abilityData, randomAbilityOnBacklash);                
        }
    }

    private void OnUnitDeath(BattleManager manager, CardScript thisCard, CardScript deadCard)
    {
        // Same gate as Backlash, but thisCard is the observer and the dead card fills both acting
        // card and target.
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = deadCard;
        abilityData.targetCard = deadCard;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)actsOnUnitDeathPriority;
        if (CanPlayAbilities(standardAbilityUnitDeath, customAbilityUnitDeath, manager, abilityData))
        {
            if (playIconUnitDeath)
            {
                manager.PlayIconAnim(thisCard, true, abilityData.priority);
            }
            ResolveAbilities(standardAbilityUnitDeath, customAbilityUnitDeath, manager, abilityData, randomAbilityOnUnitDeath);
        }
    }

    /// <summary>
    /// isPlayerTurn says whose turn is starting. It is compared with thisCard.isPlayer to decide
    /// whether the ally or enemy filter applies.
    /// </summary>
    public void OnTurnStart(BattleManager manager, CardScript thisCard, bool isPlayerTurn)
    {
        if (!actsOnTurnStart)
        {
            return;
        }
        // Worked case: a player card (isPlayer true) at the start of the enemy's turn
        // (isPlayerTurn false) is dropped by the next check when set to Ally, and continues when
        // set to Enemy. Any PlayersAffected value other than Ally and Enemy passes both checks and
        // fires on every turn.
        if (thisCard.isPlayer == isPlayerTurn && actsOnTurnStartPlayer == PlayersAffected.Enemy)
        {
            return;
        }
        if (thisCard.isPlayer != isPlayerTurn && actsOnTurnStartPlayer == PlayersAffected.Ally)
        {
            return;
        }
        // targetCard stays unset and the card acts as its own acting card. The turn owner comes
        // from the argument here, not from the manager.
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = thisCard;
        abilityData.isPlayerTurn = isPlayerTurn;
        abilityData.priority = (int)actsOnTurnStartPriority;
        if (CanPlayAbilities(standardAbilityTurnStart, customAbilityTurnStart, manager, abilityData))
        {
            if (playIconTurnStart)
            {
                manager.PlayIconAnim(thisCard, true, abilityData.priority);
            }
            ResolveAbilities(standardAbilityTurnStart, customAbilityTurnStart, manager, abilityData, randomAbilityOnTurnStart);
        }
    }

    /// <summary>
    /// Uses the same side filtering as OnTurnStart, driven by actsOnTurnEndPlayer.
    /// </summary>
    public void OnTurnEnd(BattleManager manager, CardScript thisCard, bool isPlayerTurn)
    {
        if (!actsOnTurnEnd)
        {
            return;
        }
        if (thisCard.isPlayer == isPlayerTurn && actsOnTurnEndPlayer == PlayersAffected.Enemy)
        {
            return;
        }
        if (thisCard.isPlayer != isPlayerTurn && actsOnTurnEndPlayer == PlayersAffected.Ally)
        {
            return;
        }
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = thisCard;
        abilityData.isPlayerTurn = isPlayerTurn;
        abilityData.priority = (int)actsOnTurnEndPriority;
        if (CanPlayAbilities(standardAbilityTurnEnd, customAbilityTurnEnd, manager, abilityData))
        {
            if (playIconTurnEnd)
            {
                manager.PlayIconAnim(thisCard, true, abilityData.priority);
            }
            ResolveAbilities(standardAbilityTurnEnd, customAbilityTurnEnd, manager, abilityData, randomAbilityOnTurnEnd);
        }
    }

    public virtual void OnDamageDealt(BattleManager manager, CardScript thisCard, CardScript actingCard, CardScript damagedCard, DamageInfo damageInfo)
    {
        // Both criteria must pass, checking the damaging card and the damaged card in that order.
        // The damage details reach the abilities only through AbilityData.damageInfo.
        if (actsWhenDamaged && CheckIfMeetsCriteria(thisCard, actingCard, damagedCard, damagingCardCriteria) && CheckIfMeetsCriteria(thisCard, damagedCard, damagedCard, damagedUnitCriteria))
        {
            WhenDamaged(manager, thisCard, actingCard, damagedCard, damageInfo);
        }
    }

    private void WhenDamaged(BattleManager manager, CardScript thisCard, CardScript actingCard, CardScript damagedCard, DamageInfo damageInfo)
    {
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = actingCard;
        abilityData.targetCard = damagedCard;
        abilityData.damageInfo = damageInfo;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)actsWhenDamagedPriority;
        if (CanPlayAbilities(standardAbilityWhenDamaged, customAbilityWhenDamaged, manager, abilityData))
        {
            if (playIconWhenDamaged)
            {
                manager.PlayIconAnim(thisCard, true, abilityData.priority);
            }
            ResolveAbilities(standardAbilityWhenDamaged, customAbilityWhenDamaged, manager, abilityData, randomAbilityWhenDamaged);
        }
    }

    public virtual void OnCardHealed(BattleManager manager, CardScript thisCard, CardScript actingCard, CardScript healedCard, int healValue)
    {
        // Follows the same pattern as OnDamageDealt, using the healer and healed-unit criteria.
        // The healed card becomes the target in AbilityData.
        if (actsWhenHealed && CheckIfMeetsCriteria(thisCard, actingCard, healedCard, healerCardCriteria) && CheckIfMeetsCriteria(thisCard, healedCard, healedCard, healedUnitCriteria))
        {
            WhenHealed(manager, thisCard, actingCard, healedCard);
        }
    }

    private void WhenHealed(BattleManager manager, CardScript thisCard, CardScript actingCard, CardScript healedCard)
    {
        AbilityData abilityData = new AbilityData();
        abilityData.thisCard = thisCard;
        abilityData.actingCard = actingCard;
        abilityData.targetCard = healedCard;
        abilityData.isPlayerTurn = manager.IsPlayerTurn();
        abilityData.priority = (int)actsWhenHealedPriority;
        if (CanPlayAbilities(standardAbilityWhenHealed, customAbilityWhenHealed, manager, abilityData))
        {
            if (playIconWhenHealed)
            {
                manager.PlayIconAnim(thisCard, true, abilityData.priority);
            }
            ResolveAbilities(standardAbilityWhenHealed, customAbilityWhenHealed, manager, abilityData, randomAbilityWhenHealed);
        }
    }

    /// <summary>
    /// Both lists must be non-null. Every hook passes the same AbilityData instance to all the
    /// entries it resolves.
    /// </summary>
    private void ResolveAbilities(List<StandardAbilityLogic> standardAbilities, List<CustomAbilityLogic> customAbilities, BattleManager manager, AbilityData abilityData, bool randomAbilityResolved = false)
    {
        // Worked case: with three standard and two custom entries and the random flag set, one
        // standard entry picked by the manager's random source runs and the custom list is
        // skipped. With a single standard entry the flag has no effect, and all entries run.
        if (randomAbilityResolved && standardAbilities.Count > 1)
        {
            int randomIndex = manager.GetRandomInt(0, standardAbilities.Count);
            Debug.Log("@@ Executing only random ability " + randomIndex + " from among " + standardAbilities.Count + " for card " + abilityData.thisCard.cardName);

            standardAbilities[randomIndex].PlayAbility(manager, abilityData);
            return;
        }
        // Standard entries run before custom ones, each list in its stored order.
        for (int i = 0; i < standardAbilities.Count; i++)
        {
            standardAbilities[i].PlayAbility(manager, abilityData);
        }
        for (int i = 0; i < customAbilities.Count; i++)
        {
            customAbilities[i].PlayAbility(manager, abilityData);
        }
    }

    private bool CanPlayAbilities(List<StandardAbilityLogic> standardAbilities, List<CustomAbilityLogic> customAbilities, BattleManager manager, AbilityData abilityData)
    {
        // Returns true at the first entry that reports it can play, checking standard entries
        // before custom ones. Two empty lists give false, so a trigger with no abilities shows no
        // icon either.
        for (int i = 0; i < standardAbilities.Count; i++)
        {
            if (standardAbilities[i].CanPlayAbility(manager, abilityData))
            {
                return true;
            }
        }
        for (int i = 0; i < customAbilities.Count; i++)
        {
            if (customAbilities[i].CanPlayAbility(manager, abilityData))
            {
                return true;
            }
        }
        return false;
    }

    public string GetLocalizedCardName()
    {
        // Heroes with a reference card use that card's name key, so several hero assets can share
        // one translated name. Every other card uses its own uniqueId.
        if (cardType == CardTypeOptions.hero && referenceCard != null)
        {
			return I2.Loc.ScriptLocalization.Get("Card_Name/" + referenceCard.uniqueId);
        }
        else
        {
			return I2.Loc.ScriptLocalization.Get("Card_Name/" + uniqueId);
        }
    }

    public string GetLocalizedCardDesc()
    {
        // Takes the key from cardDescriptionTextReferenceId when set and from uniqueId otherwise.
        // The text then passes through SupportMethods.ModifyLocalization.
        if (string.IsNullOrEmpty(cardDescriptionTextReferenceId))
        {
            return SupportMethods.ModifyLocalization(I2.Loc.ScriptLocalization.Get("Card_Description/" + uniqueId));
        }
        else
        {
            return SupportMethods.ModifyLocalization(I2.Loc.ScriptLocalization.Get("Card_Description/" + cardDescriptionTextReferenceId));
        }
    }

    public string GetLocalizedFlavourText()
    {
        // The flavour key always uses uniqueId and skips ModifyLocalization.
        return I2.Loc.ScriptLocalization.Get("Card_Flavour/" + uniqueId);
    }

    public string GetLocalizedAbilityName(int abilityIndex)
    {
        // The id follows "Ability_Name" with no separator, then a dash and the index. uniqueId
        // "abc" with index 1 gives "Card_Abilities/Ability_Nameabc-1".
        if (string.IsNullOrEmpty(activeAbilitiesTextReferenceId))
        {
            return SupportMethods.ModifyLocalization(I2.Loc.ScriptLocalization.Get("Card_Abilities/Ability_Name" + uniqueId + "-" + abilityIndex));
        }
        else
        {
            return SupportMethods.ModifyLocalization(I2.Loc.ScriptLocalization.Get("Card_Abilities/Ability_Name" + activeAbilitiesTextReferenceId + "-" + abilityIndex));
        }
    }

    public string GetLocalizedAbilityDesc(int abilityIndex)
    {
        // Built the same way under "Ability_Desc": uniqueId "abc" with index 1 gives
        // "Card_Abilities/Ability_Descabc-1".
        if (string.IsNullOrEmpty(activeAbilitiesTextReferenceId))
        {
            return SupportMethods.ModifyLocalization(I2.Loc.ScriptLocalization.Get("Card_Abilities/Ability_Desc" + uniqueId + "-" + abilityIndex));
        }
        else
        {
            return SupportMethods.ModifyLocalization(I2.Loc.ScriptLocalization.Get("Card_Abilities/Ability_Desc" + activeAbilitiesTextReferenceId + "-" + abilityIndex));
        }
    }

    // hero end

    // hero data start
	public string GetLocalizedChatMsg(int msgIndex){
        // The key pattern is "Chat_Messages/" then the id, "-Chat" and the index. Index 2 ends in
        // "-Chat2"; chatMessagesReferenceId is used as the id when non-empty.
        if (string.IsNullOrEmpty(chatMessagesReferenceId))
        {
            return I2.Loc.ScriptLocalization.Get("Chat_Messages/" + uniqueId + "-Chat" + msgIndex);
        }
        else
        {
            return I2.Loc.ScriptLocalization.Get("Chat_Messages/" + chatMessagesReferenceId + "-Chat" + msgIndex);
        }
	}

    public string GetLocalizedForfeitMsg()
    {
        // Same id choice as the chat lines, with the fixed suffix "-Forfeit".
        if (string.IsNullOrEmpty(chatMessagesReferenceId))
        {
            return I2.Loc.ScriptLocalization.Get("Chat_Messages/" + uniqueId + "-Forfeit");
        }
        else
        {
            return I2.Loc.ScriptLocalization.Get("Chat_Messages/" + chatMessagesReferenceId + "-Forfeit");
        }
    }

    public string GetLocalizedIntroMsg()
    {
        // Same id choice again, with the fixed suffix "-Intro".
        if (string.IsNullOrEmpty(chatMessagesReferenceId))
        {
            return I2.Loc.ScriptLocalization.Get("Chat_Messages/" + uniqueId + "-Intro");
        }
        else
        {
            return I2.Loc.ScriptLocalization.Get("Chat_Messages/" + chatMessagesReferenceId + "-Intro");
        }
    }

    /// <summary>
    /// Index -2 is the intro and -1 the forfeit. Indexes 0 to 5 map to chat1Sound through
    /// chat6Sound, and 6 to 11 reuse sounds listed earlier in the switch.
    /// </summary>
    public SoundAsset GetChatSound(int chatMsgIndex)
    {
        SoundAsset chatSound = defaultChatSound;
        // The reference card is consulted first. When it is set, this card's own chat sounds and
        // default sound are never used.
        if (chatAudioReferenceCard != null)
            return chatAudioReferenceCard.GetChatSound(chatMsgIndex);

        switch (chatMsgIndex)
        {
            case -2:
                chatSound = introChatSound;
                break;
            case -1:
                chatSound = forfeitChatSound;
                break;
            case 0:
                chatSound = chat1Sound;
                break;
            case 1:
                chatSound = chat2Sound;
                break;
            case 2:
                chatSound = chat3Sound;
                break;
            case 3:
                chatSound = chat4Sound;
                break;
            case 4:
                chatSound = chat5Sound;
                break;
            case 5:
                chatSound = chat6Sound;
                break;
            case 6:
                chatSound = chat4Sound;
                break;
            case 7:
                chatSound = chat2Sound;
                break;
            case 8:
                chatSound = defaultChatSound;
                break;
            case 9:
                chatSound = chat5Sound;
                break;
            case 10:
                chatSound = chat4Sound;
                break;
            case 11:
                chatSound = forfeitChatSound;
                break;
            // Unlisted indexes keep defaultChatSound after the warning.
            default:
                Debug.LogWarning("No chat sound defined for chatMsgIndex " + chatMsgIndex);
                break;
        }

        // A chosen sound without a clip also falls back to defaultChatSound, which may itself be
        // null. For example, index 3 returns the default if chat4Sound has no clip.
        return (chatSound != null && chatSound.clip != null) ? chatSound : defaultChatSound;
    }

    public SoundAsset GetSummonSound()
    {
        // Same delegation as the chat sounds. There is no fallback here, so a null summonAudio is
        // returned as it is; the attack and death getters behave the same.
        if (chatAudioReferenceCard != null)
            return chatAudioReferenceCard.GetSummonSound();

        return summonAudio;
    }

    public SoundAsset GetAttackSound()
    {
        if (chatAudioReferenceCard != null)
            return chatAudioReferenceCard.GetAttackSound();

        return attackAudio;
    }

    public SoundAsset GetDeathSound()
    {
        if (chatAudioReferenceCard != null)
            return chatAudioReferenceCard.GetDeathSound();

        return deathAudio;
    }


    // hero data end

    public virtual bool IsValidTarget(CardScript thisCard, CardScript targetCard)
    {
        // The checks run in order: criteria present, target in play, then enemy covert or stealth
        // cards are hidden, while one's own covert or stealth cards stay targetable. The criteria
        // come last, with the target as both evaluated and target card. targetCard must be
        // non-null.
        if (cardTargetCriteria == null)
        {
            Debug.LogError("No target criteria defined");
            return false;
        }
        if (!targetCard.IsInPlay())
            return false;
        if (targetCard.currentCovert && thisCard.isPlayer != targetCard.isPlayer)
            return false;
        if (targetCard.stealth && thisCard.isPlayer != targetCard.isPlayer)
            return false;
        return CheckIfMeetsCriteria(thisCard, targetCard, targetCard, cardTargetCriteria);
    }

    public virtual bool IsValidActiveAbilityTarget(CardScript thisCard, CardScript targetCard)
    {
        // The CardScript's hasActiveAbility and its chosen index are what count here. The index
        // must be below activeAbilities.Count, or an error is logged and the target refused.
        if (!thisCard.hasActiveAbility || activeAbilities == null || thisCard.activeAbilityChosen >= activeAbilities.Count)
        {
            // The log message is built in two forms so a null target is never dereferenced while
            // writing it.
            if (targetCard == null)
            {
                Debug.LogError("No active ability or target criteria defined for " + thisCard.cardName + ", hasActiveAbility = " + hasActiveAbility + ", activeAbilities = null: " + (activeAbilities == null) + ", chosen " + thisCard.activeAbilityChosen + ", count " + (activeAbilities != null ? activeAbilities.Count : 0));
            }
            else
            {
                Debug.LogError("No active ability or target criteria defined for " + thisCard.cardName + ", hasActiveAbility = " + hasActiveAbility + ", activeAbilities = null: " + (activeAbilities == null) + ", chosen " + thisCard.activeAbilityChosen + ", count " + (activeAbilities != null ? activeAbilities.Count : 0) + "; cardType " + thisCard.cardType + "; target " + targetCard.cardName);
            }
            return false;
        }
        // Applies the same hiding rules as IsValidTarget, but checks them before the in-play test.
        // The criteria come from the chosen active ability instead of cardTargetCriteria.
        if (targetCard.currentCovert && thisCard.isPlayer != targetCard.isPlayer)
            return false;
        if (targetCard.stealth && thisCard.isPlayer != targetCard.isPlayer)
            return false;
        if (!targetCard.IsInPlay())
            return false;
        return CheckIfMeetsCriteria(thisCard, targetCard, targetCard, activeAbilities[thisCard.activeAbilityChosen].targetCriteria);
    }

    /// <summary>
    /// evaluatedCard is the card under test, thisCard owns the criteria, and targetCard is the
    /// current target used by the target-based modes. The targetsAffected modes near the top return
    /// at once. targetIfMeetsCriteria and any unlisted mode fall through to the filters below, each
    /// of which can only reject.
    /// </summary>
    public bool CheckIfMeetsCriteria(CardScript thisCard, CardScript evaluatedCard, CardScript targetCard, TargetCriteria targetCriteria)
    {
        if (targetCriteria.targetsAffected == TargetsAffected.any)
        {
            return true;
        }
        // The self and target modes decide by identity alone and skip every later filter.
        if (targetCriteria.targetsAffected == TargetsAffected.self)
        {
            return thisCard == evaluatedCard;
        }
        if (targetCriteria.targetsAffected == TargetsAffected.target)
        {
            return evaluatedCard == targetCard;
        }
        // The actingCard mode accepts every card without filtering.
        if (targetCriteria.targetsAffected == TargetsAffected.actingCard)
        {
            return true;
        }
        // The abilityOwner and attacker modes log an error, then accept only thisCard itself.
        if (targetCriteria.targetsAffected == TargetsAffected.abilityOwner)
        {
            Debug.LogError("CheckIfMeetsCriteria with TargetsAffected = abilityOwner not tested");
            return evaluatedCard == thisCard;
        }
        if (targetCriteria.targetsAffected == TargetsAffected.attacker)
        {
            Debug.LogError("CheckIfMeetsCriteria with TargetsAffected = attacker not tested");
            return evaluatedCard == thisCard;
        }
        if (targetCriteria.targetsAffected == TargetsAffected.abilityOwner)
        {
            Debug.LogError("CheckIfMeetsCriteria with TargetsAffected = abilityOwner not tested");
            return evaluatedCard == thisCard;
        }
        // targetIfMeetsCriteria first requires the evaluated card to be the target, then applies
        // every filter below.
        if (targetCriteria.targetsAffected == TargetsAffected.targetIfMeetsCriteria && evaluatedCard != targetCard)
        {
            return false;
        }
        
        // Rejects any card built from the same asset as thisCard, including thisCard itself.
        if (targetCriteria.excludeSimilarCards && evaluatedCard.rawCardData == thisCard.rawCardData)
        {
            return false;
        }

        // friendlyUnits and enemyUnits each allow one side. With both cleared, every card is
        // rejected.
        if (thisCard.isPlayer == evaluatedCard.isPlayer && !targetCriteria.friendlyUnits)
        {
            return false;
        }
        if (thisCard.isPlayer != evaluatedCard.isPlayer && !targetCriteria.enemyUnits)
        {
            return false;
        }
        // The type filters cover only spells, heroes, minions and buildings. Other card types,
        // such as hero skills, pass this stage unfiltered.
        if (evaluatedCard.cardType == CardTypeOptions.nonTargetSpell || evaluatedCard.cardType == CardTypeOptions.targetedSpell)
        {
            if (!targetCriteria.includeSpells)
            {
                return false;
            }
        }
        if (evaluatedCard.cardType == CardTypeOptions.hero)
        {
            if (!targetCriteria.includeHero)
            {
                return false;
            }
        }
        if (evaluatedCard.cardType == CardTypeOptions.minion)
        {
            if (!targetCriteria.includeMinions)
            {
                return false;
            }
        }
        if (evaluatedCard.cardType == CardTypeOptions.building)
        {
            if (!targetCriteria.includeBuildings)
            {
                return false;
            }
        }
        // Rejects the owner itself unless includeSelf is set. This runs after the type checks, so
        // both must allow the card.
        if (thisCard == evaluatedCard && !targetCriteria.includeSelf)
        {
            return false;
        }
        // With excludeRace false, only cards of raceFilter pass; with it true, every race except
        // raceFilter passes. CardRace.None turns the filter off.
        if (targetCriteria.raceFilter != CardRace.None && evaluatedCard.cardRace != targetCriteria.raceFilter && !targetCriteria.excludeRace)
        {
            return false;
        }
        if (targetCriteria.raceFilter != CardRace.None && evaluatedCard.cardRace == targetCriteria.raceFilter && targetCriteria.excludeRace)
        {
            return false;
        }
        if (targetCriteria.spellType != SpellType.None && evaluatedCard.spellType != targetCriteria.spellType)
        {
            return false;
        }
        // The trait filter reads the card's live state: current values, haste, stealth, root,
        // canAct, mightAct and damage. Without excludeTrait the card must have the trait; with it,
        // the card must not. Any other traitsFilter value, including the default, applies no
        // filter.
        switch (targetCriteria.traitsFilter)
        {
            case UnitTraits.berserk:
                if (evaluatedCard.currentBerserk && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentBerserk && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.bodyguard:
                if (evaluatedCard.currentBodyguard && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentBodyguard && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.fear:
                if (evaluatedCard.currentFear && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentFear && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.coward:
                if (evaluatedCard.currentCoward && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentCoward && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.fearless:
                if (evaluatedCard.currentFearless && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentFearless && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.haste:
                if (evaluatedCard.haste && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.haste && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.ranged:
                if (evaluatedCard.currentRanged && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentRanged && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.stealth:
                if (evaluatedCard.stealth && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.stealth && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.bloodLink:
                if (evaluatedCard.currentBloodLink && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentBloodLink && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.magicResistance:
                if (evaluatedCard.magicResistance > 0 && targetCriteria.excludeTrait)
                    return false;
                if (evaluatedCard.magicResistance <= 0 && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.canAttack:
                // The canAttack option tests canAct and mightAttack tests mightAct, both read from
                // the live card.
                if (evaluatedCard.canAct && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.canAct && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.mightAttack:
                if (evaluatedCard.mightAct && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.mightAct && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.covert:
                if (evaluatedCard.currentCovert && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentCovert && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.ensnared:
                if (evaluatedCard.root && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.root && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.cantAttack:
                if (evaluatedCard.currentCantAttack && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentCantAttack && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.tainted:
                if (evaluatedCard.currentTainted && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentTainted && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.block:
                if (evaluatedCard.currentBlock && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentBlock && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.flying:
                if (evaluatedCard.currentFlying && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentFlying && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.condemned:
                if (evaluatedCard.currentCondemned && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard.currentCondemned && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.damaged:
                // A card counts as damaged when GetCurrentDamage is above zero.
                if (evaluatedCard.GetCurrentDamage() > 0 && targetCriteria.excludeTrait)
                    return false;
                if (evaluatedCard.GetCurrentDamage() <= 0 && !targetCriteria.excludeTrait)
                    return false;
                break;
            default:
                break;
        }
        // Worked case: EqualOrHigher with attackFilter 3 rejects a card at 2 attack and accepts
        // one at 3. EqualOrLowerToThisUnitAttack compares against thisCard's current attack
        // instead of the filter value.
        switch (targetCriteria.attackFilterOption)
        {
            case StatFilterOptions.EqualTo:
                if (evaluatedCard.currentAttack != targetCriteria.attackFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrHigher:
                if (evaluatedCard.currentAttack < targetCriteria.attackFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrLower:
                if (evaluatedCard.currentAttack > targetCriteria.attackFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrLowerToThisUnitAttack:
                if (evaluatedCard.currentAttack > thisCard.currentAttack)
                    return false;
                break;
            default:
                break;
        }
        // Compares current health. Its EqualOrLowerToThisUnitAttack option checks health against
        // thisCard's attack, so attack 4 rejects a card at 5 health and keeps one at 4.
        switch (targetCriteria.currentHealthFilterOption)
        {
            case StatFilterOptions.EqualTo:
                if (evaluatedCard.currentHealth != targetCriteria.currentHealthFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrHigher:
                if (evaluatedCard.currentHealth < targetCriteria.currentHealthFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrLower:
                if (evaluatedCard.currentHealth > targetCriteria.currentHealthFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrLowerToThisUnitAttack:
                if (evaluatedCard.currentHealth > thisCard.currentAttack)
                    return false;
                break;
            default:
                break;
        }
        // A non-empty list acts as a whitelist of source assets. A null or empty list means no
        // restriction.
        if (targetCriteria.filterSpecificCards != null && targetCriteria.filterSpecificCards.Count > 0 && !targetCriteria.filterSpecificCards.Contains(evaluatedCard.rawCardData))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the same filters to an asset instead of a card in play. There are no side, self,
    /// similar-card or target-mode checks, and stats and traits come from the authored fields. Only
    /// TargetsAffected.any returns early; every other mode goes through the filters.
    /// </summary>
    public bool CheckIfRawCardMeetsCriteria(RawCardScript evaluatedCard, TargetCriteria targetCriteria)
    {
        if (targetCriteria.targetsAffected == TargetsAffected.any)
        {
            return true;
        }
        // Rejects cards from an expansion above the player's active one, for example a pack with
        // value 2 when activeExpansion is 1. Default cards always pass.
        // PlayerDataManager.singletonManager must exist when this runs.
        if ((int)evaluatedCard.expansionPack > PlayerDataManager.singletonManager.activeExpansion && evaluatedCard.expansionPack != CardExpansionType.Default)
        {
            return false;
        }
        
        if (evaluatedCard.cardType == CardTypeOptions.nonTargetSpell || evaluatedCard.cardType == CardTypeOptions.targetedSpell)
        {
            if (!targetCriteria.includeSpells)
            {
                return false;
            }
        }
        if (evaluatedCard.cardType == CardTypeOptions.hero)
        {
            if (!targetCriteria.includeHero)
            {
                return false;
            }
        }
        if (evaluatedCard.cardType == CardTypeOptions.minion)
        {
            if (!targetCriteria.includeMinions)
            {
                return false;
            }
        }
        if (evaluatedCard.cardType == CardTypeOptions.building)
        {
            if (!targetCriteria.includeBuildings)
            {
                return false;
            }
        }
        if (targetCriteria.raceFilter != CardRace.None && evaluatedCard.cardRace != targetCriteria.raceFilter && !targetCriteria.excludeRace)
        {
            return false;
        }
        if (targetCriteria.raceFilter != CardRace.None && evaluatedCard.cardRace == targetCriteria.raceFilter && targetCriteria.excludeRace)
        {
            return false;
        }
        if (targetCriteria.spellType != SpellType.None && evaluatedCard.spellType != targetCriteria.spellType)
        {
            return false;
        }
        // Traits use the raw underscore flags. A spell asset with _haste set therefore counts as
        // hasty here, though the haste property returns false. canAttack, mightAttack and ensnared
        // have no case and apply no filter.
        switch (targetCriteria.traitsFilter)
        {
            case UnitTraits.berserk:
                if (evaluatedCard._berserk && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._berserk && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.bodyguard:
                if (evaluatedCard._bodyguard && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._bodyguard && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.fear:
                if (evaluatedCard._fear && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._fear && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.coward:
                if (evaluatedCard._coward && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._coward && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.fearless:
                if (evaluatedCard._fearless && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._fearless && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.haste:
                if (evaluatedCard._haste && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._haste && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.ranged:
                if (evaluatedCard._ranged && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._ranged && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.stealth:
                if (evaluatedCard._stealth && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._stealth && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.bloodLink:
                if (evaluatedCard._bloodLink && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._bloodLink && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.magicResistance:
                if (evaluatedCard._magicResistance > 0 && targetCriteria.excludeTrait)
                    return false;
                if (evaluatedCard._magicResistance <= 0 && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.covert:
                if (evaluatedCard._covert && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._covert && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.cantAttack:
                if (evaluatedCard._cantAttack && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._cantAttack && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.tainted:
                if (evaluatedCard._tainted && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._tainted && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.block:
                if (evaluatedCard._block && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._block && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.flying:
                if (evaluatedCard._flying && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._flying && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.condemned:
                if (evaluatedCard._condemned && targetCriteria.excludeTrait)
                    return false;
                if (!evaluatedCard._condemned && !targetCriteria.excludeTrait)
                    return false;
                break;
            case UnitTraits.damaged:
                if (!targetCriteria.excludeTrait) // if there is no excludeTrait, then a card in basic pack can't fulfill the check
                    return false;
                break;
            default:
                break;
        }
        switch (targetCriteria.attackFilterOption)
        {
            case StatFilterOptions.EqualTo:
                if (evaluatedCard.attack != targetCriteria.attackFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrHigher:
                if (evaluatedCard.attack < targetCriteria.attackFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrLower:
                if (evaluatedCard.attack > targetCriteria.attackFilter)
                    return false;
                break;
            // No unit exists whose attack could be compared, so this option logs an error and
            // rejects the asset.
            case StatFilterOptions.EqualOrLowerToThisUnitAttack:
                Debug.LogError("Can't resolve StatFilterOptions.EqualOrLowerToThisUnitAttack in CheckIfRawCardMeetsCriteria");
                return false;
            default:
                break;
        }
        // Compares maxHealth, the authored value, where the live check uses current health.
        switch (targetCriteria.currentHealthFilterOption)
        {
            case StatFilterOptions.EqualTo:
                if (evaluatedCard.maxHealth != targetCriteria.currentHealthFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrHigher:
                if (evaluatedCard.maxHealth < targetCriteria.currentHealthFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrLower:
                if (evaluatedCard.maxHealth > targetCriteria.currentHealthFilter)
                    return false;
                break;
            case StatFilterOptions.EqualOrLowerToThisUnitAttack:
                Debug.LogError("Can't resolve StatFilterOptions.EqualOrLowerToThisUnitAttack in CheckIfRawCardMeetsCriteria");
                return false;
            default:
                break;
        }
        if (targetCriteria.filterSpecificCards != null && targetCriteria.filterSpecificCards.Count > 0 && !targetCriteria.filterSpecificCards.Contains(evaluatedCard))
        {
            return false;
        }
        return true;
    }

    public bool IsTargetedCard()
    {
        // A card counts as targeted if it is a targeted spell or has the targeted flag, whatever
        // its type.
        return (cardType == CardTypeOptions.targetedSpell || targeted);
    }

    public List<CardScript> GetValidTargets(BattleManager manager, CardScript thisCard)
    {
        // Returns null rather than an empty list when cardTargetCriteria is missing, so callers
        // must test for null. Otherwise it keeps the cards in play that pass IsValidTarget, in the
        // manager's order.
        if (cardTargetCriteria == null)
        {
            Debug.LogError("No target criteria defined");
            return null;
        }
        List<CardScript> result = new List<CardScript>();
        List<CardScript> allCards = manager.GetAllCardsInPlay();
        for (int i = 0; i < allCards.Count; i++)
        {
            if (IsValidTarget(thisCard, allCards[i]))
            {
                result.Add(allCards[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike GetValidTargets, this applies only the criteria, without the in-play, covert and
    /// stealth checks. The given target is passed through for the target-based modes.
    /// </summary>
    private List<CardScript> GetTargetsMeetingCriteria(BattleManager manager, CardScript thisCard, CardScript targetCard, TargetCriteria criteria)
    {
        List<CardScript> result = new List<CardScript>();
        List<CardScript> allCards = manager.GetAllCardsInPlay();
        for (int i = 0; i < allCards.Count; i++)
        {
            if (CheckIfMeetsCriteria(thisCard, allCards[i], targetCard, criteria))
            {
                result.Add(allCards[i]);
            }
        }
        return result;
    }
    // cast end

    // Ability counter

    public int CountTraits()
    {
        // Counts through the type-gated properties. A minion with _haste and _flying gives 2,
        // while a building with the same flags gives 1, because haste needs a minion and flying
        // only a unit.
        int counter = 0;
        if (haste)
        {
            counter++;
        }
        if (berserk)
        {
            counter++;
        }
        if (bodyguard)
        {
            counter++;
        }
        if (stealth)
        {
            counter++;
        }
        if (ranged)
        {
            counter++;
        }
        if (fear)
        {
            counter++;
        }
        if (coward)
        {
            counter++;
        }
        if (fearless)
        {
            counter++;
        }
        if (bloodLink)
        {
            counter++;
        }
        if (magicResistance > 0)
        {
            counter++;
        }
        if (covert)
        {
            counter++;
        }
        if (cantAttack)
        {
            counter++;
        }
        if (tainted)
        {
            counter++;
        }
        if (block)
        {
            counter++;
        }
        if (flying)
        {
            counter++;
        }
        if (condemned)
        {
            counter++;
        }
        return counter;
    }

    public int CountShowTraits()
    {
        // Counts the display flags plus showRally and showBacklash, which are also true whenever
        // the card acts on rally or backlash. showCustomAbilityIcon is not part of the count.
        int counter = 0;
        if (showHaste)
        {
            counter++;
        }
        if (showBerserk)
        {
            counter++;
        }
        if (showBodyguard)
        {
            counter++;
        }
        if (showStealth)
        {
            counter++;
        }
        if (showRanged)
        {
            counter++;
        }
        if (showFear)
        {
            counter++;
        }
        if (showCoward)
        {
            counter++;
        }
        if (showFearless)
        {
            counter++;
        }
        if (showBloodLink)
        {
            counter++;
        }
        if (showCovert)
        {
            counter++;
        }
        if (showCantAttack)
        {
            counter++;
        }       
        if (showTainted)
        {
            counter++;
        }
        if (showBlock)
        {
            counter++;
        }
        if (showFlying)
        {
            counter++;
        }
        if (showMagicResistance)
        {
            counter++;
        }
        if (showBacklash)
        {
            counter++;
        }
        if (showDisenchant)
        {
            counter++;
        }
        if (showRoot)
        {
            counter++;
        }
        if (showRally)
        {
            counter++;
        }
        if (showCondemned)
        {
            counter++;
        }
        return counter;
    }

    // End ability counter
    public bool IsHeroSkill()
    {
        return cardType == CardTypeOptions.heroPower || cardType == CardTypeOptions.heroTrait || cardType == CardTypeOptions.defenseBonus || cardType == CardTypeOptions.mercenaryBonus;
    }

    public bool IsUnit()
    {
        // This is the unit set used by cantAttack, block and flying. Rally uses the separate
        // SupportMethods.IsUnitType check instead.
        return cardType == CardTypeOptions.hero || cardType == CardTypeOptions.minion || cardType == CardTypeOptions.building;
    }

    /// <summary>
    /// Runs whenever Unity enables the object and marks it DontSaveInEditor, so the editor does not
    /// save this object.
    /// </summary>
    void OnEnable()
    {
        this.hideFlags = HideFlags.DontSaveInEditor;
    }

}
