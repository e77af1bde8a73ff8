/*
 * Plays scripted turns from TurnScriptedData, running AI steps and guiding the player through
 * their steps with the tutorial pointer and tips. Every method shares actionCounter, which resets
 * to 0 when a higher turn number is passed in, so callers must pass the current turn to each query
 * that takes one. AI actions advance the counter themselves, and player actions advance it only
 * through PlayerChoiceAction. CheckIfWaitingToClickCard and CheckIfWaitingToUseAbility tell the
 * caller whether a player's input matches the pending step. Cards and screen positions named by
 * the script are looked up through BattleManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class AiScripted  {

	/// <summary>
	/// Index into turnData.scriptedActions of the next action to run or wait for; UpdateTurn resets
	/// it.
	/// </summary>
	int actionCounter;
	/// <summary>
	/// Highest turn number seen so far. It starts at 0, so a first call with turn 0 resets nothing,
	/// while turn 1 resets the counter.
	/// </summary>
	int currentTurn;

	public AiScripted(){
	}

	/// <summary>
	/// Returns true only when an AI action ran and another action follows in this turn, telling the
	/// caller to call again. False means the list is finished, the battle is over, or the next step
	/// waits for the player. With [AI, AI, player], the first call runs action 0 and returns true,
	/// the second runs action 1 and returns true (2 &lt; 3), and the third shows the hint for
	/// action 2 and returns false without advancing.
	/// </summary>
	public bool PlayScriptedTurn(BattleManager manager, TurnScriptedData turnData, int turnCounter){

		Debug.LogWarning("PlayScriptedTurn, turnCounter " + turnCounter + ", actionCounter " + actionCounter);

		//calculate actionCounter based on turnCounter
		UpdateTurn(turnCounter);

		// Checked after UpdateTurn, so a new turn still resets the counter even once the battle
		// has reached PostBattle.
		if (manager.battleStage == BattleStage.PostBattle) {
			return false;
		}

		bool finishedActions = actionCounter >= turnData.scriptedActions.Count;
		if (finishedActions) {
			return false;
		}

		ScriptedAction action = turnData.scriptedActions[actionCounter];
		if (action.playerAction) {
			ShowPlayerActionAnim (manager, action);
			// The counter stays on the player step, so repeated calls show the same hint again
			// until PlayerChoiceAction moves past it.
			return false;
		}else{
			ExecuteAction (manager, action);
			actionCounter++;
			return (actionCounter < turnData.scriptedActions.Count);
		}
	}
		

	/// <summary>
	/// With delayBefore it reads the pending action's waitBefore; otherwise it reads the waitAfter
	/// of the action just executed, at actionCounter minus 1. For example, after running action 0
	/// the counter is 1, so an after-delay reads action 0's waitAfter. At counter 0 both modes read
	/// action 0.
	/// </summary>
	public float GetDelay(BattleManager manager, TurnScriptedData turnData, int turnCounter, bool delayBefore){

		UpdateTurn (turnCounter);

		int actionToCheckCounter = actionCounter;
		if (!delayBefore && actionCounter > 0) {
			actionToCheckCounter--;
		}
		// The bounds test runs first so the indexer never reads past the list. The result is 0
		// past the end, for a null entry, or for an action with no data items.
		if (actionToCheckCounter >= turnData.scriptedActions.Count || turnData.scriptedActions [actionToCheckCounter] == null || turnData.scriptedActions [actionToCheckCounter].scriptedActionData.Count < 1) {
			return 0;
		}

		float delay = delayBefore ? turnData.scriptedActions[actionToCheckCounter].waitBefore : turnData.scriptedActions [actionToCheckCounter].waitAfter;
		return delay;

	}

	public int GetActionCounter(){
		return actionCounter;
	}

	/// <summary>
	/// Reads actionCounter as it is, without UpdateTurn, so it reflects the turn last passed to
	/// another method.
	/// </summary>
	public bool FinishedScriptedActionsInTurn(BattleManager manager, TurnScriptedData turnData){
		return actionCounter >= turnData.scriptedActions.Count;
	}

	/// <summary>
	/// Moves past the pending player step. Call it after the player performs that action, or
	/// PlayScriptedTurn keeps re-showing the same hint.
	/// </summary>
	public void PlayerChoiceAction(){
		actionCounter++;
	}

	/// <summary>
	/// True if the pending step is a player action with any ClickCard or TapCard item whose acting
	/// card is the clicked card. A null lookup result also counts, so such an item matches any
	/// card.
	/// </summary>
	public bool CheckIfWaitingToClickCard(BattleManager manager, TurnScriptedData turnData, int turnCounter, CardScript cardClicked){

		//calculate actionCounter based on turnCounter
		UpdateTurn(turnCounter);

		//check the scripted action, does it involve clicking on this chosen card? Only return true if the scripted action is clicking the specified card
		if (actionCounter < turnData.scriptedActions.Count) {
			if (turnData.scriptedActions [actionCounter].playerAction && turnData.scriptedActions [actionCounter].scriptedActionData != null) {
				for (int i = 0; i < turnData.scriptedActions [actionCounter].scriptedActionData.Count; i++) {
					if (turnData.scriptedActions [actionCounter].scriptedActionData [i].actionType == ScriptedActionType.ClickCard || turnData.scriptedActions [actionCounter].scriptedActionData [i].actionType == ScriptedActionType.TapCard) {
						CardScript actingCard = GetActingCard (manager, turnData.scriptedActions [actionCounter].scriptedActionData [i], true);
						if (actingCard == null || actingCard == cardClicked) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same matching as CheckIfWaitingToClickCard, but for ActiveAbility items and the selected
	/// card; a null lookup matches any card.
	/// </summary>
	public bool CheckIfWaitingToUseAbility(BattleManager manager, TurnScriptedData turnData, int turnCounter, CardScript cardSelected){

		//calculate actionCounter based on turnCounter
		UpdateTurn(turnCounter);

		//check the scripted action, does it involve using the ability of this chosen card? Only return true if the scripted action is using the specified card's ability
		if (actionCounter < turnData.scriptedActions.Count) {
			if (turnData.scriptedActions [actionCounter].playerAction && turnData.scriptedActions [actionCounter].scriptedActionData != null) {
				for (int i = 0; i < turnData.scriptedActions [actionCounter].scriptedActionData.Count; i++) {
					if (turnData.scriptedActions [actionCounter].scriptedActionData [i].actionType == ScriptedActionType.ActiveAbility) {
						CardScript actingCard = GetActingCard (manager, turnData.scriptedActions [actionCounter].scriptedActionData [i], true);
						if (actingCard == null || actingCard == cardSelected) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Only the first data item decides which hint is shown. Pointer positions come from card
	/// transforms, the ability panel's open spot, or GetTipPosition.
	/// </summary>
	void ShowPlayerActionAnim(BattleManager manager, ScriptedAction playerAction){
		//check the scripted action, what is it the player is meant to do?
		if (playerAction.scriptedActionData == null || playerAction.scriptedActionData.Count < 1) {
			Debug.LogWarning ("Trying to ShowPlayerActionAnim but scriptedActionData is missing");
			return;
		}

		switch (playerAction.scriptedActionData [0].actionType) {
		case ScriptedActionType.Attack:
			CardScript actingCard = GetActingCard (manager, playerAction.scriptedActionData [0], true);
			CardScript targetCard = GetActingCard (manager, playerAction.scriptedActionData [0], false);
			// Drag hint from the attacker's image to the target's image.
			manager.tutorialPointer.StartPointer (TutorialPointerActions.clickAndDrag, actingCard.cardImage.transform.position, targetCard.cardImage.transform.position, PointerRelativePos.right);
			break;
		case ScriptedActionType.PlayCard:
			manager.playerHand.LightPlayableHand ();
			actingCard = GetActingCard (manager, playerAction.scriptedActionData [0], true);
			targetCard = GetActingCard (manager, playerAction.scriptedActionData [0], false);

			// The grab height depends on the card's state: healthText while the hand card is
			// showing, costText otherwise.
			Transform heightReference = actingCard.cardState == CardStateOptions.inHandShowing ? actingCard.healthText.transform : actingCard.costText.transform;

			if (targetCard == null) {
				// With no target, the drag ends at world y = -2 in the card's own column.
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickAndDrag, new Vector2(actingCard.cardImage.transform.position.x, heightReference.position.y), new Vector2(actingCard.cardImage.transform.position.x, -2), PointerRelativePos.right);
			} else {
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickAndDrag, new Vector2(actingCard.cardImage.transform.position.x, heightReference.position.y), targetCard.cardImage.transform.position, PointerRelativePos.right);
			}
			break;
		case ScriptedActionType.ActiveAbility:
			actingCard = GetActingCard (manager, playerAction.scriptedActionData [0], true);
			targetCard = GetActingCard (manager, playerAction.scriptedActionData [0], false);
			// 1.5 units left of the ability panel's open position, the same offset GetTipPosition
			// uses for PositionReference.ActiveAbility.
			Vector2 openPos = new Vector2(manager.activeSkillDesc.GetOpenPos().x - 1.5f, manager.activeSkillDesc.GetOpenPos().y);
			// A targeted ability with a resolved target gets a drag hint; anything else gets a
			// click on the panel.
			if (actingCard.GetActiveAbility ().targeted && targetCard!=null) {
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickAndDrag, openPos, targetCard.cardImage.transform.position, PointerRelativePos.left);
			} else {
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickInPosition, openPos, Vector2.zero, PointerRelativePos.left);
			}
			break;
		case ScriptedActionType.ClickCard:
			actingCard = GetActingCard (manager, playerAction.scriptedActionData [0], true);
			// Hand cards use the same state-dependent height as PlayCard, and other cards get a
			// click-and-hold at their image centre.
			if (playerAction.scriptedActionData [0].actingUnitType == ScriptedActionUnit.PlayerCardInHand) {
				//check if card is open or not
				heightReference = actingCard.cardState == CardStateOptions.inHandShowing ? actingCard.healthText.transform : actingCard.costText.transform;
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickAndHold, new Vector2(actingCard.cardImage.transform.position.x, heightReference.position.y), Vector2.zero, PointerRelativePos.right);
			} else {
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickAndHold, actingCard.cardImage.transform.position, Vector2.zero, PointerRelativePos.right);
			}
			break;
		case ScriptedActionType.TapCard:
			actingCard = GetActingCard (manager, playerAction.scriptedActionData [0], true);
			// Same placement as ClickCard, but the pointer shows a single click in place of a
			// hold.
			if (playerAction.scriptedActionData [0].actingUnitType == ScriptedActionUnit.PlayerCardInHand) {
				//check if card is open or not
				heightReference = actingCard.cardState == CardStateOptions.inHandShowing ? actingCard.healthText.transform : actingCard.costText.transform;
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickInPosition, new Vector2(actingCard.cardImage.transform.position.x, heightReference.position.y), Vector2.zero, PointerRelativePos.right);
			} else {
				manager.tutorialPointer.StartPointer (TutorialPointerActions.clickInPosition, actingCard.cardImage.transform.position, Vector2.zero, PointerRelativePos.right);
			}
			break;
		case ScriptedActionType.EndTurn:
			// Calls clockManager.NoActionsLeft, then points at the end-turn spot from
			// GetTipPosition.
			manager.clockManager.NoActionsLeft ();
			Vector2 endTurnPos = GetTipPosition(manager, PositionReference.EndTurn, PositionRelation.Exact, null);
			manager.tutorialPointer.StartPointer (TutorialPointerActions.clickInPosition, endTurnPos, Vector2.zero, PointerRelativePos.left);
			break;
		default:
			Debug.LogWarning ("Can't ShowPlayerActionAnim for action type " + playerAction.scriptedActionData [0].actionType);
			break;
		}
	}

	/// <summary>
	/// Resets only when the turn number grows; an equal or smaller number keeps the counter, so
	/// several calls within one turn share progress.
	/// </summary>
	void UpdateTurn(int turnCounter){
		if (turnCounter > currentTurn) {
			currentTurn = turnCounter;
			actionCounter = 0;
		}
	}

	/// <summary>
	/// Turns the first data item into an effect. Attacks, card plays and abilities become a
	/// BattleAction queued at playerActionPriority; draws, chat, tips and the mana aura call the
	/// manager directly. The action's sound plays afterwards for every type, including those that
	/// fall to default.
	/// </summary>
	void ExecuteAction(BattleManager manager, ScriptedAction action){
		Debug.Log ("Execute Scripted AI Action " + action.scriptedActionData[0].actionType);
		BattleAction battleAction = new BattleAction ();

		switch (action.scriptedActionData [0].actionType) {
		case ScriptedActionType.DrawCard:
			// Uses instantPriority, while the queued actions below use playerActionPriority.
			manager.AddDrawCard(false, manager.globalVars.instantPriority);
			break;
		case ScriptedActionType.Attack:
			battleAction.actionType = BattleActionType.attack;
			battleAction.actingCard = GetActingCard (manager, action.scriptedActionData [0], true);
			battleAction.actingCard.SetupAttack ();
			// A target is looked up only when targetUnitType is not None; otherwise targetCard
			// stays null.
			if (action.scriptedActionData [0].targetUnitType != ScriptedActionUnit.None) {
				battleAction.targetCard = GetActingCard (manager, action.scriptedActionData [0], false);
			}

			battleAction.displayInCemeteryFlag = true;
			manager.AddAutoActionToQueue (battleAction, manager.globalVars.playerActionPriority);
			break;
		case ScriptedActionType.PlayCard:
			battleAction.actionType = BattleActionType.playCardFromHand;
			battleAction.actingCard = GetActingCard (manager, action.scriptedActionData [0], true);
			if (action.scriptedActionData [0].targetUnitType != ScriptedActionUnit.None) {
				battleAction.targetCard = GetActingCard (manager, action.scriptedActionData [0], false);
			}
			battleAction.displayInCemeteryFlag = true;
			// The play is marked as coming from the enemy hand and aimed at the card's current
			// position.
			battleAction.fromEnemyHand = true;
			battleAction.targetPosition = battleAction.actingCard.transform.position;
			manager.AddAutoActionToQueue (battleAction, manager.globalVars.playerActionPriority);
			break;
		case ScriptedActionType.AiChat:
			// The chat is anchored on a minion only when the acting unit is an enemy minion;
			// otherwise no card is passed.
			if (action.scriptedActionData [0].actingUnitType == ScriptedActionUnit.EnemyMinion) {
				CardScript minion = GetActingCard (manager, action.scriptedActionData [0], true);
				manager.DisplayCustomChat (action.GetLocalizedText(), false, minion);
			} else {
				manager.DisplayCustomChat (action.GetLocalizedText(), false, null);
			}
			break;
		case ScriptedActionType.PlayerChat:
			// Mirror of AiChat for the player side: only a player minion anchors the chat, and the
			// second argument is true.
			if (action.scriptedActionData [0].actingUnitType == ScriptedActionUnit.PlayerMinion) {
				CardScript minion = GetActingCard (manager, action.scriptedActionData [0], true);
				manager.DisplayCustomChat (action.GetLocalizedText(), true, minion);
			} else {
				manager.DisplayCustomChat (action.GetLocalizedText(), true, null);
			}
			break;
			case ScriptedActionType.ActiveAbility:
			battleAction.actionType = BattleActionType.playActiveAbility;
			battleAction.actingCard = GetActingCard (manager, action.scriptedActionData [0], true);
			battleAction.actingCard.SetupActiveAbility ();
			battleAction.isPlayer = false;
			battleAction.displayInCemeteryFlag = true;
			if (action.scriptedActionData [0].targetUnitType != ScriptedActionUnit.None) {
				battleAction.targetCard = GetActingCard (manager, action.scriptedActionData [0], false);
			}

			manager.AddAutoActionToQueue (battleAction, manager.globalVars.playerActionPriority);
			break;
		case ScriptedActionType.SmallTip:
		case ScriptedActionType.SmirkillTip:
			// SmallTip and SmirkillTip share this path and differ only in the flag passed to
			// ShowTutorialTip.
			Vector2 tipPosition = GetTipPosition(manager, action.smallTipParams.positionReference, action.smallTipParams.positionRelation, action.scriptedActionData[0].actingUnit);

			SmallTipData smallTipData = new SmallTipData (action.GetLocalizedText(), action.smallTipParams, tipPosition, action.smallTipParams.waitForTip, action.smallTipParams.preventSkipTip);
			manager.ShowTutorialTip (smallTipData, action.scriptedActionData[0].actionType == ScriptedActionType.SmirkillTip);
			break;
		case ScriptedActionType.ShowManaAura:
			CardScript cardForManaAura = GetActingCard (manager, action.scriptedActionData [0], true);
			cardForManaAura.ShowManaCostAura ();
			break;
		default:
			break;
		}

		if (action.sound != null) {
			manager.PlaySoundAsset (action.sound);
		}
	}

	/// <summary>
	/// Resolves the acting or target side of a data item to a card. Warlords come from GetHero, and
	/// minions and hand cards come from GetChosenCard over the manager's lists. Unknown unit types
	/// log a warning and return null, which the two CheckIfWaiting methods treat as matching any
	/// card.
	/// </summary>
	CardScript GetActingCard(BattleManager manager, ScriptedActionData actionData, bool acting){
		switch (acting ? actionData.actingUnitType : actionData.targetUnitType) {
		case ScriptedActionUnit.AiWarlord:
			return manager.GetHero (false);
		case ScriptedActionUnit.PlayerWarlord:
			return manager.GetHero (true);
		case ScriptedActionUnit.EnemyMinion:
			return GetChosenCard (manager.GetUnitsInPlayList (true, false, false, false), acting ? actionData.actingUnit : actionData.targetUnit);
		case ScriptedActionUnit.PlayerMinion:
			return GetChosenCard (manager.GetUnitsInPlayList (false, false, true, false), acting ? actionData.actingUnit : actionData.targetUnit);
		case ScriptedActionUnit.PlayerCardInHand:
			return GetChosenCard (manager.GetCardsInHandList (true, true, true, true, false), actionData.actingUnit);
		case ScriptedActionUnit.EnemyCardInHand:
			return GetChosenCard (manager.GetCardsInHandList (true, true, true, false, true), actionData.actingUnit);
		default:
			Debug.LogWarning ("Can't GetActingCard for actionData.actingUnitType " + actionData.actingUnitType);
			return null;
		}
	}

	/// <summary>
	/// Picks a world position for the reference, then shifts it 3.1 units for LeftOf or RightOf.
	/// For example, EndTurn with RightOf gives (8.2 + 3.1, 0) = (11.3, 0). Center and unknown
	/// references stay at (0,0) before the shift.
	/// </summary>
	Vector2 GetTipPosition(BattleManager manager, PositionReference positionReference, PositionRelation positionRelation, RawCardScript referenceUnit){
		float xOffset = 3.1f;
		Vector2 position = Vector2.zero;

		CardScript cardForTip;
		Transform heightReference;
		switch (positionReference) {
		case PositionReference.EnemyWarlord:
			position = manager.GetHeroPos (false);
			break;
		case PositionReference.PlayerWarlord:
			position = manager.GetHeroPos (true);
			break;
		case PositionReference.EnemyMinion:
			cardForTip = GetChosenCard (manager.GetUnitsInPlayList (true, false, false, false), referenceUnit);
			position = cardForTip.cardImage.transform.position;
			break;
		case PositionReference.PlayerMinion:
			cardForTip = GetChosenCard (manager.GetUnitsInPlayList (false, false, true, false), referenceUnit);
			position = cardForTip.cardImage.transform.position;
			break;

		case PositionReference.EnemyCardInHand:
			cardForTip = GetChosenCard (manager.GetCardsInHandList (true, true, true, false, true), referenceUnit);
			position = cardForTip.cardFrame.transform.position;
			break;
		case PositionReference.PlayerCardInHand:
			cardForTip = GetChosenCard (manager.GetCardsInHandList (true, true, true, true, false), referenceUnit);
			// When no hand card is found, the tip falls back to the player hand's own position.
			if (cardForTip != null) {
				// A showing card is marked at descText here, where the pointer hints use
				// healthText.
				heightReference = cardForTip.cardState == CardStateOptions.inHandShowing ? cardForTip.descText.transform : cardForTip.costText.transform;
				position = new Vector2 (cardForTip.cardFrame.transform.position.x, heightReference.position.y);
			} else {
				position = manager.playerHand.transform.position;
			}
			break;
		case PositionReference.EnemyMana:
			// Fixed world coordinates; the two mana spots mirror each other across y = 0.
			position = new Vector2 (8.5f, 1.9f);
			break;
		case PositionReference.PlayerMana:
			position = new Vector2 (8.5f, -1.9f);
			break;
		case PositionReference.ChatButton:
			position = new Vector2 (manager.chatButton.transform.position.x - 0.7f, manager.chatButton.transform.position.y + 0.5f);
			break;
		case PositionReference.Cemetery:
			position = new Vector2 (manager.cemeteryManager.transform.position.x - 0.5f, manager.cemeteryManager.transform.position.y);
			break;
		case PositionReference.EndTurn:
			position = new Vector2 (8.2f, 0f);
			break;
		case PositionReference.ActiveAbility:
			Vector2 abilityPos = manager.activeSkillDesc.GetOpenPos();
			position = new Vector2(abilityPos.x - 1.5f, abilityPos.y);
			break;
		case PositionReference.Center:
		default:
			break;
		}

		// Exact and unknown relations keep the reference position unchanged.
		switch (positionRelation) {
		case PositionRelation.LeftOf:
			position = new Vector2 (position.x - xOffset, position.y);
			break;
		case PositionRelation.RightOf:
			position = new Vector2 (position.x + xOffset, position.y);
			break;
		case PositionRelation.Exact:
		default:
			break;
		}

		return position;
	}

	/// <summary>
	/// Returns the first unit whose rawCardData == chosenMinion. With a null choice or no match, it
	/// falls back to the list's first unit; an empty list logs an error and returns null.
	/// </summary>
	CardScript GetChosenCard(List<CardScript> availableUnits, RawCardScript chosenMinion){
		if (availableUnits.Count == 0) {
			Debug.LogError ("No availableUnits");
			return null;
		}
		if (chosenMinion != null) {
			for (int i = 0; i < availableUnits.Count; i++) {
				if (availableUnits [i].rawCardData == chosenMinion) {
					return availableUnits [i];
				}
			}
		}
		return availableUnits [0];
	}



}
