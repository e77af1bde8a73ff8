/*
 * Maps each BattleSounds value to one SoundAsset field of a SoundAssetCollection through a single
 * switch. A null collection returns null before the switch. A value with no case logs an error and
 * also returns null, so callers receive null in both situations. A new sound needs its own case
 * here, or it falls to the error branch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundSupport  { 

	public static SoundAsset GetBattleSoundAsset(SoundAssetCollection soundCollection, BattleSounds battleSound)
	{
		// This check comes first, so a missing collection is silent, unlike an unknown sound,
		// which logs an error.
		if (soundCollection == null)
		{	
			 return null;
		}
		switch (battleSound)
		{
		case BattleSounds.SearchOpponent:
			return soundCollection.searchOpponent;
		case BattleSounds.SearchOpponentEnd:
			return soundCollection.searchOpponentEnd;
		case BattleSounds.FoundOpponent:
			return soundCollection.foundOpponent;
		case BattleSounds.MetalDoorsOpen:
			return soundCollection.metalDoorsOpen;
		case BattleSounds.DrawCard:
			return soundCollection.drawCardFromDeck;
        case BattleSounds.SelectCard:
            return soundCollection.selectCardInHand;
        case BattleSounds.PlaySpell:
			return soundCollection.playSpellFromHand;
        case BattleSounds.PlayMinionFromHand:
			return soundCollection.playMinionFromHand;
        case BattleSounds.MinionInitiatingAttack:
			return soundCollection.minionInitiatingAttack;
        // Impact sounds come in three sizes, and the caller picks the size by choosing the enum
        // value.
        case BattleSounds.MinionImpactFromAttackSmall:
			return soundCollection.impactFromAttackSmall;
        case BattleSounds.MinionImpactFromAttackMedium:
			return soundCollection.impactFromAttackMedium;
        case BattleSounds.MinionImpactFromAttackLarge:
				return soundCollection.impactFromAttackLarge;
        case BattleSounds.MinionDying:
			return soundCollection.minionDying;
        case BattleSounds.MinionHealing:
            return soundCollection.minionHeal;
        case BattleSounds.MinionStompGround:
			return soundCollection.minionStompGround;
        case BattleSounds.MinionStompGroundHuge:
			return soundCollection.minionStompGroundHuge;
        // ActiveAbility returns the collection's default ability sound, the same one for every
        // ability.
        case BattleSounds.ActiveAbility:
			return soundCollection.defaultActiveAbility;
		case BattleSounds.WarlordDying:
			return soundCollection.warlordDying;
        case BattleSounds.UnitEnchantment:
			return soundCollection.enchantBuff;
        case BattleSounds.UnitDamage:
			return soundCollection.unitDamage;
        case BattleSounds.UnitDamageHuge:
			return soundCollection.unitDamageHuge;

            case BattleSounds.EndTurnButton:
			return soundCollection.endTurnButton;
		// EndTurnFailed reuses the sound stored for an inactive end-turn button.
		case BattleSounds.EndTurnFailed:
			return soundCollection.endTurnButtonInactive;
        case BattleSounds.TimerCountdown:
            return soundCollection.timerCountdown;
        // TimeFinished reads timerExpired, while TimerCountdown above reads timerCountdown.
        case BattleSounds.TimeFinished:
			return soundCollection.timerExpired;
		case BattleSounds.ClickEmptyGround:
			return soundCollection.clickEmptyGround;
        case BattleSounds.StartTurn:
			return soundCollection.startTurn;
		case BattleSounds.YourTurnMoving:
			return soundCollection.yourTurnSign;
		case BattleSounds.ChatMessage:
			return soundCollection.chatMessage;
		case BattleSounds.LevelUp:
			return soundCollection.levelUp;
		case BattleSounds.EndBattleVictory:
			return soundCollection.battleVictory;
		case BattleSounds.EndBattleDefeat:
			return soundCollection.battleDefeat;
		case BattleSounds.MoveCardIntoBattle:
			return soundCollection.moveCardIntoBattle;
        case BattleSounds.RangedAttack:
			return soundCollection.rangedAttack;
        case BattleSounds.DefaultSpellCast:
			return soundCollection.defaultSpellCast;
        case BattleSounds.EnchantRoot:
			return soundCollection.enchantRoot;
        case BattleSounds.EnchantDisenchant:
			return soundCollection.enchantDisenchant;
        // Combat damage has its own pair of fields, separate from unitDamage and unitDamageHuge
        // above, so the two damage paths can use different assets.
        case BattleSounds.UnitDamageCombat:
            return soundCollection.unitDamageCombat;
        case BattleSounds.UnitDamageHugeCombat:
            return soundCollection.unitDamageHugeCombat;
        case BattleSounds.AbilityBoxClick:
			return soundCollection.abilityBoxClick;
		case BattleSounds.AbilityBoxEnter:
			return soundCollection.abilityBoxEnter;
		case BattleSounds.AbilityBoxExit:
			return soundCollection.abilityBoxExit;
        // The Activate values map to fields named only by the effect, such as bloodLink, backlash
        // and haste.
        case BattleSounds.ActivateBloodLink:
            return soundCollection.bloodLink;
        case BattleSounds.ActivateBacklash:
            return soundCollection.backlash;
        case BattleSounds.ActivateHaste:
            return soundCollection.haste;
        // Stealth activation reads summonStealth, and breaking stealth reads stealthBreak.
        case BattleSounds.ActviateStealth:
            return soundCollection.summonStealth;
        case BattleSounds.BreakStealth:
            return soundCollection.stealthBreak;

            // Reached for enum values with no case. The error names the value, so the unmapped
            // sound shows in the log.
            default:
                Debug.LogError("battleSound not found " + battleSound);
                return null;
        }	
	}
}
