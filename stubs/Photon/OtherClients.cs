// Stand-in for Photon Unity Networking (classic PUN), stand-in only: the other clients of the
// stand-in server. None runs in this process: a test plays them. What one does in a room reaches
// this client as Photon would deliver it (a join as OnPhotonPlayerConnected, its objects as
// instantiations, its RPCs on this client's copy of the view, its events through the networking
// peer), and the room caches what Photon caches for players who join later. What this client sends
// to them is kept in sentRPCs and networkingPeer.raisedEvents.
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.Lite;
using UnityEngine;

public static partial class PhotonNetwork
{
    /// <summary>One RPC this client sent to the other clients: to the targets, or to one player.</summary>
    public class SentRPC
    {
        public readonly int viewID;
        public readonly string method;
        public readonly PhotonTargets targets;
        public readonly PhotonPlayer target;
        public readonly object[] parameters;

        public SentRPC(int viewID, string method, PhotonTargets targets, PhotonPlayer target, object[] parameters)
        {
            this.viewID = viewID;
            this.method = method;
            this.targets = targets;
            this.target = target;
            this.parameters = parameters ?? new object[0];
        }
    }

    /// <summary>The RPCs sent to other clients since the last Reset, oldest first.</summary>
    public static readonly List<SentRPC> sentRPCs = new List<SentRPC>();

    /// <summary>
    /// Another client joins the room of that name in that game version, creating it (open and
    /// visible, for maxPlayers, 0 for no limit) when there is none.
    /// </summary>
    public static PhotonPlayer OtherClientJoins(string version, string roomName, string playerName, int maxPlayers = 0)
    {
        Room room = FindRoom(roomName, version);
        if (room == null)
        {
            room = new Room(roomName, maxPlayers, true, true, version);
            rooms.Add(room);
        }
        room.lastActorNumber++;
        PhotonPlayer player = new PhotonPlayer(room.lastActorNumber, playerName);
        room.Add(player);
        if (room == currentRoom)
        {
            SendMonoMessage("OnPhotonPlayerConnected", player);
        }
        return player;
    }

    /// <summary>
    /// The other client instantiates a prefab (from a Resources folder) in its room, with view ids
    /// it owns; this client gets its copy now or when it joins. Returns the first view id.
    /// </summary>
    public static int OtherClientInstantiates(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        Room room = RoomOf(owner);
        GameObject prefab = LoadPrefab(prefabName);
        int[] ids = new int[prefab.GetComponentsInChildren<PhotonView>().Length];
        for (int i = 0; i < ids.Length; i++)
        {
            owner.lastViewSubId++;
            ids[i] = owner.ID * MaxViewIds + owner.lastViewSubId;
        }
        room.cache.Add(() => Spawn(prefab, position, rotation, data, ids, owner.ID));
        if (room == currentRoom)
        {
            Spawn(prefab, position, rotation, data, ids, owner.ID);
        }
        return ids[0];
    }

    /// <summary>
    /// An RPC the other client sends through a view to the targets: a buffered one is cached for
    /// players who join later; this client runs it when the targets take it in.
    /// </summary>
    public static void OtherClientRPC(PhotonPlayer sender, int viewID, PhotonTargets targets, string method, params object[] parameters)
    {
        Room room = RoomOf(sender);
        if (targets == PhotonTargets.AllBuffered || targets == PhotonTargets.OthersBuffered)
        {
            room.cache.Add(() => Deliver(sender, viewID, method, parameters));
        }
        if (room == currentRoom && (targets != PhotonTargets.MasterClient || isMasterClient))
        {
            Deliver(sender, viewID, method, parameters);
        }
    }

    /// <summary>An RPC the other client sends through a view to one player.</summary>
    public static void OtherClientRPC(PhotonPlayer sender, int viewID, PhotonPlayer target, string method, params object[] parameters)
    {
        if (RoomOf(sender) == currentRoom && target == localPlayer)
        {
            Deliver(sender, viewID, method, parameters);
        }
    }

    /// <summary>
    /// An event the other client raises for the others of its room; with AddToRoomCacheGlobal the
    /// room keeps it for players who join later.
    /// </summary>
    public static void OtherClientRaisesEvent(PhotonPlayer sender, byte eventCode, Hashtable content, EventCaching cache)
    {
        Room room = RoomOf(sender);
        if (cache == EventCaching.AddToRoomCacheGlobal)
        {
            room.cache.Add(() => peer.OnEvent(eventCode, content, sender.ID));
        }
        if (room == currentRoom)
        {
            peer.OnEvent(eventCode, content, sender.ID);
        }
    }

    /// <summary>
    /// The connection to the server breaks (as after a timeout): the client is out of its room and
    /// disconnected at once.
    /// </summary>
    public static void LoseConnection()
    {
        if (connectionState == ConnectionState.Disconnected)
        {
            return;
        }
        LeaveCurrentRoom();
        state = PeerState.Disconnected;
        SendWhile(PeerState.Disconnected, "OnDisconnectedFromPhoton");
    }

    private static Room RoomOf(PhotonPlayer player)
    {
        return rooms.Find(r => r.players.Contains(player));
    }

    private static void Deliver(PhotonPlayer sender, int viewID, string method, object[] parameters)
    {
        PhotonView view = PhotonView.Find(viewID);
        if (view == null)
        {
            Debug.LogWarning("Received RPC \"" + method + "\" for viewID " + viewID + " but this PhotonView does not exist!");
            return;
        }
        view.Execute(method, parameters, sender);
    }
}
