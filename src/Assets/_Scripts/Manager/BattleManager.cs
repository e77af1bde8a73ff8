/*
 * Runs the battle screen's input and turn plumbing for a card game. Each frame, Update hit-tests
 * the pointer, plays at most one queued sound and steps a state machine keyed on UIstate. That
 * machine covers dragging hand cards, aiming attacks, spells and active abilities, hold-to-show
 * overlays and post-battle navigation. When a drag is released, it becomes a BattleAction queued
 * at player priority, and NextActionInQueue starts one queued action whenever none is resolving.
 * The Can/Ready checks gate those actions, while cardTracked, cardSelected, pointerCursorStart and
 * resolvingActionFlag carry state between frames and methods. The file also handles the large card
 * preview, table-based random numbers and creating and shuffling decks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

public partial class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Shows or hides the single large preview (cardToDisplay) and its abilities panel for one
    /// card, where displayY true means show. During a tutorial, hiding the card the script is
    /// waiting for is what advances the scripted turn.
    /// </summary>
    public void DisplayCard(CardScript card, bool displayY)
    {
        if (!IsDuringBattle(false)) return;

        if (!CanDisplayLargeCardInTutorial())
        {
            return;
        }

        // If the preview is already in the requested state for this same card, nothing changes, so
        // repeated calls neither redo the layout nor re-fire the tutorial hooks below.
        if (displayY == cardToDisplay.gameObject.activeSelf && cardToDisplay.IsCardDisplayed(card))
        {
            return;
        }

        if (!displayY && !cardToDisplay.gameObject.activeSelf && cardToDisplay.IsCardDisplayed(card))
        {
            return;
        }

        cardToDisplay.gameObject.SetActive(displayY);
        // The abilities panel appears only for cards that are not disenchanted, so a disenchanted
        // card shows its face with no abilities panel.
        cardToDisplayAbilities.gameObject.SetActive(displayY && !card.disenchanted);

        if (displayY)
        {
            // Heroes get their side's current warlord active ability passed in, so the preview
            // reflects it; every other card type passes 0.
            if (card.cardType == CardTypeOptions.hero)
            {
                cardToDisplay.SetRawCardData(card.rawCardData, cardSprites, GetWarlordActiveAbility(card.isPlayer));
            }
            else
            {
                cardToDisplay.SetRawCardData(card.rawCardData, cardSprites, 0);
            }

            cardToDisplay.cardDisplayed = card;

            // The preview must be positioned before the abilities offset is computed and the panel
            // is placed, because both read its new transform position.
            cardToDisplay.PositionDisplayCard(DeviceVariables().displayCardMinX, DeviceVariables().displayCardXOffset);

            // Puts the abilities panel on the side of the preview away from the source card. For
            // example, with the preview at x 2 and the card at x -1, the positive offset is used
            // and the panel moves further right; with the preview left of the card, the offset is
            // negated.
            var abilitiesAdjustX = cardToDisplay.transform.position.x >= card.transform.position.x ? DeviceVariables().displayAbilitiesXOffset : -DeviceVariables().displayAbilitiesXOffset;


            cardToDisplay.DisplayCardEffects(card);

            if (cardToDisplay.cardType == CardTypeOptions.hero)
            {
                cardToDisplay.UpdateWarlordAbilityText(card);
            }

            if (!card.disenchanted)
            {
                cardToDisplayAbilities.transform.position = new Vector2(cardToDisplay.transform.position.x + abilitiesAdjustX, cardToDisplay.transform.position.y + DeviceVariables().displayAbilitiesYOffset);
                cardToDisplayAbilities.DisplayCardAbilities(card, cardToDisplay.descText.transform.position, ShowTutorialCardDescTip());
            }


            // turnScriptedData is indexed by turnCounter - 1, so the tutorial path expects
            // turnCounter to be at least 1. Showing the awaited card only stops the pointer
            // animation; the script resumes in the hide branch below.
            if (IsTutorialStageAvailable() && aiScriptedmanager.CheckIfWaitingToClickCard(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter - 1, card))
            {
                Debug.LogWarning("Clicked card that tutorial was waiting for");
                tutorialPointer.StopAnim();
            }

        }
        else
        {
            // Hiding the card the tutorial waited for counts as the player's choice:
            // PlayerChoiceAction records it, then the scripted player-turn actions continue in a
            // coroutine.
            if (IsTutorialStageAvailable() && aiScriptedmanager.CheckIfWaitingToClickCard(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter - 1, card))
            {
                Debug.LogWarning("Stopped clicking card that tutorial was waiting for");
                aiScriptedmanager.PlayerChoiceAction();
                StartCoroutine(ExecutePlayerTurnScriptedActions());
            }
        }
    }

    /// <summary>
    /// Re-hides the system navigation UI each time the app regains focus, because it may have been
    /// shown while the app was in the background.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            DisableSystemUI.DisableNavUI();
        }
    }

    /// <summary>
    /// Resolves the card under a world point using only the first collider the overlap reports into
    /// the targetOnMouseUp buffer, so the buffer's length caps how many hits are seen. A hit on an
    /// ActiveSkillDisplay maps to the currently selected card, except while aiming a targeted
    /// active ability, where it yields null so the skill panel can't act as a target.
    /// </summary>
    private CardScript GetTargetInPos(Vector2 mousePos)
    {
        int hits = Physics2D.OverlapPointNonAlloc(mousePos, targetOnMouseUp);
        if (hits > 0)
        {

            ActiveSkillDisplay aSkill = targetOnMouseUp[0].gameObject.GetComponent<ActiveSkillDisplay>();
            if (aSkill != null)
            {
                return UIstate == UIstateOptions.targetedActiveAbility ? null : cardSelected;
            }
            else
            {
                CardScript targetCard = targetOnMouseUp[0].gameObject.GetComponent<CardScript>();

                return targetCard;
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike GetTargetInPos, this scans every reported hit for a ClickButtonNavigation, so a
    /// button overlapped by another collider is still found. The postBattle state uses it so that
    /// clicking a button doesn't also load the next scene.
    /// </summary>
    private bool IsButtonInPos(Vector2 mousePos)
    {
        int hits = Physics2D.OverlapPointNonAlloc(mousePos, targetOnMouseUp);

        for (int i = 0; i < hits; ++i)
        {
            ClickButtonNavigation button = targetOnMouseUp[i].gameObject.GetComponent<ClickButtonNavigation>();

            if (button != null)
            {
                return true;
            }
        }

        return false;
    }

    public bool CanDisplayHandCard(CardScript card)
    {
        // A hand card can be raised for viewing only if it belongs to the player, is resting in
        // the hand, the hand isn't animating and the UI is in normalBattle.
        return card.isPlayer && card.cardState == CardStateOptions.inHand && !playerHand.IsDoingAnim() && UIstate == UIstateOptions.normalBattle;
    }

    /// <summary>
    /// Keeps at most one raised hand card: a different card that is currently showing is lowered
    /// before the new one becomes cardTracked. In a tutorial, clicking the awaited hand card
    /// advances the script immediately. DisplayCard, by contrast, waits until the preview is
    /// hidden.
    /// </summary>
    public void DisplayCardInHand(CardScript card)
    {

        if (cardTracked != null && cardTracked != card && cardTracked.cardState == CardStateOptions.inHandShowing)
        {
            cardTracked.StopShowingCardInHand();
        }

        cardTracked = card;


        if (IsTutorialStageAvailable() && aiScriptedmanager.CheckIfWaitingToClickCard(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter - 1, card))
        {
            Debug.LogWarning("Clicked card that tutorial was waiting for");
            tutorialPointer.StopAnim();
            aiScriptedmanager.PlayerChoiceAction();
            StartCoroutine(ExecutePlayerTurnScriptedActions());
        }

    }

    public bool CanMoveHandCard(CardScript card)
    {
        // Dragging requires the card to already be raised (inHandShowing), so it must go through
        // DisplayCardInHand first. It also requires player actions to be allowed, which viewing
        // alone does not.
        return card.isPlayer && card.cardState == CardStateOptions.inHandShowing && !playerHand.IsDoingAnim() && UIstate == UIstateOptions.normalBattle && allowPlayerActionsFlag;
    }

    /// <summary>
    /// The click position is stored so that the movingHandCard state can measure how far the
    /// pointer has risen before the drag counts as an attempt to play the card.
    /// </summary>
    public void StartMovingCardInHand(CardScript card, Vector2 clickPos)
    {
        cardTracked = card;
        pointerCursorStart = clickPos;

        playerHand.StartMovingHandCard(card);

        UIstate = UIstateOptions.movingHandCard;
    }

    /// <summary>
    /// Shows the count and enters a hold state; Update hides it again and returns to normalBattle
    /// when the mouse button is no longer held.
    /// </summary>
    public void ShowEnemyHandSize()
    {
        if (!duringBattleFlag) return;

        enemyHand.ShowEnemyHandSize(true);
        UIstate = UIstateOptions.showingEnemyHandSize;

    }

    /// <summary>
    /// Shows the chosen side's count taken from its shuffled deck list, using the same
    /// hold-until-release pattern as ShowEnemyHandSize.
    /// </summary>
    public void ShowDeckSize(bool isPlayerY)
    {
        if (!duringBattleFlag) return;

        DeckManager deck = isPlayerY ? playerDeck : enemyDeck;
        List<CardScript> shuffledDeck = isPlayerY ? playerShuffledDeck : enemyShuffledDeck;

        deck.DisplayDeckSize(true, shuffledDeck.Count);
        UIstate = UIstateOptions.showingDeckOrCemetery;
    }

    public bool CanShowCemetery()
    {
        return duringBattleFlag && CanDisplayCemeteryInTutorial();
    }

    public void AddToCemetery(CardScript card)
    {

        cemeteryManager.AddCardToCemetery(card);

    }

    /// <summary>
    /// Checks, in order: ownership, tutorial permission (player cards in tutorial matches only),
    /// the side's action flag, canAct, a positive current attack, the cantAttack flag, an inPlay or
    /// inPlayAttacking state, and normalBattle UI. The first failing check returns false; for
    /// example, a ready card with currentAttack 0 can't attack.
    /// </summary>
    public bool CanAttackCard(CardScript card, bool isPlayerY)
    {
        if (card.isPlayer != isPlayerY)
        {
            return false;

        }

        if (matchType == MatchType.Tutorial && card.isPlayer && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.attack, card))
        {
            return false;
        }

        if ((isPlayerY && !allowPlayerActionsFlag) || (!isPlayerY && !allowEnemyActionsFlag))
        {
            return false;
        }
        if (!card.canAct)
        {
            return false;
        }

        if (card.currentAttack <= 0)
        {
            return false;
        }

        if (card.currentCantAttack)
        {
            return false;
        }

        if (card.cardState != CardStateOptions.inPlay && card.cardState != CardStateOptions.inPlayAttacking)
        {
            return false;
        }

        if (UIstate != UIstateOptions.normalBattle)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gate for starting an active ability. Tips appear only when the asking side is the player and
    /// showTips is set. Mana is compared with the owning side's unused mana: a cost of 3 with 2
    /// unused fails and shows the NotEnoughMana tip. The tutorial permission check runs last, after
    /// mana and UI state.
    /// </summary>
    public bool CanUseActiveAbility(CardScript parentCard, bool isPlayerAsking, bool showTips)
    {
        if (parentCard.isPlayer != isPlayerAsking)
        {
            return false;
        }

        if ((isPlayerAsking && !allowPlayerActionsFlag) || (!isPlayerAsking && !allowEnemyActionsFlag))
        {
            Debug.Log("Player actions no longer allowed");
            return false;
        }

        if (!parentCard.canAct)
        {
            if (isPlayerAsking && showTips)
            {
                ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/UnitNotReady"));
            }
            return false;
        }

        if (parentCard.cardState != CardStateOptions.inPlay)
        {
            Debug.Log("cardState != CardStateOptions.inPlay for " + parentCard.cardName);
            return false;
        }

        PlayerManager manager = parentCard.isPlayer ? playerManager : enemyManager;
        if (parentCard.activeAbilityCost > manager.GetUnusedMana())
        {
            if (isPlayerAsking && showTips)
            {
                ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/NotEnoughMana"));
            }
            return false;
        }

        if (UIstate != UIstateOptions.normalBattle)
        {
            Debug.Log("UIstate = " + UIstate);
            return false;
        }

        if (matchType == MatchType.Tutorial && parentCard.isPlayer && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.playActiveAbility, parentCard))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Differs from CanUseActiveAbility: the card must already be in inPlayAttacking rather than
    /// inPlay, and there is no canAct or tutorial check. Ownership, action flags, mana and UI state
    /// are checked again because they may have changed since the ability was started.
    /// </summary>
    public bool ReadyToUseActiveAbility(CardScript parentCard, bool isPlayerAsking, bool showTips)
    {
        if (parentCard.isPlayer != isPlayerAsking)
        {
            Debug.Log("Card doesn't belong to player");
            return false;
        }

        if ((isPlayerAsking && !allowPlayerActionsFlag) || (!isPlayerAsking && !allowEnemyActionsFlag))
        {
            Debug.Log("Player actions no longer allowed");
            return false;
        }


        if (parentCard.cardState != CardStateOptions.inPlayAttacking)
        {
            Debug.Log("cardState != CardStateOptions.inPlayAttacking");
            return false;
        }

        PlayerManager manager = parentCard.isPlayer ? playerManager : enemyManager;
        if (parentCard.activeAbilityCost > manager.GetUnusedMana())
        {
            Debug.Log("There isn't enough mana");
            if (isPlayerAsking && showTips)
            {
                ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/NotEnoughMana"));
            }
            return false;
        }

        if (UIstate != UIstateOptions.normalBattle)
        {
            Debug.Log("UIstate = " + UIstate);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Predicts whether a card could attack once a buff applies: it checks mightAct instead of
    /// canAct and adds the buff's attackChange to current attack. For example, attack 1 with
    /// attackChange -1 gives 0, which returns false. Only the inPlay state qualifies here.
    /// </summary>
    public bool MightAttackBuffedCard(CardScript card, CardEffect buffEffect)
    {
        if (!card.mightAct)
        {
            return false;
        }

        if (card.currentAttack + buffEffect.attackChange <= 0)
        {
            return false;
        }

        if (card.cardState != CardStateOptions.inPlay)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Draws from the pregenerated table in order, wrapping the index with modulo, so the values
    /// repeat after every table length of calls (100 after GenerateRandomNumbers). Without a table
    /// it logs an error and returns 0.
    /// </summary>
    public int GetRandomInt(int minValueIncl, int maxValueExcl)
    {
        if (randomNumbers == null)
        {
            Debug.LogError("RandomNumbers array not defined!");
            return 0;
        }

        // A range one wide or inverted returns minValueIncl without consuming a table entry: (3,
        // 4) gives 3, and (5, 2) gives 5.
        if (maxValueExcl <= minValueIncl + 1)
        {
            return minValueIncl;
        }

        // Table entries are 0 to 999, so the result lies in [min, max). For example, entry 742
        // with min 2 and max 7 gives 742 % 5 = 2, then 2 + 2 = 4.
        return randomNumbers[(randomNumbersIndex++) % randomNumbers.Length] % (maxValueExcl - minValueIncl) + minValueIncl;
    }

    /// <summary>
    /// Refills the 100-entry table using the integer overload of Random.Range, whose upper bound is
    /// exclusive, so entries run 0 to 999. Resetting the index restarts the sequence from the first
    /// entry.
    /// </summary>
    void GenerateRandomNumbers()
    {
        randomNumbers = new int[100];

        for (int i = 0; i < randomNumbers.Length; ++i)
        {
            randomNumbers[i] = Random.Range(0, 1000);
        }

        randomNumbersIndex = 0;
    }

    /// <summary>
    /// Returns the side's chosen hero trait only if that index exists in the warlord's heroTrait
    /// array and its levelUnlock does not exceed warlordLevel; otherwise it returns
    /// globalVars.unavailablePower. For example, choice 2 with three traits and levelUnlock 5 at
    /// warlord level 4 yields unavailablePower.
    /// </summary>
    public RawCardScript GetHeroTrait(bool isPlayer)
    {
        DeckAndWarlordData data = isPlayer ? playerRawBattleData : enemyRawBattleData;
        if ((int)data.chosenHeroTrait < data.deckWarlord.heroTrait.Length)
        {
            var heroTrait = data.deckWarlord.heroTrait[(int)data.chosenHeroTrait];
            if (heroTrait.levelUnlock <= data.warlordLevel)
            {
                return heroTrait;
            }
        }

        return globalVars.unavailablePower;
    }

    public Vector2 GetMousePos()
    {
        // Converts the pointer's screen position to world space through the main camera, then
        // drops z to match the 2D physics queries.
        var mousePos3D = mainCamera.ScreenToWorldPoint(Input.mousePosition);

        return new Vector2(mousePos3D.x, mousePos3D.y);
    }

    /// <summary>
    /// Raises the point by the device's targetYOffset. Hit tests and the aiming cross use this
    /// point, while drag positions and drop points use the raw pointer.
    /// </summary>
    private Vector2 MobileAdjPos(Vector2 pos)
    {
        return new Vector2(pos.x, pos.y + DeviceVariables().targetYOffset);
    }

    /// <summary>
    /// Every device-tuned offset in this file goes through here, so switching platforms changes
    /// every placement at once.
    /// </summary>
    public VarsDevice DeviceVariables()
    {
        return IsMobilePlatform() ? mobileVariables : desktopVariables;
    }

    /// <summary>
    /// Counts actions made this turn; RegisterPlayerActionCancelled undoes one, so the counter
    /// holds the net number that went ahead.
    /// </summary>
    void RegisterPlayerAction(BattleAction battleAction)
    {
        thisTurnActionCounter++;
    }

    void RegisterPlayerActionCancelled(BattleAction battleAction)
    {
        thisTurnActionCounter--;
    }

    /// <summary>
    /// Per frame, in order: hit-test the pointer, draw the aiming line, play one queued sound, step
    /// the UI state machine, start the next queued action if idle, then handle Escape. Because the
    /// state machine runs first, an action it queues can start in the same frame.
    /// </summary>
    void Update()
    {
        var mousePos = GetMousePos();

        CardScript target = cardSelected;

        // The target comes from the adjusted point, while the sand effect, card dragging and drop
        // positions below use the raw mousePos.
        target = GetTargetInPos(MobileAdjPos(mousePos));


        // The red aiming line is redrawn each frame from the drag start to the cross for as long
        // as the cross is visible.
        if (redCross.activeSelf)
        {
            ShowRedLine(pointerCursorStart, redCross.transform.position, redLine);
        }


        // Sounds play first in, first out, at most one per frame. The entry is removed even when
        // sound effects are off or the clip is missing, so the queue drains either way.
        if (soundsToPlay != null && soundsToPlay.Count >= 1)
        {
            if (GameStaticData.soundFxOn && soundsToPlay[0] != null && soundsToPlay[0].clip != null)
            {
                audioSource.PlayOneShot(soundsToPlay[0].clip, soundsToPlay[0].volume);
            }

            soundsToPlay.RemoveAt(0);
        }

        switch (UIstate)
        {
            case UIstateOptions.inactive:
                break;
            // Leaving the showHeroesPhase state before starting the coroutine stops later frames
            // from starting it a second time.
            case UIstateOptions.showHeroesPhase:
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        UIstate = UIstateOptions.inactive;
                        StartCoroutine(ShowHeroesPhase());
                    }
                }
                break;
            case UIstateOptions.normalBattle:
                {
                    // A click anywhere but on the selected card, when no active ability is waiting
                    // to resolve, closes the active skill description and stops showing the
                    // selected card's ability. The exception is a tutorial waiting for that card's
                    // ability, which keeps it open.
                    if (Input.GetMouseButtonDown(0) && (target == null || target != cardSelected) && !waitingToResolveActiveAbilityFlag)
                    {

                        if (IsTutorialStageAvailable() && cardSelected != null && aiScriptedmanager.CheckIfWaitingToUseAbility(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter - 1, cardSelected))
                        {
                            Debug.LogWarning("Avoid activeSkillDesc.FadeOut because we are waiting for that action in tutorial");
                        }
                        else
                        {

                            activeSkillDesc.FadeOut();

                            if (cardSelected != null)
                            {
                                cardSelected.StopDisplayingActiveAbility();
                            }
                        }

                    }

                    // A click on empty ground inside a fixed world rectangle spawns the sand-hit
                    // effect and plays its sound.
                    if (Input.GetMouseButtonDown(0) && target == null && mousePos.y < 3.0f && mousePos.y > -3.0f && mousePos.x > -7.1f && mousePos.x < 6.5f)
                    {
                        Instantiate(sandHitPrefab, mousePos, Quaternion.identity);
                        PlaySound(BattleSounds.ClickEmptyGround);
                    }

                    break;
                }
            case UIstateOptions.minionAttacking:
                // If the turn passed to the enemy mid-aim, the state simply returns to
                // normalBattle. Otherwise, while the button is held the cross follows the adjusted
                // pointer, and on release the attack is either queued or cancelled.
                if (!playerTurnFlag)
                {
                    UIstate = UIstateOptions.normalBattle;
                }
                else
                {
                    if (Input.GetMouseButton(0))
                    {
                        redCross.transform.position = MobileAdjPos(mousePos);
                    }
                    else
                    {   //released attack, Last chance to cancel attack, or show active ability
                        // The attack is queued only if a card is under the pointer and
                        // IsValidAttackTarget accepts it for the tracked card; otherwise the
                        // tracked card runs its CancelAttack coroutine.
                        if (target != null && IsValidAttackTarget(cardTracked, target, true))
                        {
                            BattleAction battleAction = new BattleAction();
                            battleAction.actionType = BattleActionType.attack;
                            battleAction.isPlayer = true;
                            battleAction.actingCard = cardTracked;
                            battleAction.targetCard = target;
                            battleAction.displayInCemeteryFlag = true;

                            AddAutoActionToQueue(battleAction, globalVars.playerActionPriority);
                        }
                        else
                        {
                            Debug.Log("Cancelling attack from BattleManager");
                            StartCoroutine(cardTracked.CancelAttack());
                        }

                        // This cleanup runs after both outcomes, so tracking and highlighted
                        // targets don't outlive the drag.
                        StopTracking();
                        StopShowingPotentialTargets(true);
                        UIstate = UIstateOptions.normalBattle;
                    }
                }
                break;
            case UIstateOptions.movingHandCard:
                {
                    if (Input.GetMouseButton(0))
                    {
                        // The card counts as played only once the pointer is above
                        // minHeightToPlayCard and has risen more than minMovementToPlayCard above
                        // the drag start. For example, a start y of -4 with minimum movement 1
                        // needs y above -3 as well as above the minimum height.
                        if (mousePos.y > globalVars.minHeightToPlayCard && mousePos.y > pointerCursorStart.y + globalVars.minMovementToPlayCard)
                        {
                            // CanPlayCard decides between entering a play state for the card's
                            // type and snapping back to the hand.
                            if (CanPlayCard(cardTracked, true, true, false))
                            {
                                cardTracked.MoveIntoFieldFromHand();

                                // Buildings share the minion placement state, and only targeted
                                // spells play a sound here. A card type not listed keeps the
                                // movingHandCard state.
                                switch (cardTracked.cardType)
                                {
                                    case CardTypeOptions.minion:
                                        UIstate = UIstateOptions.playingMinion;
                                        break;
                                    case CardTypeOptions.building:
                                        UIstate = UIstateOptions.playingMinion;
                                        break;
                                    case CardTypeOptions.nonTargetSpell:
                                        UIstate = UIstateOptions.playingNonTargetSpell;
                                        break;
                                    case CardTypeOptions.targetedSpell:
                                        PlaySound(BattleSounds.PlaySpell);
                                        UIstate = UIstateOptions.playingTargetedSpell;
                                        break;
                                }
                            }
                            else
                            {
                                cardTracked.MoveBackToHand();
                                playerHand.HandCardReleased();

                                UIstate = UIstateOptions.normalBattle;
                            }
                        }
                        else
                        {
                            // Below the threshold, the card follows the pointer with the device's
                            // moveCardYOffset so it isn't hidden under a finger.
                            cardTracked.transform.position = new Vector2(mousePos.x, mousePos.y + DeviceVariables().moveCardYOffset);
                        }

                    }
                    else
                    {//released too early
                        // Releasing before the threshold is reached returns the card to the hand,
                        // and the hand is told the drag ended.
                        cardTracked.MoveBackToHand();
                        playerHand.HandCardReleased();

                        UIstate = UIstateOptions.normalBattle;
                    }
                    break;
                }
            case UIstateOptions.playingMinion:
                {
                    if (Input.GetMouseButton(0))
                    {
                        // Dragging back below minHeightToPlayCard returns to movingHandCard, so
                        // the player can pull the card back without playing it.
                        if (mousePos.y > globalVars.minHeightToPlayCard)
                        {
                            cardTracked.transform.position = new Vector2(mousePos.x, mousePos.y + DeviceVariables().moveCardYOffset);
                        }
                        else
                        {
                            cardTracked.OutFromPlayingAreaAnim();

                            UIstate = UIstateOptions.movingHandCard;
                        }
                    }
                    else
                    {
                        // The drop point is the raw pointer position, which the play action uses
                        // as targetPosition.
                        BattleAction battleAction = new BattleAction();
                        battleAction.actionType = BattleActionType.playCardFromHand;
                        battleAction.isPlayer = true;
                        battleAction.actingCard = cardTracked;
                        battleAction.targetPosition = mousePos;
                        battleAction.fromEnemyHand = false;
                        battleAction.displayInCemeteryFlag = true;


                        AddAutoActionToQueue(battleAction, globalVars.playerActionPriority);


                        // The card is marked as waiting while the queued action is pending, and
                        // the UI returns to normalBattle without waiting for that action to
                        // resolve.
                        cardTracked.CardWaitingToBePlayed();

                        UIstate = UIstateOptions.normalBattle;
                    }
                }
                break;
            // Same flow as minions: the drop point is recorded, but no target card is involved.
            case UIstateOptions.playingNonTargetSpell:
                {
                    if (Input.GetMouseButton(0))
                    {
                        if (mousePos.y > globalVars.minHeightToPlayCard)
                        {
                            cardTracked.transform.position = new Vector2(mousePos.x, mousePos.y + DeviceVariables().moveCardYOffset);
                        }
                        else
                        {
                            cardTracked.OutFromPlayingAreaAnim();

                            UIstate = UIstateOptions.movingHandCard;
                        }
                    }
                    else
                    {//released

                        BattleAction battleAction = new BattleAction();
                        battleAction.actionType = BattleActionType.playCardFromHand;
                        battleAction.isPlayer = true;
                        battleAction.actingCard = cardTracked;
                        battleAction.targetPosition = mousePos;
                        battleAction.fromEnemyHand = false;
                        battleAction.displayInCemeteryFlag = true;
                        AddAutoActionToQueue(battleAction, globalVars.playerActionPriority);

                        cardTracked.CardWaitingToBePlayed();

                        UIstate = UIstateOptions.normalBattle;
                    }
                    break;
                }
            // For targeted spells, the card stays put while the cross follows the adjusted
            // pointer. Going below the minimum height abandons aiming, clears tracking, the spell
            // animation and the target highlights, then returns to dragging.
            case UIstateOptions.playingTargetedSpell:
                {

                    if (Input.GetMouseButton(0))
                    {
                        if (mousePos.y > globalVars.minHeightToPlayCard)
                        {
                            redCross.transform.position = MobileAdjPos(mousePos);
                        }
                        else
                        {
                            cardTracked.OutFromPlayingAreaAnim();

                            StopTracking();
                            StopTargetedSpellAnim();
                            StopShowingPotentialTargets(false);

                            UIstate = UIstateOptions.movingHandCard;
                        }
                    }
                    else
                    {//released

                        Debug.Log("Targeted spell released " + cardTracked.cardName + "; target found " + (target != null) + ", is it valid " + IsValidSpellTarget(cardTracked, target) +
                            ", from enemy " + !cardTracked.isPlayer);
                        // On release, a valid target queues the spell, with fromEnemyHand taken
                        // from the tracked card's ownership. Otherwise the card returns to its
                        // owner's hand and a drag-to-target tip appears.
                        if (target != null && IsValidSpellTarget(cardTracked, target))
                        {
                            BattleAction battleAction = new BattleAction();
                            battleAction.actionType = BattleActionType.playCardFromHand;
                            battleAction.isPlayer = true;
                            battleAction.actingCard = cardTracked;
                            battleAction.targetCard = target;
                            battleAction.fromEnemyHand = !cardTracked.isPlayer;
                            battleAction.displayInCemeteryFlag = true;


                            AddAutoActionToQueue(battleAction, globalVars.playerActionPriority);

                            cardTracked.CardWaitingToBePlayed();
                        }
                        else
                        {
                            if (target != null)
                            {
                                Debug.Log("Failed to target targetCard " + target.cardName);
                            }
                            cardTracked.MoveBackToHand();

                            PlayerHand hand = cardTracked.isPlayer ? playerHand : enemyHand;

                            hand.HandCardReleased();
                            ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/DragToTarget"));
                        }

                        // These cleanup steps run for both outcomes before the UI goes back to
                        // normalBattle.
                        StopTargetedSpellAnim();
                        StopTracking();

                        StopShowingPotentialTargets(false);

                        UIstate = UIstateOptions.normalBattle;
                    }
                    break;
                }
            case UIstateOptions.showingEnemyHandSize:
                {
                    // The enemy hand count shows only while the button is held; releasing it hides
                    // the count.
                    if (!Input.GetMouseButton(0))
                    {
                        enemyHand.ShowEnemyHandSize(false);
                        UIstate = UIstateOptions.normalBattle;
                    }
                }
                break;
            case UIstateOptions.showingDeckOrCemetery:
                {
                    // Releasing the button hides both deck counts and the cemetery actions,
                    // because either overlay may have opened this state.
                    if (!Input.GetMouseButton(0))
                    {
                        playerDeck.DisplayDeckSize(false, 0);
                        enemyDeck.DisplayDeckSize(false, 0);

                        cemeteryManager.DisplayCemeteryActions(false);

                        UIstate = UIstateOptions.normalBattle;
                    }
                }
                break;
            case UIstateOptions.targetedActiveAbility:
                {
                    // While the button is held, the cross tracks the adjusted pointer. On release,
                    // UIstate returns to normalBattle before the checks run.
                    if (Input.GetMouseButton(0))
                    {
                        redCross.transform.position = MobileAdjPos(mousePos);
                    }
                    else
                    {

                        Debug.Log("Targeted active ability released; target found " + (target != null));

                        UIstate = UIstateOptions.normalBattle;


                        bool availableTutorialTarget = true;

                        // In a tutorial on the player's turn, the chosen target must also be one
                        // the script permits, or the ability is cancelled as if the target were
                        // invalid.
                        if (matchType == MatchType.Tutorial && IsPlayerTurn() && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.playActiveAbility, cardSelected, target))
                        {

                            availableTutorialTarget = false;
                        }

                        // A valid target queues the ability and switches off the usable light.
                        // Otherwise the ability is cancelled, a tip is shown and the skill panel
                        // finishes acting.
                        if (target != null && cardSelected.rawCardData.IsValidActiveAbilityTarget(cardSelected, target) && availableTutorialTarget)
                        {
                            BattleAction battleAction = new BattleAction();
                            battleAction.actionType = BattleActionType.playActiveAbility;
                            battleAction.isPlayer = true;
                            battleAction.actingCard = cardSelected;
                            battleAction.targetCard = target;

                            AddAutoActionToQueue(battleAction, globalVars.playerActionPriority);

                            activeSkillDesc.DisableUsableLight();
                        }
                        else
                        {
                            cardSelected.CancelActiveAbility();

                            ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/DragToTarget"));
                            activeSkillDesc.FinishActing();
                        }

                        StopTracking();

                        Debug.Log("!!!! Calling StopShowingPotentialTargets after active ability released");
                        StopShowingPotentialTargets(false);

                    }
                    break;
                }

            case UIstateOptions.choosingUnitTarget:
                {
                    // GetMouseButton is used, so the first frame the button is held ends this
                    // state. targetedUnitTarget is replaced only by a different card that passes
                    // IsValidTarget on the current targetedUnitTarget's data; otherwise it is
                    // kept.
                    if (Input.GetMouseButton(0))
                    {
                        Debug.Log("Clicked while choosingUnitTarget; target found " + (target != null));

                        if (target != null && target != targetedUnitTarget && targetedUnitTarget.rawCardData.IsValidTarget(targetedUnitTarget, target))
                        {
                            Debug.Log("Target found " + target.cardName);

                            targetedUnitTarget = target;
                        }

                        inGameShade.SwitchShade(false, true);

                        StopShowingPotentialTargets(false);
                        UIstate = UIstateOptions.normalBattle;
                    }
                    break;
                }
            case UIstateOptions.postBattle:
                {
                    // Reacts to a click or Escape, but not while the reconnect popup is open, and
                    // clicks on buttons are left to the button's own handler.
                    if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
                    {
                        //Wait until reconnect has success or fails
                        if (!reconnectPopup.gameObject.activeSelf)
                        {
                            if (IsButtonInPos(mousePos))
                            {
                                Debug.Log("User clicked on button while on postBattle");
                            }
                            else
                            {
                                // When the match result must be recorded, a click waits until
                                // saving has finished, but Escape skips that wait.
                                if (RequiresResultRecording() && !finishedSavingMatchResultFlag && !Input.GetKeyDown(KeyCode.Escape))
                                {
                                    Debug.LogWarning("Waiting for score to be recorded in server");
                                }
                                else
                                {
                                    // A tutorial leaves for PostTutorial only once the stage index
                                    // is past the last stage; otherwise the click does nothing
                                    // here. Other matches go to DeckCreation when a custom deck
                                    // index is set (0 or more), and to GameMenu otherwise.
                                    if (matchType == MatchType.Tutorial)
                                    {
                                        if (playerData.tutorialStageIndex >= playerData.tutorialStages.Count)
                                        {
                                            SceneManager.LoadScene("PostTutorial", LoadSceneMode.Single);
                                        }
                                    }
                                    else
                                    {
                                        if (GameStaticData.customDeckCreationDeckIndex >= 0)
                                        {
                                            SceneManager.LoadScene("DeckCreation", LoadSceneMode.Single);
                                        }
                                        else
                                        {
                                            SceneManager.LoadScene("GameMenu", LoadSceneMode.Single);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                break;
        }


        // At most one queued action starts per frame, and the next waits until resolvingActionFlag
        // is false again.
        if (duringBattleFlag && !resolvingActionFlag)
        {
            NextActionInQueue();
        }

        // Escape works outside postBattle and while the blocking overlay isn't spinning. Priority:
        // close chat, then do nothing under the disconnect popup, then ClickSettings if settings
        // is open, then exit if the battle hasn't begun, and otherwise ClickSettings.
        if (Input.GetKeyDown(KeyCode.Escape) && UIstate != UIstateOptions.postBattle && !blockingOverlay.isSpinning)
        {

            if (chatPopup.isActiveAndEnabled)
            {
                ClickChat();
            }
            else if (disconnectPopup.isActiveAndEnabled)
            {
                //Do nothing, user must decide
            }
            else if (settingsPopup.isActiveAndEnabled)
            {
                ClickSettings();
            }
            else if (IsBattleNotBegun())
            {
                ClickExitBattle();
            }
            else
            {
                ClickSettings();
            }
        }
    }

    /// <summary>
    /// For ranked, practice and duel matches, the background comes from the enemy hero when the
    /// player goes first, and from the player's current hero otherwise. It falls back to that
    /// warlord's army background when the warlord has no sprite. Event, tournament, closed-deck and
    /// tutorial matches use their own sources, and an unlisted type logs an error and uses the
    /// arena.
    /// </summary>
    private Sprite SelectBattleBg(bool playerGoesFirst)
    {
        Debug.Log("SelectBattleBg for matchType " + matchType + ", playerGoesFirst " + playerGoesFirst);

        switch (matchType)
        {
            case MatchType.Ranked:
            case MatchType.RankedBot:
            case MatchType.Practice:
            case MatchType.PracticeBot:
            case MatchType.PracticeOffline:
            case MatchType.DirectDuel:
                RawCardScript warlordRaw = playerGoesFirst ? enemyManager.heroCard.rawCardData : playerData.currentHero.cardScript;
                if (warlordRaw.battleBgSprite != null)
                {
                    return warlordRaw.battleBgSprite;
                }
                else
                {
                    return playerData.eventSprites.GetArmyBgSprite(warlordRaw.cardArmy);
                }

            case MatchType.EventAI:
                {
                    if (GameMenuManager.eventStageData != null && GameMenuManager.eventStageData.GetStageBg() != EventBattleBg.None)
                    {
                        return playerData.eventSprites.GetBgSprite(GameMenuManager.eventStageData.GetStageBg());
                    }
                    else
                    {
                        return playerData.eventSprites.GetBgSprite(EventBattleBg.RandomBg);
                    }
                }

            case MatchType.Tournament:
            case MatchType.TournamentBot:
            case MatchType.ClosedDeck:
            case MatchType.ClosedDeckBot:
                return playerData.eventSprites.GetBgSprite(EventBattleBg.Arena);

            case MatchType.Tutorial:
                return playerData.currentTutorialStage.bg;
        }

        Debug.LogError("Can't SelectBattleBg for matchType " + matchType);

        return playerData.eventSprites.GetBgSprite(EventBattleBg.Arena);
    }

    /// <summary>
    /// Strict priority: interrupts, then instant actions, then ordinary actions, first in, first
    /// out within each list, and one action per call. The flag is set before ResolveAction runs, so
    /// Update won't start another action while this one resolves.
    /// </summary>
    private void NextActionInQueue()
    {
        BattleAction battleActionToResolve;
        if (interruptQueue.Count > 0)
        {
            resolvingActionFlag = true;
            battleActionToResolve = interruptQueue[0];
            interruptQueue.RemoveAt(0);

            ResolveAction(battleActionToResolve);
        }
        else if (instantQueue.Count > 0)
        {
            resolvingActionFlag = true;
            battleActionToResolve = instantQueue[0];
            instantQueue.RemoveAt(0);

            ResolveAction(battleActionToResolve);
        }
        else if (actionQueue.Count > 0)
        {
            resolvingActionFlag = true;
            battleActionToResolve = actionQueue[0];
            actionQueue.RemoveAt(0);

            ResolveAction(battleActionToResolve);
        }

    }

    /// <summary>
    /// Card i is given deck position deckSize - 1 - i, so with a deckSize of 30 the first list
    /// entry gets 29 and the last entries get the lowest positions.
    /// </summary>
    private List<CardScript> CreateDeck(List<RawCardScript> cardList, GameObject newCardPrefab, bool isPlayerY, CardArmy mainArmy, bool ignoreMercs)
    {
        List<CardScript> newDeck = new List<CardScript>();
        for (int i = 0; i < cardList.Count; i++)
        {

            CardScript card = CreateCard(newCardPrefab, cardList[i], isPlayerY, mainArmy);

            AddCardToDeck(card, newDeck, globalVars.deckSize - 1 - i);

            // Unless ignoreMercs is set, cards from an army other than the main one (and not None)
            // get a non-stacking Mercenary changeCost effect with costChange 2, added without the
            // enchant animation.
            if (cardList[i].cardArmy != CardArmy.None && cardList[i].cardArmy != mainArmy && !ignoreMercs)
            {
                Debug.Log("Adding secondArmyEffect to " + card.cardName);
                CardEffect secondArmyEffect = new CardEffect();
                secondArmyEffect.buffType = BuffType.changeCost;
                secondArmyEffect.costChange = 2;
                secondArmyEffect.effectText = "Mercenary";
                secondArmyEffect.enchantingCard = card;
                secondArmyEffect.doNotStack = true;
                secondArmyEffect.triggerEnchantAnim = false;

                // AddEffect is a coroutine, so it is started on this manager and may finish after
                // CreateDeck has already returned.
                StartCoroutine(card.AddEffect(secondArmyEffect));

            }
        }

        return newDeck;
    }

    /// <summary>
    /// Parents the card under its side's deck manager, places it at that manager's position scaled
    /// by deckCardScale, then deactivates it.
    /// </summary>
    public void AddCardToDeck(CardScript card, List<CardScript> deck, int posInDeck)
    {

        deck.Add(card);
        card.transform.parent = GetDeckManager(card.isPlayer).transform;
        card.SetAsDeck(card.transform.parent.position, Vector3.one * globalVars.deckCardScale, posInDeck);
        card.gameObject.SetActive(false);

    }

    public void ShuffleDeck(bool isPlayer)
    {

        List<CardScript> shuffledDeck = isPlayer ? playerShuffledDeck : enemyShuffledDeck;

        // An empty deck logs an error and is left unchanged, which also prevents the index 0
        // access below.
        if (shuffledDeck.Count <= 0)
        {
            Debug.LogError("Trying to shuffle deck with no cards for player " + isPlayer);
            return;
        }

        // ReshuffleDeck returns the new list that replaces the old one. Index 0 is treated as the
        // top card, the only one left active.
        List<CardScript> newShuffledDeck = ReshuffleDeck(isPlayer ? playerShuffledDeck : enemyShuffledDeck);


        shuffledDeck = newShuffledDeck;


        //Only the top card stays active
        shuffledDeck[0].gameObject.SetActive(true);
        for (int i = 1; i < shuffledDeck.Count; i++)
        {
            shuffledDeck[i].gameObject.SetActive(false);
        }


        // The result is written back to the side's field, because reassigning the local variable
        // only changed the local reference.
        if (isPlayer)
        {
            playerShuffledDeck = shuffledDeck;
        }
        else
        {
            enemyShuffledDeck = shuffledDeck;
        }
    }

    /// <summary>
    /// Each created card starts inactive, receives its raw data and battle setup, and takes the
    /// next value of cardUniqueIDCounter as its in-game ID, so every card this manager creates gets
    /// a distinct ID.
    /// </summary>
    private CardScript CreateCard(GameObject newCardPrefab, RawCardScript rawCardData, bool isPlayerY, CardArmy mainArmy)
    {
        GameObject newCardGO = Instantiate(newCardPrefab);
        CardScript newCard = newCardGO.GetComponent<CardScript>();
        newCard.gameObject.SetActive(false);

        newCard.SetRawCardData(rawCardData, cardSprites);
        newCard.CardSetup(this, cardSprites, isPlayerY, mainArmy);
        newCard.uniqueInGameID = cardUniqueIDCounter;
        cardUniqueIDCounter++;

        return newCard;
    }
}
