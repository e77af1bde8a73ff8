// Stand-in for Photon PUN 1 (data types): PhotonPlayer, Room, RoomInfo, RoomOptions, TypedLobby, FriendInfo, AuthenticationValues, enums.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum ClientState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver,
    ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver, ConnectingToMasterserver,
    QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster, ConnectingToNameServer,
    ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, Oculus = 3, PlayStation = 4, Xbox = 5, None = byte.MaxValue }

public enum DisconnectCause
{
    DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByServerLogic, Exception,
    InvalidAuthentication, MaxCcuReached, InvalidRegion, SecurityExceptionOnConnect, DisconnectByClientTimeout,
    InternalReceiveException, AuthenticationTicketExpired
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string AuthGetParameters;
    public object AuthPostData;
    public string Token;
    public string UserId;

    public AuthenticationValues() { }
    public AuthenticationValues(string userId) { UserId = userId; }

    public void AddAuthParameter(string key, string value)
    {
        string ampersand = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
        AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, ampersand, Uri.EscapeDataString(key), Uri.EscapeDataString(value));
    }

    public void SetAuthPostData(string stringData) { AuthPostData = stringData; }

    public override string ToString() { return string.Format("AuthenticationValues UserId: {0}, GetParameters: {1}", UserId, AuthGetParameters); }
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();

    public TypedLobby() { Name = string.Empty; Type = LobbyType.Default; }
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }

    public bool IsDefault { get { return string.IsNullOrEmpty(Name) && Type == LobbyType.Default; } }

    public override string ToString() { return string.Format("lobby '{0}'[{1}]", Name, Type); }
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
    public int PlayerTtl;
    public int EmptyRoomTtl;
    public bool CleanupCacheOnLeave = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
    public bool PublishUserId;

    public bool isVisible { get { return IsVisible; } set { IsVisible = value; } }
    public bool isOpen { get { return IsOpen; } set { IsOpen = value; } }
    public Hashtable customRoomProperties { get { return CustomRoomProperties; } set { CustomRoomProperties = value; } }
    public string[] customRoomPropertiesForLobby { get { return CustomRoomPropertiesForLobby; } set { CustomRoomPropertiesForLobby = value; } }
}

public class FriendInfo
{
    public string Name { get; set; }
    public bool IsOnline { get; set; }
    public string Room { get; set; }
    public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }

    public override string ToString() { return string.Format("{0}\t is: {1}", Name, !IsOnline ? "offline" : IsInRoom ? "playing" : "on master"); }
}

public class PhotonPlayer : IComparable<PhotonPlayer>, IEquatable<PhotonPlayer>
{
    private int actorID = -1;
    private string nameField = string.Empty;
    public readonly bool isLocal;
    public object TagObject;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        this.actorID = actorID;
        nameField = name ?? string.Empty;
        customProperties = new Hashtable();
    }

    public int ID { get { return actorID; } internal set { actorID = value; } }

    public string name
    {
        get { return nameField; }
        set
        {
            if (!isLocal) return;
            nameField = value ?? string.Empty;
        }
    }

    public string NickName { get { return name; } set { name = value; } }

    public string UserId { get; internal set; }
    public bool IsLocal { get { return isLocal; } }
    public bool isInactive { get; internal set; }

    public Hashtable customProperties { get; internal set; }
    public Hashtable CustomProperties { get { return customProperties; } }

    public Hashtable allProperties
    {
        get
        {
            Hashtable all = new Hashtable();
            foreach (KeyValuePair<object, object> kv in customProperties) all[kv.Key] = kv.Value;
            all[(byte)255] = name;
            return all;
        }
    }

    public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }
    public bool IsMasterClient { get { return isMasterClient; } }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (expectedValues != null)
        {
            foreach (KeyValuePair<object, object> kv in expectedValues)
                if (!Equals(customProperties[kv.Key], kv.Value)) return;
        }
        foreach (KeyValuePair<object, object> kv in propertiesToSet)
        {
            if (kv.Value == null) customProperties.Remove(kv.Key);
            else customProperties[kv.Key] = kv.Value;
        }
        if (PhotonNetwork.inRoom)
        {
            Hashtable changed = new Hashtable();
            foreach (KeyValuePair<object, object> kv in propertiesToSet) changed[kv.Key] = kv.Value;
            PhotonNetwork.PostCallback("OnPhotonPlayerPropertiesChanged", this, changed);
        }
    }

    public PhotonPlayer Get(int id) { return PhotonPlayer.Find(id); }

    public static PhotonPlayer Find(int ID)
    {
        foreach (PhotonPlayer p in PhotonNetwork.playerList) if (p.ID == ID) return p;
        return null;
    }

    public int CompareTo(PhotonPlayer other) { return other == null ? -1 : ID.CompareTo(other.ID); }
    public bool Equals(PhotonPlayer other)
    {
        if (ReferenceEquals(other, null)) return false;
        return ReferenceEquals(this, other) || (ID == other.ID && ID != -1);
    }
    public override bool Equals(object p) { return Equals(p as PhotonPlayer); }
    public override int GetHashCode() { return ID; }

    public override string ToString()
    {
        if (string.IsNullOrEmpty(name)) return string.Format("#{0:00}{1}", ID, isMasterClient ? "(master)" : "");
        return string.Format("'{0}'{1}", name, isMasterClient ? "(master)" : "");
    }
}

public class RoomInfo
{
    protected string nameField;
    protected byte maxPlayersField;
    protected bool openField = true;
    protected bool visibleField = true;
    protected Hashtable customPropertiesField = new Hashtable();
    public bool removedFromList { get; internal set; }

    public string name { get { return nameField; } }
    public string Name { get { return nameField; } }
    public virtual int playerCount { get; internal set; }
    public int PlayerCount { get { return playerCount; } }
    public Hashtable customProperties { get { return customPropertiesField; } }
    public Hashtable CustomProperties { get { return customPropertiesField; } }
    public int maxPlayers { get { return maxPlayersField; } set { maxPlayersField = (byte)value; } }
    public byte MaxPlayers { get { return maxPlayersField; } set { maxPlayersField = value; } }
    public bool open { get { return openField; } set { openField = value; } }
    public bool IsOpen { get { return openField; } set { openField = value; } }
    public bool visible { get { return visibleField; } set { visibleField = value; } }
    public bool IsVisible { get { return visibleField; } set { visibleField = value; } }
    public bool isLocalClientInside { get { return PhotonNetwork.room != null && PhotonNetwork.room.name == nameField; } }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", nameField, visibleField ? "visible" : "hidden", openField ? "open" : "closed", maxPlayersField, playerCount);
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal TypedLobby lobby;
    internal int nextActorNr = 1;

    internal Room(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        nameField = roomName;
        lobby = typedLobby ?? TypedLobby.Default;
        if (options == null) options = new RoomOptions();
        maxPlayersField = options.MaxPlayers;
        openField = options.IsOpen;
        visibleField = options.IsVisible;
        if (options.CustomRoomProperties != null)
            foreach (KeyValuePair<object, object> kv in options.CustomRoomProperties) customPropertiesField[kv.Key] = kv.Value;
        propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
        PlayerTtl = options.PlayerTtl;
        EmptyRoomTtl = options.EmptyRoomTtl;
    }

    public override int playerCount { get { return players.Count; } internal set { } }
    public string[] propertiesListedInLobby { get; set; }
    public string[] PropertiesListedInLobby { get { return propertiesListedInLobby; } set { propertiesListedInLobby = value; } }
    public int PlayerTtl { get; set; }
    public int EmptyRoomTtl { get; set; }
    /// <summary>
    /// Always true here, whatever CleanupCacheOnLeave was set to, unlike PUN, where it follows the
    /// room's options.
    /// </summary>
    public bool autoCleanUp { get { return true; } }
    public int masterClientId { get { return players.Count > 0 ? players[0].ID : -1; } }
    /// <summary>
    /// Always empty, because the expectedUsers passed to create and join calls are dropped, unlike
    /// PUN, which keeps the slots reserved for those users.
    /// </summary>
    public string[] expectedUsers { get { return new string[0]; } }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (expectedValues != null)
        {
            foreach (KeyValuePair<object, object> kv in expectedValues)
                if (!Equals(customPropertiesField[kv.Key], kv.Value)) return;
        }
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> kv in propertiesToSet)
        {
            if (kv.Value == null) customPropertiesField.Remove(kv.Key);
            else customPropertiesField[kv.Key] = kv.Value;
            changed[kv.Key] = kv.Value;
        }
        PhotonNetwork.PostCallback("OnPhotonCustomRoomPropertiesChanged", changed);
    }

    public void SetPropertiesListedInLobby(string[] propsListedInLobby) { propertiesListedInLobby = propsListedInLobby; }
}
