/*
 * Drives a card battle from the end of the mulligan to the post-match screen, using coroutines
 * that hand off to each other. FinishMulligan starts StartBattlePhase, which starts NextTurn for
 * whichever side goes first; later turns come from queued endTurn actions, and the AI loop in
 * PlayAi, the player's EndTurnClick and EndAITurn queue those actions. Most steps wait on
 * WaitForEmptyActionQueue so queued actions finish before the next phase. DeadHero ends the match:
 * it freezes the UI, saves the result asynchronously and runs BattleFinished in parallel.
 * BattleFinished waits for the ranked result through the shared _rankedMatchResult and
 * failedToLoadRankedResult fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using Photon.Realtime;
using I2.Loc;
using System;

public partial class BattleManager : MonoBehaviour 
{
	/// <summary>
	/// Polls every 0.3 s until the enemy's mulligan and its acknowledgement have both arrived. It
	/// then finishes the two hands in turn order, so the side going first resolves first. Only the
	/// player hand's CompleteMulliganPhase is awaited; the enemy's runs alongside it. Warlord
	/// abilities and the defense bonus are applied before the battle phase starts, and the battle
	/// phase is started without waiting for it.
	/// </summary>
	IEnumerator FinishMulligan () {
		Debug.Log ("Waiting for enemy mulligan: " + waitingForEnemyMulligan + ", waitingForMulliganAck " + waitingForMulliganAck);
		if (waitingForEnemyMulligan) mulliganText.text = LocalizationManager.GetTermTranslation ("Battle/Mulligan/WaitEnemy");
		while (waitingForEnemyMulligan || waitingForMulliganAck) yield return new WaitForSeconds (0.3f);
		Debug.Log ("Finished waitingForEnemyMulligan");
		mulliganText.gameObject.SetActive (false);
		if (playerGoesFirst) {
			yield return StartCoroutine (playerHand.FinishMulligan ());
			yield return StartCoroutine (enemyHand.FinishMulligan ());
		} else {
			yield return StartCoroutine (enemyHand.FinishMulligan ());
			yield return StartCoroutine (playerHand.FinishMulligan ());
		}
		Debug.Log ("Completing mulligan phase");
		shade.SwitchShade (false, true);
		StartCoroutine (enemyHand.CompleteMulliganPhase ());
		yield return StartCoroutine (playerHand.CompleteMulliganPhase ());
		yield return new WaitForSeconds (globalVars.introStageStepTime);
		ActivateWarlordAbilities (true);
		ActivateWarlordAbilities (false);
		ActivateDefenseBonus ();
		GetHero (true).DisplayWarlordAbilityIcon ();
		GetHero (false).DisplayWarlordAbilityIcon ();
		StartCoroutine (StartBattlePhase ());
	}

	/// <summary>
	/// The defense bonus goes only to the side that does not go first. If playerGoesFirst is true,
	/// !playerGoesFirst selects the enemy's bonus and the enemy hero.
	/// </summary>
	private void ActivateDefenseBonus () {
		RawCardScript defenseBonusCard = GetWarlordDefenseBonus (! playerGoesFirst);
		if (defenseBonusCard != null) {
			Debug.Log ("Triggering defenseBonus " + defenseBonusCard.cardName);
			defenseBonusCard.TriggerDefenseBonus (this, GetHero (! playerGoesFirst));
		}
	}

	/// <summary>
	/// The chosen bonus enum is used as an array index. Null is returned when that index is past
	/// the warlord's defenseBonus array or the warlord level is below the card's levelUnlock. For
	/// example, with three bonuses, chosen index 1, levelUnlock 4 and warlordLevel 3, the result is
	/// null.
	/// </summary>
	public RawCardScript GetWarlordDefenseBonus (bool isPlayer) {
		var rawData = (isPlayer) ? playerRawBattleData : enemyRawBattleData;
		if ((int)rawData.chosenDefenseBonus < rawData.deckWarlord.defenseBonus.Length) {
			var defenseBonusCard = rawData.deckWarlord.defenseBonus [(int)rawData.chosenDefenseBonus];
			if (defenseBonusCard.levelUnlock <= rawData.warlordLevel) return defenseBonusCard;
		}
		return null;
	}

	/// <summary>
	/// Switches the battle into match-proper state before draining the queue, so that queued
	/// actions resolve under battle rules. The enemy skills box is shown next. The delay applies
	/// only when DisplaySkills reports that there was something to show.
	/// </summary>
	IEnumerator StartBattlePhase () {
		battleStage = BattleStage.MatchProper;
		duringBattleFlag = true;
		UIstate = UIstateOptions.normalBattle;

		yield return StartCoroutine (WaitForEmptyActionQueue ());
		enemySkillsDisplay.gameObject.SetActive (true);
		var timeToMove = 0.6f;
		var enemySkillsToDisplay = enemySkillsDisplay.DisplaySkills (enemyRawBattleData, enemyRawBattleData.warlordLevel, timeToMove, cardSprites, globalVars);
		if (enemySkillsToDisplay) {
			PlaySound (BattleSounds.AbilityBoxEnter);
			yield return new WaitForSeconds (timeToMove + globalVars.timeToDisplayEnemySkills);
		}
		if (playerGoesFirst) StartCoroutine (NextTurn (true));
		else StartCoroutine (NextTurn (false));
	}

	/// <summary>
	/// Ignores a tip identical to the last one queued; earlier duplicates are not checked. When the
	/// queue is full, the entry at index 1 is dropped rather than index 0, because DisplayTip is
	/// showing index 0. With tipQueueSize 3 and [A, B, C], adding D gives [A, C, D].
	/// </summary>
	public void ShowTip (string tipText) {
		if (tipQueue.Count > 0 && tipQueue [tipQueue.Count - 1] == tipText) {
			return;
		}
		if (tipQueue.Count >= globalVars.tipQueueSize && tipQueue.Count >= 2) {
			tipQueue.RemoveAt (1);
		}
		tipQueue.Add (tipText);
		// DisplayTip activates startText while it runs, so this check keeps a second display loop
		// from starting.
		if (! startText.gameObject.activeSelf) StartCoroutine (DisplayTip ());
	}

	/// <summary>
	/// Setting waitingForTutorialTipFlag here lets other code hold until the tip is dismissed, but
	/// only for tips marked waitForTip.
	/// </summary>
	public void ShowTutorialTip (SmallTipData tipData, bool useSmirkill = false) {
		if (tipData.waitForTip) waitingForTutorialTipFlag = true;
		if (useSmirkill) StartCoroutine (smirkilTip.ShowTip (tipData));
		else StartCoroutine (tutorialTip.ShowTip (tipData));
	}

	/// <summary>
	/// Shows the head of the queue for tipDuration and then removes it. Tips added meanwhile keep
	/// the loop going, and the text hides only once the queue is empty.
	/// </summary>
	IEnumerator DisplayTip () {
		startText.gameObject.SetActive (true);
		while (tipQueue.Count > 0) {
			startText.text = tipQueue[0];
			yield return new WaitForSeconds (globalVars.tipDuration);
			tipQueue.RemoveAt (0);
		}
		startText.gameObject.SetActive (false);
	}


    /// <summary>
    /// Draws no cards itself: it queues numCards drawCard actions at instant priority for the
    /// acting side, and the action queue resolves them.
    /// </summary>
    private void FillInitialPlayerHand (int numCards, bool playerTurn) {
        Debug.Log("Filling initial player hand with " + numCards + " cards");
		for (int i = 0; i < numCards; i++) {
			BattleAction action = new BattleAction ();
			action.actionType = BattleActionType.drawCard;
			action.isPlayer = playerTurn;
			AddAutoActionToQueue (action, globalVars.instantPriority);
		}
    }


    /// <summary>
    /// Takes the top card of the side's shuffled deck and removes it from the deck. The next card,
    /// if any, is also activated. An empty deck logs an error and returns null, so callers must
    /// handle null.
    /// </summary>
    public CardScript GetMulliganCard (bool isPlayer) {
        List<CardScript> shuffledDeck = (isPlayer) ? playerShuffledDeck : enemyShuffledDeck;
        if (shuffledDeck.Count > 1) shuffledDeck[1].gameObject.SetActive(true);
        if (shuffledDeck.Count > 0) {
            shuffledDeck[0].gameObject.SetActive(true);
            CardScript drawnCard = shuffledDeck[0];
            shuffledDeck.RemoveAt(0);
            return drawnCard;
        } else {
            Debug.LogError("Not enough cards to Mulligan for player " + isPlayer);
            return null;
        }
    }




	/// <summary>
	/// The localized message is used as a string.Format pattern, with the opponent's PlayFab ID as
	/// argument 0.
	/// </summary>
	public void ShareScreenResult () {
		var shareMessage = ScriptLocalization.Get ("Sharing/BattleResult");
		Debug.Log ("ShareScreenResult with opponentName " + opponentPlayfabID);
		playerData.ShareScreenPicture (string.Format (shareMessage, opponentPlayfabID), ShareLocation.endMatch);
	}

	/// <summary>
	/// isPlayerY names the side whose hero died, and the winner is the other side. If the match
	/// never left the wait-for-opponent state, the method only leaves the room and saves no result.
	/// Otherwise it freezes the UI, computes the winner and score, and starts the save and the
	/// end-of-battle animation together.
	/// </summary>
	public void DeadHero (bool isPlayerY, BattleResult battleResult) {
		Debug.Log ("called DeadHero, isPlayer " + isPlayerY + ", battleResult " + battleResult + ", UIstate " + UIstate);
		battleStage = BattleStage.PostBattle;
		// StopCoroutine with a string stops only coroutines that were started by that same name.
		StopCoroutine ("AttemptReconnect");
		StopCoroutine ("ForfeitDisconnectedEnemy");
		StopCoroutine ("MulliganCountdown");
		if (GameStaticData.musicOn) bgAudioSource.FadeOut (0.15f);
		if (UIstate == UIstateOptions.waitForOpponent) {
			StopCoroutine ("WaitForHumanOpponent");
			battleNetworkManager.LeaveBattle ();
			return;
		}
		playerHand.stopMulliganFlag = true;
		enemyHand.stopMulliganFlag = true;
		if (UIstate == UIstateOptions.mulligan) {
			Debug.Log ("Stopping mulligan");
			mulliganButton.gameObject.SetActive (false);
			mulliganText.gameObject.SetActive (false);
			for (int i = 0; i < playerHand.currentMulligan.Count; i++) {
				playerHand.currentMulligan [i].gameObject.SetActive (false);
			}
			for (int i = 0; i < enemyHand.currentMulligan.Count; i++) {
				enemyHand.currentMulligan[i].gameObject.SetActive (false);
			}
		}
		UIstate = UIstateOptions.inactive;
		Debug.Log ("UIstate set to inactive by DeadHero method");
		duringBattleFlag = false;
		battleFinishedFlag = true;
		clockManager.StopClock ();
        if (settingsPopup.gameObject.activeSelf) StartCoroutine(settingsPopup.ClosePopup(0.1f));
        if (chatPopup.gameObject.activeSelf) StartCoroutine(chatPopup.ClosePopup(0.1f));
        if (disconnectPopup.gameObject.activeSelf) StartCoroutine(disconnectPopup.ClosePopup(0.1f));
        activeSkillDesc.gameObject.SetActive (false);
		// Duration uses local DateTime.Now against matchStartTime and is stored as fractional
		// minutes.
		TimeSpan timeSpan = System.DateTime.Now.Subtract (matchStartTime);
		float matchDurationMin = (float) timeSpan.TotalMinutes;
		var battleWinner = (isPlayerY) ? BattleWinner.Enemy : BattleWinner.Player;
		var winner = GetHero (! isPlayerY);
		// A draw is declared when the surviving hero is itself already dying or in the cemetery,
		// or when the result came from the draw button.
		if (winner.cardState == CardStateOptions.waitingToDie || winner.cardState == CardStateOptions.inCemetery || battleResult == BattleResult.DrawButton) battleWinner = BattleWinner.Draw;
		if (matchType == MatchType.Tutorial) playerData.GameAnalytics.SendTutorialFinished (turnCounter, ! isPlayerY, playerData.tutorialStageIndex);
		Debug.Log ("Saving match result");
		// Stored in fields so that ResendMatchResult can retry the same save after a failure.
		_battleResult = battleResult;
		_battleWinner = battleWinner;
		_matchDurationMin = matchDurationMin;
		// Score is 1 for a win, 0 for a loss and 0.5 for a draw.
		var matchScore = (battleWinner == BattleWinner.Player) ? 1f : ((battleWinner == BattleWinner.Enemy) ? 0f : 0.5f);
		// For a loss or a draw the flag is set at once; for a win it is set only when the save
		// callback reports success.
		if (battleWinner != BattleWinner.Player) {
			finishedSavingMatchResultFlag = true;
		}
		// Read before the save call so that BattleFinished animates XP from the value held when
		// the match ended.
		var startingPlayerXP = playerData.currentHero.expPoints;
		playerData.SaveMatchResult (matchType, matchScore, opponentPlayfabID, battleResult, globalVars, (success, error, result) => {
			if (success) {
				finishedSavingMatchResultFlag = true;
				playerData.UploadOnlineQuestCountersData (false);
				// A successful save without a ranked result sets failedToLoadRankedResult, which
				// releases BattleFinished's wait loop.
				if (result != null) _rankedMatchResult = result;
				else {
					Debug.Log ("_rankedMatchResult = null, so set failedToLoadRankedResult to true");
					failedToLoadRankedResult = true;
				}
				// Event AI matches report the event stage's enemy deck ID instead of an opponent
				// player ID.
				var enemyDeckId = (matchType == MatchType.EventAI) ? GameMenuManager.eventStageData.EnemyDeckID : opponentPlayfabID;
				playerData.GameAnalytics.SendMatchResultGA (matchType, (battleWinner == BattleWinner.Player), IsNetworkedGame(), battleResult, matchDurationMin, enemyRawBattleData, enemyDeckId, playerData.currentPlayerDeck);
			} else {
				if (error != null) Debug.LogError ("SaveMatchResult error: " + error.ErrorMessage);
				// On failure the reconnect popup is opened; from there the match result can be
				// resent or the match cancelled.
				reconnectPopup.gameObject.SetActive (true);
				StartCoroutine (reconnectPopup.OpenPopup (0.15f));
			}
		});
		// Started without waiting for the save, so the death animations run while the network call
		// is pending.
		StartCoroutine (BattleFinished (battleWinner, startingPlayerXP, battleResult));
	}


	/// <summary>
	/// Retries the save with the winner, result and duration stored by DeadHero, under a spinner.
	/// On success it closes the reconnect popup. On failure it only logs, leaving the popup open
	/// for another try.
	/// </summary>
	public void ResendMatchResult () {
		blockingOverlay.StartSpinning (true);
		var matchScore = (_battleWinner == BattleWinner.Player) ? 1f : ((_battleWinner == BattleWinner.Enemy) ? 0f : 0.5f);
		playerData.SaveMatchResult (matchType, matchScore, opponentPlayfabID, _battleResult, globalVars, (success, error, result) => {
			blockingOverlay.StopSpinning ();
			if (success) {
				finishedSavingMatchResultFlag = true;
				playerData.UploadOnlineQuestCountersData (false);
				if (result != null) _rankedMatchResult = result;
				else {
					Debug.Log ("ResendMatchResult _rankedMatchResult = null, so set failedToLoadRankedResult to true");
					failedToLoadRankedResult = true;
				}
				playerData.GameAnalytics.SendMatchResultGA (matchType, (_battleWinner == BattleWinner.Player), IsNetworkedGame(), _battleResult, _matchDurationMin, enemyRawBattleData, opponentPlayfabID, playerData.currentPlayerDeck);
				StartCoroutine (reconnectPopup.ClosePopup (0.15f));
			} else if (error != null) {
				Debug.Log ("ResendMatchResult error: " + error.ErrorMessage);
			}
		});
	}

	/// <summary>
	/// Gives up on the match result: it notifies PlayerData with the battle and UI state, then
	/// leaves the battle. With showMessage, leaving waits until the player dismisses the sync error
	/// message; otherwise it leaves at once.
	/// </summary>
	public void CancelMatchResult (bool showMessage = false, string errorLog = "") {
		Debug.LogError ("CancelMatchResult: " + errorLog);
		UIstate = UIstateOptions.inactive;
		StartCoroutine (reconnectPopup.ClosePopup (0.15f));
		if (GameStaticData.musicOn) bgAudioSource.FadeOut (globalVars.timeToShowHero);
		playerData.CancelMatch (opponentPlayfabID, IsDuringBattle(true), GetUIState().ToString());
		Debug.Log ("CancelMatchResult showMessage " + showMessage);
		StartCoroutine (messagePopup.OpenPopup (0.3f));
		if (showMessage) {
			messagePopup.ShowMessage (ScriptLocalization.Get ("Battle/SyncError"), result => {
				StartCoroutine (messagePopup.ClosePopup (0.3f));
				battleNetworkManager.LeaveBattle ();
			});
		} else battleNetworkManager.LeaveBattle ();
	}

	/// <summary>
	/// Plays the losing side's deaths, then hides hands and tips. Tutorials branch to the lesson or
	/// a restart. Other matches slide in the result panels, wait for the ranked result when ratings
	/// are affected, show rating and gem changes, run the XP bar and finally leave the battle.
	/// </summary>
	IEnumerator BattleFinished (BattleWinner battleWinner, int startingPlayerXP, BattleResult battleResult) {
		blockingOverlay.StopSpinning ();
		tutorialPointer.StopAnim ();
		yield return new WaitForSeconds (1f);
		// A draw sets both flags, so both sides play their death animations.
		var playerLost = battleWinner == BattleWinner.Enemy | battleWinner == BattleWinner.Draw;
		var enemyLost = battleWinner == BattleWinner.Player | battleWinner == BattleWinner.Draw;
		if (battleResult == BattleResult.Forfeit) {
			// The forfeit chat message is attributed to whichever side lost.
			DisplayChatMessage (-1, (battleWinner == BattleWinner.Enemy), true);
			yield return new WaitForSeconds (1f);
		}
		var playerMinions = playerMinionManager.GetMinionList ();
		var enemyMinions = enemyMinionManager.GetMinionList ();
		if (enemyLost) {
			GetHero (true).enchantedAura.gameObject.SetActive (false);
			// Only the winner's auras are hidden here; the loser's units are destroyed just below.
			for (int i = 0; i < playerMinions.Count; i++) {
				playerMinions [i].enchantedAura.gameObject.SetActive (false);
			}
			GetHero (false).SetAsUnitDestroyed ();
			yield return StartCoroutine (GetHero (false).MinionDeath (battleResult == BattleResult.Forfeit));
			// Each minion's death is started at 0.4 s intervals, and only the last is awaited. For
			// three minions, deaths start at 0, 0.4 and 0.8 s, and the loop ends when the third
			// finishes.
			for (int i = 0; i < enemyMinions.Count; i++) {
				if (i < enemyMinions.Count - 1) {
					enemyMinions [i].SetAsUnitDestroyed ();
					StartCoroutine (enemyMinions [i].MinionDeath ());
					yield return new WaitForSeconds (0.4f);
				} else {
					enemyMinions [i].SetAsUnitDestroyed ();
					yield return StartCoroutine (enemyMinions [i].MinionDeath ());
				}
			}
		}
		if (playerLost) {
			GetHero (false).enchantedAura.gameObject.SetActive (false);
			for (int i = 0; i < enemyMinions.Count; i++) {
				enemyMinions [i].enchantedAura.gameObject.SetActive (false);
			}
			GetHero (true).SetAsUnitDestroyed ();
			yield return StartCoroutine (GetHero (true).MinionDeath (battleResult == BattleResult.Forfeit));
			for (int i = 0; i < playerMinions.Count; i++) {
				if (i < playerMinions.Count - 1) {
					playerMinions [i].SetAsUnitDestroyed ();
					StartCoroutine (playerMinions [i].MinionDeath ());
					yield return new WaitForSeconds (0.4f);
				} else {
					playerMinions [i].SetAsUnitDestroyed ();
					yield return StartCoroutine (playerMinions [i].MinionDeath ());
				}
			}
		}
		yield return new WaitForSeconds (2f * globalVars.minionDeathTime);
		enemyHand.HideHand ();
		playerHand.HideHand ();
		tutorialTip.gameObject.SetActive (false);
		smallTutorialTip.gameObject.SetActive (false);
		yield return new WaitForSeconds (globalVars.introStageStepTime);
		Debug.Log ("BattleFinished, matchType == " + matchType + "; battleWinner " + battleWinner);
		if (matchType == MatchType.Tutorial) {
			if (battleWinner == BattleWinner.Player) {
				tutorialLesson.gameObject.SetActive (true);
				// The lesson shown is for tutorialStageIndex - 1, not the current index.
				StartCoroutine (tutorialLesson.SetupLesson (playerData.tutorialStageIndex - 1));
				yield return new WaitForSeconds (5f);
				if (this.gameObject != null) UIstate = UIstateOptions.postBattle;
			} else StartCoroutine (RestartTutorialStage ());
			yield break;
		}
		shade.SwitchShade (true, true);
		playerPrebattle.gameObject.SetActive (true);
		enemyPrebattle.gameObject.SetActive (true);
		enemyPrebattle.PostbattleSetup (startingPlayerXP, playerLost, enemyLost, ShowXpBar ());
		camShake.DoDecreasingCameraShake (ShakeOptions.discreet, globalVars.introStageStepTime*1.5f);
		// Both panels tween to world x = 0 over two intro steps, matching the wait below.
		playerPrebattle.transform.DOMoveX (0, globalVars.introStageStepTime*2f).SetEase (Ease.OutQuad);
		enemyPrebattle.transform.DOMoveX (0, globalVars.introStageStepTime*2f).SetEase (Ease.OutQuad);
		PlaySound (BattleSounds.MetalDoorsOpen);
		yield return new WaitForSeconds (globalVars.introStageStepTime*2f);
		PlaySound ((battleWinner == BattleWinner.Player) ? BattleSounds.Victory : BattleSounds.Defeat);
		yield return StartCoroutine (enemyPrebattle.ShowVictoryAnim (playerLost, enemyLost));
		if (IsGameAlteringELO ()) {
			// Checks once per frame until the ranked result arrives or the save callback flags
			// failure. The flag is cleared so it cannot skip a later wait.
			while (_rankedMatchResult == null) {
				if (failedToLoadRankedResult) {
					Debug.LogWarning ("failedToLoadRankedResult = true!!");
					failedToLoadRankedResult = false;
					break;
				}
				yield return null;
			}
		}
		if (IsGameAlteringELO () && _rankedMatchResult != null) {
			enemyPrebattle.playerRank.gameObject.SetActive (true);
			// The opponent's new rating is clamped at 0 for display.
			var newEnemyRank = Mathf.Max (_rankedMatchResult.NewOpponentRating, 0);
			enemyPrebattle.enemyRank.SetupRankDisplay (newEnemyRank.ToString (), playerData.GetRankSprite (newEnemyRank));
			enemyPrebattle.enemyRank.gameObject.SetActive (true);
			playerPreBattleRating.SetActive (true);
			// At tier 5 or above, a change of 0 shows a tip that rank cannot be lost.
			if (_rankedMatchResult.EarnedRating == 0 && playerData.GetCurrentTier() >= 5) enemyPrebattle.tipCantLoseRank.gameObject.SetActive (true);
			if (_rankedMatchResult.EarnedRating == 0) playerPreBattleRatingDif.text = "-";
			else playerPreBattleRatingDif.text = (_rankedMatchResult.EarnedRating >= 0 ? "+" : string.Empty) + _rankedMatchResult.EarnedRating.ToString ();
			playerPreBattleRatingDif.color = (_rankedMatchResult.EarnedRating > 0) ? Color.green : Color.red;
			if (battleWinner == BattleWinner.Player) {
				playerPreBattleGemsReward.SetActive (true);
				playerPreBattleGemsRewardValue.DOText ("+" + _rankedMatchResult.Reward.ToString (), 1, true);
			} else playerPreBattleGemsReward.SetActive (false);
			enemyPreBattleRating.SetActive(true);
			StartCoroutine (enemyPrebattle.playerRank.TransitionToRank (_rankedMatchResult.NewRating.ToString (), playerData.GetRankSprite (_rankedMatchResult.NewRating)));
		}
		// The second argument to GetXPFromMatch is 1 only when the player did not lose; a draw
		// counts as a loss here and passes 0.
		if (ShowXpBar ()) yield return StartCoroutine (
			enemyPrebattle.GrantXpAnim (startingPlayerXP, playerData.GetXPFromMatch(matchType, ((!playerLost) ? 1 : 0)))
		);
		battleNetworkManager.LeaveBattle ();
		UIstate = UIstateOptions.postBattle;
        shareButton.SetActive(true);
	}

	/// <summary>
	/// Once the stage index reaches the number of tutorial stages, the post-tutorial scene loads;
	/// otherwise the Battle scene reloads for the next stage.
	/// </summary>
	public void ClickPlayNextTutorial () {
		if (playerData.tutorialStageIndex >= playerData.tutorialStages.Count) SceneManager.LoadScene("PostTutorial");
		else {
			DOTween.Clear (true);
			SceneManager.LoadScene("Battle");
		}
	}

	/// <summary>
	/// Shows the restart tip and waits for it, clears DOTween state, then reloads the Battle scene
	/// after 0.2 s.
	/// </summary>
	public IEnumerator RestartTutorialStage () {
		yield return StartCoroutine (smirkilTip.ShowTip (tutorialTipLibrary.buildingSmirkilTip));
		DOTween.Clear (true);
		yield return new WaitForSeconds (0.2f);
		SceneManager.LoadScene("Battle");
	}

	/// <summary>
	/// Runs one turn start in order: drain the previous turn's end actions, tell the remote side
	/// when the player's turn starts, advance the turn counter, refill and add mana, and draw a
	/// card. It then broadcasts turn start to both sides, unlocks actions and activates the acting
	/// side's units. Last come tutorial scripting, the clock and, for the AI, its turn loop.
	/// </summary>
	IEnumerator NextTurn(bool playerTurn) {
        Debug.Log("** WaitForEmptyActionQueue before starting new turn, to finish end of turn actions");
		yield return StartCoroutine(WaitForEmptyActionQueue());

        Debug.Log("**************** Starting new turn; isPlayer : " + playerTurn + ", turn: " + (turnCounter + 1));

		// Reset tutorial flags
		finishedTutorialTurnStartActions = false;

        // On turn change, if it's the player's turn then confirm it to the other player
		if (playerTurn) {
			// startPvPTurn tells the remote side that this client has begun its turn. The fallback
			// countdown for the previous enemy turn is stopped here.
			if (IsNetworkedGame()) {
				BattleAction action = new BattleAction();
				action.actionType = BattleActionType.startPvPTurn;
				action.isPlayer = true;
				RemoteSendBattleAction(action);
			}
			StopCoroutine ("InBattleFallbackCountdown");
        }
		// turnCounter counts from 1, so turn data from the tutorial script is read at turnCounter
		// - 1.
		turnCounter++;
		thisTurnActionCounter = 0;

		// Started by string name so that the StopCoroutine("InBattleFallbackCountdown") call at
		// the start of the player's next turn can stop it.
		if (! playerTurn && IsAgainstHuman ()) StartCoroutine ("InBattleFallbackCountdown");
		playerTurnFlag = playerTurn;
		var actingManager = (playerTurn) ? playerManager : enemyManager;
		// Existing mana is refilled before new mana is added; both are queued effects, drained
		// just below.
		actingManager.RefillMana ();
		actingManager.AddNewMana (true);
		yield return StartCoroutine(WaitForEmptyActionQueue());
		if (playerTurn) yield return StartCoroutine (yourTurn.DisplaySign ());
		BattleAction drawAction = new BattleAction();
		drawAction.actionType = BattleActionType.drawCard;
		drawAction.isPlayer = playerTurn;
		// A scripted tutorial turn can skip the start-of-turn draw.
		if (IsTutorialStageAvailable() && playerData.currentTutorialStage.turnScriptedData[turnCounter-1].dontDrawCard) Debug.LogWarning ("Skip drawing card at start of turn");
		else AddAutoActionToQueue (drawAction, globalVars.instantPriority);
		yield return StartCoroutine(WaitForEmptyActionQueue());
        // Both sides receive the turn start with the same playerTurn flag, so each unit can tell
        // whether its own side is acting.
        playerMinionManager.BroadcastTurnStart(playerTurn);
        playerManager.heroCard.OnTurnStart(playerTurn);
        enemyMinionManager.BroadcastTurnStart(playerTurn);
        enemyManager.heroCard.OnTurnStart(playerTurn);
		yield return StartCoroutine(WaitForEmptyActionQueue());
		allowPlayerActionsFlag = playerTurn;
		allowEnemyActionsFlag = ! playerTurn;
		// Clears any pending active-ability wait left over from the previous turn.
		waitingToResolveActiveAbilityFlag = false;
		if (playerTurn) {
			playerHand.LightPlayableHand();
			playerMinionManager.BroadcastActivateMinion(playerTurn);
			playerManager.heroCard.ActivateMinion(playerTurn);
		} else {
			enemyMinionManager.BroadcastActivateMinion(playerTurn);
			enemyManager.heroCard.ActivateMinion(playerTurn);
		}
        clockManager.DisplayClockLight(playerTurn);
		if (matchType == MatchType.Tutorial && playerTurn) {
			Debug.LogWarning ("NextTurn for player in Tutorial; turn counter = " + turnCounter);
			playerData.GameAnalytics.SendTutorialTurnStarted (turnCounter, playerData.tutorialStageIndex);
			Debug.LogWarning ("Calling ExecutePlayerTurnScriptedActions from NextTurn");
			yield return StartCoroutine (ExecutePlayerTurnScriptedActions ());
			Debug.LogWarning ("Setting finishedTutorialTurnStartActions to true " + finishedTutorialTurnStartActions);
		}
        clockManager.StartTimer();
		// Offline matches run the enemy AI here. With GameMenuManager.AIBattle, the player's turn
		// is also played by aiManager until it finds no more actions, and the turn then ends
		// through EndTurnClick.
		if (!playerTurn && !IsNetworkedGame()) yield return StartCoroutine(PlayAi());
		else if (playerTurn && GameMenuManager.AIBattle) {
			var availableActions = true;
			while (availableActions) {
				yield return StartCoroutine (WaitForEmptyActionQueue ());
				availableActions = aiManager.PlayTurn (this, true);
				Debug.Log ("Found AI action " + availableActions);
				yield return StartCoroutine (WaitForEmptyActionQueue ());
			}
			yield return new WaitForSeconds (0.1f);
			EndTurnClick ();
		}
	}

	/// <summary>
	/// Repeats one AI action at a time, each after the queue drains, until the planner returns
	/// false; then it queues the end of the AI turn. Online bots wait a random 0.5–4 s before each
	/// action to look human. Any action waits while the disconnect popup is open.
	/// </summary>
	IEnumerator PlayAi () {
        var availableActions = true;
		while (availableActions) {
			yield return StartCoroutine (WaitForEmptyActionQueue ());
			if (IsAgainstOnlineBot ()) {
				float thinkingTime = UnityEngine.Random.Range (0.5f, 4.0f);
				yield return new WaitForSeconds (thinkingTime);
			}
			while (disconnectPopup.isActiveAndEnabled) yield return new WaitForSeconds (0.3f);
			// Scripted tutorial turns come from aiScriptedmanager, with separate delays before and
			// after each action. Other turns wait 1 s and use aiManager.
			if (IsTutorialStageAvailable() && playerData.currentTutorialStage.turnScriptedData[turnCounter-1].scriptedTurn) {
				yield return new WaitForSeconds (aiScriptedmanager.GetDelay (this, playerData.currentTutorialStage.turnScriptedData[turnCounter-1], turnCounter, true));
				availableActions = aiScriptedmanager.PlayScriptedTurn (this, playerData.currentTutorialStage.turnScriptedData[turnCounter-1], turnCounter);
				yield return new WaitForSeconds (aiScriptedmanager.GetDelay (this, playerData.currentTutorialStage.turnScriptedData[turnCounter-1], turnCounter, false));
			} else {
				yield return new WaitForSeconds (1f);
				availableActions = aiManager.PlayTurn (this);
			}
			Debug.Log ("Found AI action " + availableActions);
			yield return StartCoroutine (WaitForEmptyActionQueue ());
		}
		yield return new WaitForSeconds (0.1f);
		EndAITurn ();
	}

	/// <summary>
	/// Watches an opponent's turn. If the turn counter is unchanged after twice the clock limit,
	/// lost actions are resent every 2 s, and the match is cancelled after more than 10 attempts.
	/// With clockTimeLimit 30, resends start at 60 s, and cancellation comes after the eleventh
	/// resend, at about 82 s.
	/// </summary>
	IEnumerator InBattleFallbackCountdown () {
		var currentTurn = turnCounter;
		yield return new WaitForSeconds (2 * scenarioVariables.clockTimeLimit);
		var attemptsCount = 0;
		// The this != null check stops the loop once the component has been destroyed during a
		// wait.
		while (this != null && currentTurn == turnCounter) {
			attemptsCount++;
			Debug.Log ("InBattleFallbackCountdown finished countdown. Saved turnCounter = " + currentTurn + ". Current turnCounter = " + turnCounter + ", attemptsCount = " + attemptsCount);
			commsManager.ResendLostActions ();
			yield return new WaitForSeconds (2);
			if (this != null && attemptsCount > 10 && currentTurn == turnCounter) {
				Debug.LogError ("Failed InBattleFallbackCountdown after 10 attempts for player " + playerData.playerName);
				CancelMatchResult (true, "InBattleFallbackCountdown with attemptsCount > 10");
				break;
			}
		}
	}

	/// <summary>
	/// Plays a failure sound when player actions are locked. In the tutorial, ending the turn
	/// before the script allows it is refused. Otherwise input, enemy actions and the clock are
	/// locked, and an endTurn action is queued at turn-end priority instead of switching the turn
	/// here.
	/// </summary>
	public void EndTurnClick () {
		if (! allowPlayerActionsFlag) {
			PlaySound (BattleSounds.EndTurnFailed);
		} else {
			if (matchType == MatchType.Tutorial && IsPlayerTurn()) {
				if (! CheckIfPlayerActionPermittedInTutorial(BattleActionType.endTurn)) {
					Debug.LogWarning ("Can't end turn because it's scripted tutorial");
					Debug.LogWarning ("aiScriptedmanager.GetActionCounter () " + aiScriptedmanager.GetActionCounter() + "; scriptedActions.Count " + playerData.currentTutorialStage.turnScriptedData[turnCounter-1].scriptedActions.Count);
					// If nothing is queued and the turn-start script has finished, the scripted
					// actions are run again so the tutorial does not stall on the refused click.
					if (ActionsLeftInQueue () == 0 && finishedTutorialTurnStartActions) {
						Debug.LogWarning ("Calling ExecutePlayerTurnScriptedActions after EndTurnClick to unlock things");
						StartCoroutine (ExecutePlayerTurnScriptedActions ());
					}
					return;
				} else Debug.LogWarning ("Allowed end turn click");
			}
			PlaySound (BattleSounds.EndTurnButton);
			allowPlayerActionsFlag = false;
			resolvingTurnEndFlag = true;
			allowEnemyActionsFlag = false;
			clockManager.DisplayClockLight (false);
			clockManager.StopClock ();
			BattleAction action = new BattleAction ();
			action.actionType = BattleActionType.endTurn;
			action.isPlayer = true;
			AddAutoActionToQueue (action, globalVars.turnEndPriority);
		}
	}

	/// <summary>
	/// Queues the enemy's endTurn at the same turn-end priority as the player's; the flag and clock
	/// changes of EndTurnClick are not made here.
	/// </summary>
	private void EndAITurn () {
		BattleAction action = new BattleAction();
		action.actionType = BattleActionType.endTurn;
		action.isPlayer = false;
		AddAutoActionToQueue(action, globalVars.turnEndPriority);
	}

	/// <summary>
	/// popupOpen is shared by the settings and chat popups. When either is open, both are closed,
	/// so one button closes whichever is showing.
	/// </summary>
	public void ClickSettings () {
		if (popupOpen) {
			StartCoroutine (CloseSettingsPopup ());
			StartCoroutine (CloseChatPopup ());
		} else StartCoroutine (OpenSettingsPopup ());
	}

	/// <summary>
	/// popupOpen is cleared only after the close animation finishes.
	/// </summary>
	IEnumerator CloseSettingsPopup () {
		yield return StartCoroutine (settingsPopup.ClosePopup ());
		popupOpen = false;
		settingsButton.switchedState = popupOpen;
	}

	/// <summary>
	/// popupOpen is set before the open animation, so a click during it already takes the close
	/// path.
	/// </summary>
	IEnumerator OpenSettingsPopup () {
		settingsPopup.gameObject.SetActive(true);
		popupOpen = true;
		yield return StartCoroutine (settingsPopup.OpenPopup ());
		settingsButton.switchedState = popupOpen;
	}

	/// <summary>
	/// Chat is ignored outside battle. It shares popupOpen with settings, so clicking chat while
	/// settings is open closes both.
	/// </summary>
	public void ClickChat () {
		if (! IsDuringBattle(false)) {
			Debug.Log ("ClickChat but not during battle " + UIstate);
			return;
		}
		if (popupOpen) {
			StartCoroutine (CloseSettingsPopup ());
			StartCoroutine (CloseChatPopup ());
		} else StartCoroutine (OpenChatPopup ());
	}
}
