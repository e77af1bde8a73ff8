/*
 * Tracks the battle's network connection as one BattleConnectionStatus and routes network
 * callbacks by it. MoveToBattleRoom sets the search state and starts matchmaking; callbacks from
 * NetworkCustomManager then advance the state: an arriving player starts the battle, disconnects
 * move into reconnection states, and failed ranked random joins widen the rating window before a
 * room is created. Because the event handlers branch on the status, it must be set before any
 * network call whose callback reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleNetworkManager : MonoBehaviour
{
	private BattleManager manager;
	private NetworkCustomManager networkManager;
	public bool firstPlayerInPvProom { get; set; }
	public BattleConnectionStatus battleConnectionStatus { get; private set; }
	/// <summary>
	/// Counts reconnection attempts for log output; raised by TryReconnecting and by each delayed
	/// server reconnect.
	/// </summary>
	private int reconnectionAttempts = 0;

#region MatchMaking Config
	/// <summary>
	/// Only reported to analytics with matchmaking results; it does not bound the rating search.
	/// </summary>
	private int maxRatingRange = 200;
	/// <summary>
	/// Current half-width of the ranked rating window; starts at 100 and is widened in
	/// EventRandomJoinFailed.
	/// </summary>
	private int currentRatingDiff = (int) RatingDifference.firstStep;
	private enum RatingDifference { firstStep = 100, secondStep = 300, thirdStep = 500 };
#endregion

	/// <summary>
	/// Sets the status for the match type before connecting, since the join callbacks branch on it;
	/// unlisted types are logged and treated as an individual room. If PrepareToConnectToBattleRoom
	/// returns false no join is made here, and EventJoinedLobby issues the join for these states
	/// when it fires.
	/// </summary>
	public void MoveToBattleRoom(MatchType playMode)
	{
		Debug.Log("MoveToBattleRoom, with battleConnectionStatus " + battleConnectionStatus + ", playMode " + playMode);
		switch (playMode)
		{
			case MatchType.Ranked:
			case MatchType.Practice:
			case MatchType.Tournament:
			case MatchType.ClosedDeck:
				battleConnectionStatus = BattleConnectionStatus.searchingRandomOponent;
				break;
			case MatchType.DirectDuel:
				battleConnectionStatus = BattleConnectionStatus.searchingFriend;
				break;
			case MatchType.EventAI:
			case MatchType.Tutorial:
				battleConnectionStatus = BattleConnectionStatus.creatingIndividualRoom;
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in MoveToBattleRoom: " + battleConnectionStatus);
				battleConnectionStatus = BattleConnectionStatus.creatingIndividualRoom;
				break;
		}

		bool connected = networkManager.PrepareToConnectToBattleRoom();
		if (connected)
		{
			ConnectToBattleRoom(playMode);
		}
	}

	/// <summary>
	/// Marks the battle connected without waiting for an opponent and has the network manager hide
	/// the current room.
	/// </summary>
	public void UseAiRoom()
	{
		battleConnectionStatus = BattleConnectionStatus.connected;
		networkManager.HideCurrentRoom();
	}
	
	/// <summary>
	/// Status is set first so a disconnect callback during the leave takes the leavingBattle
	/// branch; FinishedLeavingBattle runs here and is also called from EventJoinedLobby and
	/// EventDisconnected in that state.
	/// </summary>
	public void LeaveBattle()
	{
		battleConnectionStatus = BattleConnectionStatus.leavingBattle;
		if (manager.IsNetworkedGame())
		{
			networkManager.LeaveRoom();
		}
		manager.FinishedLeavingBattle();
	}

	public void FoundOpponent()
	{
		battleConnectionStatus = BattleConnectionStatus.connected;
	}

	/// <summary>
	/// A wrong status is only logged; the reconnect is still attempted and counted.
	/// </summary>
	public void TryReconnecting()
	{
		if (battleConnectionStatus != BattleConnectionStatus.tryingToReconnect)
		{
			Debug.LogError("TryReconnecting when battleConnectionStatus " + battleConnectionStatus);
		}

		Debug.LogWarning("TryReconnecting attempt " + reconnectionAttempts);
		networkManager.ReconnectToBattleRoom();
		reconnectionAttempts++;
	}

	/// <summary>
	/// Needs a BattleManager on the same GameObject and a scene object named NetworkManager, and
	/// registers itself with that manager through SetBattleManager.
	/// </summary>
	private void Awake()
	{
		manager = GetComponent<BattleManager>();
		networkManager = GameObject.Find("NetworkManager").GetComponent<NetworkCustomManager>();
		networkManager.SetBattleManager(this);

		battleConnectionStatus = BattleConnectionStatus.undefined;
	}

	/// <summary>
	/// Ranked and Tournament search 100 either side of the player's Elo, upper bound first, e.g.
	/// 1200 searches 1300 down to 1100; ClosedDeck passes 3 + 12 = 15 and 3 - 12 = -9; the other
	/// modes join without bounds.
	/// </summary>
	private void ConnectToBattleRoom(MatchType playMode)
	{
		Debug.Log("Called ConnectToBattleRoom with playMode = " + playMode + " and battleConnectionStatus " + battleConnectionStatus);
		switch (playMode)
		{
			case MatchType.Ranked:
			case MatchType.Tournament:
				int currentElo = PlayerDataManager.singletonManager.currentEloRating;
				networkManager.DoJoinRandomRankedRoom(currentElo + (int) RatingDifference.firstStep, currentElo - (int) RatingDifference.firstStep);
				break;
			case MatchType.ClosedDeck:
				int numWins = 3;
				int numLosses = 12;
				networkManager.DoJoinRandomClosedDeckRoom(numWins + numLosses, numWins - numLosses);
				break;
			case MatchType.Practice:
				networkManager.DoJoinRandomPracticeRoom();
				break;
			case MatchType.DirectDuel:
				networkManager.DoJoinCasualGameRoom();
				break;
			case MatchType.EventAI:
			case MatchType.Tutorial:
				networkManager.DoJoinIndividualRoom();
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in ConnectToBattleRoom: " + battleConnectionStatus);
				break;
		}
	}

	/// <summary>
	/// On reconnection it looks for opponentPlayfabID among the room's players, counts an online
	/// bot opponent as present, and otherwise switches to waiting for the opponent to come back.
	/// </summary>
	public void EventJoinedRoom(List<string> playersInRoom, string roomName, int numberOfRooms)
	{
		Debug.Log("EventJoinedRoom, with battleConnectionStatus " + battleConnectionStatus + ", playersInRoom " + playersInRoom.Count);
		switch (battleConnectionStatus)
		{
			case BattleConnectionStatus.tryingToReconnect:
				for (int n = 0; n < playersInRoom.Count; n++)
				{
					Debug.Log("Found player " + playersInRoom[n]);
					if (playersInRoom[n] == manager.opponentPlayfabID)
					{
						Debug.Log("SuccessfulReconnection with player " + manager.opponentPlayfabID);
						manager.SuccessfulReconnection(true);
						battleConnectionStatus = BattleConnectionStatus.connected;
						return;
					}
				}

				if (manager.IsAgainstOnlineBot())
				{
					Debug.Log("SuccessfulReconnection with online bot opponent");
					manager.SuccessfulReconnection(true);
					battleConnectionStatus = BattleConnectionStatus.connected;
					return;
				}

				battleConnectionStatus = BattleConnectionStatus.waitingOpponentReconnection;
				Debug.LogError("Failed to find correct opponent on reconnection. Was looking for " + GameMenuManager.challenger.name);
				break;
			case BattleConnectionStatus.searchingRandomOponent:
				if (roomName == PhotonNetwork.AuthValues.UserId) // On a full room it joins itself and we must cancel it
				{
					networkManager.LeaveRoom();
				}
				else
				{
					// Joining another player's room is only reported to analytics here.
					PlayerDataManager.singletonManager.GameAnalytics.SendMatchMakingJoinRoomSuccess(maxRatingRange, playersInRoom.Count, numberOfRooms);
				}
				break;
			case BattleConnectionStatus.searchingFriend:
			case BattleConnectionStatus.creatingIndividualRoom:
				break;
			case BattleConnectionStatus.connected:
				if (manager.IsAgainstOnlineBot()) // Bot is playing against us
				{
					networkManager.HideCurrentRoom();
				}
				break;
			case BattleConnectionStatus.undefined:
			case BattleConnectionStatus.playingOffline:
			case BattleConnectionStatus.leavingBattle:
				Debug.LogWarning("EventJoinedRoom with battleConnectionStatus " + BattleConnectionStatus.undefined);
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in EventJoinedRoom: " + battleConnectionStatus);
				break;
		}
	}

	/// <summary>
	/// Lobby events matter only for reconnection and pending searches: reconnection retries the
	/// battle room, search states re-issue the join from manager.matchType, and a leave in progress
	/// completes.
	/// </summary>
	public void EventJoinedLobby()
	{
		Debug.Log("EventJoinedLobby, with battleConnectionStatus " + battleConnectionStatus);
		switch (battleConnectionStatus)
		{
			case BattleConnectionStatus.undefined:
			case BattleConnectionStatus.playingOffline:
				// Lobby is only use to support battle reconnection right now.
				break;
			case BattleConnectionStatus.tryingToReconnect:
				networkManager.ReconnectToBattleRoom();
				break;
			case BattleConnectionStatus.searchingRandomOponent:
			case BattleConnectionStatus.searchingFriend:
			case BattleConnectionStatus.creatingIndividualRoom:
				ConnectToBattleRoom(manager.matchType);
				break;
			case BattleConnectionStatus.leavingBattle:
				manager.FinishedLeavingBattle();
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in EventJoinedLobby: " + battleConnectionStatus);
				break;
		}
	}

	public void SetOffline()
	{
		Debug.Log("battleConnectionStatus set to offline");
		battleConnectionStatus = BattleConnectionStatus.playingOffline;
	}

	#region Autimatic Methods
	// NetworkManager calls it
	public void EventOtherPlayerJoinedRoom(string playerName)
	{
		Debug.Log("EventPlayerJoinedRoom, with battleConnectionStatus " + battleConnectionStatus + ", playerName " + playerName
			+ ", opponent " + manager.opponentPlayfabID);
		// A returning opponent is accepted only by matching opponentPlayfabID; a random search
		// starts the battle with whoever joins; a friend search starts only for the expected ID
		// and then hides the room, while any other player is only logged.
		switch (battleConnectionStatus)
		{
			case BattleConnectionStatus.waitingOpponentReconnection:
				if (playerName == manager.opponentPlayfabID)
				{
					Debug.Log("Opponent reconnected; continuing game");
					manager.SuccessfulReconnection(false);
					battleConnectionStatus = BattleConnectionStatus.connected;
				}
				break;
			case BattleConnectionStatus.searchingRandomOponent:
				Debug.Log("Second player connected; starting game");
				manager.RemoteStartBattle(playerName, true);
				break;
			case BattleConnectionStatus.searchingFriend:
				if (playerName == manager.opponentPlayfabID)
				{
					Debug.Log("Friend connected; starting game");
					manager.RemoteStartBattle(playerName, true);
					networkManager.HideCurrentRoom();
				}
				else // Wrong player connected that shouldn't be in this room
				{
					Debug.LogWarning("Wrong player connected that shouldn't be in this room " + playerName
						+ ", sending him 'wrong neighborhood' msg");
				}
				break;
			case BattleConnectionStatus.connected:
				// Wrong player connected that shouldn't be in this room
				Debug.LogWarning("Wrong player connected that shouldn't be in this room " + playerName
					+ ", sending him 'wrong neighborhood' msg");
				manager.commsManager.SendWrongRoomMessage();
				break;
			case BattleConnectionStatus.playingOffline:
			case BattleConnectionStatus.leavingBattle:
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in EventPlayerJoinedRoom: " + battleConnectionStatus);
				break;
		}
	}

	// NetworkManager calls it
	public void EventFailedToConnectToServer()
	{
		Debug.Log("EventFailedToConnectToServer, with battleConnectionStatus " + battleConnectionStatus);
		// A failure while idle, searching randomly or reconnecting schedules a retry of the server
		// connection; other active states are only logged.
		switch (battleConnectionStatus)
		{
			case BattleConnectionStatus.undefined:
			case BattleConnectionStatus.searchingRandomOponent:
			case BattleConnectionStatus.tryingToReconnect:
				StartCoroutine(WaitAndTryToReconnect());
				break;
			case BattleConnectionStatus.playingOffline:
			case BattleConnectionStatus.leavingBattle:
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in EventFailedToConnectToServer: " + battleConnectionStatus);
				break;
		}
	}

	/// <summary>
	/// Waits 1.5 s before asking for a new server connection, so each failure retries after a pause
	/// instead of at once.
	/// </summary>
	private IEnumerator WaitAndTryToReconnect()
	{
		yield return new WaitForSeconds(1.5f);
		reconnectionAttempts++;
		networkManager.ConnectToServer();
	}

	// NetworkManager calls it
	public void EventDisconnected()
	{
		Debug.LogWarning("EventDisconnected, with battleConnectionStatus " + battleConnectionStatus);
		// A drop mid-battle switches to reconnection and tells the manager with true, where the
		// opponent-left path passes false; a further drop while reconnecting retries directly; a
		// drop during a search or wait ends through FinishedLeavingBattle.
		switch (battleConnectionStatus)
		{
			case BattleConnectionStatus.connected:
				battleConnectionStatus = BattleConnectionStatus.tryingToReconnect;
				manager.DisconnectedDuringBattle(true);
				break;
			case BattleConnectionStatus.leavingBattle:
				manager.FinishedLeavingBattle();
				break;
			case BattleConnectionStatus.tryingToReconnect:
				TryReconnecting();
				break;
			case BattleConnectionStatus.searchingRandomOponent:
			case BattleConnectionStatus.waitingRandomOpponent:
			case BattleConnectionStatus.searchingFriend:
			case BattleConnectionStatus.waitingForFriend:
			case BattleConnectionStatus.waitingOpponentReconnection:
			case BattleConnectionStatus.creatingIndividualRoom:
				manager.FinishedLeavingBattle();
				break;
			case BattleConnectionStatus.undefined:
			case BattleConnectionStatus.playingOffline:
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in EventDisconnected: " + battleConnectionStatus);
				break;
		}
	}

	// NetworkManager calls it
	public void EventRandomJoinFailed()
	{
		Debug.Log("EventRandomJoinFailed, with battleConnectionStatus " + battleConnectionStatus);
		// Rooms created below hold two players and are visible and open.
		int maxPlayers = 2;
		bool isVisible = true;
		bool openRoom = true;
		switch (manager.matchType)
		{
			case MatchType.Ranked:
			case MatchType.Tournament:
				int currentElo = PlayerDataManager.singletonManager.currentEloRating;
				PlayerDataManager.singletonManager.GameAnalytics.SendMatchMakingJoinRoomFailed(
					maxRatingRange, PhotonNetwork.playerList.Length, PhotonNetwork.GetRoomList().Length, MatchType.Ranked, -1);
				// Traced for Elo 1200: the first failure widens 100 to 300 and searches 1500 down
				// to 900; the second sets max(500, Elo minus legendElo), so at least 500; once the
				// width is 500 or more, the next failure creates a ranked room at the player's Elo
				// and starts waiting for a human opponent.
				if (currentRatingDiff >= (int) RatingDifference.thirdStep)
				{
					networkManager.DoCreateRankedRoom(maxPlayers, isVisible, openRoom, currentElo);
					StartCoroutine(manager.WaitForHumanOpponent(GameMenuManager.AIBattle));
				}
				else
				{
					int differenceUntilLegend = Mathf.Max((int) RatingDifference.thirdStep, manager.playerData.currentEloRating - manager.playerData.legendElo);
					currentRatingDiff = (currentRatingDiff == (int) RatingDifference.firstStep)
						? (int) RatingDifference.secondStep : differenceUntilLegend;
					networkManager.DoJoinRandomRankedRoom(currentElo + currentRatingDiff, currentElo - currentRatingDiff);
				}
				break;
			// ClosedDeck and Practice skip widening and create a room on the first failure.
			case MatchType.ClosedDeck:
				int numLosses = 3;
				PlayerDataManager.singletonManager.GameAnalytics.SendMatchMakingJoinRoomFailed(maxRatingRange, PhotonNetwork.playerList.Length, PhotonNetwork.GetRoomList().Length, manager.matchType, numLosses);
				networkManager.DoCreateClosedDeckRoom(maxPlayers, isVisible, openRoom, numLosses);
				StartCoroutine(manager.WaitForHumanOpponent(GameMenuManager.AIBattle));
				break;
			case MatchType.Practice:
				networkManager.DoCreatePracticeRoom(maxPlayers, isVisible, openRoom);
				StartCoroutine(manager.WaitForHumanOpponent(GameMenuManager.AIBattle));
				break;
			default:
				Debug.LogError("Unhandled matchType in EventRandomJoinFailed: " + manager.matchType);
				break;
		}
	}

	// NetworkManager calls it
	public void EventCreatedRoom()
	{
		// Sets the flag on BattleManager; this class's own firstPlayerInPvProom property is not
		// touched here.
		manager.firstPlayerInPvProom = true;
	}

	public void EventPlayerDisconnected(string playerName)
	{
		Debug.Log("EventPlayerDisconnected, with battleConnectionStatus " + battleConnectionStatus + ", playerName " + playerName);
		// Only the opponent's own departure during a battle starts the wait for reconnection; any
		// departure while searching for a friend cancels the match.
		switch (battleConnectionStatus)
		{
			case BattleConnectionStatus.connected:
				if (playerName == manager.opponentPlayfabID)
				{
					Debug.LogWarning("Opponent disconnected");
					manager.DisconnectedDuringBattle(false);
					battleConnectionStatus = BattleConnectionStatus.waitingOpponentReconnection;
				}
				break;
			case BattleConnectionStatus.searchingFriend:
				manager.CancelMatchResult(true, "EventPlayerDisconnected while searchingFriend");
				break;
			case BattleConnectionStatus.playingOffline:
			case BattleConnectionStatus.leavingBattle:
				break;
			default:
				Debug.LogError("Unhandled battleConnectionStatus in EventPlayerDisconnected: " + battleConnectionStatus);
				break;
		}
	}
	#endregion
}
