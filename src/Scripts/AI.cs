using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AI{

	/// <summary>
	/// Scores every available action, picks one and queues it unless it is endTurn. Returns true
	/// only when something was queued, so a caller can keep calling until it gets false.
	/// </summary>
	public bool PlayTurn(BattleManager manager, bool isPlayer = false) {
        List<AvailableAction> availableActions = manager.GetAvailableActions(isPlayer);
        for (int i = 0; i < availableActions.Count; i++) {
            availableActions[i].actionScore = GetActionScore(manager, availableActions[i]);
        }

        // SelectBestAction starts from the endTurn entry, so the list is expected to hold one.
        // Without it the starting choice is null.
        AvailableAction bestAction = SelectBestAction(availableActions);
        if (bestAction.actionType != PlayerActions.endTurn) {
            ExecuteAction(manager, bestAction);
        }
        return bestAction.actionType != PlayerActions.endTurn;
    }

    /// AI Evaluation Logic

    private void ExecuteAction(BattleManager manager, AvailableAction action) {
        BattleAction autoBattleAction = new BattleAction();

        switch (action.actionType) {
            case PlayerActions.playCard:
                autoBattleAction.actionType = BattleActionType.playCardFromHand;
                autoBattleAction.actingCard = action.actingCard;
                autoBattleAction.targetCard = action.targetCard;
                // This path always marks the card as coming from the enemy hand and never reads
                // PlayTurn's isPlayer.
                autoBattleAction.fromEnemyHand = true;
                autoBattleAction.targetPosition = action.actingCard.transform.position;
                autoBattleAction.displayInCemeteryFlag = true;
                manager.AddAutoActionToQueue(autoBattleAction, manager.globalVars.playerActionPriority);
                break;
            case PlayerActions.attack:
                // SetupAttack runs on the card before the action is queued, so it happens when the
                // choice is made, not when the queue reaches it.
                action.actingCard.SetupAttack();
                autoBattleAction.actionType = BattleActionType.attack;
                autoBattleAction.actingCard = action.actingCard;
                autoBattleAction.targetCard = action.targetCard;
                autoBattleAction.displayInCemeteryFlag = true;
                manager.AddAutoActionToQueue(autoBattleAction, manager.globalVars.playerActionPriority);
                break;
            case PlayerActions.activeAbility:
                action.actingCard.SetupActiveAbility();
                autoBattleAction.actionType = BattleActionType.playActiveAbility;
                autoBattleAction.isPlayer = false;
                autoBattleAction.displayInCemeteryFlag = true;
                autoBattleAction.actingCard = action.actingCard;
		        autoBattleAction.targetCard = action.targetCard;
                manager.AddAutoActionToQueue(autoBattleAction, manager.globalVars.playerActionPriority);
                break;
            default:
                Debug.LogError("Can't ExecuteAction for type " + action.actionType);
                break;
        }
    }

    // HandCardScript[] and bool[] are same size
    public bool[] GetMulliganCards(PlayerHand hand) {
        // The result is index-aligned with currentMulligan: true means discard. Costs [2, 5, 4]
        // give [false, true, false]. An empty mulligan gives an empty array.
        bool[] discardCards = new bool[hand.currentMulligan.Count];

        for (int i = 0; i < hand.currentMulligan.Count; i++) {
            discardCards[i] = (hand.currentMulligan[i].rawCardData.manaCost > 4);
            Debug.Log("%%%% Analyzing card " + hand.currentMulligan[i].cardName + " for mulligan, discard: " + discardCards[i]);
        }
        return discardCards;
    }
    // The bigger the value the better the minion; right now it is (1 + mana cost_or_value_in_play * 2 + enchantments), reduced when damaged or rooted
    public float GetCardValueInPlay(BattleManager manager, CardScript card) {
        // A manual value replaces the mana cost only when overrideDefaultValueInPlay is set.
        float manaCost = card.rawCardData.overrideDefaultValueInPlay ? card.rawCardData.manualValueInPlay : card.rawCardData.manaCost;

        // Example: cost 3 gives 7. At 2 of 4 health the factor below is 0.75, giving 5.25. If also
        // rooted, 5.25 x 0.8 = 4.2.
        float value = 1 + manaCost * 2; 

        value += ValueOfEnchantments(card);

        if (card.currentHealth < card.currentMaxHealth) {
            // The product is float before the division, so there is no integer truncation. For
            // health between 0 and max, the factor runs from 0.5 to 1.
            value *= 0.5f + 0.5f * card.currentHealth / card.currentMaxHealth;
        }
        if (card.root) { // it is harder to profit from it
            value *= 0.8f;
        }

        return value;
    }

    // Attack always scores higher than end turn - this needs to change and only score points for attack depending on enemy/player interactions
    public AvailableAction SelectBestAction(List<AvailableAction> availableActions) {
        // Uses endTurn as the starting best, so any action must beat its score to be chosen,
        // except for the attack rule below.
        AvailableAction defaultAction = availableActions.Where(action => action.actionType == PlayerActions.endTurn).FirstOrDefault();

        string logText = string.Empty;
        for (int i = 0; i < availableActions.Count; i++) {
            // && binds tighter than ||. First branch: any non-endTurn action scoring strictly
            // above the current best. Ties keep the earlier one.
            if (availableActions[i].actionType != PlayerActions.endTurn && availableActions[i].actionScore > defaultAction.actionScore || //scores higher than endTurn
                (defaultAction.actionType == PlayerActions.endTurn && availableActions[i].actionType == PlayerActions.attack && 
                 !availableActions[i].actingCard.stealth && !availableActions[i].actingCard.currentBlock && !availableActions[i].actingCard.HasSpecialAttackScoring() && //(only if no meaning problem with attacking)
                 (availableActions[i].actingCard.cardType != CardTypeOptions.hero || availableActions[i].actionScore == defaultAction.actionScore))) { //hero only attacks if score from attack equal to end turn
                        defaultAction = availableActions[i];
            } 

            // The log lists every action and its score, including the ones not chosen.
            logText += availableActions[i].actionType.ToString();
            if (availableActions[i].actingCard) {
                logText += ": " + availableActions[i].actingCard.cardName;
            }
            if (availableActions[i].targetCard) {
                logText += " to " + availableActions[i].targetCard.cardName;
            }
            logText += "value=" + availableActions[i].actionScore + " // ";
        }

        Debug.Log(logText);
        return defaultAction;
    }

    // gets attack options for the card after applying a buff (tipically used for appliedEffect of value in play which doesnt have actual buff yet)
    public List<AvailableAction> GetPotentialBuffedAttackActions(BattleManager manager, CardScript actingCard, CardEffect buff) {
        List<AvailableAction> bestAttackActions = new List<AvailableAction>();
        // Candidate targets are filtered again below with IsValidAttackTarget. Each valid one
        // becomes an attack action starting at score 0.
        List<CardScript> potentialTargets = manager.GetUnitsInPlayList(true, true, true, !actingCard.isPlayer, actingCard.isPlayer);

        for (int i = 0; i < potentialTargets.Count; i++) {
            if (manager.MightAttackBuffedCard(actingCard, buff) && manager.IsValidAttackTarget(actingCard, potentialTargets[i], false)) {
                bestAttackActions.Add(new AvailableAction(PlayerActions.attack, actingCard, potentialTargets[i], 0));
                // Adds extra value if has only one possibility of attack - should increase value for increasing card atk so preferred choice
                List<AvailableAction> attackActions = bestAttackActions.Where(action => action.actionType == PlayerActions.attack).ToList(); 
                // Only the first valid target gets the +10. Each later add makes the count exceed
                // one. ScoreFromBestAttack reads only targetCard from these actions, not
                // actionScore.
                if (attackActions.Count == 1) {
                    attackActions[0].actionScore += 10;
                }
            }
        }
        return bestAttackActions;
    }

    // Many special scenarios here; actions need to evaluate card to be played to see if they might need extra value 
    // (healthChange > 0 or is a stealth unit gets bonus, etc)
    private float GetActionScore(BattleManager manager, AvailableAction action) {
        float score = 0f;
        switch (action.actionType) {
            case PlayerActions.attack:
                score = score + ScoreFromAttack(manager, action.actingCard, action.targetCard);
                break;
            case PlayerActions.playCard:
                // Spells score only from their on-play criteria. Units also add their value in
                // play.
                if (action.actingCard.cardType == CardTypeOptions.targetedSpell || action.actingCard.cardType == CardTypeOptions.nonTargetSpell) {
                    score = score + ScoreFromPlayingNow(manager, action.actingCard, action.targetCard);
                } else {
                    score = score + action.actingCard.GetValueInPlay();
                    score = score + ScoreFromPlayingNow(manager, action.actingCard, action.targetCard);
                }
                break;
            case PlayerActions.activeAbility:
                for (int i = 0; i < action.actingCard.GetActiveAbility().nonTargetScoringCriteria.Count; i++) {
                    score = score + nonTargetScoreFromCriteria(manager, action.actingCard, action.targetCard, action.actingCard.GetActiveAbility().nonTargetScoringCriteria[i]);
                }
                // Target criteria are summed only when the ability has a target chosen. Non-target
                // criteria always count.
                if (action.targetCard != null) {
                    for (int i = 0; i < action.actingCard.GetActiveAbility().cardTargetScoringCriteria.Count; i++) {
                        score = score + nonTargetScoreFromCriteria(manager, action.actingCard, action.targetCard, action.actingCard.GetActiveAbility().cardTargetScoringCriteria[i]);
                    }
                }
                break;
            default:
                score = 0;
                break;
        }
        return score;
    }

    /// Scoring Algorithm
    
    //score from units attacking; attacking the hero is always very favorable!
    public float ScoreFromAttack(BattleManager manager, CardScript actingCard, CardScript targetCard) {
        // Fresh CardEffect instances are passed as both buffs, so a plain attack goes through the
        // same scoring as a buffed one.
        float score = ScoreFromBuffedAttack(actingCard, targetCard, new CardEffect(), new CardEffect());
        if (actingCard.HasSpecialAttackScoring()) { // ex: card that draws a card when attacks
            float additionalScore = nonTargetScoreFromCriteria(manager, actingCard, targetCard, actingCard.rawCardData.attackScoringCriteria);
            Debug.Log(actingCard.cardName + " scoreFromAttack " + score + ", additionalScoreFromAttack " + additionalScore);
            score += additionalScore;
        }
        return score;
    }

    /// <summary>
    /// Score is the value of damage dealt minus the value of damage taken back. Each side's attack
    /// includes its buff's attackChange.
    /// </summary>
    public float ScoreFromBuffedAttack(CardScript actingCard, CardScript targetCard, CardEffect actingCardBuff, CardEffect targetCardBuff) {
        float score = 0;

        DamageInfo damage = new DamageInfo(actingCard, actingCard.currentAttack + actingCardBuff.attackChange, actingCard.attackDamageType);
        DamageInfo damageBack = new DamageInfo(targetCard, targetCard.currentAttack + targetCardBuff.attackChange, targetCard.attackDamageType);

        score += ScoreFromDamagingBuffedUnit(targetCard, damage, targetCardBuff); // this is the score from attacking
        // A ranged attacker takes no counterattack, so only the damage it deals counts.
        if (!actingCard.currentRanged) { // if attacker is a ranged no counterattack happens
            score -= ScoreFromDamagingBuffedUnit(actingCard, damageBack, actingCardBuff); // this is the negative from counterattacking
        }
        
        // Aditional value from additional attack_score_extra scoring criterias
        score += actingCard.rawCardData.extraScoreFromAttacking;
        score += targetCard.rawCardData.extraScoreFromTargetingOnAttack;

        return score;
    }

    // This is the score of harmful actions (damage, destroy)
    public float ScoreFromDamagingUnit(CardScript unitDamaged, DamageInfo damageInfo) {
        return ScoreFromDamagingBuffedUnit(unitDamaged, damageInfo, new CardEffect());
    }

    public float ScoreFromDamagingBuffedUnit(CardScript unitDamaged, DamageInfo damageInfo, CardEffect buff) {
        float score = 0;

		// Only Magic damage is reduced by magic resistance, never below 0. Other types apply in
		// full.
		int magicResistance = unitDamaged.currentMagicResistance + buff.magicResistance;
        int finalDamageVal = damageInfo.damageType == DamageType.Magic ? Mathf.Max(0, damageInfo.damageValue - magicResistance) : damageInfo.damageValue;
		// Returns 0 when max health is not positive, before or after the buff, so the divisions
		// below never see zero.
		int maxHealth = unitDamaged.currentMaxHealth + buff.healthChange; if (unitDamaged.currentMaxHealth <= 0 | maxHealth <= 0) { Debug.LogError("Trying to divide by 0! in ScoreFromDamagingUnit: currentMaxHealth " + unitDamaged.currentMaxHealth + ", buffedMaxHealth " + maxHealth); return 0f; }
		// The buff's healthChange raises current health as well as max health, so a health buff
		// can turn a lethal hit into a non-lethal one.
		int currentHealth = unitDamaged.currentHealth + buff.healthChange;
		switch (unitDamaged.cardType) {
		    case CardTypeOptions.hero:
                // Lethal on a hero scores 1000000, which outweighs any other score here.
                if (finalDamageVal >= currentHealth) {
                    score = 1000000; // infinity, if attack hero and it is going to die should always attack this max
                } else {
                    // Example: 6 damage to a 20-health hero leaves 14, which is not above 15, so
                    // the score is 9. With 30 health the score is 6.
                    score = currentHealth - finalDamageVal > 15 ? finalDamageVal : 1.5f * finalDamageVal; // logic to kill hero when close to it 
                }
                break;
            case CardTypeOptions.minion:
                // Example: value 7, 2 damage to a unit with 4 max health and more than 2 current
                // gives 0.7 x 7 x 2 / 4 = 2.45. A lethal hit gives the full 7.
                score = finalDamageVal >= currentHealth ? unitDamaged.GetValueInPlay() : 0.7f * unitDamaged.GetValueInPlay() * finalDamageVal / maxHealth;
               break;
            case CardTypeOptions.building:
                // A non-lethal hit on a building counts the raw damage plus a proportional share
                // of the value, so it is worth more than the same hit on a minion.
                float buildingScore = finalDamageVal >= currentHealth ? unitDamaged.GetValueInPlay() : finalDamageVal + unitDamaged.GetValueInPlay() * finalDamageVal / maxHealth; // to stop future updates
                // Building scores are tripled unless the acting card is a hero.
                // damageInfo.actingCard must be set for buildings.
                score = damageInfo.actingCard.cardType == CardTypeOptions.hero ? buildingScore : 3 * buildingScore; // could not use 3 * below but this way we can adjust value for killing hero separately
                break;
            default:
                break;
        }

        // Aditional value from additional attack_score_extra scoring criterias
        score += unitDamaged.rawCardData.extraScoreFromDamaging;
        // The kill bonus is added only for lethal damage. The damage bonus above is added for any
        // hit, including 0 damage.
        if (finalDamageVal >= currentHealth) {
            score += unitDamaged.rawCardData.extraScoreFromKilling;
        }

        return score;
    }

    public float ScoreFromHealingUnit(CardScript unitHealed, int healValue) {
        float score = 0f;
        // Healing beyond GetCurrentDamage is ignored. An undamaged unit scores 0.
        int effectiveHealValue = Mathf.Min(healValue, unitHealed.GetCurrentDamage());

        if (effectiveHealValue <= 0) {
            return 0f;
        } else if (unitHealed.cardType == CardTypeOptions.hero) {
            if (unitHealed.currentHealth <= 10) {
                // A hero at 10 health or less values each point of healing double.
                score = 2 * effectiveHealValue; // 10 health worth as much as a character
            } else {
                score = effectiveHealValue;
            }
        } else if (unitHealed.currentMaxHealth > 0) {
            // Example: value 6, 2 effective healing, 4 max health gives 3. The extra healing bonus
            // applies only to non-hero units.
            score = unitHealed.GetValueInPlay() * effectiveHealValue / unitHealed.currentMaxHealth;

            // Aditional value from additional healing scoring criterias
            score += unitHealed.rawCardData.extraScoreFromHealing;
        } else {
            score = 0f;
            Debug.LogError("Trying to divide by 0! in ScoreFromHealingUnit");
        }
        
        return score;
    }

    // most common ods are attacking or not attacked; others might be used for some calculations
    public float ScoreFromBestAttack(BattleManager manager, CardScript actingCard, CardEffect actingCardBuff, CardEffect targetCardBuff) {
        // Starting at 0 means no valid target, or only losing attacks, gives 0 rather than a
        // negative score.
        float score = 0;
        List<AvailableAction> bestAttackActions = GetPotentialBuffedAttackActions(manager, actingCard, actingCardBuff);
        for (int i = 0; i < bestAttackActions.Count; i++) {
            float potentialScore = ScoreFromBuffedAttack(actingCard, bestAttackActions[i].targetCard, actingCardBuff, targetCardBuff);
            if (potentialScore > score) {
                score = potentialScore;
            }
        }
        return score;
    }

    public float ScoreFromDisenchant(CardScript targetCard) {
        float score = 0f;

        score += ValueOfEnchantments(targetCard);
        score += ValueOfTraits(targetCard);
        // The card's own disenchant bonus counts only if it is not already disenchanted.
        if (!targetCard.disenchanted) { // to disenchant hero for ex
            score += targetCard.rawCardData.extraScoreFromDisenchanting; // hero can have a different value and it is not in enchantments...
        }

        return score;
    }

    public float ValueOfEnchantments(CardScript targetCard) {
        float value = 0;
        for (int i = 0; i < targetCard.activeEffects.Count; i++) {
            // Extrinsic effects are skipped and add nothing.
            if (targetCard.activeEffects[i].extrinsic) {
                continue;
            }
            switch (targetCard.activeEffects[i].buffType) {
                case BuffType.addStats:
                    // Only stat buffs add value: half of attack plus health. A +2/+2 buff adds 2.
                    // Cost and trait buffs add 0.
                    value += 0.5f * (targetCard.activeEffects[i].attackChange + targetCard.activeEffects[i].healthChange);
                    break;
                case BuffType.changeCost:
                    break;
                case BuffType.addTrait:
                    break;
                default:
                    break;
            }
        }
        return value;
    }

    public float ValueOfTraits(CardScript targetCard) {
        float value = 0;

        if (targetCard.stealth) {
            value += 1.5f;
        }
        if (targetCard.currentBlock) {
            value += 2;
        }
        if (targetCard.currentBloodLink) {
            value += 1.5f;
        }
        if (targetCard.currentCantAttack) {
            value -= 1.5f;
        }
        if (targetCard.currentCovert) {
            value += 1.5f;
        }
        if (targetCard.currentFlying) {
            value += 1f;
        }
        if (targetCard.currentRanged) {
            value += 1.5f;
        }
        if (targetCard.currentTainted) {
            value += 1f;
        }
        if (targetCard.currentCoward) {
            value -= 1f;
        }
        // Penalties can make the total negative. Disenchanting a condemned unit with no other
        // traits or enchantments then scores -4 plus its own bonus.
        if (targetCard.currentCondemned) {
            value -= 4f;
        }
        if (targetCard.root) {
            value -= 1.5f;
        }
                
        return value;
    }

    // The next scores are for when card is played immediately; on cast abilities which aren't consider at the 'play-time'
    
    // Accounts for selected target (battle_cry effect) + abilities which data might change when played + on play effects which don't change card data but just activate(ex: removes from board)
    // On play abilities will only be considered before a target is selected and then dor abilityses which operate directly on the card that was played (selected by end of target selection process). 
    // If a card casts Raise dead then will only know score of raise dead after it is played! since ability is activated only if card survives the play action!
    private float ScoreFromPlayingNow(BattleManager manager, CardScript thisCard, CardScript targetCard) {
        
        float score = 0;

        // Target criteria apply only to targeted cards and targeted spells. Each one counts only
        // if the chosen target meets its targetCriteria.
        if (thisCard.targeted || thisCard.cardType == CardTypeOptions.targetedSpell) {
            for (int i = 0; i < thisCard.rawCardData.cardTargetScoringCriteria.Count; i++) { // While choosing targets card we only evaluate ALL scorings with target filters active
                if (thisCard.rawCardData.CheckIfMeetsCriteria(thisCard, targetCard, targetCard, thisCard.rawCardData.cardTargetScoringCriteria[i].targetCriteria)) { // extra check just to make sure
                    score += nonTargetScoreFromCriteria(manager, thisCard, targetCard, thisCard.rawCardData.cardTargetScoringCriteria[i]);
                }
            }
        } 
        // On-play criteria without a target filter always count, whether or not a target was
        // chosen.
        for (int i = 0; i < thisCard.rawCardData.nonTargetScoringCriteria.Count; i++) { // This only on_play abilities with scoring will be evaluated while selecting target! These don't have a target, just fixed abilities, except when thisCard is also the targetCard
            score += nonTargetScoreFromCriteria(manager, thisCard, targetCard, thisCard.rawCardData.nonTargetScoringCriteria[i]);
        }
        return score;
    }
    
    // Actions can target specific traits or a specific card, others (like paying tax) are fixed value but still need to be considered so they follow an ability created specifically for the card
    // Scoring criterias are data used to score cards, active abilities or spells; if none present it is considered 0. 
    // We start by considering who the target card is (friend or enemy, might be null), average damage (healig, buffValue) and spell to be casted (to get their score and only add to this card if it goes through, such as for summon, raise dead, etc)
    // We score based on score of each potential target or if target is the card itself, and other unit types are computed completely differently
    private float nonTargetScoreFromCriteria(BattleManager manager, CardScript thisCard, CardScript targetCard, ScoringCriteria criteria) {
        
        // A missing criterion adds nothing.
        if (criteria == null) return 0f;

        //places extra value to make the AI target enemies
        float score = (targetCard != null && targetCard.isPlayer != thisCard.isPlayer) ? criteria.baseValueEnemy : criteria.baseValueFriend;
        float multiplyFactor = 1f;

        switch (criteria.scoringOption) {
            case ScoringCriteria.ScoringOption.FixedValue: // Fixed value of adding score for enemy and friend
                break;
            case ScoringCriteria.ScoringOption.Count: // Useful for counting how many of each player something
                List<CardScript> targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, targetCard);
                int friends = targetsList.Where(card => card.isPlayer == thisCard.isPlayer).Count();
                int enemies = targetsList.Where(card => card.isPlayer != thisCard.isPlayer).Count();
                // Example: 2 friends at multiplyByFriend 1 and 3 enemies at multiplyByEnemy -1 add
                // -1.
                score += criteria.multiplyByFriend * friends + criteria.multiplyByEnemy * enemies;
                break;
            case ScoringCriteria.ScoringOption.SumValueInPlay: // sum value of all units in play times the multiplier - skips id thisCard and targetCard are null!
                targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, targetCard);
                for (int i = 0; i < targetsList.Count; i++) {
                    multiplyFactor = targetsList[i].isPlayer == thisCard.isPlayer ? criteria.multiplyByFriend : criteria.multiplyByEnemy;
                    score += multiplyFactor * targetsList[i].GetValueInPlay();
                }
                break;
            case ScoringCriteria.ScoringOption.SumValueOfDamage: // calculates the score from the sum of damages to each of each units in play, used for area of effect damages - skips id thisCard and targetCard are null!
                targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, targetCard);
                for (int i = 0; i < targetsList.Count; i++) {
                    int damage = criteria.damageCriteria.GetAverageDamage(thisCard, targetsList[i]);
                    DamageInfo damageInfo = new DamageInfo(thisCard, damage, criteria.damageCriteria.damageType);
                    multiplyFactor = targetsList[i].isPlayer == thisCard.isPlayer ? criteria.multiplyByFriend : criteria.multiplyByEnemy;
                    score += multiplyFactor * ScoreFromDamagingUnit(targetsList[i], damageInfo);
                }
                break;
            case ScoringCriteria.ScoringOption.SumValueOfHealing: // calculates the score from the sum of heals to each of each units in play, used for area of effect heals
                targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, targetCard);
                for (int i = 0; i < targetsList.Count; i++) {
                    int healValue = criteria.healCriteria.GetAverageValue(thisCard, targetsList[i]);
                    multiplyFactor = targetsList[i].isPlayer == thisCard.isPlayer ? criteria.multiplyByFriend : criteria.multiplyByEnemy;
                    score += multiplyFactor * ScoreFromHealingUnit(targetsList[i], healValue);
                }
                break;
            case ScoringCriteria.ScoringOption.ValueOfBuffingAttack:
                // evaluate which targets to be considered, if target is different from null then add, if this card and target is null consider target filters 
                if (targetCard != null) { 
                    targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, targetCard);
                } else {
                    targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, null);
                }
                for (int i = 0; i < targetsList.Count; i++) {
                    // Units that cannot act get nothing from an attack buff.
                    if (targetsList[i].mightAct) { // only scores units that might act after target is chosen
                        multiplyFactor = targetsList[i].isPlayer == thisCard.isPlayer ? criteria.multiplyByFriend : criteria.multiplyByEnemy;
                        // Only the gain counts: the best buffed attack minus the best unbuffed
                        // attack. Both are floored at 0 by ScoreFromBestAttack.
                        score += multiplyFactor * (ScoreFromBestAttack(manager, targetsList[i], criteria.buffEffect, new CardEffect()) - 
								 	               ScoreFromBestAttack(manager, targetsList[i], new CardEffect(), new CardEffect()));
                    }
                }
                break;
            case ScoringCriteria.ScoringOption.CurrentAttack:
                // evaluate which targets to be considered, if target is different from null then add, if this card and target is null consider target filters 
                if (targetCard != null) { 
                    targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, targetCard);
                } else {
                    targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, null);
                }
                for (int i = 0; i < targetsList.Count; i++) {
                        multiplyFactor = targetsList[i].isPlayer == thisCard.isPlayer ? criteria.multiplyByFriend : criteria.multiplyByEnemy;
                        score += multiplyFactor * (targetsList[i].currentAttack);
                }
                break;
            case ScoringCriteria.ScoringOption.SumValueOfDisenchant:
                targetsList = StandardAbilityLogic.GetTargets(manager, criteria.targetCriteria, thisCard, thisCard, targetCard);
                for (int i = 0; i < targetsList.Count; i++) {
                    multiplyFactor = targetsList[i].isPlayer == thisCard.isPlayer ? criteria.multiplyByFriend : criteria.multiplyByEnemy;
                    score += multiplyFactor * ScoreFromDisenchant(targetsList[i]);
                }
                break;
            case ScoringCriteria.ScoringOption.RandomValue: // Doesnt need a target
                // multiplyFactor is still 1 here, so the roll from GetRandomInt(0, 100) is added
                // unscaled.
                score += (multiplyFactor * manager.GetRandomInt(0,100));
                break;
            default:
                break;
        }
        return score;
    }
}
