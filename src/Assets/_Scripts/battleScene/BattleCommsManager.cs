/*
 * Carries the two-player battle handshake and in-match messages over Photon RPCs for the
 * BattleManager on the same object. Every RPC goes to PhotonTargets.All, so each client also
 * receives its own messages. Each receiver drops messages not sent by manager.opponentPlayfabID
 * (or, for start messages, messages naming another player) and messages that arrive in the wrong
 * battleStage. Starting runs SendStartBattle, then AckStartBattle, whose receipt during
 * LoadingOpponent starts the random-number and player-data exchange. Player actions carry a
 * counter so duplicates are dropped, and a log of sent actions lets the opponent ask for a replay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BattleCommsManager : MonoBehaviour {

	/// <summary>
	/// Not assigned in this class, so it has to be set from outside before any send.
	/// </summary>
	public PhotonView photonView;
	private BattleManager manager;
	private List<PlayerAction> playerActionsLog;	//log of player actions which can be resent when an action is missed
	/// <summary>
	/// Highest action counter accepted from the opponent; later actions at or below it are
	/// discarded, and it is sent back when asking for a replay.
	/// </summary>
	private int lastActionCounterReceived;

	void Awake() {
		// BattleManager must sit on the same GameObject, since every receiver reads its opponent
		// id and battleStage.
		manager = GetComponent<BattleManager> ();
		playerActionsLog = new List<PlayerAction> ();
	}

	//----- Messages to send. Just cues for the RPC for each  -----//
	public void SendStartBattle (string opponentName) {
		Debug.Log ("RemoteStartBattle with challenger: " + opponentName);
		photonView.RPC ("ReceiveStartGame", PhotonTargets.All, opponentName);
	}

	public void AckStartBattle(string opponentName) {
		Debug.Log ("AckStartBattle with challenger: " + opponentName);
		photonView.RPC ("ReceiveAckStartGame", PhotonTargets.All, opponentName);
	}

	void SendRandomNumbers () {
		Debug.Log ("SendRandomNumbers with challenger: " + manager.opponentPlayfabID);
		// Sends the current index together with the whole array so the receiver can adopt both and
		// hold the same values.
		photonView.RPC ("ReceiveRandomNumbers", PhotonTargets.All, manager.randomNumbersIndex, manager.randomNumbers);
	}

	public void SendPlayerData (string warlordId, int chosenHeroPower, int chosenHeroTrait, int chosenDefenseBonus, int expPoints, string playerName, string[] shuffledDeckIDs, int enemyRating) {
		Debug.Log ("SendPlayerData to challenger: " + manager.opponentPlayfabID);
		photonView.RPC ("ReceiveDeckData", PhotonTargets.All, warlordId, chosenHeroPower, chosenHeroTrait, chosenDefenseBonus, expPoints, playerName, shuffledDeckIDs, enemyRating);	//send card IDs
	}

	public void SendPlayerClosedDeckData (string closedDeckId, string playerName, string[] shuffledDeckIDs) {
		Debug.Log ("SendPlayerData to challenger: " + manager.opponentPlayfabID);
		photonView.RPC ("ReceiveClosedDeckData", PhotonTargets.All, closedDeckId, playerName, shuffledDeckIDs);	//send card IDs
	}

	public void SendMulliganCards(bool[] mulliganCardsToDiscard) {
		Debug.Log ("Sending ReceiveEnemyMulligan");
		photonView.RPC ("ReceiveEnemyMulligan", PhotonTargets.All, mulliganCardsToDiscard);
	}

	public void RequestMulliganResend(int attemptsCount) {
		// The attempt count travels only so the receiver can log it.
		photonView.RPC ("ReceiveRequestMulliganResend", PhotonTargets.All, attemptsCount);
	}

	public void ConfirmMulliganReceived() {
		photonView.RPC ("ReceiveMulliganAck", PhotonTargets.All);
	}

	public void SendWrongRoomMessage () {
		photonView.RPC ("ReceiveWrongRoom", PhotonTargets.All);
	}

	//Remote send a player action.
	public void RemoteSendPlayerAction(PlayerAction actionToSend, bool addToLog) {
		Debug.Log ("%%%%% Sending ReceivePlayerAction message, type " + actionToSend.actionType + ", actingID " + actionToSend.actingCardID  + ", targetID " + actionToSend.targetCardID);
		// Replays pass addToLog false so resent actions are not appended to the log a second time.
		if (addToLog)
			playerActionsLog.Add (actionToSend);
		// The action type goes as a string and is handed to the manager in that form on the other
		// side.
		photonView.RPC ("ReceivePlayerAction", PhotonTargets.All, actionToSend.actionType.ToString(), actionToSend.actingCardID, actionToSend.targetCardID, actionToSend.targettingOwnUnits, actionToSend.cardPlayedPos, actionToSend.priority, actionToSend.actionCounter, actionToSend.actionTurn);
	}

	//Resend player actions. That's because the actions may get lost when leaving one room and entering the new one.
	public void ResendLostActions () {
		Debug.Log ("Send ReceiveResendLostActions, remoteActionCounter " + lastActionCounterReceived);
		// Tells the opponent the highest counter accepted here so it can replay its logged actions
		// from that point.
		photonView.RPC ("ReceiveResendLostActions", PhotonTargets.All, lastActionCounterReceived);
	}

	public void ResetActionCounter() {
		Debug.Log ("ResetActionCounter");
		// Clears the duplicate filter so a new counter sequence starting low is accepted again.
		lastActionCounterReceived = 0;
	}

	public void SendForfeit() {
		photonView.RPC ("ReceiveEnemyForfeit", PhotonTargets.All);
	}

	public void SendChatMessage(int messageIndex) {
		photonView.RPC ("ReceiveChatMessage", PhotonTargets.All, messageIndex);
	}

	//----- Messages to receive. RPC receiver functions -----//

	//RPC registered in the PhotonView above
	[PunRPC]
	void ReceiveStartGame(string opponentDesired, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveStartGame with opponentDesired " + opponentDesired + " and this player is " + PhotonNetwork.player.name + "; from sender " + mi.sender.name + ", battleStage " + manager.battleStage);
		// Both clients get this message; only the player it names goes on, so the sender ignores
		// its own request.
		if (opponentDesired != PhotonNetwork.player.name) {
			return;
		}
		// A start request is taken only while still searching, so a request after a match has
		// begun is dropped.
		if (manager.battleStage != BattleStage.SearchingOpponent)
			return;
		Debug.Log ("Processing ReceiveStartGame");
		manager.RemoteStartBattle (mi.sender.name, false);
	}

	[PunRPC]
	void ReceiveAckStartGame(string opponentDesired, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveAckStartGame with opponentDesired " + opponentDesired + " and this player is " + PhotonNetwork.player.name + "; from sender " + mi.sender.name + ", battleStage " + manager.battleStage);
		if (opponentDesired != PhotonNetwork.player.name) {
			return;
		}
		if (manager.battleStage != BattleStage.LoadingOpponent)
			return;
		Debug.Log ("Processing ReceiveAckStartGame");
		// This side sends both the random numbers and its player data; the other side sends its
		// player data once the numbers arrive.
		SendRandomNumbers ();
		manager.SendPlayerData ();
	}

	[PunRPC]
	void ReceiveRandomNumbers(int arrayIndex, int[] receivedRandomNumbers, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveRandomNumbers with opponentName " + manager.opponentPlayfabID + " from sender " + mi.sender.name + ", battleStage " + manager.battleStage);
		// From here on the filter compares the sender against the opponent id, not against the
		// local name.
		if (manager.opponentPlayfabID != mi.sender.name) {
			return;
		}
		if (manager.battleStage != BattleStage.LoadingOpponent)
			return;
		// The received index and array replace the local ones before this side sends its data, so
		// both clients hold the same values.
		manager.randomNumbersIndex = arrayIndex;
		manager.randomNumbers = receivedRandomNumbers;
		manager.SendPlayerData ();
	}

	[PunRPC]
	void ReceiveDeckData(string enemyCardID, int chosenHeroPower, int chosenHeroTrait, int chosenDefenseBonus, int expPoints, string enemyName, string[] enemyDeckIDs, int enemyRating, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveDeckData with opponentName " + manager.opponentPlayfabID + " from sender " + mi.sender.name + ", battleStage " + manager.battleStage);
		if (manager.opponentPlayfabID != mi.sender.name) {
			return;
		}
		if (manager.battleStage != BattleStage.LoadingOpponent)
			return;
		manager.ProcessEnemyDeck (enemyCardID, chosenHeroPower, chosenHeroTrait, chosenDefenseBonus, expPoints, enemyName, enemyDeckIDs, enemyRating);
	}

	[PunRPC]
	void ReceiveClosedDeckData(string enemyDeckID, string enemyName, string[] enemyDeckIDs, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveClosedDeckData with opponentName " + manager.opponentPlayfabID + " from sender " + mi.sender.name + ", battleStage " + manager.battleStage + ", enemyDeckID " + enemyDeckID + ", enemyName " + enemyName);
		if (manager.opponentPlayfabID != mi.sender.name) {
			return;
		}
		if (manager.battleStage != BattleStage.LoadingOpponent)
			return;
		manager.ProcessEnemyClosedDeck (enemyDeckID, enemyName, enemyDeckIDs);
	}

	[PunRPC]
	void ReceiveEnemyMulligan(bool[] cardsToReplace, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveEnemyMulligan from sender " + mi.sender.name + ", battleStage " + manager.battleStage);
		if (mi.sender.name != manager.opponentPlayfabID) {
			return;
		}
		// A mulligan arriving outside the Mulligan stage is discarded.
		if (manager.battleStage != BattleStage.Mulligan)
			return;
		Debug.Log ("PunRPC ReceivedEnemyMulligan");
		manager.ReceiveEnemyMulligan (cardsToReplace);
	}

	/*
	 * the mulligan request should be re-sent until we receive an ack
	 */
	[PunRPC]
	void ReceiveRequestMulliganResend(int attemptCounter, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveRequestMulliganResend; attemptCounter = " + attemptCounter + " from sender " + mi.sender.name + ", battleStage " + manager.battleStage);
		if (mi.sender.name != manager.opponentPlayfabID) {
			return;
		}
		Debug.LogWarning ("PunRPC ReceiveRequestMulliganResend. Sending again. Attempt: " + attemptCounter);
		// There is no battleStage check, so a resend request from the opponent is answered in any
		// stage.
		manager.ResendMulligan ();
	}

	[PunRPC]
	void ReceiveMulliganAck(PhotonMessageInfo mi) {
		Debug.Log ("ReceiveEnemyMulligan from sender " + mi.sender.name + ", battleStage " + manager.battleStage);
		if (mi.sender.name != manager.opponentPlayfabID) {
			return;
		}
		if (manager.battleStage != BattleStage.Mulligan)
			return;
		Debug.Log ("PunRPC ReceiveMulliganAck");
		// Reached only for the opponent's ack during Mulligan; our own broadcast is filtered out
		// above.
		manager.ReceiveMulliganAck ();
	}

	[PunRPC]
	void ReceiveWrongRoom(PhotonMessageInfo mi) {
		Debug.Log ("We are being told we are in wrong room by " + mi.sender.name + " while battleStage " + manager.battleStage);
		// Ignores our own broadcast and the current opponent, so only a third player's message
		// counts.
		if (mi.sender.name == PhotonNetwork.player.name)
			return;
		if (mi.sender.name == manager.opponentPlayfabID)
			return;
		// Only a player still searching cancels; a match in any other stage is unaffected.
		if (manager.battleStage != BattleStage.SearchingOpponent)
			return;
		Debug.LogWarning ("Player told he is in wrong room, and is not waiting for opponent, so cancelling match");
		manager.CancelMatchResult (true, "ReceiveWrongRoom in battleStage " + manager.battleStage + ", matchType " + manager.matchType);
	}

	//Received an action played from the remote player.
	[PunRPC]
	void ReceivePlayerAction(string actionType, int actingCardID, int targetCardID, bool targettingOwnUnits, Vector2 cardPlayedPos, int priority, int actionCounter, int turnCounter, PhotonMessageInfo mi) {
		Debug.Log ("Received ReceivePlayerAction, type " + actionType + "; turnCounter " + turnCounter + ", ActionCounter " + actionCounter + ", lastActionCounterReceived " + lastActionCounterReceived + " by " + mi.sender.name + " while battleStage " + manager.battleStage);
		if (mi.sender.name != manager.opponentPlayfabID) {
			return;
		}
		if (manager.battleStage != BattleStage.MatchProper) 
			return;
		
		// Actions from another turn are dropped before the counter check, so they leave
		// lastActionCounterReceived unchanged.
		if (turnCounter != manager.turnCounter) {
			Debug.LogWarning ("Received old action " + actionType + ", turnCounter " + turnCounter + ", current turn " + manager.turnCounter);
			return;
		}
		// With lastActionCounterReceived at 4, counter 4 is dropped, counter 6 is accepted and
		// raises it to 6, and a late counter 5 is then dropped too.
		if (actionCounter <= lastActionCounterReceived) {
			Debug.LogWarning ("Received duplicate action " + actionType + ", actingCardID " + actingCardID + ", targetCardID " + targetCardID + ", action.ActionCounter " + actionCounter);
			return;
		}
		lastActionCounterReceived = actionCounter;
		manager.ReceivePlayerAction (actionType, actingCardID, targetCardID, targettingOwnUnits, cardPlayedPos, priority);
	}

	[PunRPC]
	void ReceiveResendLostActions(int lastActionReceived, PhotonMessageInfo mi) {
		Debug.Log ("ReceiveResendLostActions by " + mi.sender.name + " while battleStage " + manager.battleStage);
		if (mi.sender.name != manager.opponentPlayfabID) {
			return;
		}
		Debug.LogWarning ("ReceiveResendLostActions, lastActionReceived " + lastActionReceived + ", actions log count " + playerActionsLog.Count);
		// Replays run in a coroutine so the sends are spaced out rather than all going out in one
		// frame.
		StartCoroutine(SyncLastPlayerActions (lastActionReceived));
	}

	//resend player actions with a delay
	IEnumerator SyncLastPlayerActions (int lastActionReceived) {
		// Uses the opponent's counter as the starting log index, and Mathf.Max turns a negative
		// value into 0. With 2 and five logged actions, entries 2, 3 and 4 go out 0.3 seconds
		// apart.
		for (int i = Mathf.Max (0, lastActionReceived); i < playerActionsLog.Count; i++) {
			Debug.Log ("Resend action " + i + ", " + playerActionsLog[i].actionType);
			this.RemoteSendPlayerAction (playerActionsLog [i], false);
			yield return new WaitForSeconds (.3f);
		}
	}

	[PunRPC]
	void ReceiveEnemyForfeit(PhotonMessageInfo mi) {
		Debug.Log ("ReceiveEnemyForfeit from " + mi.sender.name);
		if (mi.sender.name != manager.opponentPlayfabID)
			return;
		manager.ReceiveEnemyForfeit ();
	}

	[PunRPC]
	void ReceiveResetActionCounter(PhotonMessageInfo mi) {
		Debug.Log ("ReceiveResetActionCounter from " + mi.sender.name);
		if (mi.sender.name != manager.opponentPlayfabID)
			return;
		// Has the same effect as ResetActionCounter, but is triggered by the opponent.
		lastActionCounterReceived = 0;
	}

	[PunRPC]
	void ReceiveChatMessage(int messageIndex, PhotonMessageInfo mi) {
		if (mi.sender.name != manager.opponentPlayfabID)
			return;
		// Only the message index travels; the manager is given that index to display.
		manager.DisplayChatMessage (messageIndex, false, false);
	}

}
