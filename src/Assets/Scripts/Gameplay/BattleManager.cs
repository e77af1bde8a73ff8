using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;

using System.Linq;

using DG.Tweening;
using ArabicSupport;
using System;

public partial class BattleManager : MonoBehaviour
{
    // Returns lists of cards currently in player's and/or enemy's hands;
    public List<CardScript> GetCardsInHandList(bool inclMinions, bool inclBuildings, bool inclSpells, bool inclPlayer, bool inclEnemy)
    {
		List<CardScript> returnList = new List<CardScript>();
		
		// add all cards in player's hand that meet different conditions;
		if (inclEnemy)
		{
			// Enemy cards come before player cards in the result. The type filters below keep that
			// order.
			for (int i = 0; i < enemyHand.currentHand.Count; i++)
			{
				returnList.Add(enemyHand.currentHand[i]);
			}
		}
		if (inclPlayer)
		{
			for (int i = 0; i < playerHand.currentHand.Count; i++)
			{
				returnList.Add(playerHand.currentHand[i]);
			}
		}
		if (!inclMinions)
		{
			returnList = returnList.Where(card => card.cardType != CardTypeOptions.minion).ToList();
		}
		if (!inclBuildings)
		{
			returnList = returnList.Where(card => card.cardType != CardTypeOptions.building).ToList();
		}
		if (!inclSpells)
		{
			returnList = returnList.Where(card => card.cardType != CardTypeOptions.targetedSpell && card.cardType != CardTypeOptions.nonTargetSpell).ToList();
		}

		return returnList;
    }

    // same as above except for the cards in cemetery instead of in the hand;
    public List<CardScript> GetCardsInCemetery(bool inclMinions, bool inclBuildings, bool inclSpells, bool inclPlayer, bool inclEnemy)
    {
		List<CardScript> returnList = new List<CardScript>();
		
		// look through all cards in cemetery and insert them into return list if they satisfy different conditions;
		for (int i = 0; i < cemeteryManager.cemeteryCardList.Count; i++)
		{
			returnList.Add(cemeteryManager.cemeteryCardList[i]);
		}
		// If both inclPlayer and inclEnemy are false, both filters run and the result is always
		// empty.
		if (!inclEnemy)
		{
			returnList = returnList.Where(card => card.isPlayer).ToList();
		}
		if (!inclPlayer)
		{
			returnList = returnList.Where(card => !card.isPlayer).ToList();
		}
		if (!inclMinions)
		{
			returnList = returnList.Where(card => card.cardType != CardTypeOptions.minion).ToList();
		}
		if (!inclBuildings)
		{
			returnList = returnList.Where(card => card.cardType != CardTypeOptions.building).ToList();
		}
		if (!inclSpells)
		{
			returnList = returnList.Where(card => card.cardType != CardTypeOptions.targetedSpell && card.cardType != CardTypeOptions.nonTargetSpell).ToList();
		}

		return returnList;
    }

    // looks at list of all cards in play and sees if any of them is valid target for given spell;
    public bool IsThereValidSpellTarget(CardScript targetedSpellCard)
    {
		List<CardScript> cardList = GetAllCardsInPlay();

		for (int i = 0; i < cardList.Count; i++)
		{
			if (IsValidSpellTarget(targetedSpellCard, cardList[i]))
			{
				return true;
			}
		}
		return false;
    }

    // picks random single target of the requested player;
    public CardScript GetRandomAttackTarget(CardScript attacker)
    {
		List<CardScript> cardList = GetAvailableAttackTargets(attacker);

		if (cardList.Count > 0)
        {
			// Only reached with at least one target. With no valid target the method returns null,
			// so callers must handle null.
			int randomIndex = GetRandomInt(0, cardList.Count);
			return cardList[randomIndex];
		}
		return null;
    }
	
	// returns all possible targets for player;
	public List<CardScript> GetAvailableAttackTargets(CardScript attacker)
	{
		List<CardScript> returnList = GetAllCardsInPlay();

		// check all available targets and get rid of any that are not actually valid attack targets;
		for (int i = returnList.Count - 1; i >= 0; i--)
		{
			if (!IsValidAttackTarget(attacker, returnList[i], false))
			{
				returnList.Remove(returnList[i]);
			}
		}
		
		return returnList;
	}

    // returns how many free minion slots current player has in the battlefield;
    public int GetSlotsLeftInBattlefield(bool isPlayer)
    {
		MinionManager currentMinionManager = isPlayer ? playerMinionManager : enemyMinionManager;
		return currentMinionManager.AvailableSlotsCount();
    }

    // get the location of player's or enemy's hero;
    public Vector2 GetHeroPos(bool playerHeroY)
    {
		if (playerHeroY)
        {
			// The card image's world position is converted to Vector2, dropping z.
			return playerManager.heroCard.cardImage.transform.position;
		}
		else
        {
			return enemyManager.heroCard.cardImage.transform.position;
		}
    }

    // returns the card of player's or enemy's active hero;
    public CardScript GetHero(bool playerHeroY)
    {
		if (playerHeroY)
        {
			return playerManager.heroCard;
		}
		return enemyManager.heroCard;
    }
	
	// return either player or enemy deck manager;
	public DeckManager GetDeckManager(bool playerHeroY)
	{
		if (playerHeroY)
        {
			return playerDeck;
		}
		return enemyDeck;
	}

    // return list of cards of either player or enemy hero;
    public List<CardScript> GetDeck(bool playerHeroY)
    {
		if (playerHeroY)
		{
			// This returns the deck list itself, so changes made by the caller alter the live
			// deck.
			return playerShuffledDeck;
		}
		else
		{
			return enemyShuffledDeck;
		}
    }
	
	// figures out if spell target is protected by bodyguards - spell can be directed towards only one of the bodyguards;
	public bool HasBodyguardsForSpell(CardScript target)
	{
		// if target is not hero, there is no defence;
		// note:  bodyguards do defend against attacks directed togeward the hero;
		if (target.cardType != CardTypeOptions.hero)
		{
			return false;
		}

		// if target is hero, then we check our minions to see if there is a bodyguard there that sheilds it;
		MinionManager currentMinionManager = target.isPlayer ? playerMinionManager : enemyMinionManager;
		if (currentMinionManager.IsThereBodyguard())
		{
			return true;
		}

		return false;
	}

	// check if target has bodyguards and if attacker has firestorm or forcefield;
	public bool HasBodyguardsForAttack(CardScript attacker, CardScript target)
	{

		if (target.cardType != CardTypeOptions.hero)
		{
			return false;
		}

		MinionManager currentMinionManager = target.isPlayer ? playerMinionManager : enemyMinionManager;
		if (currentMinionManager.IsThereBodyguardForAttack(attacker))
		{
			return true;
		}

		return false;
	}

	// function to see if attacker is at fear - check fear and fearless in relation to target attack values;
	public bool SuffersFear(CardScript attacker, CardScript target)
	{
		if ((attacker.cardType != CardTypeOptions.minion) || (target.cardType != CardTypeOptions.minion))
		{
			return false;
		}

		// both minions on board, see if attacker suffers fear;
		if (target.currentFear && !attacker.currentFearless && attacker.currentAttack < target.currentAttack)
		{
			return true;
		}

		return false;
	}

    #region ANALYTICS
    public bool IsNetworkedGame() {
        switch (matchType) {
        case MatchType.Ranked:
		case MatchType.Practice:
        case MatchType.Tournament:
        case MatchType.DirectDuel:
        case MatchType.ClosedDeck:
            return true;
        default:
            return false;
        }
    }

    /// Controls main rank&crystal mechanism, or elo&currency
    public bool ShowXpBar() {
        switch (matchType) {
        case MatchType.ClosedDeck:
        case MatchType.ClosedDeckBot:
            return false;
        default:
            return true;
        }
    }

    public static bool IsTournamentGame(MatchType chosenMatchType)
    {
        switch (chosenMatchType)
        {
            case MatchType.Tournament:
            case MatchType.TournamentBot:
                return true;
            default:
                return false;
        }
    }

    public static bool IsClosedDeckGame(MatchType chosenMatchType)
    {
        switch (chosenMatchType)
        {
            case MatchType.ClosedDeck:
            case MatchType.ClosedDeckBot:
                return true;
            default:
                return false;
        }
    }

    public bool IsNotifyGameStartedNeeded() {
        switch (matchType) {
        case MatchType.Ranked:
        case MatchType.RankedBot:
        case MatchType.Tournament:
        case MatchType.TournamentBot:
        case MatchType.ClosedDeck:
        case MatchType.ClosedDeckBot:
            return true;
        default:
            return false;
        }
    }

    public bool IsGameAlteringELO() {
        switch (matchType) {
        case MatchType.Ranked:
        case MatchType.RankedBot:
        case MatchType.Tournament:
        case MatchType.TournamentBot:
            return true;
        default:
            return false;
        }
    }

    public bool IsDesiredHumanOpponent() {
        switch (matchType) {
        case MatchType.Ranked:
        case MatchType.RankedBot:
        case MatchType.Practice:
        case MatchType.PracticeBot:
        case MatchType.Tournament:
        case MatchType.TournamentBot:
        case MatchType.DirectDuel:
        case MatchType.ClosedDeck:
        case MatchType.ClosedDeckBot:
            return true;
        default:
            return false;
        }
    }

    /*! This returns false for cases when upon losing, the player will not get crystal/change xp or anything else.
      * I.e. offline practice or tutorial.*/
    public bool RequiresResultRecording() {
		switch (matchType)
		{
		case MatchType.Practice:
		case MatchType.PracticeBot:
		case MatchType.PracticeOffline:
		case MatchType.Tutorial:
			return false;
		default:
			return true;
		}
    }

    public bool IsAgainstExpectedAI() {
        switch (matchType) {
        case MatchType.PracticeOffline:
        case MatchType.EventAI:
        case MatchType.Tutorial:
            return true;
        default:
            return false;
        }
    }

    public bool IsAgainstOnlineBot() {
        // Networked games exclude the *Bot match types, but the desired-human list includes them.
        // So this is true only for RankedBot, PracticeBot, TournamentBot and ClosedDeckBot.
        return IsDesiredHumanOpponent() && !IsNetworkedGame();
    }

    public bool IsAgainstAI() {
        switch (matchType) {
        case MatchType.RankedBot:
        case MatchType.PracticeBot:
        case MatchType.PracticeOffline:
        case MatchType.TournamentBot:
		case MatchType.EventAI:
        case MatchType.Tutorial:
        case MatchType.ClosedDeckBot:
            return true;
        default:
            return false;
        }
    }

    public bool IsAgainstHuman() {
        // Any match type not listed in IsAgainstAI counts as human, including types not named in
        // any switch here.
        return !IsAgainstAI();
    }
    #endregion ANALYTICS

    void OnApplicationPause(bool pause)
	{
        // The engine can send pause events while playerData is unset. Without this guard the
        // timestamps below would throw.
        if (playerData == null) {
            Debug.LogWarning("OnApplicationPause called with playerData == null");
            return;
        }

        if (pause == true)
		{
            // This timestamp is what the resume branch compares against, so it must be set on
            // every pause. If no pause was ever recorded, the resume check works from the field's
            // default value.
            playerData.pauseTime = System.DateTime.Now;
        }
		else
		{
            // && binds tighter than ||, so this reads as (logged in and past the login-hour limit)
            // or (in the background past the minute limit). The background-time check alone
            // triggers the return to the intro scene, whether or not the player is logged in.
            if (
                playerData.IsLoggedIn &&
                    ((System.DateTime.Now - playerData.loginTime).TotalHours >= GameStaticData.maxHoursLoggedIn) ||
                ((System.DateTime.Now - playerData.pauseTime).TotalMinutes >= GameStaticData.maxMinInBackground)
               ) {
                GameStaticData.firstLaunch = true;
				Destroy(playerData.gameObject);
				Destroy(blockingOverlay.gameObject);
				SceneManager.LoadScene("Intro");
			}
		}
    }

	#region PROCEDURES CALLED ANYWHERE
    /// Create and return list of all valid legal behaviours card owner can do on its turn;
    /// Used for tutorial, and cpuHurried AI;
    public List<AvailableAction> GetAvailableActions(bool isPlayer)
    {
		// if player is not allowed to take any action at the moment;
		if ((isPlayer && !allowPlayerActionsFlag) || (!isPlayer && !allowEnemyActionsFlag))
		{
			return new List<AvailableAction>();
		}

		// Once actions are allowed, the returned list always holds at least the end-turn action.
		// It is empty only when this side may not act.
		List<AvailableAction> returnList = new List<AvailableAction>();

		PlayerHand currentHand = GetPlayerHand(isPlayer);

		List<CardScript> validTargetList = new List<CardScript>();

		for (int i = 0; i < currentHand.NumCardsInHand(); i++)
        {
			CardScript currentCard = currentHand.GetCardInPos(i);
			if (CanPlayCard(currentCard, false, false, false))
            {
				if (currentCard.rawCardData.IsTargetedCard())
                {
					validTargetList = currentCard.rawCardData.GetValidTargets(this, currentCard);
					// A targeted card with no valid targets contributes no action, even though it
					// passed CanPlayCard.
					for (int j = 0; j < validTargetList.Count; j++)
					{
						returnList.Add(new AvailableAction(PlayerActions.playCard, currentCard, validTargetList[j], currentCard.currentCost));
					}
                }
				else
                {
					returnList.Add(new AvailableAction(PlayerActions.playCard, currentCard, null, currentCard.currentCost));
				}
			}
		}

		// now check all of the valid attacks on the battlefield;
		List<CardScript> cardsInPlayList = GetUnitsInPlayList(true, true, false, isPlayer, !isPlayer);
		for (int i = 0; i < cardsInPlayList.Count; i++)
        {
			returnList.AddRange(GetAvailableAttackActions(cardsInPlayList[i]));
		}

        // now check for active abilities;
        for(int i = 0; i < cardsInPlayList.Count; i++)
        {
            if (cardsInPlayList[i].hasActiveAbility && CanUseActiveAbility(cardsInPlayList[i], false, false))
            {
                if (cardsInPlayList[i].GetActiveAbility().targeted)
                {
                    List<CardScript> allCardsInPlay = GetAllCardsInPlay();
                    // Targeted abilities are tested against every card in play on both sides.
                    // IsValidActiveAbilityTarget decides which sides qualify.
                    for(int j = 0; j < allCardsInPlay.Count; j++)
                    {
                        if (IsValidActiveAbilityTarget(cardsInPlayList[i], allCardsInPlay[j]))
                        {
                            returnList.Add(new AvailableAction(PlayerActions.activeAbility, cardsInPlayList[i], allCardsInPlay[j], cardsInPlayList[i].activeAbilityCost));
                        }
                    }
                } else {
                    returnList.Add(new AvailableAction(PlayerActions.activeAbility, cardsInPlayList[i], null, cardsInPlayList[i].activeAbilityCost));
                }
            }
        }
		
		// now add action to end the turn;
		returnList.Add(new AvailableAction(PlayerActions.endTurn, null, null, 0));

        Debug.Log("$$$$$ Returning GetAvailableActions for player " + isPlayer + " with num actions " + returnList.Count);
		return returnList;
    }

    // return all valid moves this minion can take;
    public List<AvailableAction> GetAvailableAttackActions(CardScript actingCard)
    {
		List<AvailableAction> returnList = new List<AvailableAction>();
		
		List<CardScript> cardsInPlayList = GetUnitsInPlayList(true, true, true, !actingCard.isPlayer, actingCard.isPlayer);
		for (int i = 0; i < cardsInPlayList.Count; i++)
        {
			// check if target is valid
			if (CanAttackCard(actingCard, actingCard.isPlayer) && IsValidAttackTarget(actingCard, cardsInPlayList[i], false))
			{
				returnList.Add(new AvailableAction(PlayerActions.attack, actingCard, cardsInPlayList[i], 0));
			}
		}
		return returnList;
	}
	#endregion PROCEDURES CALLED ANYWHERE

	#region PLAYERS ACTIONS
	// start showing an anim of card being played by taking it to center of the screen;
	public void StartSpellFrom(CardScript card, Vector2 pos)
	{
		cardTracked = card;
        StartTrackingFrom(pos);

		// start looking for potential targets;
		if (card.isPlayer)
        {
			ShowPotentialTargets(card, TargetingReason.CardFromHand);
		}
	}

    public void StartAttackFrom(CardScript card, Vector2 pos)
    {
        cardTracked = card;
		StartTrackingFrom(pos);

		// Unlike StartSpellFrom, this switches UIstate, which other input handling reads to know a
		// minion attack is being aimed.
		UIstate = UIstateOptions.minionAttacking;
		
		// start looking for potential targets;
		if (card.isPlayer)
        {
			ShowPotentialTargets(card, TargetingReason.Attack);
		}
    }
    #endregion PLAYERS ACTIONS
    #region UTILITIES

	//Purpose:	Start anim of red cross tracking from given point;
	private void StartTrackingFrom(Vector2 pos)
	{
        pointerCursorStart = pos;
        redCross.SetActive(true);
        redCross.transform.position = pointerCursorStart;
    }

    // Use active abbility of currently selected card;
    public bool TryUsingActiveAbility() {
		if (!CanUseActiveAbility(cardSelected, true, true)) {
			return false;
		}

		// Targeted abilities are not queued here. The player is told to drag instead, and
		// StartTargetedActiveAbility handles that path.
		if (cardSelected.rawCardData.activeAbilities[cardSelected.activeAbilityChosen].targeted)
		{
            ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/DragToTarget"));
			return false;
		}
		
		// we can use the ability, let the turn manager know;
		BattleAction battleActionToAdd = new BattleAction();
		battleActionToAdd.actionType = BattleActionType.playActiveAbility;
		battleActionToAdd.isPlayer = cardSelected.isPlayer;
		battleActionToAdd.actingCard = cardSelected;

		AddAutoActionToQueue(battleActionToAdd, globalVars.playerActionPriority);
		
		// deactivate the active ability display;
		activeSkillDesc.DisableUsableLight();
		cardSelected.SetupActiveAbility();
        // Stays set until the ability resolves. While it is set, DisplayActiveAbility refuses to
        // show any other card's ability.
        waitingToResolveActiveAbilityFlag = true;

		return true;
	}
	
	// starts state that allows user to choose target by swiping directly on the target card
    IEnumerator ChooseUnitTarget(CardScript actingCard)
    {
		UIstate = UIstateOptions.choosingUnitTarget;
		
		targetingText.text = actingCard.rawCardData.targetingText;
		targetingText.transform.position = new Vector2(actingCard.cardImage.transform.position.x, actingCard.cardImage.transform.position.y+1.5f);
		targetingText.gameObject.SetActive(true);
		
		// show all of the possible targets;
		ShowPotentialTargets(actingCard, TargetingReason.CardFromHand);
		
		inGameShade.SwitchShade(true, true);
		
		targetedUnitTarget = actingCard;
		// UIstate is changed elsewhere once a target is picked or the choice is cancelled. This
		// loop polls every 0.2 s until that happens.
		while (UIstate == UIstateOptions.choosingUnitTarget)
        {
			yield return new WaitForSeconds(0.2f);
		}

		targetingText.gameObject.SetActive(false);
    }

    // examine the cards in play and for each that is valid target, ShowAsPotentialTarget;
    private void ShowPotentialTargets(CardScript actingCard, TargetingReason targetingReason)
    {
        List<CardScript> returnList = GetAllCardsInPlay();

        for (int i = 0; i < returnList.Count; i++)
        {
            switch (targetingReason)
            {
                case TargetingReason.Attack:
                    if (IsValidAttackTarget(actingCard, returnList[i], false))
                    {
                        StartCoroutine(returnList[i].ShowAsPotentialTarget(true, false));
                    }
                    break;

                case TargetingReason.CardFromHand:
                    if (actingCard.cardType == CardTypeOptions.targetedSpell && IsValidSpellTarget(actingCard, returnList[i]))
                    {
                        StartCoroutine(returnList[i].ShowAsPotentialTarget(true, true));
                    }

                    // also check if unit can be played on it;
                    if (actingCard.cardType != CardTypeOptions.targetedSpell && actingCard.rawCardData.IsValidTarget(actingCard, returnList[i])) {
                        StartCoroutine(returnList[i].ShowAsPotentialTarget(true, true));
                    }
                    break;

                case TargetingReason.ActiveAbility:
                    if (IsValidActiveAbilityTarget(actingCard, returnList[i]))
                    {
                        StartCoroutine(returnList[i].ShowAsPotentialTarget(true, true));
                    }
                    break;
            }
        }
    }

	// stops showing potential target disks on the specified units; Only necessary when player is playing card / targeting;
    private void StopShowingPotentialTargets(bool isAttack)
	{
        List<CardScript> returnList = GetAllCardsInPlay();

        for (int i = 0; i < returnList.Count; i++)
        {
            // The second argument mirrors ShowPotentialTargets, which passes false for attacks and
            // true for every other reason. Keep both in step.
            StartCoroutine(returnList[i].ShowAsPotentialTarget(false, !isAttack));
        }
	}
	
	// called when player wants to use an active ability that requires target, start tracking and show potential targets; 
	public void StartTargetedActiveAbility()
    {
		StartTrackingFrom(cardSelected.cardImage.transform.position);
				
		UIstate = UIstateOptions.targetedActiveAbility;
		
		// start looking for potential targets;
		if (cardSelected.isPlayer)
        {
			ShowPotentialTargets(cardSelected, TargetingReason.ActiveAbility);
        }
	}
	
	IEnumerator EnemyTargettingAnim(Vector2 startPos, Vector2 endPos)
	{
		StartTrackingFrom(startPos);

		enemyTargettingFlag = true;
		
		// The tween's completion callback clears the flag that the loop below polls every 0.1 s.
		// The cross is hidden only after the flag clears.
		redCross.transform.DOMove(endPos, globalVars.targettingAnimTime).OnComplete(FinishEnemyTargettingAnim);
		while (enemyTargettingFlag)
        {
			yield return new WaitForSeconds(0.1f);
		}
		
		StopTracking();
	}
	
	private void FinishEnemyTargettingAnim()
	{
		enemyTargettingFlag = false;
	}
	
	// makes sure the red cross and line are not shown;
	private void StopTracking()
	{
		redCross.SetActive(false);
		redLine.SetActive(false);
	}

	//Postcondition: returns only when all queues are empty.
	public IEnumerator WaitForEmptyActionQueue() {
        // resolvingActionFlag covers the action currently being resolved, which is no longer in
        // any queue. Without it, this could return while that action is still running.
        while (ActionsLeftInQueue() > 0 || resolvingActionFlag)
		{
			yield return new WaitForSeconds(.1f);
		}
	}

    //Excludes interruptions, and also the action currently being resolved.
	private int ActionsLeftInQueue() {
		return actionQueue.Count + instantQueue.Count + interruptQueue.Count;
	}

	public void StartTargetedSpellAnim()
	{
		RawCardScript targetedSpellHeroScript = IsPlayerTurn() ? playerManager.heroCard.rawCardData : enemyManager.heroCard.rawCardData;
		
		if (targetedSpellHeroScript.targetedSpellAnim != null)
		{
			// The animation is optional per hero and spawns at the hero of the side whose turn it
			// is. StopTargetedSpellAnim destroys whatever this stored.
			targetedSpellAnim = Instantiate(targetedSpellHeroScript.targetedSpellAnim, GetHeroPos(IsPlayerTurn()), Quaternion.Euler(new Vector3())) as GameObject;
		}
	}
	
	// destroys the anim for casting targeted spell;
	public void StopTargetedSpellAnim()
	{
		Destroy(targetedSpellAnim);
	}
	#endregion UTILITIES
	
	#region SIMPLE INTERFACE UTILITIES

    // return player turn flag;
    public bool IsPlayerTurn()
    {
        return playerTurnFlag;
    }

    // return UI state;
    public UIstateOptions GetUIState()
    {
        return UIstate;
    }

	public bool IsDuringBattle(bool includeMulligan) {
        switch (UIstate) {


        case UIstateOptions.inactive:
        return false;
        case UIstateOptions.mulligan:
        case UIstateOptions.mulliganFinished:
        case UIstateOptions.waitingForMulligan:
        case UIstateOptions.showHeroesPhase:
        // Mulligan and hero-reveal phases count as battle only when the caller asks for them.
        return includeMulligan;

        case UIstateOptions.waitForOpponent:
        return false;	//too early to do anything;
        case UIstateOptions.postBattle:
        return false; //too late;
        default:
        // Any state not listed above counts as in battle, so a new UIstate value defaults to true.
        return true;	//all in-game actions would return true;
        }
	}
	#endregion SIMPLE INTERFACE UTILITIES

	#region COMPLEX INTERFACE UTILITIES

	public void DisplayActiveAbility(CardScript cardSelected) {

        if (!IsDuringBattle(false)) {
            return;
        }

		if (waitingToResolveActiveAbilityFlag) {
			Debug.Log("Can't DisplayActiveAbility because waitingToResolveActiveAbilityFlag");
			return;
		}

        Debug.Log("Trying to DisplayActiveSkill for " + cardSelected.cardName);
        // This check runs before this.cardSelected is reassigned below, so it tests the previously
        // selected card against the scripted tutorial turn. Scripted turn data is indexed from
        // zero, so turn 1 reads entry 0.
        if (IsTutorialStageAvailable() && cardSelected != null && aiScriptedmanager.CheckIfWaitingToUseAbility(this, playerData.currentTutorialStage.turnScriptedData[turnCounter - 1], turnCounter-1, this.cardSelected)) {
            Debug.LogWarning("Avoid DisplayActiveAbility for new card because we are waiting for active ability of different unit in tutorial");
            return; //in order to avoid mistakes in tutorial cheing we don't want other displays other than the one we are waiting for;
        }
		
		this.cardSelected = cardSelected;
		if (!cardSelected.hasActiveAbility)
		{
			activeSkillDesc.gameObject.SetActive(false);
			return;
		}

        cardSelected.DisplayingActiveAbility();
        activeSkillDesc.SetupActiveSkill(cardSelected);
		activeSkillDesc.gameObject.SetActive(true);

		activeSkillDesc.FadeIn();

        // This runs after the skill panel has been set up, so the tutorial resumes only once the
        // tapped card's ability is on screen.
        if (IsTutorialStageAvailable() && aiScriptedmanager.CheckIfWaitingToClickCard(this, playerData.currentTutorialStage.turnScriptedData[turnCounter-1], turnCounter-1, cardSelected)) {
            Debug.LogWarning("Tapped card that tutorial was waiting for");
            tutorialPointer.StopAnim();
            aiScriptedmanager.PlayerChoiceAction();
            StartCoroutine(ExecutePlayerTurnScriptedActions());
        }
    }

	// check if dragging the hand card beyond given height is valid;
	public bool CanPlayCard(CardScript card, bool showTips = false, bool initiateAction = false, bool actionAlreadyStarted = false)
	{
		// Queued actions block a card only when the caller is about to start the play. Pure
		// availability checks (initiateAction false) ignore the queue.
		if (initiateAction && (actionQueue.Count > 0))
		{
            if (card.isPlayer && showTips) {
                ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/PleaseWait"));
            }
            return false;
		}
		
		// if it's tutorial mode, support player;
		if (matchType == MatchType.Tutorial && card.isPlayer && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.playCardFromHand, card, null))
		{
			return false;
		}
		
		// but make sure to allow enemy to iniviate;
		// Note: allowPlayerActionFlag and resolvingTurnEnd... is from playing a card when it is someone's else turn (interrupt);
		if ((card.isPlayer && !allowPlayerActionsFlag && !(actionAlreadyStarted && resolvingTurnEndFlag))
			|| (initiateAction && !card.isPlayer && !allowEnemyActionsFlag && !(actionAlreadyStarted && resolvingTurnEndFlag)))
		{
			if (card.isPlayer && showTips)
				ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/NotYourTurn"));
			return false;
		}
		
		PlayerManager currentPlayerManager = card.isPlayer ? playerManager : enemyManager;
		MinionManager currentMinionManager = card.isPlayer ? playerMinionManager : enemyMinionManager;
		
		// A cost equal to the unused mana is allowed. For example, cost 3 with 3 unused passes.
		if (card.currentCost > currentPlayerManager.GetUnusedMana())
		{
			if (card.isPlayer && showTips)
				ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/NotEnoughMana"));
			return false;
		}
		
		// if card is a unit, make sure there is room for it;
		if (SupportMethods.IsUnitType(card.cardType))
		{
			// A unit needs exactly one free slot. Non-targeted spells have no further checks after
			// mana.
			if (!currentMinionManager.IsAvailableSlot(1))
			{
				if (card.isPlayer && showTips)
					ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/NotEnoughRoom"));				
				return false;
			}
		}
		// if card is spell, it must have a valid target;
		else if (card.cardType == CardTypeOptions.targetedSpell)
		{
			if (!IsThereValidSpellTarget(card))
			{
				if (card.isPlayer && showTips)
					ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/NoTargetAvailable"));
				return false;
			}
		}

		return true;	//valid to be played
	}
	
	// card has been played, take the mana;
	// Precondition: already checked it's valid
	public void PayCardCost(CardScript card)
	{
		PlayerManager currentPlayerManager = card.isPlayer ? playerManager : enemyManager;
		currentPlayerManager.UseMana(card.currentCost);
	}

    // Similar to previous;
    public void PayActiveAbilityCost(CardScript card)
    {
        PlayerManager currentPlayerManager = card.isPlayer ? playerManager : enemyManager;
        currentPlayerManager.UseMana(card.activeAbilityCost);
    }
	
	private void ShowRedLine(Vector2 startPos, Vector2 endPos, GameObject line)
	{
		line.SetActive(true);
		float xDistance = startPos.x - endPos.x;
		float yDistance = startPos.y - endPos.y;
		
		float hypDist = Mathf.Sqrt(xDistance * xDistance + yDistance * yDistance);
		
		//scale to proper length
		line.transform.localScale = new Vector2(1.6f, hypDist * 1.6f);
		//position in center between two points;
		line.transform.position = new Vector2(endPos.x + xDistance/2, endPos.y + yDistance/2);
		// rotate pf the line based on angle: 57.29578f - radians to degree formula;
		line.transform.rotation = Quaternion.Euler(0, 0, -Mathf.Atan2(xDistance, yDistance) * 57.29578f);
	}

    // get the player hand component for given player;
    public PlayerHand GetPlayerHand(bool playerY)
    {
		if (playerY)
        {
			return playerHand;
		}
		else
        {
			return enemyHand;
		}
    }

    // return reference to data structure that stores cards on battlefield;
    public MinionManager GetMinionManager(bool playerY)
    {
		if (playerY)
        {
			return playerMinionManager;
		}
		else
        {
			return enemyMinionManager;
		}
    }

    // return player that owns given card;
    public PlayerManager GetPlayerManager(bool playerY)
    {
		if (playerY)
        {
			return playerManager;
		}
		else
        {
			return enemyManager;
		}
    }
	
	// return main camera;
	public Camera GetMainCamera()
	{
		return mainCamera;
	}
	
	public bool IsMobilePlatform()
	{
		// Only Android and iOS count as mobile. Editor and desktop builds return false.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return true;
		}
		return false;
	}
    #endregion COMPLEX INTERFACE UTILITIES
	#region CARD DAMAGE UTILITIES
	
	// function to return either enemy or normal unit scale for the length computations;
	public float GetUnitSizeRatio(bool isPlayer)
	{
		if (isPlayer)
		{
			return 1.0f;
		}
		// Player units always use scale 1. Enemy units use the configured ratio, so lengths
		// computed on the enemy side must be multiplied by this.
		return globalVars.enemyUnitsScaleRatio;
	}
	
	public bool IsValidAttackTarget(CardScript attacker, CardScript target, bool showTips)
    {
		// The null check must stay first, because the tutorial check and every rule below
		// dereference target.
		if (target == null)
        {
			return false;
		}

		if (matchType == MatchType.Tutorial && IsPlayerTurn() && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.attack, attacker, target)) {
			return false;
		}
		
		if (attacker.isPlayer != playerTurnFlag)
        {
			return false;
		}
		
		// friendly cards cannot be attack targets - for now;
		if (target.isPlayer == attacker.isPlayer)
        {
			return false;
		}		
		
		// cards that are not on battlefield arenot valid targets;
		if (!target.IsInPlay())
        {
			return false;
		}				
		
		//dnt let dead creatures attack
		if (!attacker.IsInPlay())
        {
			return false;
		}
		
		if (target.stealth)		  // stealth cards cannot be attacked - yet;
        {
			return false;
		}

        // Fear is checked before bodyguards and blockers, so an attacker that is afraid of a
        // minion is rejected silently. No blocker tip is shown in that case.
        if (SuffersFear(attacker, target))		// returns true if target is stronger minion and attacker is not fearless;
        {
			return false;
		}

		// specifically hero, if hero is sheilded by minions;
		if (HasBodyguardsForAttack(attacker, target))  //returns true if target is hero and minions sheild that hero;
        {
			return false;
		}
		
		// search for blockers on the battlefield if this card is a minion;
		MinionManager minionManager = target.isPlayer ? playerMinionManager : enemyMinionManager;
		// Flying attackers ignore blockers, and a blocker can always be attacked. Otherwise, any
		// blocker minion or a blocking hero on the target's side makes every other target invalid.
		if (!attacker.currentFlying && !target.IsBlocker() && (minionManager.IsThereBlocker() || GetHero(target.isPlayer).IsBlocker()))
		{
			if (showTips) {
                ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/AttackBlock"));
            }
			return false;
		}
		
		// specifically hero, and if it is tainted;
		if (attacker.cardType == CardTypeOptions.hero && target.currentTainted)
        {
			// Only the blocker, tainted and coward rejections show a tip. Every other rejection is
			// silent even when showTips is true.
			if (showTips)
            {
                ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/CantAttackTainted"));
            }
			return false;
		}
		// specifically if attacker is coward and if target is a hero;
		if (attacker.currentCoward && target.cardType == CardTypeOptions.hero)
		{
			if (showTips)
			{
                ShowTip(I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/CantAttackCoward"));
            }
			return false;
		}
		
		// check if attacker is rooted;
		if (attacker.root)
        {
			return false;
		}
		
		return true;
	}
	
	// checks all possible rules to see if target is valid for this spell;
	public bool IsValidSpellTarget(CardScript spell, CardScript target)
    {
		if (target == null)
        {
			return false;
		}
		if (!target.IsInPlay())
        {
			return false;
		}

		if (matchType == MatchType.Tutorial && IsPlayerTurn() && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.playCardFromHand, spell, target)) {
			return false;
		}

		if (spell.isPlayer != playerTurnFlag)
        {
			return false;
		}
		
		if (spell.cardType != CardTypeOptions.targetedSpell)
        {
			return false;
		}
		
		// Stealth, covert and bodyguard restrictions apply only to opposing targets. Friendly
		// targets skip all three and go straight to the card's own rule.
		if (spell.isPlayer != target.isPlayer && target.stealth)		// but friendly can target it;
        {
			return false;
		}
		
		if (spell.isPlayer != target.isPlayer && target.currentCovert)
        {
			return false;
		}

		if (spell.isPlayer != target.isPlayer && HasBodyguardsForSpell(target))   // but friendly can target hero with sheild;
		{
			return false;
		}

		if (!spell.rawCardData.IsValidTarget(spell, target)) {
			return false;
		}
			
		return true;
	}

    // check if target is valid for active ability of the given card;
    public bool IsValidActiveAbilityTarget(CardScript actingCard, CardScript target)
    {
        if (target == null)
        {
            return false;
        }
        if (!target.IsInPlay())
        {
            return false;
        }
		
		if (matchType == MatchType.Tutorial && IsPlayerTurn() && !CheckIfPlayerActionPermittedInTutorial(BattleActionType.playActiveAbility, actingCard, target)) {
			return false;
		}
        
        if (actingCard.isPlayer != playerTurnFlag)
        {
            return false;
        }
		
		if (actingCard.isPlayer != target.isPlayer && target.stealth)		// but friendly can target it;
        {
			return false;
		}
		
		if (actingCard.isPlayer != target.isPlayer && target.currentCovert)
        {
			return false;
		}
		
		if (actingCard.isPlayer != target.isPlayer && HasBodyguardsForSpell(target))   // but friendly can target hero with sheild;
		{
			return false;
		}
		
		if(!actingCard.rawCardData.IsValidActiveAbilityTarget(actingCard, target))
		{
			return false;
		}

        return true;
    }

	// Return true if there is a valid target for particular targeted unit (that could be played from hand);
	public bool IsThereValidUnitTarget(CardScript targetedUnitBeingPlayed)
	{
		List<CardScript> allTargets = targetedUnitBeingPlayed.rawCardData.GetValidTargets(this, targetedUnitBeingPlayed);
		for(int i = 0; i < allTargets.Count; i++)
		{
			// Stealthed targets never count here, even friendly ones, unlike the spell and ability
			// target checks.
			if (!allTargets[i].stealth) {
				return true;
			}
		}
		
		return false;
	}
	#endregion CARD DAMAGE UTILITIES
}
