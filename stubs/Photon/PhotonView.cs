// Stand-in for Photon Unity Networking (classic PUN): PhotonView and Photon.MonoBehaviour. An RPC
// is delivered to the views in this process that share the view id: the calling view is the local
// client's copy, any other view with that id stands for another client's copy.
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

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool toMaster = target == PhotonTargets.MasterClient;
        bool toSelf = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (toMaster && PhotonNetwork.isMasterClient);
        bool toOthers = !toMaster || !PhotonNetwork.isMasterClient;
        Send(methodName, toSelf, toOthers, parameters);
    }

    /// <summary>Only the local player is in this process, so only it can be reached.</summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null || targetPlayer != PhotonNetwork.player)
        {
            Debug.LogWarning("RPC " + methodName + " dropped: player " + targetPlayer + " is not in this process.");
            return;
        }
        Send(methodName, true, false, parameters);
    }

    private void Send(string methodName, bool toSelf, bool toOthers, object[] parameters)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: " + methodName);
            return;
        }
        if (viewID == 0)
        {
            Debug.LogError("Illegal view ID:0 method: " + methodName);
            return;
        }
        if (toSelf)
        {
            Execute(methodName, parameters);
        }
        if (toOthers)
        {
            foreach (Object found in Object.FindObjectsOfType(typeof(PhotonView)))
            {
                PhotonView view = (PhotonView)found;
                if (view != this && view.viewID == viewID)
                {
                    view.Execute(methodName, parameters);
                }
            }
        }
    }

    /// <summary>
    /// Calls each [RPC] method of that name on this object's scripts whose parameters take the
    /// arguments, adding a PhotonMessageInfo when it is the method's extra last parameter.
    /// </summary>
    private void Execute(string methodName, object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, (int)(PhotonNetwork.time * 1000), this);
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
