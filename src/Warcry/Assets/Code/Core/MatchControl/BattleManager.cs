using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using I2.Loc;

// This is the main class which includes the whole battle logic of the game
public partial class BattleManager : MonoBehaviour {

    // COMMON METHODS

    IEnumerator CloseChatPopup() {
        // popupOpen is cleared only after the close animation ends. A click made while it is
        // closing still sees the popup as open.
        yield return StartCoroutine(chatPopup.ClosePopup(0.15f));
        popupOpen = false;
        chatButton.switchedState = popupOpen;
    }

    IEnumerator OpenChatPopup() {
        // Opening the popup also makes chat available again, ending any running cooldown early.
        chatAvailable = true;
        chatPopup.gameObject.SetActive(true);
        popupOpen = true;
        yield return StartCoroutine(chatPopup.OpenPopup(0.15f, false));
        chatButton.switchedState = popupOpen;
    }

    // Called by exit button, whether in the middle of a LAN/online battle or against AI
    public void ClickExitBattle() {
        Debug.LogWarning("Player resigns. Informing PvP enemy " + IsNetworkedGame());
        StartCoroutine(settingsPopup.ClosePopup(0.15f));
        // if we quit before the battle begins, the flow is fairly simple.  Just be free!
        if (IsBattleNotBegun()) {
            battleNetworkManager.LeaveBattle();
            FinishedLeavingBattle();

        } else if (matchType == MatchType.Tutorial && playerData.tutorialCompletedFlag) {
            Debug.LogWarning("Exiting tutorial. Being replayed? " + playerData.tutorialCompletedFlag);
            battleNetworkManager.LeaveBattle();
            return;
            
        } else {
            // The forfeit is sent to the opponent before the local DeadHero resolves the loss.
            if (IsNetworkedGame())
                commsManager.SendForfeit();
            // Every other exit, including a first-time tutorial, ends through DeadHero with a
            // Forfeit result.
            DeadHero(true, BattleResult.Forfeit);
        }
    }

    /// <summary>
    /// These stages count as before the battle. Any other stage is treated as an ongoing battle.
    /// </summary>
    bool IsBattleNotBegun() {
        return (  battleStage == BattleStage.Nothing
               || battleStage == BattleStage.LoadingOpponent
               || battleStage == BattleStage.SearchingOpponent
               || battleStage == BattleStage.ChooseMode);
    }

    // Called by login button. Only the case for tutorial mode.  Just leave the match without result
    public void ClickLogin() {
        if (matchType != MatchType.Tutorial) {
            Debug.LogError("ClickLogin but matchType " + matchType);
            return;
        }
        FinishedLeavingBattle();
    }

    // Called by Skip tutorial button. Only the case for tutorial mode.
    public void ClickSkip() {
        if (matchType != MatchType.Tutorial) {
            Debug.LogError("ClickSkip but matchType " + matchType);
            return;
        }
        // Skipping is refused on the last stage. With 5 stages, index 4 or above is refused. With
        // 0 stages, Count-1 is -1, so every index is refused.
        if (playerData.tutorialStageIndex >= playerData.tutorialStages.Count-1) {
            Debug.LogError("ClickSkip but tutorialStageIndex too high = " + playerData.tutorialStageIndex);
            return;
        }
        StartCoroutine(settingsPopup.ClosePopup(0.1f));
        // A skipped stage ends through DeadHero with the WinButton result.
        DeadHero(false, BattleResult.WinButton);
    }

    public void ClickWinBattle() {
    }

    public void ClickDrawBattle() {
    }

    // Called by Music button, to enable/disable background music
    public void ClickMusic() {
        // This flag is a static field, so it outlives this BattleManager instance.
        GameStaticData.musicOn = !GameStaticData.musicOn;
        Debug.Log("ClickMusic, now set to " + GameStaticData.musicOn);
        if (GameStaticData.musicOn) {           
            bgAudioSource.Play(targetMusicVolume);
            Debug.Log("Start music at volume " + targetMusicVolume);
        } else {
            bgAudioSource.Stop();
        }
        UpdateSettingsButtonsText();
    }
    // Called by SoundFX button, to enable/disable sound effects
    public void ClickSoundFX() {
        GameStaticData.soundFxOn = !GameStaticData.soundFxOn;
        UpdateSettingsButtonsText();
    }
    void UpdateSettingsButtonsText() {
        Localize musicLoc = musicButton.buttonText.GetComponent<Localize>();
        Localize musicTutotialLoc = musicButtonTutorial.buttonText.GetComponent<Localize>();
        // A label without a Localize component is left unchanged. The normal and tutorial buttons
        // are updated together so they stay in step.
        if (musicLoc != null)
            musicLoc.SetTerm(GameStaticData.musicOn ? "MainMenu/Settings/ButtonLabel/Music_On" : "MainMenu/Settings/ButtonLabel/Music_Off", null);
        if (musicTutotialLoc != null)
            musicTutotialLoc.SetTerm(GameStaticData.musicOn ? "MainMenu/Settings/ButtonLabel/Music_On" : "MainMenu/Settings/ButtonLabel/Music_Off", null);
        
        Localize soundFXLoc = soundFXButton.buttonText.GetComponent<Localize>();
        Localize soundFXTutorialLoc = soundFXButtonTutorial.buttonText.GetComponent<Localize>();
        if (soundFXLoc != null)
            soundFXLoc.SetTerm(GameStaticData.soundFxOn ? "MainMenu/Settings/ButtonLabel/Music_On" : "MainMenu/Settings/ButtonLabel/Music_Off", null);
        if (soundFXTutorialLoc != null)
            soundFXTutorialLoc.SetTerm(GameStaticData.soundFxOn ? "MainMenu/Settings/ButtonLabel/Music_On" : "MainMenu/Settings/ButtonLabel/Music_Off", null);

        Localize muteChatLoc = muteChatButton.buttonText.GetComponent<Localize>();
        if (muteChatLoc != null)
            muteChatLoc.SetTerm(chatMuted ? "MainMenu/Settings/ButtonLabel/MuteChat_On" : "MainMenu/Settings/ButtonLabel/MuteChat_Off", null);
    }
    // Called by MuteChat button, to enable/disable chat sounds and name tags
    public void ClickMuteChat() {
        chatMuted = !chatMuted;
        UpdateSettingsButtonsText();
    }

    // DISPLAY CHAT METHODS

    // Called by DisplayMessage crontroller button
    public void DisplayChatMessage(int chatMsgIndex, bool isPlayer, bool ignoreUiState = false) {
        Debug.Log("DisplayChatMessage to send chat message " + chatMsgIndex + "from player " + isPlayer);
        // ignoreUiState skips the battle-stage check and the mute check. It does not skip the
        // player's cooldown.
        if (!IsDuringBattle(false) && !ignoreUiState) {
            Debug.Log("DisplayChatMessage failed because !IsDuringBattle");
            return;
        }
        if (isPlayer && !chatAvailable) {
            Debug.Log("DisplayChatMessage failed because !chatAvailable");
            return;
        }
        // Muting blocks only incoming enemy messages. The player's own messages are always shown.
        if (!isPlayer && chatMuted && !ignoreUiState) {
            Debug.Log("DisplayChatMessage failed because chatMuted");
            return;
        }
        // extract chat message
        string chatMsgText = string.Empty;
        // Index -2 is the hero's intro line and -1 is its forfeit line. Any index of 0 or above is
        // a regular chat message.
        switch (chatMsgIndex) {
            case -2:
                chatMsgText = GetHero(isPlayer).rawCardData.GetLocalizedIntroMsg();
                break;
            case -1:
                chatMsgText = GetHero(isPlayer).rawCardData.GetLocalizedForfeitMsg();
                break;
            default:
                chatMsgText = GetHero(isPlayer).rawCardData.GetLocalizedChatMsg(chatMsgIndex);
                break;
        }
        // play sound
        if (!string.IsNullOrEmpty(chatMsgText)) {
            PlayChatSound(isPlayer, chatMsgIndex);
        }
        // display effect
        StartCoroutine(DisplayChatMessage(chatMsgText, isPlayer));
        // send to enemy wirelessly
        if (isPlayer && IsNetworkedGame() && PhotonNetwork.connected)
            commsManager.SendChatMessage(chatMsgIndex);
        // Start reset timer and disable button
        if (isPlayer) {
            // After the player sends a message, chat stays unavailable for 2 s until
            // ResetChatTimer turns it back on.
            chatAvailable = false;
            StartCoroutine(ResetChatTimer());
            ClickChat();

            // Intro and forfeit lines (negative indices) never trigger an AI reply.
            if (IsAgainstAI() && chatMsgIndex >= 0)
                StartCoroutine(ChatAIResponse(chatMsgIndex));
        }
    }

    // Called by Unit Icon - unit display messages
    public void DisplayCustomChat(string chatMsgText, bool isPlayer, CardScript talkingUnit = null) {
        // With no talking unit, the message is shown next to the hero.
        if (talkingUnit == null)
            StartCoroutine(DisplayChatMessage(chatMsgText, isPlayer));
        else
            StartCoroutine(DisplayChatMessage(chatMsgText, isPlayer, talkingUnit));
    }
    // display the chat message next to the hero, or next to the talking unit if any
    IEnumerator DisplayChatMessage(string chatMsgText, bool isPlayer, CardScript talkingUnit = null) {
        if (string.IsNullOrEmpty(chatMsgText))
            yield break;

        // get elements to configure
        TextMeshPro chatMsgDisplay = isPlayer? playerChatMsgText : enemyChatMsgText;
        GameObject chatGroup = isPlayer? playerChatGroup : enemyChatGroup;
        // configure msg
        chatMsgDisplay.text = chatMsgText;
        // configure position and scale
        Vector2 chatGroupPos = new Vector2(GetHeroPos(isPlayer).x, 0f);
        if (talkingUnit != null) {
            chatGroupPos = new Vector2(talkingUnit.transform.position.x, 0f);
            Debug.LogWarning("Repositioning chatGroupPos to " + chatGroupPos);
        }
        chatGroup.transform.position = chatGroupPos;
        // activate elements to display
        chatMsgDisplay.gameObject.SetActive(true);
        chatGroup.SetActive(true);

        // wait..and deactivate
        yield return new WaitForSeconds(2.3f);
        chatMsgDisplay.gameObject.SetActive(false);
    }
    IEnumerator ResetChatTimer() {
        yield return new WaitForSeconds(2f);
        chatAvailable = true;
    }

    /// <summary>
    /// After the delay, the message goes through all the usual checks again. It is dropped if the
    /// battle state or mute setting has changed.
    /// </summary>
    IEnumerator DisplayDelayedChat(int chatMsgIndex, bool isPlayer, float delay) {
        yield return new WaitForSeconds(delay);
        DisplayChatMessage(chatMsgIndex, isPlayer);
    }
    IEnumerator ChatAIResponse(int playerMsgIndex) {
        // scripted AI gets INSTANT reaction
        if (IsAgainstExpectedAI()) {
            yield return new WaitForSeconds(2f);
            DisplayChatMessage(playerMsgIndex, false);
            yield break;
        }
            
        // The integer Random.Range excludes its max, so this is 0 or 1, giving a 50% chance to
        // reply.
        bool aiRespond = Random.Range(0, 2) > 0;
        if (!aiRespond || (enemyRawBattleData.deckWarlord.chatMessages == null || enemyRawBattleData.deckWarlord.chatMessages.Length <= 0))
            yield break;
        // use random delay
        yield return new WaitForSeconds(Random.Range(1.5f, 8f));
        // This picks an index from 0 to Length-1. The Length > 0 check above guarantees there is
        // at least one message.
        int aiChatMsg = Random.Range(0, enemyRawBattleData.deckWarlord.chatMessages.Length);
        DisplayChatMessage(aiChatMsg, false);
    }
    // battle queue methods
    public void AddAutoActionToQueue(BattleAction battleAction, int priority) {
        // In the tutorial, queuing any action during the player's turn stops the pointer hint.
        if (matchType == MatchType.Tutorial && IsPlayerTurn())
            tutorialPointer.StopAnim();

        // Priority 0 goes to the main action queue, and only these actions are registered as
        // player actions. Priority 1 is the instant queue and 2 is the interrupt queue. Any other
        // value is logged and dropped.
        switch (priority) {
            case 0:
                actionQueue.Add(battleAction);
                RegisterPlayerAction(battleAction);
                break;
            case 1:
                instantQueue.Add(battleAction);
                break;
            case 2:
                interruptQueue.Add(battleAction);
                break;
            default:
                Debug.LogError("Tried to create battleAction with wrong priority level " + priority);
                break;
        }
    }

#region Action Resolving
    void ResolveAction(BattleAction battleAction) {
        // check invalid action types
        if (battleAction.actionType == BattleActionType.Nothing) {
            Debug.LogWarning("Trying to resolve undefined battleAction");
            resolvingActionFlag = false;
            return;
        }

        // stop the clock
        clockManager.PauseClock();

        // start decoding the battle action
        switch (battleAction.actionType) {
            // At the start of a PvP turn the comms action counter is reset, and the action
            // finishes at once with no animation.
            case BattleActionType.startPvPTurn:
                commsManager.ResetActionCounter();
                FinishResolvingAction();
                break;
            case BattleActionType.drawCard:
                StartCoroutine(ResolveDrawCard(battleAction.isPlayer));
                break;
            case BattleActionType.attack:
                StartCoroutine(ResolveAttack(battleAction));
                break;
            case BattleActionType.playCardFromHand:
                StartCoroutine(ResolvePlayCardFromHand(battleAction));
                break;
            case BattleActionType.backLash:
                StartCoroutine(ResolveBackLash(battleAction.actingCard));
                break;
            case BattleActionType.minionDeath:
                StartCoroutine(ResolveMinionDeath(battleAction.actingCard));
                break;
            case BattleActionType.reorderMinionsInPlay:
                StartCoroutine(ResolveReassembleMinions(battleAction.isPlayer));
                break;

            // INSTANT QUEUE
            case BattleActionType.doDamage:
                StartCoroutine(ResolveDoDamage(battleAction));
                break;
            case BattleActionType.doMultiDamage:
                StartCoroutine(ResolveMultiDamage(battleAction));
                break;
            case BattleActionType.playAnim:
                StartCoroutine(ResolveAnim(battleAction));
                break;
            case BattleActionType.abilityIconAnim:
                StartCoroutine(ResolveAbilityIconAnim(battleAction.actingCard, battleAction.waitForAnim));
                break;
            case BattleActionType.playActiveAbilityAnim:
                StartCoroutine(ResolveActiveAbilityAnim(battleAction));
                break;
            case BattleActionType.playActiveAbility:
                StartCoroutine(ResolvePlayActiveAbility(battleAction));
                break;
            case BattleActionType.heal:
                StartCoroutine(ResolveHeal(battleAction));
                break;
            case BattleActionType.changeAttack:
                StartCoroutine(ResolveChangeBaseAttack(battleAction.targetCard, battleAction.actionValue));
                break;
            case BattleActionType.changeHealth:
                StartCoroutine(ResolveChangeMaxHealth(battleAction.targetCard, battleAction.actionValue));
                break;
            case BattleActionType.addEffect:
                StartCoroutine(ResolveAddEffect(battleAction.targetCard, battleAction.cardEffect));
                break;
            case BattleActionType.addHandEffect:
                ResolveAddHandEffect(battleAction);
                break;
            case BattleActionType.removeEffect:
                StartCoroutine(ResolveRemoveEffect(battleAction.targetCard, battleAction.cardEffect));
                break;
            case BattleActionType.ensnare:
                StartCoroutine(ResolveEnsnare(battleAction.targetCard));
                break;
            case BattleActionType.summonUnit:
                StartCoroutine(ResolveSummonUnit(battleAction));
                break;
            case BattleActionType.createHandCard:
                StartCoroutine(ResolveCreateHandCard(battleAction));
                break;
            case BattleActionType.copyUnitInCemetery:
                StartCoroutine(ResolveCopyUnitInCemetery(battleAction));
                break;
			case BattleActionType.recallToHand:
				StartCoroutine(ResolveRecallToHand(battleAction));
				break;
			case BattleActionType.discardFromHand:
                StartCoroutine(ResolveDiscardFromHand(battleAction));
                break;
            case BattleActionType.stealFromHand:
                StartCoroutine(ResolveStealFromHand(battleAction));
                break;
            case BattleActionType.stealMinion:
                StartCoroutine(ResolveStealMinion(battleAction));
                break;
            case BattleActionType.exchangeMinion:
                StartCoroutine(ResolveExchangeMinion(battleAction));
                break;
            case BattleActionType.transformUnit:
                ResolveTransformUnit(battleAction);
                break;
            case BattleActionType.disenchantUnit:
                ResolveDisenchantUnit(battleAction);
                break;
            case BattleActionType.manaBuff:
            case BattleActionType.refillMana:
                ResolveManaBuff(battleAction);
                break;
            case BattleActionType.endTurn:
                StartCoroutine(ResolveEndTurn(battleAction));
                break;
            case BattleActionType.remotePlayerAction:
                // A remote action is parsed into a local action and resolved through this same
                // switch, so it is handled like a locally created one.
                ResolveAction(ParseEnemyAction(battleAction.playerAction));
                break;
            default:
                Debug.LogError("Trying to resolve battleAction with unknown type " + battleAction.actionType);
                break;
        }
    }

    IEnumerator ResolveDrawCard(bool playerDrawing) {
        // resolve deck to draw from
        PlayerHand targetHand = playerDrawing? playerHand : enemyHand;
        List<CardScript> targetDeck = playerDrawing? playerShuffledDeck : enemyShuffledDeck;
        // if there are cards left in the deck
        if (targetDeck.Count > 0) {
            // Index 0 is the top of the deck. With Count 3, card 0 is drawn, card 1 is activated,
            // and after the removal card 1 becomes the new top. With Count 1, nothing extra is
            // activated.
            Debug.Log("Drawing a card from player " +  playerDrawing + ", card drawn " + targetDeck[0].cardName + ", cards left: " + targetDeck.Count);
            // keep next card in deck activated, so it's ready for its turn to be ripped
            if (targetDeck.Count > 1)
                targetDeck[1].gameObject.SetActive(true);
            // add top card from deck to hand
            yield return StartCoroutine(targetHand.AddDrawnCardToHand(targetDeck[0]));

            // remove top card from deck
            targetDeck.RemoveAt(0);

            // reset fatigue
            if (playerDrawing)
                playerFatigue = 0;
            else
                enemyFatigue = 0;

        } else {
            Debug.Log("Tring to draw from empty deck");
            yield return StartCoroutine(ResolveFatigue(playerDrawing));
        }
        FinishResolvingAction();
    }

    IEnumerator ResolveAttack(BattleAction battleAction) {
        // check if battle action is still valid
        if (!IsValidAttackTarget(battleAction.actingCard, battleAction.targetCard, false)) {
            // if this would break a PvP game, it's because one battler tried to do something illegal. Better stop the game on both sides
            if (IsNetworkedGame() && !battleAction.isPlayer)
                CancelMatchResult(true, "Need to cancel attack from " + battleAction.actingCard.cardName + " because target is no valid " + battleAction.targetCard.cardName);

            // if we are the battler at fault in PvP netwoked game, or if we are just playing against the AI, we can just cancel this action and return the unit/hero to the prederminmed pos
            else {
                Debug.Log("Cancelling attack on minion " + battleAction.targetCard.cardName + " from " + battleAction.actingCard.cardName);
                yield return StartCoroutine(battleAction.actingCard.CancelAttack());
                RegisterPlayerActionCancelled(battleAction);
                FinishResolvingAction();
                yield break;
            }
        }

        Debug.Log("Resolving attack on minion " + battleAction.targetCard.cardName + " from " + battleAction.actingCard.cardName);

        // send battle action to enemy to run on his side
        if (IsNetworkedGame() && battleAction.isPlayer)
            RemoteSendBattleAction(battleAction, true);

        // remove stealth of attacker (if any)
        if (battleAction.actingCard.stealth)
            yield return StartCoroutine(battleAction.actingCard.RemoveStealth());

        // play targetting animation on enemy side attack
        if (!battleAction.actingCard.isPlayer) {
            yield return StartCoroutine(EnemyTargettingAnim(battleAction.actingCard.cardImage.transform.position, battleAction.targetCard.cardImage.transform.position));
        }

        // check if attacker is has berserk, and select a new random target if he is
        CardScript finalTarget = battleAction.targetCard;
        // Berserk swaps in a random target. Animations and damage use finalTarget, while the
        // berserk path of the melee animation goes from the chosen target to the final one.
        if (battleAction.actingCard.currentBerserk) {
            finalTarget = GetRandomAttackTarget(cardTracked);
        }

        // play non/ranged attack anim, then cause damage to target
        // if attacker is ranged, then we simple do the ranged attackAnim before causing damage
        if (battleAction.actingCard.currentRanged) {
            if (battleAction.actingCard.currentBerserk)
                yield return StartCoroutine(battleAction.actingCard.ActivateTraitAnim(DefinedTrait.berserk));
            yield return StartCoroutine(battleAction.actingCard.RangedAttackAnim(finalTarget.cardImage.transform.position));
        } else {
            // if attacker is non-ranged (normal minion), we have more realistic attack anim
            if (battleAction.actingCard.currentBerserk) {
                // if berserk, we have two anims - crazy attack followed by a regular attack
                // a) crazy attack anim types
                Vector2 intermediatePos = battleAction.actingCard.GetIntermediateBerserkAttackPos(battleAction.targetCard.cardImage.transform.position, finalTarget.cardImage.transform.position);
                yield return StartCoroutine(battleAction.actingCard.BerserkAttackAnim(intermediatePos));
                // 2) cause damage - defender recoils, attacker shakes
                finalTarget.ReceiveAttackAnim(intermediatePos, battleAction.actingCard);
            } else {
                // if it's a standard attack we just launch the attackAnim and recoil on target
                finalTarget.ReceiveAttackAnim(battleAction.actingCard.transform.position, battleAction.actingCard);
            }
            // after causing recoil on the defender, the attacker comes back and than it's all done
            yield return StartCoroutine(battleAction.actingCard.AttackAnim(finalTarget.cardImage.transform.position));
        }

        // damage is about to happen, let's start by backing up the attackerDamage
        List<CardScript> allUnits = GetAllCardsInPlay();
        DamageInfo attackerDamage = new DamageInfo(battleAction.actingCard, battleAction.actingCard.currentAttack, DamageType.Attack);
        // Damage types modifiers are applied before effect (reduce damage, redirect shadow or untargettable)
        DamageInfo adjustedAttackerDamage = finalTarget.GetAdjustedDamage(attackerDamage);
        int highestDamage = adjustedAttackerDamage.damageValue;

        // A ranged attacker, or a target whose attack is zero or negative, deals damage one way
        // only. Otherwise both units hit each other.
        if (battleAction.actingCard.currentRanged || finalTarget.currentAttack <= 0) {
            // if ranged we just cause the attacker the damage
			for (int i = 0; i < allUnits.Count; i++) {
                allUnits[i].ResolveDamageDealt(finalTarget, adjustedAttackerDamage);
            }
            if (battleAction.actingCard.currentRanged) {
                // Below 8 plays the small sound, so 7 is small and 8 is big. In melee,
                // highestDamage is the larger of the two hits.
                PlaySound(highestDamage < 8? BattleSounds.SmallRange : BattleSounds.BigRange);
            } else {
                PlaySound(highestDamage < 8? BattleSounds.SmallDamage : BattleSounds.BigDamage);
            }
            yield return StartCoroutine(finalTarget.ReceiveDamage(adjustedAttackerDamage));
        } else {
            // if not ranged, we have combat damage - both units get damaged
            // again, backup defender damage before doing damage
            DamageInfo defenderDamage = new DamageInfo(finalTarget, finalTarget.currentAttack, DamageType.Attack);
            DamageInfo adjustedDefenderDamage = battleAction.actingCard.GetAdjustedDamage(defenderDamage);
            // Every unit is told about both hits before either hit is applied.
            for (int i = 0; i < allUnits.Count; i++) {
                allUnits[i].ResolveDamageDealt(finalTarget, adjustedAttackerDamage);
                allUnits[i].ResolveDamageDealt(battleAction.actingCard, adjustedDefenderDamage);
            }
            if (adjustedDefenderDamage.damageValue > highestDamage) {
                highestDamage = adjustedDefenderDamage.damageValue;
            }
            // launch the defender's damage before awaiting the attacker's to save time
            StartCoroutine(finalTarget.ReceiveDamage(adjustedAttackerDamage));
            yield return StartCoroutine(battleAction.actingCard.ReceiveDamage(adjustedDefenderDamage));
        }
		for (int i = 0; i < allUnits.Count; i++) {
            allUnits[i].ResolveUnitAttacked(battleAction.actingCard, finalTarget);
        }

        // Add new action to reorganize units after death/dissolve
        AddReassembleMinionsOrder(battleAction.actingCard.isPlayer);

        // Update cemetery
        CemeteryAction newCemeteryAction = new CemeteryAction();
        newCemeteryAction.actionType = CemeteryActionType.attack;
        newCemeteryAction.actingCard = battleAction.actingCard.rawCardData;
        newCemeteryAction.actingCardIsPlayer = battleAction.actingCard.isPlayer;
        // The cemetery records the chosen target, not the berserk replacement.
        newCemeteryAction.targetCard1 = battleAction.targetCard.rawCardData;
        newCemeteryAction.targetCard1IsPlayer = battleAction.targetCard.isPlayer;
        cemeteryManager.AddNewActionToCemetery(newCemeteryAction);

        // Coroutine finished
        if (matchType == MatchType.Tutorial && IsPlayerTurn()) {
            // AI - CHOICE - NORMAL (end of set of actions)
            aiScriptedmanager.PlayerChoiceAction();
            tutorialPointer.StopAnim();
        }
        FinishResolvingAction();
    }

    IEnumerator ResolvePlayCardFromHand(BattleAction battleAction) {
        PlayerHand handMgr = battleAction.actingCard.isPlayer? playerHand : enemyHand;
        
        // first, check if battle action is still valid...
        // we save the index of the card in hand and pass to CanPlayCard so it determines where to play this card
        int cardInHandIndex = handMgr.GetIndexOfCard(battleAction.actingCard);
        // The hand index goes into actionValue before CanPlayCard runs, because CanPlayCard reads
        // it to decide where the card is played.
        battleAction.actionValue = cardInHandIndex;
        if (!CanPlayCard(battleAction.actingCard, false, false, true)) {
            // if this would break a PvP game, it's because one battler tried to do something illegal. Better stop the game on both sides
            if (IsNetworkedGame() && !battleAction.isPlayer)
                CancelMatchResult(true, "Need to cancel card played " + battleAction.actingCard.cardName);

            // if we are the battler at fault in PvP networked game, or if we are just playing against the AI, we can just return the card...
            else {
                Debug.Log("Can't play card once resolving action. Returning it to hand");
                battleAction.actingCard.MoveBackToHand();
				handMgr.HandCardReleased();
                RegisterPlayerActionCancelled(battleAction);
                FinishResolvingAction();
                yield break;
            }
        }
            
        // make sure enemy card is at hand's position (we need to repair its pos & rot & fade in)
        if (battleAction.fromEnemyHand) {
            PlaySound(BattleSounds.MoveCardIntoBattle);
            yield return StartCoroutine(battleAction.actingCard.PlayEnemyCard());
        }

        Debug.Log("Playing card " + battleAction.actingCard.cardName + "; from enemy hand? " + battleAction.fromEnemyHand);
        // Remove from hand and apply effect
        int indexInHand = handMgr.currentHand.IndexOf(battleAction.actingCard);
        handMgr.RemoveCardFromHand(battleAction.actingCard);

        // shortcuts for common references
        MinionManager minionMgr = battleAction.actingCard.isPlayer ? playerMinionManager : enemyMinionManager;

        // POST PONE FATIGUE RECHARGE UNTIL PLAYING THE CARD SUCCESSFULLY ON FIELD
        bool costUnpaid = true;
        // Only a local player's targeted minion that has a valid target delays paying its cost.
        // Its target is picked after it lands, and a cancelled pick sends the card back unpaid.
        // Every other card pays here, before any animation runs.
        if (!((battleAction.actingCard.isPlayer) && (battleAction.actingCard.cardType == CardTypeOptions.minion)
            && battleAction.actingCard.targeted && IsThereValidUnitTarget(battleAction.actingCard))) {
            PayCardCost(battleAction.actingCard);
            costUnpaid = false;
        }

        // this is a different family of actions, depending if we are playing a minion, a spell, etc
        switch (battleAction.actingCard.cardType) {
			case CardTypeOptions.minion:

                PlaySound(BattleSounds.PlayMinionFromHand);
                // first make room in the battlefield for the new minion, then insert it in the new position and start told battle minion routine
                yield return StartCoroutine(minionMgr.PlayMinionFromHand(battleAction.actingCard, battleAction.targetPosition, globalVars.timeToScaleIntoMoving));
                yield return StartCoroutine(battleAction.actingCard.MinionPlayedIntoField(globalVars.timeToScaleIntoMoving, unitInPlayCounter, true));
                // The counter is passed in before it increments, so each minion or building played
                // gets its own value.
                unitInPlayCounter++;

                // if we're playing a player minion over a unitTarget
                if (battleAction.actingCard.isPlayer && battleAction.actingCard.targeted) {
                    Debug.Log("Played targeted unit " + battleAction.actingCard.cardName);

                    // check if there is a target at all...
                    if (IsThereValidUnitTarget(battleAction.actingCard)) {
                        Debug.Log("Start process to choose target for targeted unit " + battleAction.actingCard.cardName);

                        // if there is indeed at least one valve target available let's call this process...
                        yield return StartCoroutine(ChooseUnitTarget(battleAction.actingCard));

                        // ...and see if the player had a change of heart and cancelled the selection...
                        if (battleAction.actingCard == targetedUnitTarget) {
                            Debug.Log("Didn't choose valid target for targeted unit " + battleAction.actingCard.cardName + ", returning it to hand");
                            minionMgr.RemoveMinion(battleAction.actingCard);
                            // return to hand (the card will remove its cost effects when being transformed back to card)
                            battleAction.actingCard.GetAndRemoveCostEffects();
                            yield return StartCoroutine(battleAction.actingCard.TransformUnitInPlayToCard());
                            yield return StartCoroutine(handMgr.AddCardNotDrawnToHandAtIndex(battleAction.actingCard, indexInHand));
                            RegisterPlayerActionCancelled(battleAction);
							FinishResolvingAction();
							yield break;
						} else {
                            Debug.Log("Chosen valid target " + targetedUnitTarget.cardName + " for targeted unit " + battleAction.actingCard.cardName);
                            battleAction.targetCard = targetedUnitTarget;
                        }

                    // if there is no valid target, the target is the same card
                    } else
                        battleAction.targetCard = battleAction.actingCard;
                }
                // AI plays a targeted card but there are no valid target, so the card's on target is null
                if (!battleAction.actingCard.isPlayer && battleAction.actingCard.targeted && !IsThereValidUnitTarget(battleAction.actingCard))
                    battleAction.targetCard = null;
                    
                // The minion resolves its own play first. Other units are notified further down.
                battleAction.actingCard.ResolveCardPlayed(battleAction.actingCard, battleAction.targetCard);
                break;

			case CardTypeOptions.building:
                PlaySound(BattleSounds.PlayMinionFromHand);
                // first make room in the battlefield for the new minion, then insert it in the new position and start told battle minion routine
                yield return StartCoroutine(minionMgr.PlayMinionFromHand(battleAction.actingCard, battleAction.targetPosition, globalVars.timeToScaleIntoMoving));
                yield return StartCoroutine(battleAction.actingCard.MinionPlayedIntoField(globalVars.timeToScaleIntoMoving, unitInPlayCounter, true));
                unitInPlayCounter++;
                // A building always targets itself.
                battleAction.actingCard.ResolveCardPlayed(battleAction.actingCard, battleAction.actingCard);
                break;

            case CardTypeOptions.nonTargetSpell:
                PlaySound(BattleSounds.PlaySpell);
                yield return StartCoroutine(battleAction.actingCard.NonTargetSpellPlayed(globalVars.timeToDissolveSpellCard));
                break;

            case CardTypeOptions.targetedSpell:
                // play targetting animation for enemy targeted spells
                if (battleAction.fromEnemyHand) {
                    // An enemy targeted spell animates from the enemy hero's position to the
                    // target.
                    yield return StartCoroutine(EnemyTargettingAnim(GetHeroPos(false), battleAction.targetCard.transform.position));
                    // stop the targeting animation once it has been played
                    StopTargetedSpellAnim();
                }
                battleAction.actingCard.TargetedSpellPlayed(battleAction.actingCard, battleAction.targetCard);
                break;
        }

        // postponed fatigue recharge
        if (costUnpaid) {
            PayCardCost(battleAction.actingCard);
            Debug.Log("Postponed PayCardCost");
        }
        
        // send battle action to enemy to run on his side
        if (battleAction.isPlayer && IsNetworkedGame())
            RemoteSendBattleAction(battleAction, true);

        // get card effects and destroy card
        List<CardEffect> costEffects = battleAction.actingCard.GetAndRemoveCostEffects();

        // we use the opportunity to inform the player's hand that the card is destroyed
        handMgr.CardPlayedWithEffects(costEffects);

        // notify every other unit in play about the card played
		List<CardScript> allUnits = GetAllCardsInPlay();
		for (int i = 0; i < allUnits.Count; i++) {
            // The acting card is skipped because it already resolved its own play above for
            // minions and buildings.
            if (allUnits[i] != battleAction.actingCard)
                allUnits[i].ResolveCardPlayed(battleAction.actingCard, battleAction.targetCard);
        }
        
        // Combat log and cemetery update
        if (battleAction.actingCard.isPlayer) {
            // Play statistics are recorded only for the local player's cards.
            playerData.PlayedCard(GameMenuManager.playMode, battleAction.actingCard.rawCardData);
        }
        CemeteryAction newCemeteryAction = new CemeteryAction();
        newCemeteryAction.actionType = CemeteryActionType.playCard;
        newCemeteryAction.actingCard = battleAction.actingCard.rawCardData;
        newCemeteryAction.actingCardIsPlayer = battleAction.actingCard.isPlayer;
        // Spells and targeted minions may have no target, in which case the cemetery entry has no
        // target card.
        if (battleAction.targetCard != null) {
            newCemeteryAction.targetCard1 = battleAction.targetCard.rawCardData;
            newCemeteryAction.targetCard1IsPlayer = battleAction.targetCard.isPlayer;
        }
        cemeteryManager.AddNewActionToCemetery(newCemeteryAction);

        // Coroutine finished
        if (matchType == MatchType.Tutorial && IsPlayerTurn()) {
            // AI - CHOICE - NORMAL (end of set of actions)
            aiScriptedmanager.PlayerChoiceAction();
            tutorialPointer.StopAnim();
        }
        FinishResolvingAction();
    }

    IEnumerator ResolveBackLash(CardScript actingMinion) {
        // first, check if battle action is still valid...
        if (actingMinion.cardState != CardStateOptions.waitingToDie) {
            Debug.LogWarning("Can't ResolveBackLash on " + actingMinion.cardName + " because state is " + actingMinion.cardState);
            FinishResolvingAction();
            yield break;
        }
        
        // Add new action to reorganize units after death/dissolve
        AddReassembleMinionsOrder(actingMinion.isPlayer);

        // process backlash on the dying card itself
        bool waitForBacklash = actingMinion.ResolveDeadCard(actingMinion);

        // tell everyone else that this card is dying
        List<CardScript> allUnits = GetAllCardsInPlayAndInHand();
        for (int i = 0; i < allUnits.Count; i++) {
            if (allUnits[i] != actingMinion)
                allUnits[i].ResolveDeadCard(actingMinion);
        }

        // wait just a little to let other cards finish whatever they're doing and start them in the correct order
        if (waitForBacklash) {
            // The 2 s wait happens only when the dying card's own backlash asked for it.
            yield return new WaitForSeconds(2f);
        }

        FinishResolvingAction();
    }

    void AddReassembleMinionsOrder(bool isPlayer) {
        BattleAction newAction = new BattleAction();
        newAction.actionType = BattleActionType.reorderMinionsInPlay;
        newAction.isPlayer = isPlayer;
        AddAutoActionToQueue(newAction, globalVars.instantPriority);
    }

    IEnumerator ResolveMinionDeath(CardScript actingMinion) {
        Debug.Log("ResolveMinionDeath called for " + actingMinion.cardName);
        // first, check if battle action is still valid...
        if (actingMinion.cardState != CardStateOptions.waitingToDie) {
            Debug.LogWarning("actingMinion can't die because state is " + actingMinion.cardState);
            FinishResolvingAction();
            yield break;
        }
        // remove the minion from the collection
        MinionManager minionMgr = actingMinion.isPlayer ? playerMinionManager : enemyMinionManager;
        // The minion is removed from its manager and the reorder is queued before the death
        // animation plays.
        minionMgr.RemoveMinion(actingMinion);
        // Add new action to reorganize units after death/dissolve
        AddReassembleMinionsOrder(actingMinion.isPlayer);
        yield return StartCoroutine(actingMinion.MinionDeath(false));

        // register enemy units killed
        if (!actingMinion.isPlayer) {
            // Only enemy units killed are counted in the player's statistics.
            playerData.KilledUnit(GameMenuManager.playMode, actingMinion.rawCardData);
        }
		// Both hands refresh their card effects, since the board has changed.
		playerHand.UpdateCardEffects(false);
		enemyHand.UpdateCardEffects(false);
        FinishResolvingAction();
    }
#endregion
}
