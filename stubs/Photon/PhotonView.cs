// Stand-in for Photon Unity Networking (classic PUN): PhotonView and Photon.MonoBehaviour. An RPC
// that targets this client runs on its copy of the view; one sent to the other clients of the room
// is kept in PhotonNetwork.sentRPCs, where the test that plays them reads it.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    private const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public int viewID;
    public int ownerId;
    public int instantiationId;

    /// <summary>Owned by the local player, or a scene view (owner 0) while this client is master.</summary>
    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    public PhotonPlayer owner
    {
        get { return PhotonNetwork.FindPlayer(ownerId); }
    }

    public object[] instantiationData
    {
        get { return PhotonNetwork.GetInstantiationData(instantiationId); }
    }

    /// <summary>The view with that id in this client, or null (PhotonView.Find).</summary>
    public static PhotonView Find(int viewID)
    {
        foreach (PhotonView found in Object.FindObjectsOfType(typeof(PhotonView)))
        {
            if (found.viewID == viewID)
            {
                return found;
            }
        }
        return null;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend(methodName))
        {
            return;
        }
        bool toMaster = target == PhotonTargets.MasterClient;
        bool toSelf = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (toMaster && PhotonNetwork.isMasterClient);
        if (!toMaster || !PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.sentRPCs.Add(new PhotonNetwork.SentRPC(viewID, methodName, target, null, parameters));
        }
        if (toSelf)
        {
            Execute(methodName, parameters, PhotonNetwork.player);
        }
    }

    /// <summary>An RPC to one player of the room: this client runs it, another client is sent it.</summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSend(methodName))
        {
            return;
        }
        if (targetPlayer == PhotonNetwork.player)
        {
            Execute(methodName, parameters, PhotonNetwork.player);
        }
        else if (System.Array.IndexOf(PhotonNetwork.otherPlayers, targetPlayer) >= 0)
        {
            PhotonNetwork.sentRPCs.Add(new PhotonNetwork.SentRPC(viewID, methodName, PhotonTargets.Others, targetPlayer, parameters));
        }
        else
        {
            Debug.LogWarning("RPC " + methodName + " dropped: player " + targetPlayer + " is not in the room.");
        }
    }

    private bool CanSend(string methodName)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: " + methodName);
            return false;
        }
        if (viewID == 0)
        {
            Debug.LogError("Illegal view ID:0 method: " + methodName);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Calls each [RPC] method of that name on this object's scripts whose parameters take the
    /// arguments, adding a PhotonMessageInfo when it is the method's extra last parameter.
    /// </summary>
    internal void Execute(string methodName, object[] parameters, PhotonPlayer sender)
    {
        object[] args = parameters ?? new object[0];
        PhotonMessageInfo info = new PhotonMessageInfo(sender, (int)(PhotonNetwork.time * 1000), this);
        bool found = false;
        foreach (UnityEngine.MonoBehaviour script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            HashSet<MethodInfo> called = new HashSet<MethodInfo>();
            for (System.Type type = script.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(Methods))
                {
                    if (method.Name != methodName || !System.Attribute.IsDefined(method, typeof(RPC), true))
                    {
                        continue;
                    }
                    object[] callArgs = Arguments(method, args, info);
                    if (callArgs == null || !called.Add(method.GetBaseDefinition()))
                    {
                        continue;
                    }
                    found = true;
                    try
                    {
                        method.Invoke(script, callArgs);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes " + args.Length + " argument(s).");
        }
    }

    private static object[] Arguments(MethodInfo method, object[] args, PhotonMessageInfo info)
    {
        ParameterInfo[] ps = method.GetParameters();
        bool withInfo = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != args.Length && !withInfo)
        {
            return null;
        }
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
            {
                return null;
            }
        }
        object[] callArgs = new object[ps.Length];
        args.CopyTo(callArgs, 0);
        if (withInfo)
        {
            callArgs[args.Length] = info;
        }
        return callArgs;
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }
}
