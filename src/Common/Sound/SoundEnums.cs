// Sound enums of the game: button, battle, menu, shop and popup sounds (mapped to SoundAssets of SoundAssetCollection).

public enum ButtonSounds { none, smallButton, normalButton, infoButton, selectButton, popupNormal, popupPrize, popupSubtle, tutorialTip, intro, prebattleTipOpen, prebattleTipClose }

/// <summary>
/// Sounds for battle events; EnemyPrebattleScript plays SearchOpponent, FoundOpponent and LevelUp
/// through the battle manager. Members take implicit values by position, so inserting or reordering
/// one shifts the number behind every later name.
/// </summary>
public enum BattleSounds
{
    SearchOpponent, SearchOpponentEnd, FoundOpponent, MetalDoorsOpen, DrawCard, SelectCard, PlaySpell, PlayMinionFromHand,
    MinionInitiatingAttack, MinionImpactFromAttackSmall, MinionImpactFromAttackMedium, MinionImpactFromAttackLarge,
    MinionDying, MinionHealing, MinionStompGround, MinionStompGroundHuge, ActiveAbility, WarlordDying, UnitEnchantment,
    UnitDamage, UnitDamageHuge, EndTurnButton, EndTurnFailed, TimerCountdown, TimeFinished, ClickEmptyGround, StartTurn,
    YourTurnMoving, ChatMessage, LevelUp, EndBattleVictory, EndBattleDefeat, MoveCardIntoBattle, RangedAttack,
    DefaultSpellCast, EnchantRoot, EnchantDisenchant, UnitDamageCombat, UnitDamageHugeCombat, AbilityBoxClick,
    AbilityBoxEnter, AbilityBoxExit, ActivateBloodLink, ActivateBacklash, ActivateHaste, ActviateStealth, BreakStealth,
    SmallRange, BigRange, SmallDamage, BigDamage, Victory, Defeat, BurstMeleeHit, BurstMagicHit, DeathWarlord, DeathMinion,
    HealOneBloodLink, HealOneNormal
}

/// <summary>
/// Some names also appear in ShopSounds, such as GemCounter and RevealCardRare; as separate enums
/// they are distinct values and must be qualified by their type.
/// </summary>
public enum MenuSounds
{
    NormalButton, ClickTab, SelectItem, GemCounter, EventStart, EventStageWon, EventStageLost, RevealEventPrize,
    RevealEventGoldenPrize, EventFailed, PayEventEntrance, CampaignMenuBg, StartMine, CollectMine, ExitScene,
    RevealCardRare, RevealCardLegend, RevealCardMyth, EnemyBeaten, EventPrizeEpic, EventPrizeNormal
}

/// <summary>
/// The card reveal tiers here are Rare, Epic and Legendary, while MenuSounds uses Rare, Legend and
/// Myth.
/// </summary>
public enum ShopSounds
{
    PurchaseStart, PurchaseSuccessful, PurchaseCancelled, BoosterSelect, BoosterOpen, BoosterCardReveal, BoosterRecallCards,
    GemCounter, SelectShopCounter, BoxSelect, BoosterRipOpen, RevealCardRare, RevealCardEpic, RevealCardLegendary
}

public enum PopupSound { normal, prize, subtle }
