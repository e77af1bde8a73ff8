// Stand-in for Photon PUN 1 PhotonView and PhotonMessageInfo: RPCs reach the [PunRPC] methods of the targeted players (only this client exists).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public struct PhotonMessageInfo
{
    private readonly int timeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        timeInt = timestamp;
        photonView = view;
    }

    public double timestamp { get { return (double)(uint)timeInt / 1000.0; } }

    public override string ToString() { return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender); }
}

public class PhotonView : MonoBehaviour
{
    private static int lastViewId;
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    public int ownerId;
    public int prefix = -1;
    public object observed;
    public List<Component> ObservedComponents;
    private int viewIdField;

    public int viewID
    {
        get
        {
            // Reading an unset viewID here takes the next number from a static counter and
            // registers the view under it, unlike PUN, whose getter only returns the stored value
            // and leaves an unset ID at 0.
            if (viewIdField == 0) viewID = ++lastViewId;
            return viewIdField;
        }
        set
        {
            if (viewIdField != 0) views.Remove(viewIdField);
            viewIdField = value;
            if (value != 0) views[value] = this;
        }
    }

    public bool isSceneView { get { return ownerId == 0; } }
    /// <summary>
    /// Always the local player in this stub, whereas PUN looks up the player whose actor number is
    /// ownerId.
    /// </summary>
    public PhotonPlayer owner { get { return PhotonNetwork.player; } }
    /// <summary>
    /// Always the local player's actor number here, while PUN returns ownerId.
    /// </summary>
    public int OwnerActorNr { get { return PhotonNetwork.player.ID; } }
    /// <summary>
    /// Always true in this stub, while PUN answers true only for views owned by the local player,
    /// or for scene views on the master client.
    /// </summary>
    public bool isMine { get { return true; } }
    public object[] instantiationData;

    public static PhotonView Get(Component component) { return component == null ? null : component.GetComponent<PhotonView>(); }
    public static PhotonView Get(GameObject gameObj) { return gameObj == null ? null : gameObj.GetComponent<PhotonView>(); }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        if (views.TryGetValue(viewID, out view) && view != null) return view;
        return null;
    }

    void OnDestroy()
    {
        if (viewIdField != 0) views.Remove(viewIdField);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend(methodName)) return;
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                ExecuteRpc(methodName, parameters);
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                int sentAt = PhotonNetwork.ServerTimestamp;
                Engine.Post(() => { if (this != null && PhotonNetwork.inRoom) ExecuteRpc(methodName, parameters, sentAt); });
                break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient) ExecuteRpc(methodName, parameters);
                break;
            default:
                break;
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSend(methodName)) return;
        if (targetPlayer == null)
        {
            Debug.LogError("RPC to a null player: " + methodName);
            return;
        }
        if (targetPlayer == PhotonNetwork.player) ExecuteRpc(methodName, parameters);
    }

    /// <summary>
    /// encrypt is ignored and the call behaves as a plain RPC, unlike PUN, which sends the RPC
    /// encrypted.
    /// </summary>
    public void RpcSecure(string methodName, PhotonTargets target, bool encrypt, params object[] parameters) { RPC(methodName, target, parameters); }

    private bool CanSend(string methodName)
    {
        if (!PhotonNetwork.connectedAndReady && !PhotonNetwork.offlineMode)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return false;
        }
        if (PhotonNetwork.room == null && !PhotonNetwork.offlineMode)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return false;
        }
        return true;
    }

    private void ExecuteRpc(string methodName, object[] parameters, int timestamp = -1)
    {
        if (parameters == null) parameters = new object[0];
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, timestamp < 0 ? PhotonNetwork.ServerTimestamp : timestamp, this);
        int found = 0;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            if (mb == null) continue;
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
                    object[] args = MatchArgs(m.GetParameters(), parameters, info);
                    if (args == null) continue;
                    found++;
                    try
                    {
                        m.Invoke(mb, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Engine.Errors.Add(e.InnerException ?? e);
                        Debug.LogException(e.InnerException ?? e);
                    }
                }
            }
        }
        if (found == 0)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + parameters.Length);
        }
    }

    private static object[] MatchArgs(ParameterInfo[] ps, object[] parameters, PhotonMessageInfo info)
    {
        bool wantsInfo = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        int count = wantsInfo ? ps.Length - 1 : ps.Length;
        if (count != parameters.Length) return null;
        object[] args = new object[ps.Length];
        for (int i = 0; i < count; i++)
        {
            Type pt = ps[i].ParameterType;
            object value = parameters[i];
            if (value == null)
            {
                if (pt.IsValueType) return null;
            }
            else if (!pt.IsInstanceOfType(value))
            {
                return null;
            }
            args[i] = value;
        }
        if (wantsInfo) args[ps.Length - 1] = info;
        return args;
    }
}
