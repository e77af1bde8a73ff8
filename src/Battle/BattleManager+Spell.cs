/*
 * Battle-action resolvers for the partial BattleManager: each one carries out one kind of queued
 * action (damage, healing, animations, active abilities, summoning, moving cards between hand,
 * field and cemetery, stealing and swapping minions). Most are coroutines that start and await
 * animations on CardScript, MinionManager and PlayerHand, then call FinishResolvingAction to
 * report that the action is done. Effects that touch other cards are spread by looping over
 * GetAllCardsInPlay or GetAllCardsInPlayAndInHand. The hand effects are refreshed with
 * UpdateCardEffects once cards change state. Ownership swaps pick the source and destination
 * managers before the card's owner is flipped.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;



public partial class BattleManager : MonoBehaviour {

	
	/// <summary>
	/// Picks the minion row for the given side and waits for it to finish repositioning its minions
	/// before the action counts as resolved.
	/// </summary>
	private IEnumerator ResolveReassembleMinions( bool isPlayerY ) {

		MinionManager minionMgr = isPlayerY ? playerMinionManager : enemyMinionManager;
		yield return StartCoroutine( minionMgr.ReassembleMinions() );

		FinishResolvingAction();
	}
	
	/// <summary>
	/// Adjusts the damage for the target first, so every listener and the target itself see the
	/// same adjusted value.
	/// </summary>
	private IEnumerator ResolveDoDamage( BattleAction battleAction ) {

		DamageInfo adjustedDamage = battleAction.targetCard.GetAdjustedDamage( battleAction.damageInfo );

		// Every other card in play is told about the hit before the target takes it, so reactions
		// can run while the damage animation is still pending.
		List<CardScript> allUnits = GetAllCardsInPlay();
		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != battleAction.targetCard ) {
				allUnits[i].ResolveDamageDealt( battleAction.targetCard, adjustedDamage );
			}
		}

		// The action finishes only after the target's damage coroutine returns.
		yield return StartCoroutine( battleAction.targetCard.ReceiveDamage( adjustedDamage ) );

		FinishResolvingAction();
	}
	
	/// <summary>
	/// Damages several targets; all but the last run their damage coroutines in parallel, and only
	/// the last one is awaited before finishing.
	/// </summary>
	private IEnumerator ResolveMultiDamage( BattleAction battleAction ) {

		// An empty target list finishes at once; without this guard the last-index reads below
		// would use index -1.
		if( battleAction.multiTargetCard.Count == 0 ) {
			FinishResolvingAction();
			yield break;
		}

		List<CardScript> allUnits = GetAllCardsInPlay();

		// Unlike the single-target path, this notification loop does not skip the damaged card
		// itself.
		for( int i=0; i < battleAction.multiTargetCard.Count - 1; i++ ) {
			DamageInfo adjustedDamage = battleAction.multiTargetCard[i].GetAdjustedDamage( battleAction.damageInfo );

			for( int j=0; j < allUnits.Count; j++ ) {
				allUnits[j].ResolveDamageDealt( battleAction.multiTargetCard[i], adjustedDamage );
			}
			// Not awaited, so these hits animate at the same time as the final one.
			StartCoroutine( battleAction.multiTargetCard[i].ReceiveDamage( adjustedDamage ) );
		}

		// The last target is handled apart so that its damage sets the sound and its coroutine
		// alone sets how long the action lasts.
		DamageInfo adjustedDamage2 = battleAction.multiTargetCard[battleAction.multiTargetCard.Count-1].GetAdjustedDamage( battleAction.damageInfo );
		for( int i=0; i < allUnits.Count; i++ ) {
			allUnits[i].ResolveDamageDealt( battleAction.multiTargetCard[battleAction.multiTargetCard.Count-1], adjustedDamage2 );
		}
		// The sound follows the last target's adjusted damage: a value of 5 plays BurstMeleeHit,
		// while 8 or more plays BurstMagicHit.
		PlaySound( adjustedDamage2.damageValue < 8 ? BattleSounds.BurstMeleeHit : BattleSounds.BurstMagicHit );
		yield return StartCoroutine( battleAction.multiTargetCard[battleAction.multiTargetCard.Count-1].ReceiveDamage( adjustedDamage2 ) );

		FinishResolvingAction();
	}



	/// <summary>
	/// Plays a sound and an optional moving prefab; when waitForAnim is false the action is
	/// finished up front and the animation keeps running on its own.
	/// </summary>
	private IEnumerator ResolveAnim( BattleAction battleAction ){
		if( !battleAction.waitForAnim ) {
			FinishResolvingAction();
		}

		yield return new WaitForSeconds( battleAction.animInfo.startDelay );
		PlaySoundAsset( battleAction.animInfo.soundAsset );

		// Without a prefab or both anchor transforms there is nothing to spawn, but a waiting
		// action still waits out the full planned duration so the timing stays the same.
		if( battleAction.animInfo.animPrefab == null || battleAction.startParent == null || battleAction.endParent == null ) {
			if( battleAction.waitForAnim ) {
				yield return new WaitForSeconds( battleAction.animInfo.timeAtStartPos + battleAction.animInfo.timeMoving + battleAction.animInfo.timeAtEndPos );
				FinishResolvingAction();
			}
			yield break;
		}

		GameObject animObj = Instantiate( battleAction.animInfo.animPrefab, battleAction.startParent.position, battleAction.animInfo.animPrefab.transform.localRotation ) as GameObject;
		animObj.transform.SetParent( battleAction.startParent );

		// Projectiles decelerate sharply (OutQuint), volleys use OutCirc, and every other move
		// mode moves linearly.
		Ease animEase = Ease.Linear;
		switch( battleAction.animInfo.moveMode ) {
			case MoveMode.projectile: animEase = Ease.OutQuint; break;
			case MoveMode.volley: animEase = Ease.OutCirc; break;
		}

		// Non-volley modes go straight to the end anchor; volleys follow the arc below; when start
		// and end are the same transform no tween runs and the object stays where it spawned.
		if( battleAction.endParent != battleAction.startParent && battleAction.animInfo.moveMode != MoveMode.volley ) {
			animObj.transform.DOMove( battleAction.endParent.position, battleAction.animInfo.timeMoving ).SetDelay( battleAction.animInfo.timeAtStartPos ).SetEase( animEase );
		}
		else if( battleAction.endParent != battleAction.startParent ) {
			// arc path
			Vector3[] path = new Vector3[3];
			path[0] = battleAction.startParent.position;
			path[2] = battleAction.endParent.position;
			float extraY = 0.7f;
			// The middle point lies two thirds of the way along x and 0.7 above the average y:
			// from (0,0) to (3,0) it is (2, 0.7), keeping the start z.
			path[1] = new Vector3(( path[0].x + 2.0f*path[2].x ) / 3.0f , extraY + ( path[0].y + path[2].y ) / 2.0f, path[0].z);
			Debug.Log( "Path: [0] " + path[0] + " , [1] " + path[1] + " , [2] " + path[2]);

			// CatmullRom through the three points with 5 path resolution; the tween waits
			// timeAtStartPos before moving, matching the straight-move case.
			animObj.transform.DOPath( path, battleAction.animInfo.timeMoving, PathType.CatmullRom, PathMode.Ignore, 5 ).SetDelay( battleAction.animInfo.timeAtStartPos ).SetEase( animEase );
		}

		// Waits for the start pause, the move and the end pause together before cleaning up the
		// spawned object.
		yield return new WaitForSeconds( battleAction.animInfo.timeAtStartPos + battleAction.animInfo.timeMoving + battleAction.animInfo.timeAtEndPos );

		// With dontKillAfterPause the object lingers for a further 5 seconds before it is
		// destroyed.
		if( battleAction.animInfo.dontKillAfterPause ) {
			Destroy( animObj, 5.0f );
		}
		else {
			Destroy( animObj );
		}

		// Only a waiting action finishes here, since a non-waiting one already finished at the
		// start.
		if( battleAction.waitForAnim ) {
			FinishResolvingAction();
		}
	}

	/// <summary>
	/// With waitForAnim the icon animation is awaited; otherwise it is started and the action
	/// finishes one frame later.
	/// </summary>
	private IEnumerator ResolveAbilityIconAnim( CardScript card, bool waitForAnim ){
		if( waitForAnim ) {
			yield return StartCoroutine( card.ActivateIconAnim( 1.0f ) );
		}
		else {
			StartCoroutine( card.ActivateIconAnim( 1.0f ) );
			yield return null;
		}
		
		FinishResolvingAction();
	}

	/// <summary>
	/// Same wait-or-fire pattern as the icon animation, but for the acting card's active ability
	/// animation, with its sound played first.
	/// </summary>
	private IEnumerator ResolveActiveAbilityAnim( BattleAction battleAction ){
		PlaySound( BattleSounds.ActiveAbility );
		if( battleAction.waitForAnim ) {
			yield return StartCoroutine( battleAction.actingCard.PlayActiveAbilityAnim( 1.0f ) );
		}
		else {
			StartCoroutine( battleAction.actingCard.PlayActiveAbilityAnim( 1.0f ) );
			yield return null;
		}
		
		FinishResolvingAction();
	}
	
	/// <summary>
	/// Checks the acting card is still ready and the target still valid, then pays the cost,
	/// applies the ability, records it in the cemetery log and clears the pending-ability flag.
	/// </summary>
	private IEnumerator ResolvePlayActiveAbility( BattleAction battleAction ) {

		// Readiness can change between queuing and resolving. An opponent's action in a networked
		// game cancels the match result; otherwise the ability is dropped and the action finishes.
		if( !ReadyToUseActiveAbility(battleAction.actingCard, battleAction.isPlayer, false) ) {
			Debug.Log( "Trying to resolve active ability, but card no longer ready " + battleAction.actingCard.cardName + ", matchType " + matchType );
			if( IsNetworkedGame() && !battleAction.isPlayer ) {
				CancelMatchResult( true, "Need to cancel active ability " + battleAction.actingCard.cardName );
			}
			else {
				// cancel active ability and forget
				battleAction.actingCard.CancelActiveAbility();
				waitingToResolveActiveAbilityFlag = false;
				RegisterPlayerActionCancelled( battleAction );
				FinishResolvingAction();
				yield break;
			}
		}

		Debug.Log( "ResolvePlayActiveSkill, about to check if there is valid target" );
		// The validity check applies only to abilities flagged as targeted; non-targeted ones skip
		// it.
		if( battleAction.actingCard.rawCardData.activeAbilities[ battleAction.actingCard.activeAbilityChosen ].targeted &&
		    !battleAction.actingCard.rawCardData.IsValidActiveAbilityTarget( battleAction.actingCard, battleAction.targetCard ) ) {

			if( IsNetworkedGame() && !battleAction.isPlayer ) {
				CancelMatchResult( true, "Need to cancel active ability " + battleAction.actingCard.cardName + 
				                   " due to invalid target " + ( battleAction.targetCard != null ? battleAction.targetCard.cardName : "null" ) + ", matchType " + matchType );
				yield break;
			}
			else {

				//Cancel active ability and forget
				if( battleAction.actingCard.isPlayer ) {
					// The invalid-target tip is shown only when the acting card belongs to the
					// local player.
					ShowTip( I2.Loc.LocalizationManager.GetTermTranslation("Battle/Tips/InvalidTarget") );
				}
				battleAction.actingCard.CancelActiveAbility();
				waitingToResolveActiveAbilityFlag = false;
				RegisterPlayerActionCancelled( battleAction );
				FinishResolvingAction();
				yield break;
			}
		}

		// A local player's action in a networked game is sent to the remote side only after both
		// checks have passed.
		if( IsNetworkedGame() && battleAction.isPlayer ) {
			RemoteSendBattleAction( battleAction, true );
		}
		
		// An opponent's targeted ability first plays the targeting animation from its card image
		// to the target's image.
		if( battleAction.actingCard.rawCardData.activeAbilities[ battleAction.actingCard.activeAbilityChosen ].targeted && !battleAction.actingCard.isPlayer ) {
			yield return StartCoroutine( EnemyTargettingAnim( battleAction.actingCard.cardImage.transform.position, battleAction.targetCard.cardImage.transform.position ) );
		}
		
		// The cost is paid before the effect runs, for both targeted and non-targeted abilities.
		PayActiveAbilityCost( battleAction.actingCard );
		if( battleAction.actingCard.rawCardData.activeAbilities[ battleAction.actingCard.activeAbilityChosen ].targeted ) {
			// Targeted abilities pause for one attack step before the effect applies.
			yield return new WaitForSeconds( globalVars.attackStepTime );
			Debug.Log( "Activating targeted active ability from " + battleAction.actingCard.cardName + " with target " + battleAction.targetCard.cardName );
			battleAction.actingCard.ResolveActiveAbilityPlayed( battleAction.actingCard, battleAction.targetCard );
		}
		else {
			Debug.Log( "Activating non-targeted active ability from " + battleAction.actingCard.cardName );
			// Non-targeted abilities pass the acting card as its own target.
			battleAction.actingCard.ResolveActiveAbilityPlayed( battleAction.actingCard, battleAction.actingCard );
		}
		battleAction.actingCard.UsedActiveAbility();

		activeSkillDesc.FadeOut();
		
		if( battleAction.actingCard.isPlayer && cardSelected != null ) {
			cardSelected.StopDisplayingActiveAbility();
		}

		// Cleared here as well as on the cancel paths, so the flag is reset whenever the ability
		// resolves or is dropped.
		waitingToResolveActiveAbilityFlag = false;

		// The cemetery log keeps the raw card data and owner side; the target fields are filled
		// only when there is a target.
		CemeteryAction newCemeteryAction = new CemeteryAction();
		newCemeteryAction.actionType = CemeteryActionType.cardAbility;
		newCemeteryAction.actingCard = battleAction.actingCard.rawCardData;
		newCemeteryAction.actingCardIsPlayer = battleAction.actingCard.isPlayer;
		if( battleAction.targetCard != null ) {
			newCemeteryAction.targetCard1 = battleAction.targetCard.rawCardData;
			newCemeteryAction.targetCard1IsPlayer = battleAction.targetCard.isPlayer;
		}
		cemeteryManager.AddNewActionToCemetery( newCemeteryAction );

		// In a tutorial on the player's turn, the scripted AI is told that the player chose an
		// action and the pointer hint stops.
		if( matchType == MatchType.Tutorial && IsPlayerTurn() ) {
			aiScriptedmanager.PlayerChoiceAction();
			tutorialPointer.StopAnim();
		}

		FinishResolvingAction();
	}
	
	/// <summary>
	/// Awaits the heal animation, then gives every card in play an OnCardHealed callback with the
	/// healer, the target and the heal value.
	/// </summary>
	private IEnumerator ResolveHeal( BattleAction battleAction ) {
		yield return StartCoroutine( battleAction.targetCard.Heal( battleAction.actingCard, battleAction.healInfo ) );
		List<CardScript> unitsInPlay = GetAllCardsInPlay();
		for( int i=0; i < unitsInPlay.Count; i++ ) {
			unitsInPlay[i].rawCardData.OnCardHealed( this, unitsInPlay[i], battleAction.actingCard, battleAction.targetCard, battleAction.healInfo.healValue );
		}
		FinishResolvingAction();
	}

	/// <summary>
	/// Thin wrapper that awaits the card's own base-attack change before finishing.
	/// </summary>
	private IEnumerator ResolveChangeBaseAttack( CardScript targetCard , int newAttack ) {
		Debug.Log( "Changing baseAttack for " + targetCard.cardName + " to " + newAttack );
		yield return StartCoroutine( targetCard.ChangeBaseAttack( newAttack ) );
		FinishResolvingAction();
	}
	
	private IEnumerator ResolveChangeMaxHealth( CardScript targetCard , int newHealth ) {
		Debug.Log( "Changing maxHealth for " + targetCard.cardName + " to " + newHealth );
		yield return StartCoroutine( targetCard.ChangeMaxHealth( newHealth ) );
		FinishResolvingAction();
	}
	
	/// <summary>
	/// Adding and removing effects both await the card's coroutine so the next action sees the
	/// updated state.
	/// </summary>
	private IEnumerator ResolveAddEffect( CardScript targetCard , CardEffect cardEffect ) {
		yield return StartCoroutine( targetCard.AddEffect( cardEffect ) );
		FinishResolvingAction();
	}

	/// <summary>
	/// Synchronous: hand effects need no animation, so the action finishes in the same call.
	/// </summary>
	private void ResolveAddHandEffect( BattleAction battleAction ) {
		PlayerHand handMgr = battleAction.isPlayer ? playerHand : enemyHand;
		handMgr.AddHandEffect( battleAction.handEffect );
		FinishResolvingAction();
	}
	
	private IEnumerator ResolveRemoveEffect( CardScript targetCard , CardEffect cardEffect ) {
		yield return StartCoroutine( targetCard.RemoveEffect( cardEffect ) );
		FinishResolvingAction();
	}

	/// <summary>
	/// The current turn owner, from IsPlayerTurn, is passed to Ensnare.
	/// </summary>
	private IEnumerator ResolveEnsnare( CardScript target ) {
		yield return StartCoroutine( target.Ensnare( IsPlayerTurn( ) ) );
		FinishResolvingAction();
	}
	
	/// <summary>
	/// Creates a new card for the acting side, places it in a free slot, plays its entry animation,
	/// then tells every other card in play that it was played.
	/// </summary>
	private IEnumerator ResolveSummonUnit( BattleAction battleAction ) {

		MinionManager minionMgr = battleAction.isPlayer ? playerMinionManager : enemyMinionManager;
		// With no free slot the summon is dropped quietly and nothing is created.
		if( !minionMgr.IsAvailableSlot( 1 ) ) {
			Debug.Log( "No room available. Cancelling summon of " + battleAction.newCardData.cardName  );
			FinishResolvingAction();
			yield break;
		}
		
		CardScript newCard = CreateCard( cardPrefab, battleAction.newCardData, battleAction.isPlayer, GetHero(battleAction.isPlayer).rawCardData.cardArmy );
		newCard.gameObject.SetActive( true );
		newCard.SetAsUnitInPlay();

		yield return StartCoroutine( minionMgr.SummonMinion( newCard, battleAction.targetPosition, globalVars.timeToScaleIntoMoving ) );
		
		// The current unitInPlayCounter becomes the new unit's play order, then it is incremented,
		// so later summons get higher numbers.
		yield return StartCoroutine( newCard.MinionPlayedIntoField( globalVars.timeToScaleIntoMoving, unitInPlayCounter, false ) );
		unitInPlayCounter++;
		
		List<CardScript> allUnits = GetAllCardsInPlay();
		// The new card refreshes its own effects before the other cards react to it.
		newCard.UpdateWhileInPlay( (bool)newCard );

		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != newCard ) {
				allUnits[i].ResolveCardPlayed( newCard, null );
			}
		}

		FinishResolvingAction();
	}
	
	/// <summary>
	/// Builds a card for the acting side, grows it from a tiny scale at startPosition to the target
	/// position, then adds it to that side's hand as a card that was not drawn.
	/// </summary>
	private IEnumerator ResolveCreateHandCard( BattleAction battleAction ) {

		CardScript newCard = CreateCard( cardPrefab, battleAction.newCardData, battleAction.isPlayer, GetHero(battleAction.isPlayer).rawCardData.cardArmy );
		newCard.gameObject.SetActive( true );
		
		PlayerHand hand = battleAction.isPlayer ? playerHand : enemyHand;
		
		// Starting at 1% scale lets the creation animation look like the card grows into view.
		newCard.transform.localScale = Vector3.one * 0.01f;
		newCard.transform.position = battleAction.startPosition;
		newCard.gameObject.SetActive( true );
		
		yield return StartCoroutine( newCard.CreateCardInGame( Vector3.one * 1.1f, battleAction.targetPosition, Vector3.zero, globalVars.timeToDrawPlayerCard ) );
		
		yield return StartCoroutine( hand.AddCardNotDrawnToHand( newCard ) );

		FinishResolvingAction();
	}
	
	/// <summary>
	/// Copies the target's card data as a new card owned by the target's side, animates it from the
	/// target's position to the marker beside the cemetery, then sends it there.
	/// </summary>
	private IEnumerator ResolveCopyUnitInCemetery( BattleAction battleAction ) {

		// Owner side comes from the target card, but the army comes from the acting player's hero.
		CardScript newCard = CreateCard( cardPrefab, battleAction.targetCard.rawCardData, battleAction.targetCard.isPlayer, GetHero(battleAction.isPlayer).rawCardData.cardArmy );
		newCard.gameObject.SetActive( true );
		
		newCard.transform.localScale = Vector3.one * 0.01f;
		newCard.transform.position = battleAction.targetCard.transform.position;

		Vector2 posNextToCemetery = GameObject.Find("NextToCemeteryMarker").transform.position;

		yield return StartCoroutine( newCard.CreateCardInGame( Vector3.one * 1.1f, posNextToCemetery, Vector3.zero, globalVars.timeToDrawPlayerCard ) );

		yield return StartCoroutine( newCard.SendToCemetery() );

		FinishResolvingAction();
	}
	
	/// <summary>
	/// Sends a card back to a hand, either from the field or from the cemetery; the two sources
	/// need different cleanup.
	/// </summary>
	private IEnumerator ResolveRecallToHand( BattleAction battleAction ) {
		// Cards waiting to die count as still on the field, so they leave through the minion
		// manager and not the cemetery.
		bool backFromBattle = battleAction.targetCard.IsInPlay() || battleAction.targetCard.cardState == CardStateOptions.waitingToDie;

		if( backFromBattle ){
			Debug.Log( "Recalling from battle: " + battleAction.targetCard.cardName );
			battleAction.targetCard.ResetToValuesInHand();

			MinionManager minionMgr = battleAction.targetCard.isPlayer ? playerMinionManager : enemyMinionManager;
			minionMgr.RemoveMinion( battleAction.targetCard );
			yield return StartCoroutine( battleAction.targetCard.TransformUnitInPlayToCard() );
		}
		else {
			Debug.Log( "Recalling from cemetery: " + battleAction.targetCard.cardName + " which was from player " + battleAction.targetCard.isPlayer + " and now becomes " + battleAction.isPlayer );
			// A card recalled from outside the field must be in the cemetery; any other state
			// cancels the action.
			if( battleAction.targetCard.cardState != CardStateOptions.inCemetery ) {
				Debug.LogWarning( "Can't ResolveRecallToHand from Cemetery because card state is " + battleAction.targetCard.cardState + ". Cancelling action" );
				FinishResolvingAction();
				yield break;
			}

			battleAction.targetCard.ResetToValuesInHand();
			
			// A cemetery recall can change the card's owner to the acting side, so the hand is
			// chosen only after this assignment.
			battleAction.targetCard.isPlayer = battleAction.isPlayer;
			// The dissolve is started without waiting, so it runs alongside the move to the fixed
			// point (-5, 0).
			StartCoroutine( battleAction.targetCard.DissolveWholeCard( new object[] { globalVars.timeToDrawPlayerCard /*dissolveTime*/, false /*isRemove*/} ) );
			Vector2 moveToPos = new Vector2( -5, 0 );
			cemeteryManager.RemoveFromCemeteryList( battleAction.targetCard );
			yield return StartCoroutine( battleAction.targetCard.CreateCardInGame( Vector3.one * 1.1f, moveToPos, Vector3.zero, globalVars.timeToDrawPlayerCard ) );
		}

		PlayerHand handMgr = battleAction.targetCard.isPlayer ? playerHand : enemyHand;
		yield return StartCoroutine( handMgr.AddCardNotDrawnToHand( battleAction.targetCard ) );

		// Only field recalls leave a gap in a row, so only they reorder the minions and make the
		// other cards react as to a disenchanted unit.
		if( backFromBattle ) {
			AddReassembleMinionsOrder( battleAction.targetCard.isPlayer );
			List<CardScript> allUnits = GetAllCardsInPlayAndInHand();
			for( int i=0; i < allUnits.Count; i++ ) {
				if( allUnits[i] != battleAction.targetCard ) {
					allUnits[i].ReactToUnitDisenchanted( battleAction.targetCard );
				}
			}
		}

		playerHand.UpdateCardEffects( false );
		enemyHand.UpdateCardEffects( false );

		FinishResolvingAction();
	}

	/// <summary>
	/// Discards only a card still in hand: shows it in the centre, destroys it, strips its cost
	/// effects and removes it from its owner's hand.
	/// </summary>
	private IEnumerator ResolveDiscardFromHand( BattleAction battleAction ) {
		if( !battleAction.targetCard.IsInHand() ) {
			Debug.Log( "Failed to discard from hand " + battleAction.targetCard.cardName + " for player " + battleAction.targetCard.isPlayer + " because its state is " + battleAction.targetCard.cardState);
			FinishResolvingAction();
			yield break;
		}

		yield return StartCoroutine( battleAction.targetCard.ShowCardInCenter( 0.4f ) );
		yield return StartCoroutine( battleAction.targetCard.DestroyCard() );

		battleAction.targetCard.GetAndRemoveCostEffects();

		PlayerHand handMgr = battleAction.targetCard.isPlayer ? playerHand : enemyHand;
		handMgr.RemoveCardFromHand( battleAction.targetCard );

		FinishResolvingAction();
	}

	/// <summary>
	/// Moves a card from its owner's hand to the other hand, switching the card's side and army to
	/// the new owner.
	/// </summary>
	private IEnumerator ResolveStealFromHand( BattleAction battleAction ) {
		if( !battleAction.targetCard.IsInHand() ) {
			Debug.Log( "Failed to discard from hand " + battleAction.targetCard.cardName + " for player " + battleAction.targetCard.isPlayer + " because its state is " + battleAction.targetCard.cardState);
			FinishResolvingAction();
			yield break;
		}

		// Cost effects are removed before the move, so modifiers from the old owner's side do not
		// carry over.
		battleAction.targetCard.GetAndRemoveCostEffects();

		yield return StartCoroutine( battleAction.targetCard.ShowCardInCenter( 0.6f ) );

		// Both hands are chosen while isPlayer still names the original owner; the SetAsPlayer
		// call below flips it.
		PlayerHand originalOwnerHand = battleAction.targetCard.isPlayer ? playerHand : enemyHand;
		PlayerHand newOwnerHand = battleAction.targetCard.isPlayer ? enemyHand : playerHand;

		originalOwnerHand.RemoveCardFromHand( battleAction.targetCard );

		battleAction.targetCard.SetAsPlayer( !battleAction.targetCard.isPlayer, cardSprites, GetHero(!battleAction.targetCard.isPlayer).rawCardData.cardArmy );

		yield return StartCoroutine( newOwnerHand.AddCardNotDrawnToHand( battleAction.targetCard ) );
		battleAction.targetCard.SetStateInHand();

		FinishResolvingAction();
	}

	/// <summary>
	/// Moves a minion to the other side's row, cleaning up effects from the old side and refreshing
	/// them afterwards.
	/// </summary>
	private IEnumerator ResolveStealMinion( BattleAction battleAction ) {
		Debug.Log( "ResolveStealMinion " + battleAction.targetCard.cardName + " from player " + battleAction.targetCard.isPlayer );

		MinionManager originalOwner = battleAction.targetCard.isPlayer ? playerMinionManager : enemyMinionManager;
		MinionManager newOwner = battleAction.targetCard.isPlayer ? enemyMinionManager : playerMinionManager;
		// The takeover needs one free slot in the receiving row; if none is free nothing changes.
		if( !newOwner.IsAvailableSlot( 1 ) ) {
			Debug.LogWarning( "Trying to ResolveStealMinion " + battleAction.targetCard.cardName + " but there's no available slot" );
			FinishResolvingAction();
			yield break;
		}

		// remove effects from all cards in play and cards in hand
		List<CardScript> allUnits = GetAllCardsInPlayAndInHand();
		// Every other card drops effects tied to the stolen card, and both hands do too, before it
		// leaves its original row.
		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != battleAction.targetCard ) {
				allUnits[i].RemoveFromGameCard( battleAction.targetCard );
			}
		}
		playerHand.RemoveFromGameCard( battleAction.targetCard );
		enemyHand.RemoveFromGameCard( battleAction.targetCard );
		originalOwner.RemoveMinion( battleAction.targetCard );
		
		battleAction.targetCard.ChangeOwner(  );
		Debug.Log( "battleAction.targetCard.isPlayer = " + battleAction.targetCard.isPlayer );

		float moveTime = 0.8f;

		// move card, flip, whole thing
		yield return StartCoroutine( newOwner.TakeOverMinion( battleAction.targetCard, battleAction.targetCard.transform.position, moveTime/*seconds to move*/ ) );
		// The card's stored field position is updated to where the takeover animation left it.
		battleAction.targetCard.UpdateMinionInPlayPosition( battleAction.targetCard.transform.position );
		
		// The stolen card refreshes its own effects first, then every other card refreshes, then
		// both hands.
		battleAction.targetCard.UpdateWhileInPlay( true );
		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != battleAction.targetCard ) {
				allUnits[i].UpdateWhileInPlay( false );
			}
		}
		playerHand.UpdateCardEffects( false );
		enemyHand.UpdateCardEffects( false );

		// Reorders the row opposite the card's current side, the row the minion left after the
		// owner change.
		AddReassembleMinionsOrder( !battleAction.targetCard.isPlayer );
		FinishResolvingAction();
	}

	/// <summary>
	/// Swaps two minions between the two sides: they trade slots and owners, then animate into each
	/// other's position and scale.
	/// </summary>
	private IEnumerator ResolveExchangeMinion( BattleAction battleAction ) { 

		// Needs at least two targets, and they must belong to opposite sides, or the action is
		// cancelled.
		if( battleAction.multiTargetCard == null || battleAction.multiTargetCard.Count < 2 ) {
			Debug.LogError( "Trying to ResolveExchangeMinion without defining multiTargetCard" );
			FinishResolvingAction();
			yield break;
		}
		if( battleAction.multiTargetCard[0].isPlayer == battleAction.multiTargetCard[1].isPlayer ) {
			Debug.LogError( "Trying to ResolveExchangeMinion with two minions from same player" );
			FinishResolvingAction();
			yield break;
		}
		Debug.Log( "ResolveExchangeMinion " + battleAction.multiTargetCard[0].cardName + " for " + battleAction.multiTargetCard[1].cardName );

		// remove effects from all cards in play and cards in hand
		List<CardScript> allUnits = GetAllCardsInPlayAndInHand();
		// Cards other than the pair drop effects tied to either card, so no stale links remain
		// after the owners change.
		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != battleAction.multiTargetCard[0] && allUnits[i] != battleAction.multiTargetCard[1] ) {
				allUnits[i].RemoveFromGameCard( battleAction.multiTargetCard[0] );
				allUnits[i].RemoveFromGameCard( battleAction.multiTargetCard[1] );
			}
		}
		playerHand.RemoveFromGameCard( battleAction.multiTargetCard[0] );
		enemyHand.RemoveFromGameCard( battleAction.multiTargetCard[0] );
		playerHand.RemoveFromGameCard( battleAction.multiTargetCard[1] );
		enemyHand.RemoveFromGameCard( battleAction.multiTargetCard[1] );


		// Each row replaces its own minion with the incoming one; which row gets which card
		// depends on which card was the player's.
		if( battleAction.multiTargetCard[0].isPlayer ) {
			playerMinionManager.ReplaceUnit( battleAction.multiTargetCard[0], battleAction.multiTargetCard[1] );
			enemyMinionManager.ReplaceUnit( battleAction.multiTargetCard[1], battleAction.multiTargetCard[0] );
		}
		else {
			playerMinionManager.ReplaceUnit( battleAction.multiTargetCard[1], battleAction.multiTargetCard[0] );
			enemyMinionManager.ReplaceUnit( battleAction.multiTargetCard[0], battleAction.multiTargetCard[1] );
		}

		battleAction.multiTargetCard[0].ChangeOwner(  );
		battleAction.multiTargetCard[1].ChangeOwner(  );

		
		// Positions and the first card's scale are read before any tween starts, so each card gets
		// the other's original values.
		Vector2 firstCardPos = battleAction.multiTargetCard[0].transform.position;
		Vector2 secondCardPos = battleAction.multiTargetCard[1].transform.position;
		Vector3 firstCardScale = battleAction.multiTargetCard[0].transform.localScale;
		float moveTime = 0.8f;
		battleAction.multiTargetCard[0].transform.DOMove( secondCardPos, moveTime, false ).SetEase( Ease.InOutCubic );
		battleAction.multiTargetCard[0].transform.DOScale( battleAction.multiTargetCard[1].transform.localScale, moveTime ).SetEase( Ease.InOutCubic );
		battleAction.multiTargetCard[1].transform.DOMove( firstCardPos, moveTime, false ).SetEase( Ease.InOutCubic );
		battleAction.multiTargetCard[1].transform.DOScale( firstCardScale, moveTime ).SetEase( Ease.InOutCubic );
		// The field positions are written only after the 0.8 second move completes.
		yield return new WaitForSeconds( moveTime );
		battleAction.multiTargetCard[0].UpdateMinionInPlayPosition( secondCardPos );
		battleAction.multiTargetCard[1].UpdateMinionInPlayPosition( firstCardPos );
		battleAction.multiTargetCard[0].UpdateWhileInPlay( true );
		battleAction.multiTargetCard[1].UpdateWhileInPlay( true );


		// Both swapped cards refresh first, then every other card, then both hands, as in the
		// single steal.
		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != battleAction.multiTargetCard[0] && allUnits[i] != battleAction.multiTargetCard[1] ) {
				allUnits[i].UpdateWhileInPlay( false );
			}
		}
		playerHand.UpdateCardEffects( false );
		enemyHand.UpdateCardEffects( false );

		FinishResolvingAction();
	}

	/// <summary>
	/// Replaces a minion's card data in place without a wait: effects tied to it are removed, it is
	/// set up again as the new card, and the board is refreshed.
	/// </summary>
	private void ResolveTransformUnit( BattleAction battleAction ) {
		List<CardScript> allUnits = GetAllCardsInPlayAndInHand();
		Debug.Log( "Transforming " + battleAction.targetCard.cardName + " into " + battleAction.newCardData.cardName );
		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != battleAction.targetCard ) {
				allUnits[i].RemoveFromGameCard( battleAction.targetCard );
			}
		}

		playerHand.RemoveEffectsFromCard( battleAction.targetCard );
		enemyHand.RemoveEffectsFromCard( battleAction.targetCard );

		battleAction.targetCard.ResetToValuesInHand();
		// Values are reset before the new data is set, then the card is set up again keeping its
		// current side and that hero's army.
		battleAction.targetCard.SetRawCardData( battleAction.newCardData, cardSprites );
		battleAction.targetCard.CardSetup( this, cardSprites, battleAction.targetCard.isPlayer, GetHero(battleAction.targetCard.isPlayer).rawCardData.cardArmy );
		battleAction.targetCard.SetAsUnitInPlay();
		// The entry animation runs with zero delay and keeps the card's existing play order; it is
		// not awaited.
		StartCoroutine( battleAction.targetCard.MinionPlayedIntoField( 0f, battleAction.targetCard.orderInPlay, false ) );

		battleAction.targetCard.UpdateWhileInPlay( true );
		for( int i=0; i < allUnits.Count; i++ ) {
			if( allUnits[i] != battleAction.targetCard ) {
				allUnits[i].UpdateWhileInPlay( false );
			}
		}
		playerHand.UpdateCardEffects( false );
		enemyHand.UpdateCardEffects( false );

		FinishResolvingAction();
	}
	
	/// <summary>
	/// Every card in play or in hand, the target included, reacts to the disenchant, then both
	/// hands refresh their effects.
	/// </summary>
	private void ResolveDisenchantUnit( BattleAction battleAction ) {
		List<CardScript> allUnits = GetAllCardsInPlayAndInHand();
		
		for( int i=0; i < allUnits.Count; i++ ) {
			allUnits[i].ReactToUnitDisenchanted( battleAction.targetCard );
		}
		playerHand.UpdateCardEffects( false );
		enemyHand.UpdateCardEffects( false );
		
		FinishResolvingAction();
	}
}
