/*
 * Declares the enums and plain data classes shared by battle, tutorial, menu and animation code.
 * BattleAction is the record callers such as AiScripted fill and hand to BattleManager's action
 * queue. TutorialTipParams configures a tutorial tip, and SmallTipData copies its display options
 * together with a resolved position and text. AnimInfo describes a timed move of an animation
 * prefab between two PositionOption anchors. The [Serializable] classes can appear as
 * inspector-edited fields of other Unity objects.
 */
using UnityEngine;
using DG.Tweening;
using System;

public enum AbilityType{battlecry, deathrattle, other}
public enum CardType {Minion, Spell}
public enum MinionType {bullfrog, crocodile, spider, scorpion, Null}
public enum SpellType {None, normal, Arcane, Black}

//For battle logic in BattleManager
public enum BattleStage{Nothing, ChooseMode, SearchingOpponent, LoadingOpponent, TopDeck, Mulligan, MatchProper, Battle, BattleOver, PostBattle}
/// <summary>
/// Selects which BattleAction fields a handler reads; AiScripted uses attack, playCardFromHand and
/// playActiveAbility.
/// </summary>
public enum BattleActionType{ Nothing, undefined, attack, playCardFromHand, drawCard, dropCard, discardCard, endTurn, heroPower, death, opponentQuit, externalSpellEffect, delayChecksBySeconds, resetDropHandLayout, handSizeChanged, turnStart, mulliganCardsDone, getManaCost, playActiveAbility, playTriggerSpell, playTriggerSpellInQueue, optionToDrawCard, declineDraw, willAbilityKillMinion, startPvPTurn, remotePlayerAction, heal, doDamage, doMultiDamage, changeAttack, changeHealth, addEffect, removeEffect, addHandEffect, recallToHand, discardFromHand, stealFromHand, stealMinion, exchangeMinion, summonUnit, createHandCard, copyUnitInCemetery, transformUnit, replaceHeroPower, disenchantUnit, manaBuff, refillMana, ensnare, playAnim, abilityIconAnim, playActiveAbilityAnim, backLash, minionDeath, reorderMinionsInPlay}
public enum LevelBattleEndGetType{win,loss,draw}
public enum ManaCostMode{Actual, DecreaseOnly, IncreaseOnly}

public enum UIstateOptions{inactive, pregame, none, filledHand, minionSelected, targetedAbility, targetedHeroPower, playerActionsBlocked, mulligan, targetedActiveAbility, waitingForMulligan, mulliganFinished, showHeroesPhase, waitForOpponent, normalBattle, movingHandCard, playingMinion, playingNonTargetSpell, playingTargetedSpell, choosingUnitTarget, minionAttacking, showingDeckOrCemetery, showingEnemyHandSize, postBattle}
public enum HandStateOptions{closed, open}
public enum PlayZoneOptions{myPlayZone, oppPlayZone}
public enum InPlayState{inPlay, inGraveyard, inHand, inDeck, inDiscardPile, activeAbility}
/// <summary>
/// inPlayAttackingIntermediate is an alias that shares inPlayAttacking's value, so numbering
/// continues from there: inPlayAttacking is 10, the alias is also 10, and waitingToDie is 11. The
/// two names compare equal, and one switch cannot list both as separate cases.
/// </summary>
public enum CardStateOptions{inDeck, inMulliganSelected, inMulliganDiscarded, inHandJustCreated, inHand, inHandShowing, inHandMoving, inHandPlaying, waitingToBePlayed, inPlay, inPlayAttacking, inPlayAttackingIntermediate = inPlayAttacking, waitingToDie, inCemetery, removedFromGame}
public enum DeckState{inDeck, vanished}
public enum AbilityTargetType{Warlord, Minion, Dummy, Environment, Environment2, Other, All}
public enum SpecialAbilityTypes{Guard, Stealth, Charge, Magnetic, Poison, Miasma, Buff, Quick, Immortal, Barrier, Volatile, Armored, Fuse, AttackRunUsed, Reversal, TurnStasis, LifeSpark, Teamwork, Retaliate, BuffCopy}
public enum SpecialAbilityStatus{gain, lose} 
public enum AbilityTriggerTime{None, BattleStart, TurnStart, StartOfYourTurn, EndOfYourOpponentSTurn, StartOfYourOpponentSTurn, TurnEnd, EndOfYourTurn, OnDying, OnDeath, OnAbiltyGained, MinionSummoned, SpellCast, MinionOrBuildingSummoned, BuildingSummoned, UnitDisplaced, SpellsCastedCounter, OnDamageDealt, OnEventFired, BattleCryTrueOnly, OnDraw, MultiTrigger, AlwaysWhileInPlay, DoubleMinionSummoned, DoubleSpellCast, ActiveAbility, MinionAttacked}
/// <summary>
/// Explicit values 0 to 2 keep stored integers meaningful even if members are reordered.
/// </summary>
public enum SpellCastType {AllSpells = 0, FriendlySpells = 1, NonFriendlySpells = 2}

//Alien Colonist Specific
public enum AlienColonistPrizeState{cantReveal, canReveal, revealed}

public enum ParticleType{
	fairy,
	feathers,
	healthGain,
	mushroomPuff,
	planeFire,
	planeSmoke,
	rocks,
	sleepingZs,
	splash,
	splashingBlood,
	stardust,
	swirls
}

public enum SerpentLuckToken{Luck, Poison, Heat, Intelligence, Fighting}
/// <summary>
/// String forms matched by name to SerpentLuckToken members. Being static readonly rather than
/// const, they are read at run time, not copied into other assemblies at build time.
/// </summary>
public static class SerpentLuckTokenString{
	public readonly static string Luck = "1#"; 
	public readonly static string Poison = "2#"; 
	public readonly static string Heat = "3#"; 
	public readonly static string Intelligence = "4#"; 
	public readonly static string Fighting = "5#"; 
}

public enum BattnetFriendStatus{Offline, Online, Away}
public enum PhotonState{updated, friendUnavailable, watchedNotFriend, error, waiting}
public enum BattleMode{localTwoPlayer, localVsAi, onlinePvp, fiveRoundsVsAi, campaignDark, campaignRainforest, campaignEarth, campaignSpace}
public enum MatchResult{win, lose, draw, quitWhileWinning, quitWhileLosing, surrender}
/// <summary>
/// Some members differ only in letter case, such as ranked and Ranked; they are distinct values, so
/// string conversions must keep the case.
/// </summary>
public enum MatchType{ranked, casual, ai, mission, Ranked, RankedBot, Tournament, TournamentBot, ClosedDeck, ClosedDeckBot, EventAI, Practice, PracticeBot, PracticeOffline, DirectDuel, Tutorial}

//For TargetAbilitySelection
public enum AbilityEffect{death, damage, burn, upkeepBurn, heal, stat, draw, draft, mill, shuffleIn, vanish, ward, bonusMana, forceEndTurn, flood, dropRow, returnHand, cardReplicator, elementalTurn, sporeCarpet, steal, forbiddenKnowledge, rewindTime, drawHand, zombify, sporeStorm, summonRandom, randomBuff, blockCard, guardReveal, weatherBehaviorTint, weatherScareImmuneToken, fibrosis, destabilizeLeg, fiendTransformPresetMinions, scurvy, adrenalineDamage, bewitch, destroyAndDraw, kidnappingDamage, coldFusion, spreadPoison, equalize, draftFromPid, consume, endTurn, serpentLuckToken, sporeDamage, sporeWarlordHeal, prismaticPoisonTransform, rewindTimeMyDrawPile, mirrorFriend, freeMimicSummon, mimicOpponent, cocoonTransformation, spreadRandomSpore, transformThenMindControl, mindControl, transformToCopy, removeStatBuff, healOrSelfBuff, teleport, wardOpponentWarlord, damageMyArmyByStat, fixedSettings, fortune, voidTearAndSummon, valkyrTransform, copyOrTransformThenMindControl, pidThenLastMinion, pidIfOpponentWklHealthChanged, gus, desaturatedShowGuard, coldFusionFlood, nothing}
public enum AbilityFilter{all, friendly, enemy, other, targetUnitInfected, dungeonTrigger}
public enum AbilityEffectStage{trigger, coin, demon, targeting, effect, discard, none}
public enum TargetType{minion, hero, either, naturalTarget, choice, instant, mutualActivation, Null}
public enum TargetRange{onlyDummies, noDummies, all}
public enum DrawType{regular, predeterminedTarget, dropAdjacent, activationTrigger, heroFire}
public enum FilterSummonType{none, nonCopy, nonDouble}

//For RedeemCode
public enum RedeemCodeMode{StaffCreate, UseCode, FreeForLargeCode, AdminCreate, AllCreate}
/// <summary>
/// Same member names as RedeemCodeMode but a separate type, so converting between them needs a cast
/// or a name lookup.
/// </summary>
public enum RedeemCodeModeCampaign { StaffCreate, UseCode, FreeForLargeCode, AdminCreate, AllCreate }

//for ButtonPressInfo
public enum ButtonPressInfoState{mainMenu, tutorialLevels, friendsMenu, startBattle, creditsMenu, playNewDeck, add2Packs, finishTutorialLevels, settingsMenu}

//for CampaignCardCollectionManager
public enum CardOriginCampaign{reward, opened, starting, premade, narrative }

//Tutorial stuff
public enum TutorialIntroState{text}
public enum TutorialBattleState{tooltip, waitClickOnCard, cardInHand, pointerOnCard, pointerOnAbility, waitForFirstPlayerDrawOnly, pointerHeroPower, pointerActiveAbility, pointerEndTurn, pointerToCenter, showIconParticles, nonInteractableInstruction, pointerOnChat, pointerOnClockManager, pointerHover, pointerOnCardShowingHand, pointerDropRow}
public enum OnArriveEffect{none, closeCardDetail,cardShowingHand, fadeManaAura, closeChatScreen}
public enum TutorialPointerPosition{onCard, onAbilityCard, onHeroPower, onCardInHand, onBin, onCemetery, onEnemyHero, onImagePosition, onHoverPositionDuringMulligan, onEndTurnButton, onPlayerMana, onEnemyMana, onHoverCardShowingHand, onTopDropRow, onBottomDropRow, onCardDetail, onChatButton}
/// <summary>
/// AiScripted passes Vector2.zero as the end point for clickInPosition and clickAndHold, and a real
/// end point only for clickAndDrag.
/// </summary>
public enum TutorialPointerActions{nothing, clickInPosition, clickAndHold, clickAndDrag, hoverPosition, hoverCardShowing}

//AccountRankedSeasonInfo
public enum SeasonIconType{offline, win, lose}

//SfxManager
public enum Background{stars, earth}
public enum SoundType{Music, Sfx}

//scaled animations
public enum PositionOption{Warlord, PlayerHand, EnemyHand, PlayerMinion, EnemyMinion, PlayerPid, EnemyPid, TextPopup, Fixed, WARLORD_POS, WARLORD_TARGET, self, abilityTarget, cardTarget, friendlyHero, enemyHero, friendlyPower, friendlyMana, enemyMana, boardCenter, cemetery, nextToCemetery, nextToClock, nextFriendlyMinionSpot, secondFriendlyMinionSpot, thirdFriendlyMinionSpot, nextEnemyMinionSpot }
public enum MoveMode{MoveTo, MoveIn, DropDown, projectile, volley}


//For BattleActions
public class BattleAction{
	/// <summary>
	/// Callers set only the fields their action type needs; the rest keep C# defaults (null, false,
	/// 0).
	/// </summary>
	public BattleActionType actionType;
	public CardScript actingCard;
	public CardScript targetCard;
	public bool discardTargetedMinionFlag;
	/// <summary>
	/// AiScripted sets this false explicitly for active abilities; its other actions leave the
	/// default false.
	/// </summary>
	public bool isPlayer;
	public int cardPlayedFromHandNumber;

	public bool aiIgnoreBehaviourFlag;
	public bool triggeredAbilityFlag;

	/// <summary>
	/// AiScripted sets this to the acting card's current position for cards played from the enemy
	/// hand.
	/// </summary>
	public Vector2 targetPosition;

	public bool fastMovementFlag;
	public bool noSoundFlag;

	public bool playedFromTriggerProcess;

	public bool cemeteryActionFlag;
	/// <summary>
	/// AiScripted sets this true for every attack, card play and ability it queues.
	/// </summary>
	public bool displayInCemeteryFlag;

	public bool fromEnemyHand;
	public bool fromChainsawAxe;
	public float damageOutput;
	public int turnHappened;

	public bool killedByPoisonFlag;

	public int actionValue;
	public AnimInfo animInfo;
	public CardEffect cardEffect;
	public DamageInfo damageInfo;
	public HealInfo healInfo;
	public HandEffect handEffect;
	public ManaBuff manaBuff;
	/// <summary>
	/// Null unless a caller assigns a list.
	/// </summary>
	public System.Collections.Generic.List<CardScript> multiTargetCard;
	public RawCardScript newCardData;
	public PlayerAction playerAction;
	public Transform startParent;
	public Transform endParent;
	public Vector2 startPosition;
	public bool waitForAnim;
}


[Serializable]
public class TutorialTipParams{
	/// <summary>
	/// GetTipPosition reads this and positionRelation to place the tip.
	/// </summary>
	public PositionReference positionReference;
	public PositionRelation positionRelation;
	public bool showLeftArrow;
	public bool showRightArrow;
	/// <summary>
	/// Copied into SmallTipData.tipDuration by its constructor, replacing that field's initial 6.
	/// </summary>
	public float tipDuration;
	/// <summary>
	/// AiScripted passes this and preventSkipTip to the SmallTipData constructor as separate
	/// arguments instead of letting it read them from here.
	/// </summary>
	public bool waitForTip;
	public bool preventSkipTip;
}

[Serializable]
public class SmallTipData{
	public string tipText;
	public Vector2 tipPosition;
	public bool showLeftArrow;
	public bool showRightArrow;
	public bool waitForTip;
	public bool preventSkipTip;
	/// <summary>
	/// The 6 holds only when the constructor does not run, because the constructor body always
	/// overwrites it from tipParams.
	/// </summary>
	public float tipDuration = 6;

	/// <summary>
	/// Copies the arrows and duration from tipParams but takes waitForTip and preventSkipTip as
	/// arguments, so a caller can override them; preventSkipTip is false when omitted. A null
	/// tipParams throws NullReferenceException at the first read.
	/// </summary>
	public SmallTipData(string tipText, TutorialTipParams tipParams, Vector2 tipPosition, bool waitForTip, bool preventSkipTip = false){
		this.tipText = tipText;
		this.showLeftArrow = tipParams.showLeftArrow;
		this.showRightArrow = tipParams.showRightArrow;
		this.tipDuration = tipParams.tipDuration;
		this.tipPosition = tipPosition;
		this.waitForTip = waitForTip;
		this.preventSkipTip = preventSkipTip;
	}
}

//scaled animations
[Serializable]
public class AnimInfo{
	public GameObject animPrefab;
	public PositionOption startPosOption;
	public PositionOption endPosOption;
	public float startDelay;
	public float timeAtStartPos;
	public float timeMoving;
	public float timeAtEndPos;
	public MoveMode moveMode;
	public SoundAsset soundAsset;
	/// <summary>
	/// New instances start with pauseDuringAnim true, while dontKillAfterPause starts false.
	/// </summary>
	public bool pauseDuringAnim = true;
	public bool dontKillAfterPause;
}
