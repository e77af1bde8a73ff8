/*
 * Resolves mana buffs and turn ends, and runs the bookkeeping after every resolved action:
 * relighting the hand, detecting when the player has nothing left to do, and restarting tutorial
 * scripted actions. It also handles fatigue damage, drives the tutorial intro sequences, and gates
 * player actions against scripted tutorial data. Most public helpers only build a BattleAction and
 * hand it to AddAutoActionToQueue with a priority, so their effects happen later when the queue
 * resolves that action. State is shared through flags such as resolvingActionFlag, playerTurnFlag,
 * allowPlayerActionsFlag, executingTutorialActionsFlag and finishedTutorialTurnStartActions, plus
 * the 1-based turnCounter. Each resolver here must end by calling FinishResolvingAction so that
 * resolvingActionFlag is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


// Very Large class that takes care of most the battle flow/state.

public partial class BattleManager : MonoBehaviour {

    /// <summary>
    /// Applies one queued mana buff to the acting side, the opposing side, or both, and then always
    /// finishes the action. Sides are relative to battleAction.isPlayer. For example, isPlayer
    /// false with friendlyPlayer true changes enemyManager, while isPlayer true with enemyPlayer
    /// true also changes enemyManager. With both flags set, ProcessManaBuff runs once for each
    /// side.
    /// </summary>
    private void ResolveManaBuff(BattleAction battleAction) {
        Debug.Log("ResolveManaBuff, createMana " + battleAction.manaBuff.createMana + ", refill " + battleAction.manaBuff.refillMana +
                  ", friendlyPlayer " + battleAction.manaBuff.friendlyPlayer + ", enemy " + battleAction.manaBuff.enemyPlayer + ", untilEndOfTurn " + battleAction.manaBuff.untilEndOfTurn);

        // friendlyPlayer targets the side that owns the action.
        if (battleAction.manaBuff.friendlyPlayer) {
            ProcessManaBuff(battleAction.isPlayer, battleAction.manaBuff.createMana, battleAction.manaBuff.refillMana, battleAction.manaBuff.untilEndOfTurn, battleAction.manaBuff.manaAmount);
        }
        // enemyPlayer targets the opposite side, hence the negated isPlayer.
        if (battleAction.manaBuff.enemyPlayer) {
            ProcessManaBuff(!battleAction.isPlayer, battleAction.manaBuff.createMana, battleAction.manaBuff.refillMana, battleAction.manaBuff.untilEndOfTurn, battleAction.manaBuff.manaAmount);
        }
        // Called even when neither side flag is set, so the queue never stalls on an empty buff.
        FinishResolvingAction();
    }
    /// <summary>
    /// The sign of manaAmount picks the direction. A positive amount adds or refills that many
    /// mana, and a negative amount removes or spends that many; zero does nothing. When createMana
    /// and refillMana are both false, no loop body has any effect. createMana changes the slots
    /// themselves, while refillMana alone only fills or spends existing ones.
    /// </summary>
    private void ProcessManaBuff(bool isPlayer, bool createMana, bool refillMana, bool untilEndOfTurn, int manaAmount) {
        PlayerManager playMngr = isPlayer ? playerManager : enemyManager;
        // Runs only for positive amounts: manaAmount 3 gives three iterations, and a negative
        // amount gives none.
        for (int i = 0; i < manaAmount; i++) {
            if (createMana) {
                // A created slot is passed refillMana and untilEndOfTurn, so it can arrive already
                // filled and can be temporary.
                playMngr.AddNewMana(refillMana, untilEndOfTurn);
            } else {
                if (refillMana) {
                    playMngr.RefillOneMana();
                }
            }
        }
        // Runs only for negative amounts and counts down. For manaAmount -2, i takes 0 and -1,
        // giving two iterations, and stops at -2. For a positive amount it never runs because 0 >
        // manaAmount is false.
        for (int i = 0; i > manaAmount; i--) {
            if (createMana) {
                // With createMana, a negative amount removes whole slots.
                playMngr.DestroyManaSlot();
            } else {
                if (refillMana) {
                    // Without createMana, a negative refill spends one mana per iteration.
                    playMngr.UseMana(1);
                }
            }
        }
    }

    /// <summary>
    /// Ends the turn of the side in battleAction.isPlayer, notifies every card and manager, hands
    /// the turn to the other side, and starts NextTurn for it. It runs as a coroutine but finishes
    /// in one frame, since it has no yield other than the final yield break.
    /// </summary>
    private IEnumerator ResolveEndTurn(BattleAction battleAction) {
        // Only the local player's own end turn is forwarded to the remote side.
        if (IsNetworkedGame() && battleAction.isPlayer) {
            RemoteSendBattleAction(battleAction, true);
        }

        //Stop Player Actions
        if (!battleAction.isPlayer) {
            // These action flags and the clock are changed only when the enemy's turn ends; for
            // the player's end turn they are left as they are.
            allowPlayerActionsFlag = false;
            allowEnemyActionsFlag = false;
            clockManager.DisplayClockLight(false);
            clockManager.StopClock();
        }


        // Clears the turn-end flag before the broadcasts below run.
        resolvingTurnEndFlag = false;

        // Each side's minions and hero receive the ending side, so cards on both sides can react
        // to either side's turn end. Card notifications go out before the two PlayerManagers are
        // told.
        playerMinionManager.BroadcastTurnEnd(battleAction.isPlayer);
        playerManager.heroCard.OnTurnEnd(battleAction.isPlayer);
        enemyMinionManager.BroadcastTurnEnd(battleAction.isPlayer);
        enemyManager.heroCard.OnTurnEnd(battleAction.isPlayer);

        playerManager.OnTurnEnd(battleAction.isPlayer);
        enemyManager.OnTurnEnd(battleAction.isPlayer);
        StopTracking();

        // Hands the turn to the other side. This must happen before FinishResolvingAction below,
        // because that method branches on playerTurnFlag.
        playerTurnFlag = !battleAction.isPlayer;
        playerHand.UpdateCardEffects(true);
        enemyHand.UpdateCardEffects(true);

        // The playable-hand highlight is turned off only when the player's own turn ends.
        if (battleAction.isPlayer) {
            playerHand.StopLightPlayableHand();
        }
        if (matchType == MatchType.Tutorial) {
            tutorialPointer.StopAnim();
        }
        // Runs with playerTurnFlag already flipped, so the new turn owner's hand, minions and hero
        // get activated.
        FinishResolvingAction();

        Debug.Log("Finish processing ResolveEndTurn");

        // Starts NextTurn for the side that did not end its turn.
        StartCoroutine(NextTurn(!battleAction.isPlayer));
        yield break;
    }

    /// <summary>
    /// Runs after each resolved action. It clears the resolving flag, refreshes card state once the
    /// queue is empty, reactivates whichever side owns the turn, and for the player may signal that
    /// no actions remain or restart tutorial scripted actions.
    /// </summary>
    private void FinishResolvingAction() {
        resolvingActionFlag = false;

        // Per-card updates run only once the queue has drained, not between queued steps.
        if (ActionsLeftInQueue() == 0) {
            List<CardScript> allCards = GetAllCardsInPlay();
            for (int i = 0; i < allCards.Count; i++) {
                allCards[i].UpdateWhileInPlay(false);
            }
        }

        //Indicate that the player can play a card
        if (playerTurnFlag) {
            // On the player's turn the hand highlight, minions and hero are reactivated after
            // every action, so a card that became playable mid-turn gets lit.
            playerHand.LightPlayableHand();
            playerMinionManager.ActivateMinions(true);
            playerManager.ActivateHero(true);

            //Indicate that the turn is over
            if (ActionsLeftInQueue() == 0 && allowPlayerActionsFlag) {

                // GetAvailableActions(true) is built only when the queue is empty and the player
                // may act.
                List<AvailableAction> currentAvailableActions = GetAvailableActions(true);

                // In a tutorial, a scripted step that does not allow endTurn keeps the clock from
                // being told that nothing is left.
                bool scriptedTutorialPreventEndTurn = matchType == MatchType.Tutorial && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.endTurn, null, null);
                Debug.Log("scriptedTutorialPreventEndTurn = " + scriptedTutorialPreventEndTurn);

                // A count of zero or one, together with no tutorial block, triggers NoActionsLeft.
                // Two or more available actions leave the clock alone.
                if (allowPlayerActionsFlag && currentAvailableActions.Count <= 1 && !scriptedTutorialPreventEndTurn) {
                    Debug.Log("FinishResolvingAction, with no actions left for player");
                    clockManager.NoActionsLeft();
                }
            }
            // Unpaused after every action on the player's turn, whether or not NoActionsLeft
            // fired.
            clockManager.UnpauseClock();

            //Indicate that player can't play
        } else {
            // On the enemy's turn only the enemy side is activated; the player's hand and clock
            // are not touched.
            enemyMinionManager.ActivateMinions(false);
            enemyManager.ActivateHero(false);
        }

        //Check Tutorial Scripted Action

        if (matchType == MatchType.Tutorial && IsPlayerTurn()) {
            // Restarts scripted player actions only after the turn-start scripted actions have
            // finished and the queue is empty. ExecutePlayerTurnScriptedActions also refuses to
            // run twice at once through executingTutorialActionsFlag.
            if (ActionsLeftInQueue() == 0 && finishedTutorialTurnStartActions) {
                Debug.LogWarning("Calling ExecutePlayerTurnScriptedActions from FinishResolvingAction");
                StartCoroutine(ExecutePlayerTurnScriptedActions());
            } else {
                Debug.Log("FinishResolvingAction. Don't ExecutePlayerTurnScriptedActions because ActionsLeftInQueue = " + ActionsLeftInQueue() + ", finishedTutorialTurnStartActions = " + finishedTutorialTurnStartActions);
            }
        }
    }


    /// <summary>
    /// Handles a draw from an empty deck. The side's fatigue counter rises by one and the hero
    /// takes damage equal to the new count, so successive empty draws deal 1, then 2, then 3
    /// damage. The draw animation is awaited, but the damage is only queued at instantPriority, so
    /// it lands when the queue resolves it.
    /// </summary>
    IEnumerator ResolveFatigue(bool playerDrawing) {
        int damageDealt;
        if (playerDrawing) {
            // The counter is incremented before use, so the first fatigue draw deals 1 and not 0.
            playerFatigue++;
            damageDealt = playerFatigue;
        } else {
            enemyFatigue++;
            damageDealt = enemyFatigue;
        }

        // The animation starts at that side's deck and ends at that side's fatigue position from
        // globalVars.
        Vector2 deckPos = playerDrawing ? playerDeck.transform.position : enemyDeck.transform.position;
        Vector2 drawPos = playerDrawing ? globalVars.playerFatiguePos : globalVars.enemyFatiguePos;

        fatigueCard.gameObject.SetActive(true);
        // Waits for the fatigue card animation before queuing the damage.
        yield return StartCoroutine(fatigueCard.DrawFatigue(deckPos, drawPos, damageDealt));

        DamageInfo damageInfo = new DamageInfo(GetHero(playerDrawing), damageDealt, DamageType.Undersupplied);
        List<CardScript> fatigueTarget = new List<CardScript>();
        // The hero is the only target, passed as a one-element list because damage goes through
        // the multi-damage action.
        fatigueTarget.Add(GetHero(playerDrawing));

        fatigueCard.gameObject.SetActive(false);
        DealMultiDamage(damageInfo, fatigueTarget, globalVars.instantPriority);
        yield break;
    }

    /// <summary>
    /// Prepares the tutorial intro. The screen goes to shade, both hero cards are hidden and
    /// dissolved, and the prebattle displays are hidden. The sequence that follows depends on the
    /// stage: stage index 0 runs the tips sequence and every other stage runs the shorter one. Both
    /// sequences end by starting FlipCoinPhase.
    /// </summary>
    void TutorialSetup() {
        Debug.Log("Setting up heroes for tutorial");
        shade.gameObject.SetActive(true);
        shade.SwitchBlack();
        shade.SwitchShade(false, true);
        playerManager.heroCard.gameObject.SetActive(false);
        enemyManager.heroCard.gameObject.SetActive(false);

        // The same parameter array is shared by both dissolve coroutines.
        object[] parms = new object[] { 0.1f, true };
        StartCoroutine(playerManager.heroCard.DissolveWholeCard(parms));
        StartCoroutine(enemyManager.heroCard.DissolveWholeCard(parms));
        playerPrebattle.gameObject.SetActive(false);
        enemyPrebattle.gameObject.SetActive(false);

        //Chat / Forfeit
        chatButton.gameObject.SetActive(!playerData.currentTutorialStage.hideChat);

        if(playerData.tutorialStageIndex == 0) {
            StartCoroutine(TutorialFirstTipsSequence());
        } else {
            StartCoroutine(TutorialNormalSequence());
        }
    }
    /// <summary>
    /// True only in a tutorial turn that has scripted data, when the stage shows stat definitions
    /// and no tip is already waiting for a click.
    /// </summary>
    public bool ShowTutorialCardDescTip(){
        return IsTutorialStageAvailable() && playerData.currentTutorialStage.showStatsDefinition && !tutorialTip.waitingForClickFlag;
    }

    /// <summary>
    /// First-stage intro. The steps are chained: each yield on StartCoroutine waits for that
    /// animation or tip to finish before the next one starts. The enemy hero lands first, its icons
    /// are animated around the health and attack tips, then the defeat tip is shown and the player
    /// hero lands.
    /// </summary>
    IEnumerator TutorialFirstTipsSequence(){
        Debug.Log("Starting TutorialFirstTipsSequence");

        yield return new WaitForSeconds(0.3f);
        playerManager.heroCard.gameObject.SetActive(true);
        enemyManager.heroCard.gameObject.SetActive(true);

        // The enemy hero lands before any tip is shown, so the tips can point at its icons.
        yield return StartCoroutine(enemyManager.heroCard.HeroLandIntoField(false));

        yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(enemyManager.heroCard.TutorialIconAnim(true));

        yield return new WaitForSeconds(0.1f);

        //First Tip
        yield return StartCoroutine(smallTutorialTip.ShowTip(tutorialTipLibrary.healthIconTip));

        yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(enemyManager.heroCard.TutorialIconAnim(false));

        yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(smallTutorialTip.ShowTip(tutorialTipLibrary.attackIconTip));

        yield return new WaitForSeconds(0.3f);

        //Second tip, with smirkil
        yield return StartCoroutine(smirkilTip.ShowTip(tutorialTipLibrary.defeatEnemyTip));

        yield return new WaitForSeconds(0.1f);

        //Land in player hero
        yield return StartCoroutine(playerManager.heroCard.HeroLandIntoField(true));

        yield return new WaitForSeconds(0.1f);

        DisplayChatMessage(-2,false,true);
        yield return new WaitForSeconds(1f);
        // Both HUDs tween to x = 0 over introStageStepTime, and the coroutine waits exactly that
        // long before the coin flip.
        rightHUD.transform.DOMoveX(0,globalVars.introStageStepTime).SetEase(Ease.OutCirc);
        leftHUD.transform.DOMoveX(0,globalVars.introStageStepTime).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(globalVars.introStageStepTime);
        StartCoroutine(FlipCoinPhase());
    }

    /// <summary>
    /// Intro for later tutorial stages. Both heroes land without tips, the HUDs slide in, and
    /// warlord abilities are deactivated before the coin flip. The ability icons are shown only
    /// when the stage asks for them.
    /// </summary>
    IEnumerator TutorialNormalSequence() {
        Debug.Log("Starting TutorialNormalSequence");
        yield return new WaitForSeconds(0.3f);
        playerManager.heroCard.gameObject.SetActive(true);
        enemyManager.heroCard.gameObject.SetActive(true);

        yield return StartCoroutine(enemyManager.heroCard.HeroLandIntoField(true));

        yield return new WaitForSeconds(0.2f);

        //Land in player hero
        yield return StartCoroutine(playerManager.heroCard.HeroLandIntoField(true));

        yield return new WaitForSeconds(0.2f);

        DisplayChatMessage(-2,false,true);
        yield return new WaitForSeconds(1.5f);
        rightHUD.transform.DOMoveX(0,globalVars.introStageStepTime).SetEase(Ease.OutCirc);
        leftHUD.transform.DOMoveX(0,globalVars.introStageStepTime).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(globalVars.introStageStepTime);

        // Warlord abilities start deactivated here, before the icons may be displayed below.
        ActivateWarlordAbilities(false);
        if (playerData.currentTutorialStage.showWarlordAbility){
            GetHero(true).DisplayWarlordAbilityIcon();
            GetHero(false).DisplayWarlordAbilityIcon();
        }

        StartCoroutine(FlipCoinPhase());
    }

    /// <summary>
    /// Decides whether a player action is allowed by the current scripted tutorial step.
    /// turnCounter is 1-based, so turn 3 reads turnScriptedData[2], and the step is chosen by the
    /// scripted manager's action counter. Checks run in order. Turn 0 or earlier is refused. A
    /// missing stage, missing turn data, an unscripted turn, or a counter past the last scripted
    /// action allows anything. A step that is not a player action refuses everything. Otherwise the
    /// action is allowed only if one of the step's ScriptedActionData entries matches.
    /// </summary>
    bool CheckIfPlayerActionPermittedInTutorial(BattleActionType actionType, CardScript actingUnit = null, CardScript targetUnit = null) {
        Debug.Log("CheckIfPlayerActionPermittedInTutorial " + actionType + "; turnCounter " + turnCounter + ", actionCounter " + aiScriptedmanager.GetActionCounter());
        if (turnCounter <= 0) {
            return false;
        }
        if (playerData.currentTutorialStage == null) {
            return true;
        }
        // The range check comes before indexing, so turns beyond the scripted list are free play.
        if (playerData.currentTutorialStage.turnScriptedData == null || (turnCounter - 1) >= playerData.currentTutorialStage.turnScriptedData.Count) {
            return true;
        }
        if (playerData.currentTutorialStage.turnScriptedData[turnCounter - 1] == null || !playerData.currentTutorialStage.turnScriptedData[turnCounter - 1].scriptedTurn) {
            return true;
        }
        // Example: with 2 scripted actions and a counter of 2, the script is exhausted and every
        // action is allowed.
        if (aiScriptedmanager.GetActionCounter() >= playerData.currentTutorialStage.turnScriptedData[turnCounter - 1].scriptedActions.Count) {
            return true;
        }
        // The current step belongs to the scripted opponent or system, so the player must wait.
        if (!playerData.currentTutorialStage.turnScriptedData[turnCounter - 1].scriptedActions[aiScriptedmanager.GetActionCounter()].playerAction) {
            return false;
        }

        List<ScriptedActionData> actionPermittedData = playerData.currentTutorialStage.turnScriptedData[turnCounter - 1].scriptedActions[aiScriptedmanager.GetActionCounter()].scriptedActionData;
        // The first match allows the action; with no entries or no match the action is refused.
        for (int i = 0; i < actionPermittedData.Count; i++) {
            if (actionPermittedData[i].CheckIfMatchesActionData(actionType, actingUnit, targetUnit)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the scripted player-turn actions in a loop until the script has none left. Before each
    /// step it waits for the action queue to empty, then waits the scripted pre-delay, plays the
    /// step, waits the post-delay, and holds while a tutorial tip is open. Both exits set
    /// finishedTutorialTurnStartActions, clear executingTutorialActionsFlag and relight the hand.
    /// </summary>
    IEnumerator ExecutePlayerTurnScriptedActions() {
        if (matchType != MatchType.Tutorial || !IsPlayerTurn()) {
            Debug.LogWarning("Failed to ExecutePlayerTurnScriptedActions. IsPlayerTurn = " + IsPlayerTurn());
            yield break;
        }
        // Blocks a second concurrent run; FinishResolvingAction can try to start this coroutine
        // after every resolved action.
        if (executingTutorialActionsFlag) {
            Debug.LogWarning("Failed to ExecutePlayerTurnScriptedActions. executingTutorialActionsFlag = " + executingTutorialActionsFlag);
            yield break;
        }

        bool availableActions = true;
        executingTutorialActionsFlag = true;
        while (availableActions) {
            yield return StartCoroutine(WaitForEmptyActionQueue());

            // IsTutorialStageAvailable is checked first, so turnScriptedData[turnCounter - 1] is
            // in range when the && reaches it.
            if (IsTutorialStageAvailable() && playerData.currentTutorialStage.turnScriptedData[turnCounter - 1].scriptedTurn) {
                yield return new WaitForSeconds(aiScriptedmanager.GetDelay(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter, true));

                // PlayScriptedTurn returns false when no further scripted action exists for this
                // turn, which ends the loop.
                availableActions = aiScriptedmanager.PlayScriptedTurn(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter);
                Debug.Log("Found player scripted action " + availableActions);

                if (!availableActions) { //No more scripted turns
                    finishedTutorialTurnStartActions = true;
                    executingTutorialActionsFlag = false;  
                    playerHand.LightPlayableHand();
                    yield break;
                }

                yield return new WaitForSeconds(aiScriptedmanager.GetDelay(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter, false));
                // Polls every 0.1 s until FinishWaitingForTutorialTip clears the flag.
                while (waitingForTutorialTipFlag) {
                    yield return new WaitForSeconds(0.1f);
                }
            } else {
                finishedTutorialTurnStartActions = true;
                executingTutorialActionsFlag = false;
                playerHand.LightPlayableHand();
                yield break;
            }
            // Waits for the actions queued by this step to resolve before the next iteration.
            yield return StartCoroutine(WaitForEmptyActionQueue());
        }
    }

    /// <summary>
    /// Releases the wait loop in ExecutePlayerTurnScriptedActions.
    /// </summary>
    public void FinishWaitingForTutorialTip() {
        waitingForTutorialTipFlag = false;
    }

    /// <summary>
    /// Like the three checks below it, this returns false only in a tutorial whose current stage
    /// sets the matching hide option. Every other case returns true, including a tutorial with no
    /// current stage.
    /// </summary>
    public bool CanDisplayDeckSize() {
        if (matchType == MatchType.Tutorial && playerData.currentTutorialStage != null && playerData.currentTutorialStage.hideCardsLeftInDeck) {
            return false;
        }
        return true;
    }
    public bool CanDisplayCemeteryInTutorial() {
        if (matchType == MatchType.Tutorial && playerData.currentTutorialStage != null && playerData.currentTutorialStage.hideCemetery) {
            return false;
        }
        return true;
    }
    public bool CanDisplayLargeCardInTutorial() {
        if (matchType == MatchType.Tutorial && playerData.currentTutorialStage != null && playerData.currentTutorialStage.hideLargeCardDisplay) {
            return false;
        }
        return true;
    }
    public bool CanDisplayChatInTutorial() {
        if (matchType == MatchType.Tutorial && playerData.currentTutorialStage != null && playerData.currentTutorialStage.hideChat) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only in a tutorial with a current stage and a 1-based turnCounter inside
    /// turnScriptedData. For example, with 4 scripted turns, turns 1 to 4 qualify and turn 5 does
    /// not.
    /// </summary>
    bool IsTutorialStageAvailable() {
        return matchType == MatchType.Tutorial && playerData.currentTutorialStage != null && turnCounter > 0 && (turnCounter - 1) < playerData.currentTutorialStage.turnScriptedData.Count;
    }

    //Add Actions to Queue
    //Action 1 - heal one friendly character
    public void HealOneCharacter(CardScript actingCard, CardScript targetCard, int healingValue, int priority, HealType healType = HealType.None) {
        // The heal amount is stored both as actionValue and inside HealInfo, together with the
        // source card and heal type.
        BattleAction newHealAction = new BattleAction();
        newHealAction.actionType = BattleActionType.heal;

        HealInfo healInfo = new HealInfo(actingCard, healingValue, healType);
        newHealAction.targetCard = targetCard;
        newHealAction.actionValue = healingValue;
        newHealAction.healInfo = healInfo;
        AddAutoActionToQueue(newHealAction, priority);
    }

    //Action 3 - add effect
    public void AddEffect(CardScript targetCard, CardEffect newEffect, int priority) {
        // Each of these builders fills only the BattleAction fields that its action type reads,
        // then queues the action by priority; nothing takes effect until the queue resolves it.
        BattleAction addEffectAction = new BattleAction();
        addEffectAction.actionType = BattleActionType.addEffect;
        addEffectAction.cardEffect = newEffect;
        addEffectAction.targetCard = targetCard;
        AddAutoActionToQueue(addEffectAction, priority);
    }

    //Action 4 - add hand effect (used at the time)
    public void AddHandEffect(bool isPlayer, HandEffect newEffect, int priority) {
        BattleAction addHandEffectAction = new BattleAction();
        addHandEffectAction.actionType = BattleActionType.addHandEffect;
        addHandEffectAction.handEffect = newEffect;
        // isPlayer selects which hand receives the effect.
        addHandEffectAction.isPlayer = isPlayer;
        AddAutoActionToQueue(addHandEffectAction, priority);
    }

    //Action 6 - Recall To Hand, with different cost
    public void AddRecallToHand(CardScript recalledCard, bool targetPlayer, int priority) {
        BattleAction recallAction = new BattleAction();
        recallAction.actionType = BattleActionType.recallToHand;
        recallAction.targetCard = recalledCard;
        // targetPlayer is stored as isPlayer, the side whose hand the card returns to.
        recallAction.isPlayer = targetPlayer;
        AddAutoActionToQueue(recallAction, priority);
    }

    //Action 7 - Discard from hand
    public void AddDiscardFromHand(CardScript discardedCard, int priority) {
        BattleAction discardAction = new BattleAction();
        discardAction.actionType = BattleActionType.discardFromHand;
        discardAction.targetCard = discardedCard;
        AddAutoActionToQueue(discardAction, priority);
    }

    //Action 8 - Steal from hand
    public void AddStealFromHand(CardScript stolenCard, CardScript actingCard, int priority) {
        BattleAction stealAction = new BattleAction();
        stealAction.actionType = BattleActionType.stealFromHand;
        // actingCard records which card performs the steal; targetCard is the stolen card.
        stealAction.actingCard = actingCard;
        stealAction.targetCard = stolenCard;
        AddAutoActionToQueue(stealAction, priority);
    }

    //Action 9 - Steal Minions
    public void AddStealMinion(CardScript stolenCard, int priority) {
        BattleAction stealAction = new BattleAction();
        stealAction.actionType = BattleActionType.stealMinion;
        stealAction.targetCard = stolenCard;
        AddAutoActionToQueue(stealAction, priority);
    }

    //Action 10 - Exchange Minions
    public void AddExchangeMinions(CardScript actingCard, CardScript minion1, CardScript minion2, int priority){
        BattleAction exchangeAction = new BattleAction();
        exchangeAction.actionType = BattleActionType.exchangeMinion;
        exchangeAction.actingCard = actingCard;
        // The two minions are stored in multiTargetCard in argument order.
        exchangeAction.multiTargetCard = new List<CardScript>();
        exchangeAction.multiTargetCard.Add(minion1);
        exchangeAction.multiTargetCard.Add(minion2);
        AddAutoActionToQueue(exchangeAction,priority);
    }
    //Action 11 - summon unit
    public void AddSummonUnit(RawCardScript summonedCard, bool isPlayer, int priority) {
        // Summons at Vector2.zero when the caller gives no position.
        AddSummonUnit(summonedCard, Vector2.zero, isPlayer, priority);
    }
    public void AddSummonUnit(RawCardScript summonedCard, Vector2 summonPos, bool isPlayer, int priority) {
        BattleAction summonAction = new BattleAction();
        summonAction.actionType = BattleActionType.summonUnit;
        summonAction.newCardData = summonedCard;
        summonAction.targetPosition = summonPos;
        summonAction.isPlayer = isPlayer;
        AddAutoActionToQueue(summonAction, priority);
    }

    //Action 12 - creat new card to hand
    public void AddNewCardToHand(RawCardScript createdCard, bool isPlayer, Vector2 createAtPos, Vector2 moveToPos, int priority) {
        BattleAction createAction = new BattleAction();
        createAction.actionType = BattleActionType.createHandCard;
        createAction.newCardData = createdCard;
        // The new card is placed at startPosition and moves to targetPosition.
        createAction.startPosition = createAtPos;
        createAction.targetPosition = moveToPos;
        createAction.isPlayer = isPlayer;
        AddAutoActionToQueue(createAction, priority);
    }

    //Action 13 - Copy Card in cemetery
    public void CopyUnitInCemetery(CardScript targetCard, int priority) {
        BattleAction copyAction = new BattleAction();
        copyAction.actionType = BattleActionType.copyUnitInCemetery;
        copyAction.targetCard = targetCard;
        AddAutoActionToQueue(copyAction, priority);
    }

    //Action 14 - transform target
    public void AddTransformCard(CardScript targetCard, RawCardScript transformedIntoCard, int priority) {
        BattleAction transformAction = new BattleAction();
        transformAction.actionType = BattleActionType.transformUnit;
        transformAction.targetCard = targetCard;
        transformAction.newCardData = transformedIntoCard;
        AddAutoActionToQueue(transformAction, priority);
    }

    //Action 16 - replace hero power
    public void ReplaceHeroPower(RawCardScript newPower, bool isPlayer, int priority) {
        BattleAction replaceHeroPowerAction = new BattleAction();
        replaceHeroPowerAction.actionType = BattleActionType.replaceHeroPower;
        replaceHeroPowerAction.newCardData = newPower;
        replaceHeroPowerAction.isPlayer = isPlayer;
        AddAutoActionToQueue(replaceHeroPowerAction, priority);
    }

    //DEBUG - Action 17 - add user card, mana
    public void DebugAddPlayerCard(RawCardScript createdCard) {
        // Debug helpers queue at priority 1 with zero positions.
        AddNewCardToHand(createdCard, true, Vector2.zero, Vector2.zero, 1);
    }

    public void DebugAddEnemyCard(RawCardScript createdCard) {
        AddNewCardToHand(createdCard, false, Vector2.zero, Vector2.zero, 1);
    }

    public void DebugAddPlayerMana(RawCardScript createdCard) {
        // createMana and refillMana are both set, so the resolved buff adds filled slots (see
        // ProcessManaBuff).
        ManaBuff buff = new ManaBuff();
        buff.createMana = true;
        buff.friendlyPlayer = true;
        buff.enemyPlayer = false;
        buff.refillMana = true;

        AddManaBuff(true, buff, 2);
    }
    public void DebugAddEnemyMana(RawCardScript createdCard) {
        ManaBuff buff = new ManaBuff();
        buff.createMana = true;
        buff.friendlyPlayer = false;
        buff.enemyPlayer = true;
        buff.refillMana = true;

        // isPlayer is true with only enemyPlayer set, so ResolveManaBuff applies the buff to
        // !true, which is the enemy side.
        AddManaBuff(true, buff, 2);
    }

    //Action 18 - disenchantUnit
    public void DisenchantUnit(CardScript disenchantedCard, int priority) {
        BattleAction disenchantAction = new BattleAction();
        disenchantAction.actionType = BattleActionType.disenchantUnit;
        disenchantAction.targetCard = disenchantedCard;
        AddAutoActionToQueue(disenchantAction, priority);
    }

    //Action 19 - adjust mana
    public void AddManaBuff(bool isPlayer, ManaBuff manaBuff, int priority) {
        BattleAction manaBuffAction = new BattleAction();
        manaBuffAction.actionType = BattleActionType.manaBuff;
        // isPlayer is the reference side for the buff's friendlyPlayer and enemyPlayer flags.
        manaBuffAction.isPlayer = isPlayer;
        manaBuffAction.manaBuff = manaBuff;

        AddAutoActionToQueue(manaBuffAction, priority);
    }

    //Action 20 - Ensnare
    public void AddEnsnare(CardScript targetCard, int priority) {
        BattleAction ensnareAction = new BattleAction();
        ensnareAction.actionType = BattleActionType.ensnare;
        ensnareAction.targetCard = targetCard;
        AddAutoActionToQueue(ensnareAction, priority);
    }

    //Action 21 - draw card
    public void AddDrawCard(bool isPlayer, int priority) {
        BattleAction drawAction = new BattleAction();
        drawAction.actionType = BattleActionType.drawCard;
        drawAction.isPlayer = isPlayer;
        AddAutoActionToQueue(drawAction, priority);
    }

    /// <summary>
    /// startPos and endPos are transforms stored as the animation's start and end parents.
    /// waitForAnim is stored on the action with the animation.
    /// </summary>
    public void AddCardAnim(AnimInfo animInfo, Transform startPos, Transform endPos, bool waitForAnim, int priority) {
        BattleAction animAction = new BattleAction();
        animAction.actionType = BattleActionType.playAnim;
        animAction.animInfo = animInfo;
        animAction.startParent = startPos;
        animAction.endParent = endPos;
        animAction.waitForAnim = waitForAnim;
        AddAutoActionToQueue(animAction, priority);
    }

    /// <summary>
    /// Queues the default non-targeted spell cast for a hero. The hero's own spell animation prefab
    /// is used, with the default spell-cast sound. The player uses WARLORD_POS for both the start
    /// and end options and the enemy uses WARLORD_TARGET. The effect holds 1.5 s at its start
    /// position, and the action is marked to wait for the animation.
    /// </summary>
    public void PlayCastSpellAnim(bool isPlayer, int priority) {
        CardScript animCard = GetHero(isPlayer);
        AnimInfo animInfo = new AnimInfo();
        animInfo.animPrefab = animCard.rawCardData.nonTargetedSpellAnim;
        animInfo.timeAtStartPos = 1.5f;
        animInfo.dontKillAfterPause = true;
        animInfo.startPosOption = isPlayer ? PositionOption.WARLORD_POS : PositionOption.WARLORD_TARGET;
        animInfo.endPosOption = isPlayer ? PositionOption.WARLORD_POS : PositionOption.WARLORD_TARGET;
        animInfo.soundAsset = SoundSupport.GetBattleSoundAsset(soundCollection, BattleSounds.DefaultSpellCast);

        BattleAction animAction = new BattleAction();
        animAction.actionType = BattleActionType.playAnim;
        animAction.animInfo = animInfo;
        // Both parents are the hero's card image, so the effect starts and ends on the hero.
        animAction.startParent = GetHero(isPlayer).cardImage.transform;
        animAction.endParent = GetHero(isPlayer).cardImage.transform;
        animAction.waitForAnim = true;
        AddAutoActionToQueue(animAction,priority);
    }

    public void PlayIconAnim(CardScript card, bool waitForAnim, int priority){
        BattleAction newAction = new BattleAction();
        newAction.actionType = BattleActionType.abilityIconAnim;
        newAction.actingCard = card;
        newAction.waitForAnim = waitForAnim;
        AddAutoActionToQueue(newAction, priority);
    }

    public void PlayActiveAbilityAnim(CardScript card, bool waitForAnim, int priority){
        BattleAction newAction = new BattleAction();
        newAction.actionType = BattleActionType.playActiveAbilityAnim;
        newAction.actingCard = card;
        newAction.waitForAnim = waitForAnim;
        AddAutoActionToQueue(newAction, priority);
    }

    public void DealMultiDamage(DamageInfo damageInfo, List<CardScript> targetList, int priority) {
        Debug.Log("£££££ Called DealMultiDamage with " + targetList.Count + " targets, " + damageInfo.damageValue + " damage");
        BattleAction newDamageAction = new BattleAction();
        newDamageAction.actionType = BattleActionType.doMultiDamage;
        // The caller's list is stored directly as multiTargetCard.
        newDamageAction.multiTargetCard = targetList;
        newDamageAction.damageInfo = damageInfo;
        AddAutoActionToQueue(newDamageAction, priority);
    }

    /// <summary>
    /// Only a card still in play is destroyed; otherwise a warning is logged and nothing is queued.
    /// The card is marked destroyed at once, but two actions are queued: its backlash at
    /// globalVars.backLashPriority and its death at the caller's priority. The backlash is queued
    /// first.
    /// </summary>
    public void DestroyUnit(CardScript targetCard, int priority) {
        Debug.Log("DestroyUnit called for " + targetCard.cardName);
        if (!targetCard.IsInPlay()) {
            Debug.LogWarning("Can't DestroyUnit " + targetCard.cardName + " because state is " + targetCard.cardName);
            return;
        }
        targetCard.SetAsUnitDestroyed();

        BattleAction newMinionBackLash = new BattleAction();
        newMinionBackLash.actionType = BattleActionType.backLash;
        newMinionBackLash.actingCard = targetCard;
        AddAutoActionToQueue(newMinionBackLash, globalVars.backLashPriority);
        BattleAction newMinionDeath = new BattleAction();
        newMinionDeath.actionType = BattleActionType.minionDeath;
        newMinionDeath.actingCard = targetCard;
        AddAutoActionToQueue(newMinionDeath, priority);
    }

    public void PlaySound(BattleSounds battleSound) {
        // Does nothing when sound effects are off or no sound collection is set.
        if (!GameStaticData.soundFxOn || soundCollection == null) {
            return;
        }
        SoundAsset pickedSound = SoundSupport.GetBattleSoundAsset(soundCollection, battleSound);
        if (pickedSound != null) {
            // Sounds are collected in soundsToPlay rather than played here.
            soundsToPlay.Add(pickedSound);
        } else {
            Debug.Log("Can't find sound file for battleSound " + battleSound);
        }

    }

    /// <summary>
    /// Must be run through StartCoroutine; the sound is queued after the delay in seconds.
    /// </summary>
    public IEnumerator PlaySoundDelayed(BattleSounds battleSound, float delay) {
        yield return new WaitForSeconds(delay);
        PlaySound(battleSound);
    }

    public void PlaySoundAsset(SoundAsset soundAsset) {
        // Ignores a missing asset or an asset without a clip.
        if (soundAsset == null || soundAsset.clip == null) {
            return;
        }
        soundsToPlay.Add(soundAsset);

    }

    public void PlayChatSound(bool isPlayer, int chatMsgIndex) {
        // Prefers the hero's own chat sound for this message index and falls back to the generic
        // chat sound. If both are missing, PlaySoundAsset ignores the null.
        SoundAsset soundAsset = GetHero(isPlayer).rawCardData.GetChatSound(chatMsgIndex);
        if (soundAsset == null || soundAsset.clip == null) {
            soundAsset = SoundSupport.GetBattleSoundAsset(soundCollection, BattleSounds.ChatMessage);
        }
        PlaySoundAsset(soundAsset);
    }

    /// <summary>
    /// Collects the chosen sides' minions and heroes, then sorts by orderInPlay ascending. OrderBy
    /// is stable, so ties keep the collection order: enemy minions, enemy hero, player minions,
    /// player hero.
    /// </summary>
    public List<CardScript> GetUnitsInPlayList(bool inclEnemyMinions, bool inclEnemyHero, bool inclPlayerMinions, bool inclPlayerHero) {
        List<CardScript> unitList = new List<CardScript>();
        if (inclEnemyMinions) {
            List<CardScript> enemyList = enemyMinionManager.GetMinionList();
            for (int i = 0; i < enemyList.Count; i++) {
                unitList.Add(enemyList[i]);
            }
        }
        if (inclEnemyHero) {
            unitList.Add(GetHero(false));
        }
        if (inclPlayerMinions) {
            List<CardScript> playerList = playerMinionManager.GetMinionList();
            for (int i = 0; i < playerList.Count; i++) {
                unitList.Add(playerList[i]);
            }
        }
        if (inclPlayerHero) {
            unitList.Add(GetHero(true));
        }
        unitList = unitList.OrderBy(card => card.orderInPlay).ToList();
        return unitList;
    }

    /// <summary>
    /// Filters units by kind (heroes, minions, buildings) and by side. Minion managers are queried
    /// only when minions or buildings are wanted. A hero is added for each included side when
    /// inclHero is set. The result is sorted by orderInPlay.
    /// </summary>
    public List<CardScript> GetUnitsInPlayList(bool inclHero, bool inclMinions, bool inclBuildings, bool inclPlayer, bool inclEnemy) {
        List<CardScript> unitList = new List<CardScript>();
        if (inclEnemy && (inclMinions || inclBuildings)) {
            List<CardScript> enemyList = enemyMinionManager.GetUnitList(inclMinions, inclBuildings);
            for (int i = 0; i < enemyList.Count; i++) {
                unitList.Add(enemyList[i]);
            }
        }
        if (inclPlayer && (inclMinions || inclBuildings)) {
            List<CardScript> playerList = playerMinionManager.GetUnitList(inclMinions, inclBuildings);
            for (int i = 0; i < playerList.Count; i++) {
                unitList.Add(playerList[i]);
            }
        }
        if (inclHero && inclPlayer) {
            unitList.Add(GetHero(true));
        }
        if (inclHero && inclEnemy) {
            unitList.Add(GetHero(false));
        }
        unitList = unitList.OrderBy(card => card.orderInPlay).ToList();
        return unitList;
    }

    public List<CardScript> GetAllCardsInPlay() {
        // Five arguments select the kind-and-side overload, so all heroes, minions and buildings
        // on both sides are returned.
        return GetUnitsInPlayList(true, true, true, true, true);
    }
    public List<CardScript> GetAllCardsInPlayAndInHand() {
        List<CardScript> unitList = GetUnitsInPlayList(true, true, true, true, true);
        // Hand cards are appended after the sorted in-play units and are not merged into the
        // orderInPlay sort.
        unitList.AddRange(GetCardsInHandList(true, true, true, true, true));
        return unitList;
    }

}
