// Stand-in for Photon PUN 1 PhotonNetwork: an in-process match server for this one client (rooms, lobby, friends, callbacks).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public const string versionPUN = "1.91";
    public static string gameVersion;
    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
    public static int QuickResends;
    public static int MaxResendsBeforeDisconnect = 3;
    public static int sendRate = 20;
    public static int sendRateOnSerialize = 10;
    public static bool automaticallySyncScene;
    public static bool autoJoinLobby = true;
    public static bool autoCleanUpPlayerObjects = true;
    public static bool isMessageQueueRunning = true;
    public static bool offlineMode;
    public static AuthenticationValues AuthValues;
    public static List<FriendInfo> Friends;
    public static TypedLobby lobby = TypedLobby.Default;

    private static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);
    private static ClientState state = ClientState.PeerCreated;
    private static bool insideLobbyFlag;
    private static Room currentRoom;
    private static readonly Dictionary<string, Room> serverRooms = new Dictionary<string, Room>();
    private static bool fetchingFriends;

    public static PhotonPlayer player { get { return localPlayer; } }
    public static string playerName { get { return localPlayer.name; } set { localPlayer.name = value; } }
    public static Room room { get { return currentRoom; } }
    public static bool inRoom { get { return state == ClientState.Joined && currentRoom != null; } }
    public static bool insideLobby { get { return insideLobbyFlag; } }
    public static bool connected
    {
        get
        {
            return state != ClientState.PeerCreated && state != ClientState.Disconnected && state != ClientState.Uninitialized
                && state != ClientState.ConnectingToMasterserver && state != ClientState.ConnectingToNameServer;
        }
    }
    public static bool connecting { get { return state == ClientState.ConnectingToMasterserver || state == ClientState.ConnectingToNameServer; } }
    public static bool connectedAndReady
    {
        get
        {
            return state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby || state == ClientState.Joined
                || state == ClientState.Authenticated;
        }
    }
    public static ClientState connectionStateDetailed { get { return state; } }
    public static ConnectionState connectionState
    {
        get
        {
            switch (state)
            {
                case ClientState.PeerCreated:
                case ClientState.Disconnected:
                case ClientState.Uninitialized:
                    return ConnectionState.Disconnected;
                case ClientState.ConnectingToMasterserver:
                case ClientState.ConnectingToNameServer:
                case ClientState.ConnectingToGameserver:
                    return ConnectionState.Connecting;
                case ClientState.Disconnecting:
                    return ConnectionState.Disconnecting;
                default:
                    return ConnectionState.Connected;
            }
        }
    }
    /// <summary>
    /// Returns a fixed text rather than an address, unlike PUN, which reports the address of the
    /// server the peer is connected to.
    /// </summary>
    public static string ServerAddress { get { return connected ? "in-process" : "<not connected>"; } }
    public static bool isMasterClient { get { return offlineMode || (inRoom && currentRoom.masterClientId == localPlayer.ID); } }
    public static bool isNonMasterClientInRoom { get { return inRoom && !isMasterClient; } }
    public static PhotonPlayer masterClient { get { return inRoom && currentRoom.players.Count > 0 ? currentRoom.players[0] : null; } }
    public static PhotonPlayer[] playerList
    {
        get { return inRoom ? currentRoom.players.ToArray() : new PhotonPlayer[] { localPlayer }; }
    }
    public static PhotonPlayer[] otherPlayers
    {
        get { return inRoom ? currentRoom.players.Where(p => p != localPlayer).ToArray() : new PhotonPlayer[0]; }
    }
    public static int countOfPlayersOnMaster { get { return connected && !inRoom ? 1 : 0; } }
    public static int countOfPlayersInRooms { get { return serverRooms.Values.Sum(r => r.players.Count); } }
    /// <summary>
    /// Counts only this client (1 while connected), unlike PUN, which reports the player count from
    /// the server's statistics.
    /// </summary>
    public static int countOfPlayers { get { return connected ? 1 : 0; } }
    public static int countOfRooms { get { return serverRooms.Count; } }
    /// <summary>
    /// Local Unity time, unlike PUN, where this is the server time kept in sync across clients;
    /// ServerTimestamp below is likewise derived from local time, so values differ from machine to
    /// machine.
    /// </summary>
    public static double time { get { return Time.time; } }
    public static int ServerTimestamp { get { return (int)(Time.time * 1000f); } }

    /// <summary>
    /// No server is contacted: the connection completes on the next posted step and succeeds unless
    /// Unity reports the network as not reachable, in which case OnFailedToConnectToPhoton fires
    /// instead.
    /// </summary>
    public static bool ConnectUsingSettings(string version)
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected && state != ClientState.Uninitialized)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        gameVersion = version;
        if (AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId)) localPlayer.UserId = AuthValues.UserId;
        state = ClientState.ConnectingToMasterserver;
        Engine.Tick -= WatchConnection;
        Engine.Tick += WatchConnection;
        Engine.Post(() =>
        {
            if (state != ClientState.ConnectingToMasterserver) return;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                state = ClientState.Disconnected;
                SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                return;
            }
            state = ClientState.ConnectedToMaster;
            if (AuthValues == null) AuthValues = new AuthenticationValues();
            if (string.IsNullOrEmpty(AuthValues.UserId)) AuthValues.UserId = Guid.NewGuid().ToString();
            localPlayer.UserId = AuthValues.UserId;
            SendMonoMessage("OnConnectedToPhoton");
            ArrivedOnMaster();
        });
        return true;
    }

    // The network is gone while connected: the connection times out and drops.
    private static void WatchConnection()
    {
        if (!connected || Application.internetReachability != NetworkReachability.NotReachable) return;
        insideLobbyFlag = false;
        state = ClientState.Disconnected;
        LeftRoomCleanup();
        SendMonoMessage("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    public static bool Reconnect()
    {
        return ConnectUsingSettings(gameVersion);
    }

    private static void ArrivedOnMaster()
    {
        state = ClientState.ConnectedToMaster;
        if (autoJoinLobby)
        {
            EnterLobby(lobby);
        }
        else
        {
            SendMonoMessage("OnConnectedToMaster");
        }
    }

    private static void EnterLobby(TypedLobby typedLobby)
    {
        lobby = typedLobby ?? TypedLobby.Default;
        state = ClientState.JoinedLobby;
        insideLobbyFlag = true;
        SendMonoMessage("OnJoinedLobby");
        SendMonoMessage("OnReceivedRoomListUpdate");
    }

    public static bool JoinLobby() { return JoinLobby(null); }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connected || inRoom || state == ClientState.Joining || state == ClientState.Leaving) return false;
        Engine.Post(() =>
        {
            if (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby) EnterLobby(typedLobby);
        });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!insideLobbyFlag) return false;
        Engine.Post(() =>
        {
            if (!insideLobbyFlag) return;
            insideLobbyFlag = false;
            if (state == ClientState.JoinedLobby) state = ClientState.ConnectedToMaster;
            SendMonoMessage("OnLeftLobby");
        });
        return true;
    }

    private static bool CanEnterRoom(string what)
    {
        if (offlineMode) return true;
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)
        {
            Debug.LogError(what + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster. State: " + state);
            return false;
        }
        return true;
    }

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null, null); }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("CreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
        state = ClientState.Joining;
        string name = roomName;
        Engine.Post(() =>
        {
            if (state != ClientState.Joining) return;
            if (serverRooms.ContainsKey(name))
            {
                state = insideLobbyFlag ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
                SendMonoMessage("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
                return;
            }
            Room newRoom = new Room(name, roomOptions, typedLobby ?? lobby);
            serverRooms[name] = newRoom;
            EnterRoom(newRoom, true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName) { return JoinRoom(roomName, null); }

    public static bool JoinRoom(string roomName, string[] expectedUsers)
    {
        if (!CanEnterRoom("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        state = ClientState.Joining;
        string name = roomName;
        Engine.Post(() =>
        {
            if (state != ClientState.Joining) return;
            Room target;
            if (!serverRooms.TryGetValue(name, out target))
            {
                FailJoin("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
                return;
            }
            JoinExisting(target);
        });
        return true;
    }

    // Enters a room that is on the server, unless it is closed or full.
    static void JoinExisting(Room target)
    {
        if (!target.open)
            FailJoin("OnPhotonJoinRoomFailed", 32764, "Game closed");
        else if (target.MaxPlayers > 0 && target.players.Count >= target.MaxPlayers)
            FailJoin("OnPhotonJoinRoomFailed", 32765, "Game full");
        else
            EnterRoom(target, false);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("JoinOrCreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        state = ClientState.Joining;
        string name = roomName;
        Engine.Post(() =>
        {
            if (state != ClientState.Joining) return;
            Room target;
            if (serverRooms.TryGetValue(name, out target))
            {
                JoinExisting(target);
                return;
            }
            Room newRoom = new Room(name, roomOptions, typedLobby ?? lobby);
            serverRooms[name] = newRoom;
            EnterRoom(newRoom, true);
        });
        return true;
    }

    public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null); }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchmakingMode.FillRoom, null, null);
    }

    /// <summary>
    /// Always fails with OnPhotonRandomJoinFailed, even when open rooms exist, and ignores every
    /// filter argument, unlike PUN, which joins a matching room when one is found.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("JoinRandomRoom")) return false;
        state = ClientState.Joining;
        Engine.Post(() =>
        {
            if (state != ClientState.Joining) return;
            FailJoin("OnPhotonRandomJoinFailed", 32760, "No match found");
        });
        return true;
    }

    private static void FailJoin(string callback, short code, string message)
    {
        state = insideLobbyFlag ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        SendMonoMessage(callback, code, message);
    }

    private static void EnterRoom(Room target, bool created)
    {
        localPlayer.ID = target.nextActorNr++;
        localPlayer.isInactive = false;
        target.players.Add(localPlayer);
        currentRoom = target;
        insideLobbyFlag = false;
        state = ClientState.Joined;
        if (created) SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    private static void LeftRoomCleanup()
    {
        Room left = currentRoom;
        currentRoom = null;
        if (left != null)
        {
            left.players.Remove(localPlayer);
            if (left.players.Count == 0) serverRooms.Remove(left.name);
        }
        localPlayer.ID = -1;
        if (left != null) SendMonoMessage("OnLeftRoom");
    }

    /// <summary>
    /// The becomeInactive argument is ignored in this stub, so leaving never keeps the player as
    /// inactive the way PUN does with a player time-to-live.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
        }
        if (state != ClientState.Joined)
        {
            Debug.LogWarning("Not sending leave operation. State is not 'Joined': " + state);
            return false;
        }
        state = ClientState.Leaving;
        Engine.Post(() =>
        {
            if (state != ClientState.Leaving) return;
            LeftRoomCleanup();
            state = ClientState.ConnectingToMasterserver;
            Engine.Post(() =>
            {
                if (state != ClientState.ConnectingToMasterserver) return;
                ArrivedOnMaster();
            });
        });
        return true;
    }

    public static void Disconnect()
    {
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected || state == ClientState.Uninitialized) return;
        state = ClientState.Disconnecting;
        Engine.Post(() =>
        {
            if (state != ClientState.Disconnecting) return;
            insideLobbyFlag = false;
            state = ClientState.Disconnected;
            LeftRoomCleanup();
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// Only spawns a local copy with viewID 0 and ignores group, unlike PUN, which allocates view
    /// IDs and sends the instantiation to the other clients in the room.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        if (!connectedAndReady && !offlineMode)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
        {
            view.viewID = 0;
            view.ownerId = localPlayer.ID;
            view.instantiationData = data;
        }
        return go;
    }

    /// <summary>
    /// Forwards to Instantiate, so the object is owned by the local player and no master-client
    /// check is made, unlike PUN, which creates room-owned scene objects and lets only the master
    /// client do so.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return Instantiate(prefabName, position, rotation, group, data);
    }

    /// <summary>
    /// Destroys only the local object, with no ownership check and no removal on other clients as
    /// in PUN.
    /// </summary>
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo != null) UnityEngine.Object.Destroy(targetGo);
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) UnityEngine.Object.Destroy(targetView.gameObject);
    }

    /// <summary>
    /// Reads the in-process room table directly, whether or not the client is in a lobby, unlike
    /// PUN, which returns the list last received while in a lobby.
    /// </summary>
    public static RoomInfo[] GetRoomList()
    {
        return serverRooms.Values.Where(r => r.visible && r.players.Count > 0).Cast<RoomInfo>().ToArray();
    }

    /// <summary>
    /// Marks as online only a name equal to the local UserId and fills in the local room for it,
    /// instead of asking the server about each friend as PUN does.
    /// </summary>
    public static bool FindFriends(string[] friendsToFind)
    {
        if (offlineMode || fetchingFriends || friendsToFind == null || friendsToFind.Length == 0) return false;
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby) return false;
        fetchingFriends = true;
        string[] names = (string[])friendsToFind.Clone();
        Engine.Post(() =>
        {
            fetchingFriends = false;
            if (!connected) return;
            List<FriendInfo> found = new List<FriendInfo>();
            foreach (string friendName in names)
            {
                bool online = AuthValues != null && friendName == AuthValues.UserId;
                found.Add(new FriendInfo { Name = friendName, IsOnline = online, Room = online && currentRoom != null ? currentRoom.name : string.Empty });
            }
            Friends = found;
            SendMonoMessage("OnUpdatedFriendList");
        });
        return true;
    }

    public static bool SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null) customProperties = new Hashtable();
        localPlayer.SetCustomProperties(customProperties);
        return true;
    }

    public static void RemovePlayerCustomProperties(string[] customPropertiesToDelete)
    {
        if (customPropertiesToDelete == null) { localPlayer.customProperties = new Hashtable(); return; }
        foreach (string key in customPropertiesToDelete) localPlayer.customProperties.Remove(key);
    }

    internal static void PostCallback(string methodName, params object[] args)
    {
        Engine.Post(() => SendMonoMessage(methodName, args));
    }

    public static void SendMonoMessage(string methodName, params object[] parameters)
    {
        List<MonoBehaviour> receivers = new List<MonoBehaviour>();
        foreach (GameObject root in Engine.AllRoots.ToList())
        {
            if (root == null) continue;
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb != null && mb.gameObject.activeInHierarchy) receivers.Add(mb);
            }
        }
        foreach (MonoBehaviour mb in receivers)
        {
            if (mb == null) continue;
            MethodInfo method = FindCallback(mb.GetType(), methodName);
            if (method == null) continue;
            ParameterInfo[] ps = method.GetParameters();
            object[] callArgs;
            if (ps.Length == 0) callArgs = null;
            else if (ps.Length == 1 && ps[0].ParameterType == typeof(object[]) && !(parameters != null && parameters.Length == 1 && parameters[0] is object[])) callArgs = new object[] { parameters ?? new object[0] };
            else if (parameters != null && parameters.Length == ps.Length) callArgs = parameters;
            else continue;
            try
            {
                method.Invoke(mb, callArgs);
            }
            catch (TargetInvocationException e)
            {
                Engine.Errors.Add(e.InnerException ?? e);
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    private static MethodInfo FindCallback(Type type, string methodName)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == methodName) return m;
            }
        }
        return null;
    }

    public static void TestReset()
    {
        localPlayer = new PhotonPlayer(true, -1, string.Empty);
        state = ClientState.PeerCreated;
        insideLobbyFlag = false;
        currentRoom = null;
        serverRooms.Clear();
        fetchingFriends = false;
        Friends = null;
        AuthValues = null;
        lobby = TypedLobby.Default;
        offlineMode = false;
        autoJoinLobby = true;
    }
}
