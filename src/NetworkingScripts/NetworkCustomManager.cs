/*
 * Wraps one Photon client that is kept across scene loads. It connects with the user id as both
 * the custom-auth id and the player name, and it parks the player in a personal room named after
 * that id. It also creates or joins matchmaking rooms for battles. Photon callbacks go to the
 * BattleNetworkManager when one is set, and otherwise to the menu manager. Room-joining coroutines
 * poll Photon state each frame and stop early when OnPhotonJoinRoomFailed sets a shared flag. The
 * last battle room's name and options are saved so DoRejoinSavedRoom can recreate it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class NetworkCustomManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; any later instance destroys itself instead of replacing
    /// it.
    /// </summary>
    public static NetworkCustomManager singletonManager;
    public PhotonPlayer enemyPhotonPlayer { get; set; }

    BattleManager battleManager;
    GameMenuManager menuManager;
    /// <summary>
    /// When this is non-null, the lobby, connection, room and player callbacks forward to it and
    /// return early, skipping all menu handling.
    /// </summary>
    BattleNetworkManager battleNetworkManager;

    /// <summary>
    /// This and the next two fields are captured in OnJoinedRoom during battle, so
    /// DoRejoinSavedRoom can join or recreate the same room with the same options and lobby.
    /// </summary>
    string battleRoomName;
    RoomOptions challengeRoomOptions;
    TypedLobby currentTypedLobby;

    /// <summary>
    /// Only ever set to true here, so after the first call StartConnection takes the full connect
    /// path again only while offline.
    /// </summary>
    bool connectionStarted = false;
    /// <summary>
    /// One-shot flag consumed by OnJoinedLobby, so the personal room is joined once after a fresh
    /// connect.
    /// </summary>
    bool joinPersonalRoomAfterJoinedLobby;

    /// <summary>
    /// Stored by GetFriends and invoked from OnUpdatedFriendList after the friend lookup result
    /// arrives.
    /// </summary>
    System.Action<List<FriendInfo>> photonFriendsCallback;
    /// <summary>
    /// Invoked at most once and then nulled; a new StartConnection call replaces any callback still
    /// pending.
    /// </summary>
    System.Action onConnectionStartedCallback;

    /// <summary>
    /// Shared exit flag for the join coroutines' wait loops. It is reset before each join and set
    /// by OnPhotonJoinRoomFailed.
    /// </summary>
    bool joinRoomFailed;
    string currentGameVersion;


    /// <summary>
    /// A duplicate is destroyed at once, so only the first instance handles Photon callbacks.
    /// </summary>
    void Awake()
    {
        if (singletonManager != null)
        {
            Debug.LogWarning("Destroying this NetworkCustomManager because a different one already exists");
            DestroyImmediate(gameObject);
        }
        else
        {
            singletonManager = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Takes one of three paths: a full connect, rejoining the personal room when connected but
    /// outside a room, or running the callback straight away when already in a room.
    /// </summary>
    public void StartConnection(string userId, string gameVersion, System.Action onComplete = null)
    {
        Debug.Log("StartConnection NetworkCustomManager");
        onConnectionStartedCallback = onComplete;

        // The non-short-circuit | evaluates both sides, and either a first call or offline mode
        // starts a fresh connect. The callback then fires later from OnJoinedLobby or
        // OnFailedToConnectToPhoton.
        if (!connectionStarted | GameMenuManager.currentlyOffline)
        {
            Debug.Log("Trying to connect to photon");
            connectionStarted = true;
            joinPersonalRoomAfterJoinedLobby = true;
            PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
            PhotonNetwork.QuickResends = 3;
            PhotonNetwork.MaxResendsBeforeDisconnect = 7; // default: 3
            // The user id doubles as the player name, and JoinPersonalRoom later names the room
            // after AuthValues.UserId.
            PhotonNetwork.AuthValues = new AuthenticationValues() { AuthType = CustomAuthenticationType.Custom, UserId = userId };
            PhotonNetwork.playerName = userId;
            currentGameVersion = gameVersion;
            ConnectToPhoton();
        }
        else if (!PhotonNetwork.inRoom)
        {
            Debug.Log("Trying to JoinPersonalRoom");
            // The lambda reads the field when the coroutine finishes, so a newer StartConnection
            // call in the meantime swaps which callback runs.
            StartCoroutine(JoinPersonalRoom(() => {
                if (onConnectionStartedCallback != null)
                {
                    onConnectionStartedCallback();
                    onConnectionStartedCallback = null;
                }
            }));
        }
        else
        {
            Debug.Log("Calling onConnectionStartedCallback");
            if (onConnectionStartedCallback != null)
            {
                onConnectionStartedCallback();
                onConnectionStartedCallback = null;
            }
        }
    }

    public void SetMenuManager(GameMenuManager manager)
    {
        menuManager = manager;
    }

    public void SetBattleManager(BattleManager manager)
    {
        battleManager = manager;
    }

    public void SetBattleManager(BattleNetworkManager manager)
    {
        battleNetworkManager = manager;
    }

    /// <summary>
    /// Leaves any room, waits for the lobby, then joins or creates an open two-player room named by
    /// the user id, so that room is reachable by that id.
    /// </summary>
    public IEnumerator JoinPersonalRoom(System.Action onComplete = null)
    {
        // Even when Photon is not ready, onComplete still runs, so callers waiting on it are not
        // left hanging.
        if (!PhotonNetwork.connectedAndReady)
        {
            Debug.LogWarning("Trying to JoinPersonalRoom but disconnected from Photon");
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }

        // Polls once per frame, and a disconnect also ends the wait.
        while (!PhotonNetwork.insideLobby && PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            yield return null;
        }

        joinRoomFailed = false;
        PhotonNetwork.JoinOrCreateRoom(PhotonNetwork.AuthValues.UserId, new RoomOptions () 
            { MaxPlayers = 2, IsOpen = true }, TypedLobby.Default);

        // Ends on joining, disconnecting or a reported join failure. onComplete runs in all three
        // cases, so it cannot tell them apart.
        while (!PhotonNetwork.inRoom && PhotonNetwork.connectionState != ConnectionState.Disconnected && !joinRoomFailed)
        {
            yield return null;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Joins a friend's room by name and hands back the first other player there. If the join fails
    /// or the room is empty, it returns to the personal room and passes null.
    /// </summary>
    public IEnumerator JoinFriendRoom(string friendRoomName, System.Action<PhotonPlayer> callback)
    {
        PhotonNetwork.LeaveRoom();

        while (!PhotonNetwork.insideLobby)
        {
            yield return null;
        }

        joinRoomFailed = false;
        PhotonNetwork.JoinRoom(friendRoomName);

        while (!PhotonNetwork.inRoom && PhotonNetwork.connectionState != ConnectionState.Disconnected && !joinRoomFailed)
        {
            yield return null;
        }

        // otherPlayers excludes the local player, so a non-empty array means someone else was
        // already in the room.
        if (PhotonNetwork.otherPlayers.Length > 0)
        {
            callback(PhotonNetwork.otherPlayers[0]);
        }
        else
        {
            StartCoroutine(JoinPersonalRoom(() => {
                callback(null);
            }));
        }
    }

    /// <summary>
    /// Only one callback is held, so overlapping calls keep the latest one.
    /// </summary>
    public void GetFriends(string[] friendList, System.Action<List<FriendInfo>> callback)
    {
        Debug.Log("Calling GetFriends");
        photonFriendsCallback = callback;
        StartCoroutine(GetFriends(friendList));
    }

    IEnumerator GetFriends(string[] friendList)
    {
        // FindFriends is issued from the lobby, so any current room is left first and the loop
        // below waits for the lobby.
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }

        while (!PhotonNetwork.insideLobby)
        {
            yield return null;
        }

        // A false return is only logged.
        bool res = PhotonNetwork.FindFriends(friendList);

        if (!res)
        {
            Debug.LogWarning("Failed to download phton friends");
        }

        yield return null;
    }

    /// <summary>
    /// The friend list reaches the callback only after rejoining the personal room. Exceptions
    /// thrown by the callback are logged instead of escaping the coroutine.
    /// </summary>
    void OnUpdatedFriendList()
    {
        StartCoroutine(JoinPersonalRoom(() =>
        {
            try
            {
                photonFriendsCallback(PhotonNetwork.Friends);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed trying to photonFriendsCallback " + e.Message);
            }
        }));
    }

    /// <summary>
    /// Disconnects on both pause and resume, because the paused flag is not checked.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    void ConnectToPhoton()
    {
        PhotonNetwork.ConnectUsingSettings(currentGameVersion);
    }

    /// <summary>
    /// Moves toward the lobby state: it leaves a room if in one and reconnects if disconnected. A
    /// master-only connection or a transitional state only logs a warning.
    /// </summary>
    public void LeaveCurrentRoom()
    {
        Debug.Log("Trying to LeaveMainMenuRoom");
        switch (GetConnectionStatus())
        {
            case ConnectionStatus.lobby:
                Debug.Log("Already in photon lobby");
                break;
            case ConnectionStatus.disconnected:
                ConnectToPhoton();
                break;
            case ConnectionStatus.inRoom:
                PhotonNetwork.LeaveRoom();
                break;
            default:
                Debug.LogWarning("Incorrect photon status: " + GetConnectionStatus());
                break;
        }
    }

    /// <summary>
    /// Returns every player in the current room except the local one.
    /// </summary>
    public List<PhotonPlayer> GetCurrentPlayerList()
    {
        List<PhotonPlayer> photonPlayers = new List<PhotonPlayer>();

        foreach(PhotonPlayer player in PhotonNetwork.playerList)
        {
            string name = player.name;
            if (name == string.Empty)
            {
                name = "Anonymous " + player.ID;
            }
            Debug.Log("Found player; name: " + player.name + ", id: " + player.ID);
            if (!player.isLocal)
            {
                photonPlayers.Add(player);
            }
        }

        return photonPlayers;
    }

    /// <summary>
    /// Returns false whenever it had to leave a room first. A true result therefore means no room
    /// was occupied and Photon was ready for a room operation.
    /// </summary>
    public bool PrepareToConnectToBattleRoom()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
            return false;
        }

        Debug.Log("PrepareToConnectToBattleRoom? " + PhotonNetwork.connectedAndReady);
        return PhotonNetwork.connectedAndReady;
    }

    // Called when BattleScene needs to exit - waits until we leave room before proceed
    public IEnumerator LeaveBattle(System.Action onLeft)
    {
        // LeaveRoom is sent only while connected. The wait is capped at 20 checks of 0.5 s, about
        // 10 s, after which onLeft runs whatever the state.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.LeaveRoom();

            int countdown = 20;
            while (!PhotonNetwork.insideLobby && PhotonNetwork.connected && countdown > 0)
            {
                yield return new WaitForSeconds(0.5f);
                countdown--;
            }
        }

        onLeft();
    }

    // Called when traveling back to battle scene - when disconnected for a while for whatever reason
    // should still be in a saved room, so just need to reconnect
    public void ReconnectToBattleRoom()
    {
        Debug.Log("ReconnectToBattleRoom, GetConnectionStatus = " + GetConnectionStatus() + " photonStatus " + PhotonNetwork.connectionStateDetailed);
        // Lobby and master-connected states rejoin the saved room directly. A disconnected client
        // first needs a fresh connect, after which OnJoinedLobby forwards to the battle network
        // manager.
        switch (GetConnectionStatus())
        {
            case ConnectionStatus.lobby:
                DoRejoinSavedRoom();
                break;
            case ConnectionStatus.connected:
                DoRejoinSavedRoom();
                break;
            case ConnectionStatus.disconnected:
                ConnectToPhoton();
                break;
            default:
                Debug.LogWarning("Trying to ReconnectToBattleRoom, but no behaviour defined for connectionStatus " 
                    + GetConnectionStatus() + " photonStatus " + PhotonNetwork.connectionStateDetailed);

                // Additional check in case stuck in a bad state, with quicker recovery
                if (PhotonNetwork.connectedAndReady && PhotonNetwork.inRoom && PhotonNetwork.room.name != battleRoomName)
                {
                    // Reached only when connected and ready but inside a room other than the saved
                    // battle room; any other stuck state reconnects below.
                    LeaveRoom();
                }
                else
                {
                    ConnectToPhoton();
                }
                break;
        }
    }

    /// <summary>
    /// Collapses Photon's detailed client states into coarse statuses for the switches above. Every
    /// connecting, authenticating, disconnecting, joining, leaving or queued state counts as
    /// changing. ConnectedToNameServer maps to undefined, which the callers handle like any
    /// unlisted status.
    /// </summary>
    public ConnectionStatus GetConnectionStatus()
    {
        Debug.Log("Called GetConnectionStatus (), with connectionStateDetailed " + PhotonNetwork.connectionStateDetailed);

        switch (PhotonNetwork.connectionStateDetailed)
        {
            case ClientState.Authenticated:
                return ConnectionStatus.changing;
            case ClientState.Authenticating:
                return ConnectionStatus.changing;
            case ClientState.ConnectedToGameserver:
                return ConnectionStatus.changing;
            case ClientState.ConnectedToMaster:
                // This is not our lobby technically, but we are same as lobby, as we connect to master immediately
                return ConnectionStatus.connected;
            case ClientState.ConnectedToNameServer:
                return ConnectionStatus.undefined;
            case ClientState.ConnectingToGameserver:
                return ConnectionStatus.changing;
            case ClientState.ConnectingToMasterserver:
                return ConnectionStatus.changing;
            case ClientState.ConnectingToNameServer:
                return ConnectionStatus.changing;
            case ClientState.Disconnected:
                return ConnectionStatus.disconnected;
            case ClientState.DisconnectingFromMasterserver:
                return ConnectionStatus.changing;
            case ClientState.DisconnectingFromGameserver:
                return ConnectionStatus.changing;
            case ClientState.Disconnecting:
                return ConnectionStatus.changing;
            case ClientState.DisconnectingFromNameServer:
                return ConnectionStatus.changing;
            case ClientState.Joined:
                return ConnectionStatus.inRoom;
            case ClientState.JoinedLobby:
                return ConnectionStatus.lobby;
            case ClientState.Joining:
                return ConnectionStatus.changing;
            case ClientState.Leaving:
                return ConnectionStatus.changing;
            case ClientState.PeerCreated:
                return ConnectionStatus.disconnected;
            case ClientState.Queued:
                return ConnectionStatus.changing;
            case ClientState.QueuedComingFromGameserver:
                return ConnectionStatus.changing;
            case ClientState.Uninitialized:
                return ConnectionStatus.disconnected;
            default:
                return ConnectionStatus.undefined;
        }
    }

    // Photon callbacks below

    void OnJoinedLobby()
    {
        Debug.Log("Joined lobby, while on scene " + GameMenuManager.currentScene);
        // During battle, the lobby event goes only to the battle network manager.
        if (battleNetworkManager != null)
        {
            battleNetworkManager.EventJoinedLobby();
            return;
        }

        // Menu path: it clears offline mode, starts the personal-room join once after a fresh
        // connect, and then fires the pending callback. The callback runs right away, before that
        // coroutine has finished joining.
        if (menuManager != null && GameMenuManager.currentScene == GameScene.MenuScene)
        {
            menuManager.SwitchToOfflineMode(false);

            if (joinPersonalRoomAfterJoinedLobby)
            {
                joinPersonalRoomAfterJoinedLobby = false;
                StartCoroutine(JoinPersonalRoom());
            }

            if (onConnectionStartedCallback != null)
            {
                onConnectionStartedCallback();
                onConnectionStartedCallback = null;
            }
        }
    }

    void OnFailedToConnectToPhoton()
    {
        Debug.Log("Received OnFailedToConnectToPhoton");

        if (battleNetworkManager != null)
        {
            battleNetworkManager.EventFailedToConnectToServer();
            return;
        }

        Debug.Log("Switching to offline mode");

        // The pending callback fires even on failure, so a caller waiting on StartConnection can
        // continue in offline mode.
        if (menuManager != null)
        {
            menuManager.SwitchToOfflineMode(true);
          
            if (onConnectionStartedCallback != null)
            {
                onConnectionStartedCallback();
                onConnectionStartedCallback = null;
            }
        }
    }

    void OnDestroy()
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    void OnDisconnectedFromPhoton()
    {
        if (battleNetworkManager != null)
        {
            battleNetworkManager.EventDisconnected();
            return;
        }

        // Outside battle, only the menu scene reacts to a disconnect, by switching to offline
        // mode.
        if (GameMenuManager.currentScene == GameScene.MenuScene)
        {
            if (menuManager != null)
            {
                menuManager.SwitchToOfflineMode(true);
            }
        }
    }

    void OnPhotonRandomJoinFailed()
    {
        if (battleNetworkManager != null)
        {
            battleNetworkManager.EventRandomJoinFailed();
            return;
        }

        if (battleManager == null)
        {
            return;
        }
    }

    void OnCreatedRoom()
    {
        if (battleNetworkManager != null)
        {
            battleNetworkManager.EventCreatedRoom();
            return;
        }
    }

    void OnJoinedRoom()
    {
        Debug.Log("Joined room: " + PhotonNetwork.room.ToString() + ", num players: " + PhotonNetwork.room.playerCount + " GameMenuManager.currentScene = " + GameMenuManager.currentScene + ", version " + PhotonNetwork.gameVersion);

        // Saves the battle room's name, capacity, visibility, properties and lobby. IsOpen is set
        // to true regardless of the room's current state, so a recreated room accepts players.
        if (battleNetworkManager != null)
        {
            List<string> playerNames = PhotonNetwork.playerList.Select(player => player.name).ToList();
            battleNetworkManager.EventJoinedRoom(playerNames, PhotonNetwork.room.name, PhotonNetwork.GetRoomList().Length);
            battleRoomName = PhotonNetwork.room.name;
            challengeRoomOptions = new RoomOptions();
            challengeRoomOptions.MaxPlayers = (byte)PhotonNetwork.room.maxPlayers;
            challengeRoomOptions.IsVisible = PhotonNetwork.room.visible;
            challengeRoomOptions.IsOpen = true;
            if (PhotonNetwork.room.customProperties != null)
            {
                challengeRoomOptions.CustomRoomProperties = PhotonNetwork.room.customProperties;
            }
            if (PhotonNetwork.room.propertiesListedInLobby != null)
            {
                challengeRoomOptions.CustomRoomPropertiesForLobby = PhotonNetwork.room.propertiesListedInLobby;
            }
            currentTypedLobby = PhotonNetwork.lobby;

            return;
        }

        // In the menu, a room whose name contains BattleRoom_, the prefix used by the create
        // methods below, is left. Any other room, such as the personal room, clears offline mode.
        if (GameMenuManager.currentScene == GameScene.MenuScene)        
        {
            if (PhotonNetwork.room.name.Contains("BattleRoom_"))
            {
                LeaveCurrentRoom();
            }
            else
            {
                menuManager.SwitchToOfflineMode(false);
            }
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("Another player connected, name = " + newPlayer.name);

        if (battleNetworkManager != null)
        {
            battleNetworkManager.EventOtherPlayerJoinedRoom(newPlayer.name);
            return;
        }

        if (GameMenuManager.challenger != null)
        {
            Debug.Log("Current challenger: " + GameMenuManager.challenger.name);
        }

        Debug.Log("Another player connected while on scene " + GameMenuManager.currentScene);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer newPlayer)
    {
        Debug.Log("Another player disconnected");

        if (battleNetworkManager != null)
        {
            battleNetworkManager.EventPlayerDisconnected(newPlayer.name);
            return;
        }

        // A disconnect of the current challenger cancels the challenge by clearing
        // GameMenuManager.challenger.
        if (GameMenuManager.challenger != null && GameMenuManager.challenger == newPlayer)
        {
            Debug.Log("challenger disconnected, cancelling challenge");
            GameMenuManager.challenger = null;
            return;
        }

        else if (GameMenuManager.challenger != null && (GameMenuManager.challenger.isLocal || GameMenuManager.challenger.name != newPlayer.name))
        {
            Debug.Log("GameMenuManager.challenger.isLocal = " + GameMenuManager.challenger.isLocal);
            Debug.Log("GameMenuManager.challenger.name = " + GameMenuManager.challenger.name + ", newPlayer.name = " + newPlayer.name);
            Debug.Log("Ignoring player who disconnected, as it's not GameMenuManager.challenger");
            return;
        }

        Debug.Log("Another player disconnected while on scene " + GameMenuManager.currentScene);
    }

    /// <summary>
    /// codeAndMsg holds the error code at index 0 and the message at index 1. Setting the flag ends
    /// the join coroutines' wait loops.
    /// </summary>
    void OnPhotonJoinRoomFailed(object[] codeAndMsg)  
    {
        Debug.LogWarning("Failed to reconnect, errorInt " + codeAndMsg[0] + ", errorMsg " + codeAndMsg[1]);
        joinRoomFailed = true;
    }

    // Public method calls to Photon below:
    // e.g. used when battle scene started with no Photon connection

    public void DoRejoinSavedRoom()
    {
        // Relies on the name, options and lobby saved by the last OnJoinedRoom that ran while a
        // battle network manager was set.
        PhotonNetwork.JoinOrCreateRoom(battleRoomName, challengeRoomOptions, currentTypedLobby);
    }

    /// <summary>
    /// Matches SQL-lobby rooms whose C0, the creator's rating from DoCreateRankedRoom, lies
    /// strictly between the bounds. For example, minRating 1000 and maxRating 1200 build C0 &lt;
    /// 1200 AND C0 &gt; 1000, so ratings of exactly 1000 or 1200 do not match.
    /// </summary>
    public void DoJoinRandomRankedRoom(int maxRating, int minRating)
    {
        TypedLobby typedLobby = new TypedLobby("BattleRoom", LobbyType.SqlLobby);
        PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, typedLobby, string.Format("C0 < {0} AND C0 > {1}", maxRating, minRating));
    }

    /// <summary>
    /// Same pattern on C1, the win count that DoCreateClosedDeckRoom lists in the ClosedDeckRoom
    /// lobby, with both bounds again excluded.
    /// </summary>
    public void DoJoinRandomClosedDeckRoom(int maxWins, int minWins)
    {
        TypedLobby typedLobby = new TypedLobby("ClosedDeckRoom", LobbyType.SqlLobby);
        PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, typedLobby, string.Format("C1 < {0} AND C1 > {1}", maxWins, minWins));
    }

    /// <summary>
    /// Matches the PracticeRoom property that DoCreatePracticeRoom sets, looking for rooms of two
    /// players.
    /// </summary>
    public void DoJoinRandomPracticeRoom()
    {
        ExitGames.Client.Photon.Hashtable matchProperties = new ExitGames.Client.Photon.Hashtable();
   
        matchProperties.Add("PracticeRoom", true);

        PhotonNetwork.JoinRandomRoom(matchProperties, 2);
    }

    /// <summary>
    /// With join-or-create, whichever side calls first creates the hidden two-player room, and a
    /// later call with the same challengeRoomName joins it.
    /// </summary>
    public void DoJoinCasualGameRoom()
    {
        Debug.Log("DoJoinCasualGameRoom " + GameMenuManager.challengeRoomName);
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = 2;
        roomOptions.IsOpen = true;
        roomOptions.IsVisible = false;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "FriendRoom" };
        PhotonNetwork.JoinOrCreateRoom(GameMenuManager.challengeRoomName, roomOptions, TypedLobby.Default);
    }

    // For a friend request
    public void DoCreatePracticeRoom(int maxPlayers, bool isOpen, bool isVisible)
    {
        RoomOptions roomOptions = new RoomOptions(); 
        roomOptions.MaxPlayers = (byte)maxPlayers;
        roomOptions.IsOpen = isOpen;
        roomOptions.IsVisible = isVisible;
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        roomOptions.CustomRoomProperties.Add("PracticeRoom", true);

        // Room names are BattleRoom_ plus the player name, which is the user id set in
        // StartConnection.
        PhotonNetwork.CreateRoom("BattleRoom_" + PhotonNetwork.playerName, roomOptions, TypedLobby.Default);
    }

    public void DoCreateRankedRoom(int maxPlayers, bool isOpen, bool isVisible, int playerEloRating)
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = (byte)maxPlayers;
        roomOptions.IsOpen = isOpen;
        roomOptions.IsVisible = isVisible;
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // C0 carries the rating and is listed for the lobby, so the SQL filter in
        // DoJoinRandomRankedRoom can query it.
        roomOptions.CustomRoomProperties.Add("C0", playerEloRating);
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "C0" };   

        TypedLobby typedLobby = new TypedLobby("BattleRoom", LobbyType.SqlLobby);
        
        PhotonNetwork.CreateRoom("BattleRoom_" + PhotonNetwork.playerName, roomOptions, typedLobby);
    }

    public void DoCreateClosedDeckRoom(int maxPlayers, bool isOpen, bool isVisible, int playerWins)
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = (byte)maxPlayers;
        roomOptions.IsOpen = isOpen;
        roomOptions.IsVisible = isVisible;
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        roomOptions.CustomRoomProperties.Add("C1", playerWins);
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "C1" };

        TypedLobby typedLobby = new TypedLobby("ClosedDeckRoom", LobbyType.SqlLobby);

        PhotonNetwork.CreateRoom("ClosedDeckRoom_" + PhotonNetwork.playerName, roomOptions, typedLobby);
    }

    public void DoJoinIndividualRoom()
    {
        RoomOptions roomOptions = new RoomOptions(); 
        // A hidden room capped at one player, so nobody else can join it.
        roomOptions.MaxPlayers = 1;
        roomOptions.IsOpen = true;
        roomOptions.IsVisible = false;
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        roomOptions.CustomRoomProperties.Add("IndividualRoom", true);

        PhotonNetwork.CreateRoom("BattleRoom_" + PhotonNetwork.playerName, roomOptions, TypedLobby.Default);
    }

    /// <summary>
    /// Hides the room from lobby listings without closing it.
    /// </summary>
    public void HideCurrentRoom()
    {
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.room.visible = false;
        }
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public void ConnectToServer()
    {
        ConnectToPhoton();
    }
}
