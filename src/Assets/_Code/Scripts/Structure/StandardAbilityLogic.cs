/*
 * Carries one configurable card ability and carries it out against a BattleManager. PlayAbility
 * rolls an optional percentage chance and checks whether the card's hand-or-play context fits. It
 * then switches on chosenAbility and passes the work to BattleManager calls such as AddDrawCard,
 * DealMultiDamage, AddEffect or AddSummonUnit, each tagged with abilityData.priority. Most
 * branches first collect cards through the static GetTargets, which builds a candidate list from a
 * TargetCriteria and then narrows it with a chain of filters and an optional cap. Animations are
 * requested through PlayAnim, which turns position options into transforms with GetPos. Numeric
 * amounts come from GetValueFromCriteria, and stat buffs are rescaled by AdjustCardEffect and
 * NewBuffStat.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class StandardAbilityLogic
{
    /// <summary>
    /// Selects which branch of PlayAbility runs. CanPlayAbility looks at target availability for
    /// only three of its values.
    /// </summary>
    public StandardAbility chosenAbility;
    /// <summary>
    /// inHand lets the ability run only while the card is in hand, and Normal only while it is not.
    /// Any other value skips the check entirely.
    /// </summary>
    public AbilityContext abilityContext;
    /// <summary>
    /// Each entry produces one AddCardAnim call in PlayAnim, or one per target for abilityTarget
    /// positions. PlayAnim reads Count directly, so the list has to exist even when it is empty.
    /// </summary>
    public List<AnimInfo> animationInfo;

    /// <summary>
    /// Values from 1 to 99 trigger a roll. Both 0 and 100 mean the ability always runs. With 30, a
    /// roll of 29 passes and a roll of 30 or more cancels the ability.
    /// </summary>
    [Range(0, 100)]
    [Tooltip("Ignored if 0 or 100")]
    public int chanceOfHappening = 100;

    /// <summary>
    /// Shared by GetTargets in most PlayAbility branches and by GetCardToSummon. GetCardToSummon
    /// uses it both to pick cards in play and to filter the full card collection.
    /// </summary>
    public TargetCriteria targetCriteria;

    /// <summary>
    /// minDamage, maxDamage and valueOptions feed GetValueFromCriteria, and damageType goes into
    /// the DamageInfo built for doDamage.
    /// </summary>
    public DamageCriteria damageCriteria;
    /// <summary>
    /// minValue, maxValue and valueOptions feed GetValueFromCriteria for doHeal.
    /// </summary>
    public HealCriteria healCriteria;

    /// <summary>
    /// Template for buffOthers and buffSelf. Those branches call GetNewInstanceOfThisEffect on it
    /// and then set fields on the returned instance.
    /// </summary>
    public CardEffect buffEffect;
    /// <summary>
    /// Read by summonUnit, createCardInHand, transformUnit and transformSelf. unitsToSummon and
    /// chooseCardInPlay choose the card, createAtPos and moveToPos give positions, and isForEnemy
    /// flips the receiving side.
    /// </summary>
    public SummonCriteria summonCriteria;
    public ReplacePowerCriteria replacePowerCriteria;
    /// <summary>
    /// Used only by buffHand. Its playersAffected value decides whether the caster's hand, the
    /// opponent's hand or both receive the effect.
    /// </summary>
    public HandEffect handBuff;
    /// <summary>
    /// Passed unchanged to AddManaBuff, always for thisCard's side.
    /// </summary>
    public ManaBuff manaBuff;

    /// <summary>
    /// The steps run in a fixed order: chance roll, then context check, then the ability branch. A
    /// failed roll or a mismatched context returns before any animation or manager call happens.
    /// </summary>
    public void PlayAbility(BattleManager manager, AbilityData abilityData)
    {
        // Stays 0 when no roll is made, which covers chances of 0 or 100.
        int randomCheck = 0;

        if (chanceOfHappening > 0 && chanceOfHappening < 100)
        {
            // Rolled only for partial chances, so abilities with a 0 or 100 chance never use up a
            // random number.
            randomCheck = manager.GetRandomInt(0, 100);
            Debug.Log("Checking if ability " + chosenAbility + " activates for " + abilityData.thisCard.cardName + " chances: " + chanceOfHappening + ", result " + randomCheck);

            // The roll must be strictly below the chance. For example, with chanceOfHappening 75,
            // rolls 0 to 74 proceed and 75 or higher stop the ability.
            if (randomCheck >= chanceOfHappening)
            {
                return; //ability didn't trigger
            }
        }

        //check context
        switch (abilityContext)
        {
            // An ability marked inHand is silently ignored once the card has left the hand.
            case AbilityContext.inHand:
                if (!abilityData.thisCard.IsInHand())
                {
                    return;
                }
                break;
            // Normal abilities are blocked while the card is still in hand, so they only act from
            // play or elsewhere.
            case AbilityContext.Normal:
                if (abilityData.thisCard.IsInHand())
                {
                    return;
                }
                break;
        }

        // Starts empty rather than null. Branches that never call GetTargets, such as
        // transformSelf, therefore hand PlayAnim an empty list instead of null.
        List<CardScript> possibleTargets = new List<CardScript>();

        switch (chosenAbility)
        {
            // No targets are gathered here. PlayAnim receives null, so any animation entry
            // positioned on abilityTarget logs an error and ends the remaining animations.
            case StandardAbility.drawCard:
                PlayAnim(manager, abilityData, null);
                manager.AddDrawCard(abilityData.thisCard.isPlayer, abilityData.priority);
                break;
            // Same as drawCard, but the side is inverted so the opponent of thisCard draws.
            case StandardAbility.enemyDrawCard:
                PlayAnim(manager, abilityData, null);
                manager.AddDrawCard(!abilityData.thisCard.isPlayer, abilityData.priority);
                break;
            // The amount is computed once and shared by every target through a single DamageInfo.
            // With minDamage 1 and maxDamage 3, every target takes the same rolled value, for
            // example 2 each.
            case StandardAbility.doDamage:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                // Target-based value options read abilityData.targetCard, not the cards in
                // possibleTargets. For example, TargetAttack on an area ability uses the one
                // targeted card's attack for all hits.
                int damageAmount = GetValueFromCriteria(manager, damageCriteria.minDamage, damageCriteria.maxDamage, abilityData.thisCard, abilityData.targetCard, damageCriteria.valueOptions);

                DamageInfo dmg = new DamageInfo(abilityData.thisCard, damageAmount, damageCriteria.damageType);
                manager.DealMultiDamage(dmg, possibleTargets, abilityData.priority);
                break;

            // The heal amount is rolled once. Each target is then healed in its own
            // HealOneCharacter call with HealType.Normal.
            case StandardAbility.doHeal:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                int healAmount = GetValueFromCriteria(manager, healCriteria.minValue, healCriteria.maxValue, abilityData.thisCard, abilityData.targetCard, healCriteria.valueOptions);

                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.HealOneCharacter(abilityData.thisCard, possibleTargets[i], healAmount, abilityData.priority, HealType.Normal);
                }

                break;
            // One buff instance is built and adjusted once, using the original abilityData and its
            // targetCard. The same object is then passed to every target.
            case StandardAbility.buffOthers:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                CardEffect buffToAdd = buffEffect.GetNewInstanceOfThisEffect();
                AdjustCardEffect(ref buffToAdd, abilityData);
                // Marks the buff as extrinsic exactly when the ability fires while in play. The
                // duplicate check below relies on this marking.
                buffToAdd.extrinsic = abilityData.whileInPlay;
                buffToAdd.enchantingCard = abilityData.thisCard;
                Debug.Log("PlayAbility buffOthers, possible targets " + possibleTargets.Count);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    // When whileInPlay is set, a target that already has an extrinsic effect from
                    // thisCard is skipped, so re-evaluating the ability adds the buff only to
                    // targets that lack it. Otherwise every target gets it.
                    if (!abilityData.whileInPlay || (!possibleTargets[i].ContainsExtrinsicEffectFrom(abilityData.thisCard)))
                    {
                        manager.AddEffect(possibleTargets[i], buffToAdd, abilityData.priority);
                    }
                }
                break;
            // The buff always lands on thisCard. possibleTargets here only supply the values that
            // Target-based options scale from.
            case StandardAbility.buffSelf:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                CardEffect buffToAddToSelf = buffEffect.GetNewInstanceOfThisEffect();
                buffToAddToSelf.enchantingCard = abilityData.thisCard;

                Debug.Log("buffSelf for " + abilityData.thisCard.cardName + ", possibleTargets.Count " + possibleTargets.Count);

                // This instance is the one whose targetCard is rewritten below, so NewBuffStat's
                // Target options read each chosen card in turn.
                AbilityData adjustedAbilityData = abilityData.GetAbilityInstance();

                // When the ability fires while in play because of a different acting card, at most
                // one buff is added. The return skips the per-target loop below.
                if (abilityData.whileInPlay && abilityData.actingCard != abilityData.thisCard)
                {
                    // The buff is rescaled only when exactly one target was found. With zero or
                    // several targets, it keeps the template's attackChange and healthChange.
                    if (possibleTargets.Count == 1)
                    {
                        Debug.Log("Setting possibleTargets[0] " + possibleTargets[0].cardName + " as targetCard");
                        adjustedAbilityData.targetCard = possibleTargets[0];
                        AdjustCardEffect(ref buffToAddToSelf, adjustedAbilityData);
                    }

                    // The buff is added only for allFiltered criteria, and only if the acting card
                    // passed the filters. For example, an acting card removed by a race filter
                    // adds nothing.
                    if (targetCriteria.targetsAffected == TargetsAffected.allFiltered && possibleTargets.Contains(abilityData.actingCard))
                    {
                        manager.AddEffect(abilityData.thisCard, buffToAddToSelf, abilityData.priority);
                    }
                    return;
                }

                // Each target gets a fresh instance, so each buff on thisCard scales from that
                // target alone. With TargetAttack and an attackChange of 0, targets with attack 2
                // and 5 give thisCard two buffs of +2 and +5.
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    CardEffect newInstance = buffToAddToSelf.GetNewInstanceOfThisEffect();

                    adjustedAbilityData.targetCard = possibleTargets[i];
                    AdjustCardEffect(ref newInstance, adjustedAbilityData);

                    Debug.Log("Buff stats after AdjustCardEffect, attack " + newInstance.attackChange + ", health " + newInstance.healthChange + ", untilEndOfTurn " + newInstance.untilEndOfTurn);

                    manager.AddEffect(abilityData.thisCard, newInstance, abilityData.priority);
                }
                break;

            // The animation plays before the card is chosen. A null result from GetCardToSummon
            // still shows the animation but summons nothing.
            case StandardAbility.summonUnit:
                PlayAnim(manager, abilityData, null);
                RawCardScript toSummon = GetCardToSummon(summonCriteria, abilityData, manager);
                // GetPos returns a Transform. The cast to Vector2 keeps only x and y, and the
                // position is resolved even when no card will be summoned.
                Vector2 summonPos = (Vector2)GetPos(manager, abilityData, null, summonCriteria.createAtPos).position;

                if (toSummon != null)
                {
                    // The side is thisCard.isPlayer != isForEnemy. For example, a player card with
                    // isForEnemy false gives true, and the same card with isForEnemy true gives
                    // false.
                    manager.AddSummonUnit(toSummon, summonPos, abilityData.thisCard.isPlayer != summonCriteria.isForEnemy, abilityData.priority);
                }
                break;
            // Each target is destroyed by its own DestroyUnit call, in list order.
            case StandardAbility.destroy:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.DestroyUnit(possibleTargets[i], abilityData.priority);
                }

                break;
            // Each target receives its own DisenchantUnit call at the ability's priority.
            case StandardAbility.disenchant:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.DisenchantUnit(possibleTargets[i], abilityData.priority);
                }

                break;
            // Each target receives its own AddEnsnare call at the ability's priority.
            case StandardAbility.ensnare:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.AddEnsnare(possibleTargets[i], abilityData.priority);
                }

                break;
            // Unlike summonUnit, both positions are resolved only when a card was found. GetPos is
            // called separately for createAtPos and moveToPos.
            case StandardAbility.createCardInHand:
                PlayAnim(manager, abilityData, null);
                RawCardScript toCreate = GetCardToSummon(summonCriteria, abilityData, manager);

                if (toCreate != null)
                {
                    Vector2 createAtPos = (Vector2)GetPos(manager, abilityData, null, summonCriteria.createAtPos).position;
                    Vector2 moveToPos = (Vector2)GetPos(manager, abilityData, null, summonCriteria.moveToPos).position;
                    // Uses the same side rule as summonUnit: thisCard's side unless isForEnemy is
                    // set.
                    manager.AddNewCardToHand(toCreate, abilityData.thisCard.isPlayer != summonCriteria.isForEnemy, createAtPos, moveToPos, abilityData.priority);
                }
                break;
            // Each selected card is passed to CopyUnitInCemetery on its own.
            case StandardAbility.copyUnitInCemetery:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.CopyUnitInCemetery(possibleTargets[i], abilityData.priority);
                }

                break;

            // Returns before animating when the trigger came from another card while in play. Only
            // the card's own activation applies the hand effect.
            case StandardAbility.buffHand:
                if (abilityData.whileInPlay && abilityData.actingCard != abilityData.thisCard)
                {
                    return;
                }
                PlayAnim(manager, abilityData, null);
                // A single instance is created. With Both, that same object is handed to both
                // sides' AddHandEffect calls.
                HandEffect handEffect = handBuff.GetNewInstanceOfThisEffect();
                handEffect.cardEffect.enchantingCard = abilityData.thisCard;

                if (handBuff.playersAffected == PlayersAffected.Self || handBuff.playersAffected == PlayersAffected.Both)
                {
                    manager.AddHandEffect(abilityData.thisCard.isPlayer, handEffect, abilityData.priority);
                }
                if (handBuff.playersAffected == PlayersAffected.Enemy || handBuff.playersAffected == PlayersAffected.Both)
                {
                    manager.AddHandEffect(!abilityData.thisCard.isPlayer, handEffect, abilityData.priority);
                }
                break;
            // Each card goes back to the hand of its own side, using the card's isPlayer flag.
            case StandardAbility.recallToOwnerHand:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.AddRecallToHand(possibleTargets[i], possibleTargets[i].isPlayer, abilityData.priority);
                }

                break;
            // Every target goes to the acting card's side, whichever side it came from.
            case StandardAbility.recallToCasterHand:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.AddRecallToHand(possibleTargets[i], abilityData.actingCard.isPlayer, abilityData.priority);
                }

                break;
            // One card is picked before the loop, so every target turns into the same card. The
            // result is passed on even when it is null.
            case StandardAbility.transformUnit:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                RawCardScript toTransform = GetCardToSummon(summonCriteria, abilityData, manager);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.AddTransformCard(possibleTargets[i], toTransform, abilityData.priority);
                }

                break;
            // Transforms actingCard, not thisCard. PlayAnim receives the still-empty
            // possibleTargets list, so abilityTarget animation entries produce nothing rather than
            // an error.
            case StandardAbility.transformSelf:
                Debug.Log("StandardAbility.transformSelf");
                PlayAnim(manager, abilityData, possibleTargets);
                RawCardScript toTransformSelf = GetCardToSummon(summonCriteria, abilityData, manager);

                if (toTransformSelf != null)
                {
                    manager.AddTransformCard(abilityData.actingCard, toTransformSelf, abilityData.priority);
                }
                Debug.Log("finish StandardAbility.transformSelf");

                break;

            // Each target gets its own AddDiscardFromHand call.
            case StandardAbility.discardFromHand:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.AddDiscardFromHand(possibleTargets[i], abilityData.priority);
                }

                break;
            // Always applies to thisCard's side, with no targets and no value scaling.
            case StandardAbility.buffMana:
                PlayAnim(manager, abilityData, null);
                manager.AddManaBuff(abilityData.thisCard.isPlayer, manaBuff, abilityData.priority);
                break;
            // Targets are collected, but PlayAnim receives null, so animation entries on
            // abilityTarget log an error and stop. Each target is passed to AddStealFromHand
            // together with actingCard.
            case StandardAbility.stealFromHand:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, null);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.AddStealFromHand(possibleTargets[i], abilityData.actingCard, abilityData.priority);
                }
                break;

            // Uses only the first target. actingCard is passed both as the acting card and as the
            // card to exchange. With no target, only a warning is logged.
            case StandardAbility.exchangeSelfForMinion:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, null);
                if (possibleTargets.Count > 0)
                {
                    manager.AddExchangeMinions(abilityData.actingCard, abilityData.actingCard, possibleTargets[0], abilityData.priority);
                }
                else
                {
                    Debug.LogWarning("Couldn't find target minion for exchangeSelfForMinion ability");
                }

                break;

            // Two lists are built: the configured targets and one friendly minion from
            // GetRandomFriendlyMinionCriteria. If both exist they are exchanged. If only the
            // friendly minion exists it is stolen. If only a target exists that target is stolen.
            // If neither exists nothing happens.
            case StandardAbility.exchangeRandomFriendlyMinion:
                PlayAnim(manager, abilityData, null);
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                // Friendly is judged from thisCard's side, because GetTargets maps friendly and
                // enemy through thisCard.isPlayer.
                List<CardScript> cardsToExchange = GetTargets(manager, GetRandomFriendlyMinionCriteria(), abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);

                if (cardsToExchange.Count > 0)
                {
                    if (possibleTargets.Count > 0)
                    {
                        manager.AddExchangeMinions(abilityData.actingCard, cardsToExchange[0], possibleTargets[0], abilityData.priority);
                    }
                    else
                    {
                        manager.AddStealMinion(cardsToExchange[0], abilityData.priority);
                    }
                }
                else if (possibleTargets.Count > 0)
                {
                    manager.AddStealMinion(possibleTargets[0], abilityData.priority);
                }

                break;

            // Every target is passed to AddStealMinion in list order.
            case StandardAbility.stealMinion:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                PlayAnim(manager, abilityData, possibleTargets);
                for (int i = 0; i < possibleTargets.Count; i++)
                {
                    manager.AddStealMinion(possibleTargets[i], abilityData.priority);
                }
                break;
        }
    }

    /// <summary>
    /// Only doDamage, doHeal and buffOthers need at least one target. Every other ability,
    /// including those that use targets, reports true. Chance and context are not considered here.
    /// </summary>
    public bool CanPlayAbility(BattleManager manager, AbilityData abilityData)
    {
        List<CardScript> possibleTargets = new List<CardScript>();
        switch (chosenAbility)
        {
            case StandardAbility.drawCard:
                return true;
            case StandardAbility.enemyDrawCard:
                return true;
            case StandardAbility.doDamage:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                return possibleTargets.Count > 0;
            case StandardAbility.doHeal:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                return possibleTargets.Count > 0;
            case StandardAbility.buffOthers:
                possibleTargets = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                return possibleTargets.Count > 0;
            case StandardAbility.summonUnit:
                return true;
        }
        return true;
    }

    /// <summary>
    /// Works in two stages. Single-card options return a one-element list at once, skipping every
    /// filter. Pool options build a candidate list that then runs through race, spell, trait, self,
    /// similarity, stat and whitelist filters before an optional maxTargets cap. An unmatched
    /// targetsAffected leaves the list empty.
    /// </summary>
    public static List<CardScript> GetTargets(BattleManager manager, TargetCriteria criteria, CardScript thisCard, CardScript actingCard, CardScript targetCard)
    {
        List<CardScript> possibleTargets = new List<CardScript>();
        // self, target, actingCard, attacker and abilityOwner return immediately. If the
        // referenced card is null, the result is a list holding null, not an empty list.
        if (criteria.targetsAffected == TargetsAffected.self)
        {
            possibleTargets.Add(thisCard);
            return possibleTargets;
        }
        if (criteria.targetsAffected == TargetsAffected.target)
        {
            possibleTargets.Add(targetCard);
            return possibleTargets;
        }

        // Unlike target, this option does not return. targetCard goes through all the filters
        // below and is dropped if any of them rejects it.
        if (criteria.targetsAffected == TargetsAffected.targetIfMeetsCriteria)
        {
            possibleTargets.Add(targetCard); //if does not meet criteria later, then it will be removed
        }

        if (criteria.targetsAffected == TargetsAffected.actingCard)
        {
            possibleTargets.Add(actingCard);
            return possibleTargets;
        }
        if (criteria.targetsAffected == TargetsAffected.attacker)
        {
            possibleTargets.Add(actingCard);
            return possibleTargets;
        }
        // Behaves the same as attacker, adding actingCard, and also logs an error on every call.
        if (criteria.targetsAffected == TargetsAffected.abilityOwner)
        {
            Debug.LogError("GetTargets with TargetsAffected = abilityOwner not tested");
            possibleTargets.Add(actingCard);
            return possibleTargets;
        }
        // Returns the manager's list directly, so no filters or maxTargets cap apply to any.
        if (criteria.targetsAffected == TargetsAffected.any)
        {
            return manager.GetUnitsInPlayList(true, true, true, true, true);
        }
        // Friendly and enemy are turned into absolute sides. The first flag is true when
        // player-side cards are wanted, and the second when enemy-side cards are wanted. For an
        // enemy card with only friendlyUnits set, the flags become false and true.
        if (criteria.targetsAffected == TargetsAffected.inHandFiltered)
        {
            possibleTargets = manager.GetCardsInHandList(criteria.includeMinions, criteria.includeBuildings, criteria.includeSpells, (thisCard.isPlayer && criteria.friendlyUnits) || (!thisCard.isPlayer && criteria.enemyUnits),
                (thisCard.isPlayer && criteria.enemyUnits) || (!thisCard.isPlayer && criteria.friendlyUnits));
        }
        // Uses the same side mapping as the hand pool, applied to the cemetery, with minions,
        // buildings and spells as the type switches.
        if (criteria.targetsAffected == TargetsAffected.inCemeteryFiltered)
        {
            possibleTargets = manager.GetCardsInCemetery(criteria.includeMinions, criteria.includeBuildings, criteria.includeSpells, (thisCard.isPlayer && criteria.friendlyUnits) || (!thisCard.isPlayer && criteria.enemyUnits),
                (thisCard.isPlayer && criteria.enemyUnits) || (!thisCard.isPlayer && criteria.friendlyUnits));
        }
        // In-play pool: includeHero, includeMinions and includeBuildings pick the unit types, and
        // the side flags follow the same mapping.
        if (criteria.targetsAffected == TargetsAffected.allFiltered)
        {
            possibleTargets = manager.GetUnitsInPlayList(criteria.includeHero, criteria.includeMinions, criteria.includeBuildings, (thisCard.isPlayer && criteria.friendlyUnits) || (!thisCard.isPlayer && criteria.enemyUnits),
                (thisCard.isPlayer && criteria.enemyUnits) || (!thisCard.isPlayer && criteria.friendlyUnits));
        }

        // Narrows the pool to targetCard. A chosen target outside the filtered pool leaves the
        // list empty.
        if (criteria.targetSelectMethod == TargetSelectMethod.cardTarget)
        {
            possibleTargets = possibleTargets.Where(unit => unit == targetCard).ToList();
        }

        // MonsterRace.None turns race filtering off. Otherwise excludeRace decides whether the
        // race is kept or removed.
        if (criteria.raceFilter != MonsterRace.None && !criteria.excludeRace)
        {
            possibleTargets = possibleTargets.Where(unit => unit.cardRace == criteria.raceFilter).ToList();
        }
        if (criteria.raceFilter != MonsterRace.None && criteria.excludeRace)
        {
            possibleTargets = possibleTargets.Where(unit => unit.cardRace != criteria.raceFilter).ToList();
        }

        // SpellType.None means no spell-type filter.
        if (criteria.spellType != SpellType.None)
        {
            possibleTargets = possibleTargets.Where(unit => unit.spellType == criteria.spellType).ToList();
        }

        // Only one trait can be tested per criteria. excludeTrait inverts each test, keeping the
        // units that lack the trait.
        switch (criteria.traitsFilter)
        {
            case UnitTraits.berserk:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBerserk == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBerserk).ToList();
                }
                break;
            case UnitTraits.bodyguard:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBodyguard == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBodyguard).ToList();
                }
                break;
            case UnitTraits.fear:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentFear == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentFear).ToList();
                }
                break;
            case UnitTraits.coward:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCoward == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCoward).ToList();
                }
                break;
            case UnitTraits.fearless:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentFearless == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentFearless).ToList();
                }
                break;
            case UnitTraits.haste:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.haste == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.haste).ToList();
                }
                break;
            case UnitTraits.ranged:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentRanged == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentRanged).ToList();
                }
                break;
            case UnitTraits.stealth:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.stealth == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.stealth).ToList();
                }
                break;
            case UnitTraits.bloodLink:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBloodLink == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBloodLink).ToList();
                }
                break;
            // Counts as present only when the value is above 0. Zero or negative resistance passes
            // the excluding version.
            case UnitTraits.magicResistance:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentMagicResistance <= 0).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentMagicResistance > 0).ToList();
                }
                break;
            // Asks the manager whether each unit can attack, passing the unit's own side. The
            // result can therefore depend on board state, not only on card fields.
            case UnitTraits.canAttack:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => !manager.CanAttackCard(unit, unit.isPlayer)).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => manager.CanAttackCard(unit, unit.isPlayer)).ToList();
                }
                break;
            // Tested through the unit's mightAct flag.
            case UnitTraits.mightAttack:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => !unit.mightAct).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.mightAct).ToList();
                }
                break;
            case UnitTraits.covert:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCovert == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCovert).ToList();
                }
                break;
            case UnitTraits.ensnared:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.root == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.root).ToList();
                }
                break;
            case UnitTraits.cantAttack:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCantAttack == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCantAttack).ToList();
                }
                break;
            case UnitTraits.tainted:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentTainted == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentTainted).ToList();
                }
                break;
            case UnitTraits.block:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBlock == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentBlock).ToList();
                }
                break;
            case UnitTraits.flying:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentFlying == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentFlying).ToList();
                }
                break;
            case UnitTraits.condemned:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCondemned == false).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.currentCondemned).ToList();
                }
                break;
            // Damaged means GetCurrentDamage is above 0. An undamaged unit reports 0 and is kept
            // only by the excluding version.
            case UnitTraits.damaged:
                if (criteria.excludeTrait)
                {
                    possibleTargets = possibleTargets.Where(unit => unit.GetCurrentDamage() <= 0).ToList();
                }
                else
                {
                    possibleTargets = possibleTargets.Where(unit => unit.GetCurrentDamage() > 0).ToList();
                }
                break;
        }

        // Removes thisCard unless includeSelf is set. This runs after the pool is built, so it
        // also affects hand and cemetery pools.
        if (!criteria.includeSelf && possibleTargets.Contains(thisCard))
        {
            possibleTargets.Remove(thisCard);
        }

        // Drops every card sharing thisCard's rawCardData, including thisCard itself even when
        // includeSelf is set.
        if (criteria.excludeSimilarCards)
        {
            possibleTargets = possibleTargets.Where(unit => unit.rawCardData != thisCard.rawCardData).ToList();
        }

        // Removes targetCard from the results, for example to hit everything except the chosen
        // card.
        if (criteria.excludeTargetted && possibleTargets.Contains(targetCard))
        {
            possibleTargets.Remove(targetCard);
        }

        // Compares currentAttack to attackFilter. EqualOrLowerToThisUnitAttack compares with
        // thisCard's attack instead, so a card with attack 4 keeps units with attack 4 or lower.
        if (criteria.attackFilterOption != StatFilterOptions.None)
        {
            switch (criteria.attackFilterOption)
            {
                case StatFilterOptions.EqualTo:
                    possibleTargets = possibleTargets.Where(unit => unit.currentAttack == criteria.attackFilter).ToList();
                    break;
                case StatFilterOptions.EqualOrHigher:
                    possibleTargets = possibleTargets.Where(unit => unit.currentAttack >= criteria.attackFilter).ToList();
                    break;
                case StatFilterOptions.EqualOrLower:
                    possibleTargets = possibleTargets.Where(unit => unit.currentAttack <= criteria.attackFilter).ToList();
                    break;
                case StatFilterOptions.EqualOrLowerToThisUnitAttack:
                    possibleTargets = possibleTargets.Where(unit => unit.currentAttack <= thisCard.currentAttack).ToList();
                    break;
            }
        }
        // The last option compares health with thisCard's attack. For example, thisCard at attack
        // 3 keeps units with health 3 or lower.
        if (criteria.currentHealthFilterOption != StatFilterOptions.None)
        {
            switch (criteria.currentHealthFilterOption)
            {
                case StatFilterOptions.EqualTo:
                    possibleTargets = possibleTargets.Where(unit => unit.currentHealth == criteria.currentHealthFilter).ToList();
                    break;
                case StatFilterOptions.EqualOrHigher:
                    possibleTargets = possibleTargets.Where(unit => unit.currentHealth >= criteria.currentHealthFilter).ToList();
                    break;
                case StatFilterOptions.EqualOrLower:
                    possibleTargets = possibleTargets.Where(unit => unit.currentHealth <= criteria.currentHealthFilter).ToList();
                    break;
                case StatFilterOptions.EqualOrLowerToThisUnitAttack:
                    possibleTargets = possibleTargets.Where(unit => unit.currentHealth <= thisCard.currentAttack).ToList();
                    break;
            }
        }

        // A non-empty list acts as a whitelist of raw card data. A null or empty list disables it.
        if (criteria.filterSpecificCards != null && criteria.filterSpecificCards.Count > 0)
        {
            possibleTargets = possibleTargets.Where(unit => criteria.filterSpecificCards.Contains(unit.rawCardData)).ToList();
        }

        // A maxTargets of 0 means no cap. The cap applies only when there are more candidates than
        // allowed, so a smaller pool is returned whole.
        if (criteria.maxTargets > 0 && possibleTargets.Count > criteria.maxTargets)
        {
            //choose maxTargets from possibleTargets
            List<CardScript> chosenCards = new List<CardScript>();

            switch (criteria.targetSelectMethod)
            {
                // Sorts by attack, highest first, and keeps the first maxTargets.
                // OrderByDescending is stable, so ties keep their earlier list order.
                case TargetSelectMethod.highestAttack:
                    possibleTargets = possibleTargets.OrderByDescending(unit => unit.currentAttack).ToList();
                    for (int i = 0; i < criteria.maxTargets; i++)
                    {
                        chosenCards.Add(possibleTargets[i]);
                    }
                    break;
                case TargetSelectMethod.highestValueInPlay:
                    possibleTargets = possibleTargets.OrderByDescending(unit => unit.GetValueInPlay()).ToList();
                    for (int i = 0; i < criteria.maxTargets; i++)
                    {
                        chosenCards.Add(possibleTargets[i]);
                    }
                    break;
                // Keeps the maxTargets cards with the lowest GetValueInPlay.
                case TargetSelectMethod.lowestValueInPlay:
                    possibleTargets = possibleTargets.OrderBy(unit => unit.GetValueInPlay()).ToList();
                    for (int i = 0; i < criteria.maxTargets; i++)
                    {
                        chosenCards.Add(possibleTargets[i]);
                    }
                    break;
                // Takes the last maxTargets entries, newest first. With 5 candidates and
                // maxTargets 2, it picks indices 4 and then 3.
                case TargetSelectMethod.lastAdded:
                    for (int i = possibleTargets.Count - 1; i >= Mathf.Max(0, possibleTargets.Count - criteria.maxTargets); i--)
                    {
                        chosenCards.Add(possibleTargets[i]);
                    }
                    break;
                // Any other method, including cardTarget, picks at random without repeats. Each
                // pick is removed from the pool, so with 4 candidates and maxTargets 2 the second
                // roll is drawn from 3 remaining cards.
                default:
                    for (int i = 0; i < criteria.maxTargets; i++)
                    {
                        int rnd = manager.GetRandomInt(0, possibleTargets.Count);
                        chosenCards.Add(possibleTargets[rnd]);
                        possibleTargets.RemoveAt(rnd);
                    }
                    break;
            }
            possibleTargets = chosenCards;
        }

        return possibleTargets;
    }

    /// <summary>
    /// Friendly and opposing minion managers are chosen relative to thisCard. Entries whose start
    /// or end position is an unavailable minion slot are skipped without affecting the other
    /// entries.
    /// </summary>
    void PlayAnim(BattleManager manager, AbilityData abilityData, List<CardScript> abilityTargets)
    {
        for (int i = 0; i < animationInfo.Count; i++)
        {
            MinionManager thisCardsMinionManager = abilityData.thisCard.isPlayer ? manager.playerMinionManager : manager.enemyMinionManager;
            MinionManager opponentsCardsMinionManager = abilityData.thisCard.isPlayer ? manager.enemyMinionManager : manager.playerMinionManager;

            // Checks the next slot on either side. IsAvailableSlot is asked about one slot for the
            // next-spot options.
            if ((animationInfo[i].startPosOption == PositionOption.nextFriendlyMinionSpot && !thisCardsMinionManager.IsAvailableSlot(1))
                || (animationInfo[i].endPosOption == PositionOption.nextFriendlyMinionSpot && !thisCardsMinionManager.IsAvailableSlot(1))
                || (animationInfo[i].startPosOption == PositionOption.nextEnemyMinionSpot && !opponentsCardsMinionManager.IsAvailableSlot(1))
                || (animationInfo[i].endPosOption == PositionOption.nextEnemyMinionSpot && !opponentsCardsMinionManager.IsAvailableSlot(1)))
                continue;
            // Second and third slot options exist only on the friendly side and ask
            // IsAvailableSlot for 2 or 3 slots.
            if ((animationInfo[i].startPosOption == PositionOption.secondFriendlyMinionSpot && !thisCardsMinionManager.IsAvailableSlot(2))
                || (animationInfo[i].endPosOption == PositionOption.secondFriendlyMinionSpot && !thisCardsMinionManager.IsAvailableSlot(2)))
                continue;
            if ((animationInfo[i].startPosOption == PositionOption.thirdFriendlyMinionSpot && !thisCardsMinionManager.IsAvailableSlot(3))
                || (animationInfo[i].endPosOption == PositionOption.thirdFriendlyMinionSpot && !thisCardsMinionManager.IsAvailableSlot(3)))
                continue;

            // An entry that uses abilityTarget at either end is repeated once per target. A null
            // list logs an error and returns, dropping every later entry as well.
            if (animationInfo[i].startPosOption == PositionOption.abilityTarget || animationInfo[i].endPosOption == PositionOption.abilityTarget)
            {
                if (abilityTargets == null)
                {
                    Debug.LogError("Trying to cast anim with start or end position in abilityTarget, but there are no abilityTargets defined");
                    return;
                }
                for (int j = 0; j < abilityTargets.Count; j++)
                {

                    Transform startPos = GetPos(manager, abilityData, abilityTargets[j], animationInfo[i].startPosOption);
                    // When both ends use the same option, the start transform is reused. This
                    // avoids a second GetPos call, which for minion-spot options would instantiate
                    // another object.
                    Transform endPos = animationInfo[i].startPosOption != animationInfo[i].endPosOption ? GetPos(manager, abilityData, abilityTargets[j], animationInfo[i].endPosOption) : startPos;
                    // Only the last target's animation carries the entry's pause flag, so a
                    // multi-target entry pauses once at the end.
                    bool pause = j == abilityTargets.Count - 1 ? animationInfo[i].pauseDuringAnim : false;

                    manager.AddCardAnim(animationInfo[i], startPos, endPos, pause, abilityData.priority);
                }
            }
            else
            {
                // Entries without abilityTarget are resolved once with a null target and keep
                // their own pause flag.
                Transform startPos = GetPos(manager, abilityData, null, animationInfo[i].startPosOption);
                Transform endPos = animationInfo[i].startPosOption != animationInfo[i].endPosOption ? GetPos(manager, abilityData, null, animationInfo[i].endPosOption) : startPos;
                manager.AddCardAnim(animationInfo[i], startPos, endPos, animationInfo[i].pauseDuringAnim, abilityData.priority);
            }
        }
    }

    /// <summary>
    /// A non-empty unitsToSummon wins, with one entry picked at random. Otherwise the card comes
    /// from targets in play, or from the player's full collection filtered by targetCriteria.
    /// Returns null when no candidate exists.
    /// </summary>
    RawCardScript GetCardToSummon(SummonCriteria summonCriteria, AbilityData abilityData, BattleManager manager)
    {
        RawCardScript toSummon = null;
        int rnd;
        if (summonCriteria.unitsToSummon.Length > 0)
        {
            rnd = manager.GetRandomInt(0, summonCriteria.unitsToSummon.Length);
            toSummon = summonCriteria.unitsToSummon[rnd];
        }
        else
        {
            List<RawCardScript> cards = new List<RawCardScript>();
            // The raw card data of each valid target becomes a candidate, so summoning copies a
            // card's base data rather than the unit itself.
            if (summonCriteria.chooseCardInPlay)
            {
                List<CardScript> validTargetsInPlay = GetTargets(manager, targetCriteria, abilityData.thisCard, abilityData.actingCard, abilityData.targetCard);
                Debug.Log("validTargetsInPlay.Count " + validTargetsInPlay.Count);
                for (int i = 0; i < validTargetsInPlay.Count; i++)
                {
                    Debug.Log("i " + i + " validTargetsInPlay[i] == null " + (validTargetsInPlay[i] == null));
                    cards.Add(validTargetsInPlay[i].rawCardData);
                }
            }
            else
            {
                // Always scans manager.playerData.fullCardCollection, whichever side thisCard
                // belongs to, and uses CheckIfRawCardMeetsCriteria as the filter.
                for (int i = 0; i < manager.playerData.fullCardCollection.Count; i++)
                {
                    if (abilityData.thisCard.rawCardData.CheckIfRawCardMeetsCriteria(manager.playerData.fullCardCollection[i], targetCriteria))
                    {
                        cards.Add(manager.playerData.fullCardCollection[i]);
                    }
                }
            }
            if (cards.Count > 0)
            {
                rnd = manager.GetRandomInt(0, cards.Count);
                toSummon = cards[rnd];
            }
        }
        return toSummon;
    }

    /// <summary>
    /// Maps a PositionOption to a transform. Card options read the card's cardImage, so targetCard
    /// or abilityTarget must be set when those options are used. Any option not listed falls back
    /// to the friendly hero.
    /// </summary>
    public static Transform GetPos(BattleManager manager, AbilityData abilityData, CardScript abilityTarget, PositionOption posOption)
    {
        switch (posOption)
        {
            case PositionOption.self:
                return abilityData.thisCard.cardImage.transform;
            case PositionOption.cardTarget:
                return abilityData.targetCard.cardImage.transform;
            case PositionOption.abilityTarget:
                return abilityTarget.cardImage.transform;
            case PositionOption.friendlyHero:
                return manager.GetHero(abilityData.thisCard.isPlayer).cardImage.transform;
            case PositionOption.enemyHero:
                return manager.GetHero(!abilityData.thisCard.isPlayer).cardImage.transform;
            case PositionOption.boardCenter:
                return manager.transform;
            case PositionOption.cemetery:
                return manager.cemeteryManager.transform;

            case PositionOption.friendlyPower:
                return manager.activeSkillDesc.transform;

            case PositionOption.nextToCemetery:
                // The scene needs objects with these exact names. GameObject.Find returns null
                // when none exists, and reading transform then throws.
                return GameObject.Find("NextToCemeteryMarker").transform;

            case PositionOption.nextToClock:
                return GameObject.Find("NextToClockMarker").transform;

            case PositionOption.friendlyMana:
                // The side is chosen from thisCard, so friendlyMana resolves to the player's mana
                // object for player cards and the enemy's otherwise.
                return abilityData.thisCard.isPlayer ? GameObject.Find("PlayerMana").transform : GameObject.Find("EnemyMana").transform;
            case PositionOption.enemyMana:
                return abilityData.thisCard.isPlayer ? GameObject.Find("EnemyMana").transform : GameObject.Find("PlayerMana").transform;

            case PositionOption.nextFriendlyMinionSpot:
                // Each call instantiates a new tempObject at the computed slot position and
                // returns its transform. The bool passed to GetNextSlot matches the side of the
                // manager being asked.
                Vector2 nextFriendlyMinionSpotPos = abilityData.thisCard.isPlayer ? manager.playerMinionManager.GetNextSlot(Vector2.zero, true, 1) : manager.enemyMinionManager.GetNextSlot(Vector2.zero, false, 1);
                GameObject tempObj = Object.Instantiate(manager.battleAnims.tempObject, nextFriendlyMinionSpotPos, Quaternion.identity) as GameObject;
                return tempObj.transform;

            case PositionOption.nextEnemyMinionSpot:
                Vector2 nextEnemyMinionSpotPos = abilityData.thisCard.isPlayer ? manager.enemyMinionManager.GetNextSlot(Vector2.zero, false, 1) : manager.playerMinionManager.GetNextSlot(Vector2.zero, true, 1);
                GameObject tempObj1 = Object.Instantiate(manager.battleAnims.tempObject, nextEnemyMinionSpotPos, Quaternion.identity) as GameObject;
                return tempObj1.transform;
            case PositionOption.secondFriendlyMinionSpot:
                // The second and third spot options always look at thisCard's own side, asking for
                // slot 2 or 3.
                Vector2 secondEnemyMinionSpotPos = abilityData.thisCard.isPlayer ? manager.playerMinionManager.GetNextSlot(Vector2.zero, true, 2) : manager.enemyMinionManager.GetNextSlot(Vector2.zero, false, 2);
                GameObject tempObj2 = Object.Instantiate(manager.battleAnims.tempObject, secondEnemyMinionSpotPos, Quaternion.identity) as GameObject;
                return tempObj2.transform;

            case PositionOption.thirdFriendlyMinionSpot:
                Vector2 thirdEnemyMinionSpotPos = abilityData.thisCard.isPlayer ? manager.playerMinionManager.GetNextSlot(Vector2.zero, true, 3) : manager.enemyMinionManager.GetNextSlot(Vector2.zero, false, 3);
                GameObject tempObj3 = Object.Instantiate(manager.battleAnims.tempObject, thirdEnemyMinionSpotPos, Quaternion.identity) as GameObject;
                return tempObj3.transform;

        }
        return manager.GetHero(abilityData.thisCard.isPlayer).cardImage.transform;
    }

    /// <summary>
    /// For Normal, a random value between minValue and maxValue inclusive, or minValue when they
    /// are equal. For the other options, minValue is a multiplier on a card stat, with 0 meaning
    /// one times. maxValue is used only for Normal.
    /// </summary>
    public int GetValueFromCriteria(BattleManager manager, int minValue, int maxValue, CardScript thisCard, CardScript targetCard, ChooseValueOptions valueOptions)
    {
        int newValue = minValue;
        switch (valueOptions)
        {
            case ChooseValueOptions.Normal:
                if (minValue != maxValue)
                {
                    // Elsewhere in this class GetRandomInt takes an exclusive upper bound when
                    // indexing lists, so the +1 makes maxValue reachable. For example, min 2 and
                    // max 4 rolls over 2 to 4.
                    newValue = manager.GetRandomInt(minValue, maxValue + 1);
                }
                break;
            case ChooseValueOptions.TargetAttack:
                // With a target attack of 3, minValue 2 gives 6 and minValue 0 gives 3. The target
                // options need a non-null targetCard.
                newValue = minValue != 0 ? targetCard.currentAttack * minValue : targetCard.currentAttack;
                break;
            case ChooseValueOptions.TargetHealth:
                newValue = minValue != 0 ? targetCard.currentHealth * minValue : targetCard.currentHealth;
                break;
            case ChooseValueOptions.ThisCardAttack:
                newValue = minValue != 0 ? thisCard.currentAttack * minValue : thisCard.currentAttack;
                break;
            case ChooseValueOptions.ThisCardHealth:
                newValue = minValue != 0 ? thisCard.currentHealth * minValue : thisCard.currentHealth;
                break;
            case ChooseValueOptions.TargetDamage:
                // Damage taken is max health minus current health. For example, 5 max and 2
                // current gives 3, which becomes 6 with minValue 2.
                int currentDamage = targetCard.currentMaxHealth - targetCard.currentHealth;
                newValue = minValue != 0 ? currentDamage * minValue : currentDamage;
                break;
            case ChooseValueOptions.ThisCardDamage:
                int currentDamage1 = thisCard.currentMaxHealth - thisCard.currentHealth;
                newValue = minValue != 0 ? currentDamage1 * minValue : currentDamage1;
                break;
        }
        return newValue;
    }

    /// <summary>
    /// Only addStats effects are changed. An attack or health value set to Normal keeps its stored
    /// number. Any other option replaces that number using the stored value as the multiplier.
    /// </summary>
    void AdjustCardEffect(ref CardEffect basicEffect, AbilityData abilityData)
    {
        //only affect buffs
        if (basicEffect.buffType != BuffType.addStats)
        {
            return;
        }

        if (basicEffect.attackValueOptions != ChooseValueOptions.Normal)
        {
            basicEffect.attackChange = NewBuffStat(basicEffect.attackValueOptions, basicEffect.attackChange, abilityData);
        }

        if (basicEffect.healthValueOptions != ChooseValueOptions.Normal)
        {
            basicEffect.healthChange = NewBuffStat(basicEffect.healthValueOptions, basicEffect.healthChange, abilityData);
        }
    }

    /// <summary>
    /// Target options with no targetCard log an error and give 0. Other options use the same
    /// multiplier rule as GetValueFromCriteria. Normal is never passed in by AdjustCardEffect, but
    /// would reach the fallback and return 0.
    /// </summary>
    int NewBuffStat(ChooseValueOptions valueOption, int minValue, AbilityData abilityData)
    {
        if (abilityData.targetCard == null)
        {
            if (valueOption == ChooseValueOptions.TargetAttack || valueOption == ChooseValueOptions.TargetDamage || valueOption == ChooseValueOptions.TargetHealth)
            {
                Debug.LogError("No targetCard defined for buff from thisCard " + abilityData.thisCard);
                return 0;
            }
        }

        switch (valueOption)
        {
            case ChooseValueOptions.TargetAttack:
                return minValue != 0 ? abilityData.targetCard.currentAttack * minValue : abilityData.targetCard.currentAttack;
            case ChooseValueOptions.TargetDamage:
                int currentDamageTarget = abilityData.targetCard.currentMaxHealth - abilityData.targetCard.currentHealth;
                return minValue != 0 ? currentDamageTarget * minValue : currentDamageTarget;
            case ChooseValueOptions.TargetHealth:
                return minValue != 0 ? abilityData.targetCard.currentHealth * minValue : abilityData.targetCard.currentHealth;
            case ChooseValueOptions.ThisCardAttack:
                return minValue != 0 ? abilityData.thisCard.currentAttack * minValue : abilityData.thisCard.currentAttack;
            case ChooseValueOptions.ThisCardDamage:
                int currentDamageThis = abilityData.thisCard.currentMaxHealth - abilityData.thisCard.currentHealth;
                return minValue != 0 ? currentDamageThis * minValue : currentDamageThis;
            case ChooseValueOptions.ThisCardHealth:
                return minValue != 0 ? abilityData.thisCard.currentHealth * minValue : abilityData.thisCard.currentHealth;
        }

        Debug.Log("NewBuffStat behaviour undefined for valueOption " + valueOption);
        return 0;
    }

    /// <summary>
    /// Estimates a value without rolling. Normal returns the rounded midpoint. Mathf.RoundToInt
    /// sends halves to the even integer, so 1 and 4 give 2 while 2 and 5 give 4. Stat options
    /// return the raw stat and ignore minValue as a multiplier.
    /// </summary>
    public static int GetAverageValue(ChooseValueOptions valueOptions, int minValue, int maxValue, CardScript thisCard, CardScript targetCard)
    {
        switch (valueOptions)
        {
            case ChooseValueOptions.Normal:
                return Mathf.RoundToInt((minValue + maxValue) / 2f);
            case ChooseValueOptions.TargetAttack:
                return targetCard.currentAttack;
            case ChooseValueOptions.TargetDamage:
                return targetCard.currentMaxHealth - targetCard.currentHealth;
            case ChooseValueOptions.TargetHealth:
                return targetCard.currentHealth;
            case ChooseValueOptions.ThisCardAttack:
                return thisCard.currentAttack;
            case ChooseValueOptions.ThisCardHealth:
                return thisCard.currentHealth;
            case ChooseValueOptions.ThisCardDamage:
                return thisCard.currentMaxHealth - thisCard.currentHealth;

        }
        return Mathf.RoundToInt((minValue + maxValue) / 2f);
    }

    /// <summary>
    /// Builds a fresh criteria on each call: friendly minions only, no hero, no spells, capped at
    /// one card. targetSelectMethod keeps whatever TargetCriteria starts with, and that decides how
    /// the single minion is picked.
    /// </summary>
    public TargetCriteria GetRandomFriendlyMinionCriteria()
    {
        TargetCriteria criteria = new TargetCriteria();

        criteria.targetsAffected = TargetsAffected.allFiltered;
        criteria.friendlyUnits = true;
        criteria.enemyUnits = false;
        criteria.includeHero = false;
        criteria.includeMinions = true;
        criteria.includeSpells = false;
        criteria.maxTargets = 1;

        return criteria;
    }
}
