// Stand-in for Photon Unity Networking (classic PUN): PhotonNetwork, one local client in this
// process. The stand-in server is this class: it keeps the rooms with their players and what each
// room caches for players who join later, and each request is answered on the next frame by the
// callbacks PUN sends by name to every script. The other clients are played by a test
// (OtherClients.cs); what they do reaches this client as Photon would deliver it.
using System.Collections.Generic;
using UnityEngine;

public static partial class PhotonNetwork
{
    private const int MaxViewIds = 1000;

    private static PeerState state = PeerState.PeerCreated;
    private static string gameVersion;
    private static PhotonPlayer localPlayer = new PhotonPlayer(-1, "");
    private static Room currentRoom;
    private static Room roomToCreate;
    private static string roomToJoin;
    private static readonly List<Room> rooms = new List<Room>();
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static readonly Dictionary<int, object[]> instantiationDataById = new Dictionary<int, object[]>();
    private static int lastViewSubId;
    private static NetworkingPeer peer = new NetworkingPeer();
    private static PhotonHandler handler;

    public static string playerName
    {
        get { return localPlayer.name; }
        set { localPlayer.name = value; }
    }

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return currentRoom != null ? currentRoom.players.ToArray() : new PhotonPlayer[0]; }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return currentRoom != null ? currentRoom.players.FindAll(p => p != localPlayer).ToArray() : new PhotonPlayer[0]; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    /// <summary>The master client is the player of the room with the lowest actor number.</summary>
    public static bool isMasterClient
    {
        get { return currentRoom != null && currentRoom.Master == localPlayer; }
    }

    public static bool connected
    {
        get { return connectionState == ConnectionState.Connected; }
    }

    public static ConnectionState connectionState
    {
        get
        {
            switch (state)
            {
                case PeerState.Uninitialized:
                case PeerState.PeerCreated:
                case PeerState.Disconnected:
                    return ConnectionState.Disconnected;
                case PeerState.Connecting:
                    return ConnectionState.Connecting;
                case PeerState.Disconnecting:
                    return ConnectionState.Disconnecting;
                default:
                    return ConnectionState.Connected;
            }
        }
    }

    public static PeerState connectionStateDetailed
    {
        get { return state; }
    }

    /// <summary>The server time is the simulated clock.</summary>
    public static double time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static NetworkingPeer networkingPeer
    {
        get { return peer; }
    }

    public static void ConnectUsingSettings(string version)
    {
        if (connectionState != ConnectionState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return;
        }
        gameVersion = version;
        Request(PeerState.Connecting);
    }

    public static void Disconnect()
    {
        if (connectionState == ConnectionState.Disconnected)
        {
            Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed. State: " + state);
            return;
        }
        Request(PeerState.Disconnecting);
    }

    /// <summary>The visible rooms of this game version, as the lobby lists them.</summary>
    public static RoomInfo[] GetRoomList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        if (connected)
        {
            foreach (Room r in rooms)
            {
                if (r.visible && r.version == gameVersion)
                {
                    list.Add(new RoomInfo(r.name, r.playerCount, r.maxPlayers, r.open, r.visible));
                }
            }
        }
        return list.ToArray();
    }

    public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
    {
        if (state != PeerState.JoinedLobby)
        {
            Debug.LogError("CreateRoom() failed. It needs the lobby; current state: " + state);
            return;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = System.Guid.NewGuid().ToString();
        }
        roomToCreate = new Room(roomName, maxPlayers, isOpen, isVisible, gameVersion);
        roomToJoin = null;
        Request(PeerState.Joining);
    }

    public static void JoinRoom(string roomName)
    {
        if (state != PeerState.JoinedLobby)
        {
            Debug.LogError("JoinRoom() failed. It needs the lobby; current state: " + state);
            return;
        }
        roomToCreate = null;
        roomToJoin = roomName;
        Request(PeerState.Joining);
    }

    public static void LeaveRoom()
    {
        if (currentRoom == null || state != PeerState.Joined)
        {
            Debug.LogWarning("LeaveRoom() failed. Not in a room; current state: " + state);
            return;
        }
        Request(PeerState.Leaving);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    /// <summary>
    /// Clones the prefab that Resources.Load finds under prefabName. Each PhotonView of the copy
    /// gets a new view id owned by the local player; the data is kept under the first id.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (currentRoom == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") failed. The client is not in a room.");
            return null;
        }
        GameObject prefab = LoadPrefab(prefabName);
        if (prefab == null)
        {
            return null;
        }
        int[] ids = new int[prefab.GetComponentsInChildren<PhotonView>().Length];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = AllocateViewID(ids, i);
        }
        return Spawn(prefab, position, rotation, data, ids, localPlayer.ID);
    }

    /// <summary>The prefab in a Resources folder, given a PhotonView when it has none.</summary>
    private static GameObject LoadPrefab(string prefabName)
    {
        Object resource = Resources.Load(prefabName);
        GameObject prefab = resource as GameObject;
        if (prefab == null && resource is Component)
        {
            prefab = ((Component)resource).gameObject;
        }
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        if (prefab.GetComponentsInChildren<PhotonView>().Length == 0)
        {
            prefab.AddComponent<PhotonView>();
        }
        return prefab;
    }

    /// <summary>
    /// This client's copy of a networked object. As PUN does, the ids are put on the prefab's views
    /// while it is cloned, so the copy's Awake sees them already.
    /// </summary>
    private static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, object[] data, int[] ids, int ownerId)
    {
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>();
        instantiationDataById[ids[0]] = data;
        GameObject go;
        int[] saved = new int[prefabViews.Length * 3];
        for (int i = 0; i < prefabViews.Length; i++)
        {
            saved[i * 3] = prefabViews[i].viewID;
            saved[i * 3 + 1] = prefabViews[i].ownerId;
            saved[i * 3 + 2] = prefabViews[i].instantiationId;
            prefabViews[i].viewID = ids[i];
            prefabViews[i].ownerId = ownerId;
            prefabViews[i].instantiationId = ids[0];
        }
        try
        {
            go = (GameObject)Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].viewID = saved[i * 3];
                prefabViews[i].ownerId = saved[i * 3 + 1];
                prefabViews[i].instantiationId = saved[i * 3 + 2];
            }
        }
        instantiated.Add(go);
        return go;
    }

    /// <summary>Destroys an object made by Instantiate; only its owner or the master client may.</summary>
    public static void Destroy(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        PhotonView view = go.GetComponent<PhotonView>();
        if (view != null && !view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor master client: " + go.name);
            return;
        }
        if (view != null)
        {
            instantiationDataById.Remove(view.instantiationId);
        }
        instantiated.Remove(go);
        Object.Destroy(go);
    }

    public delegate void EventCallback(byte eventCode, object content, int senderId);

    // The scripts that listen for the custom events of other clients.
    public static EventCallback OnEventCall;

    /// <summary>
    /// Stand-in only (for tests): forgets the rooms, the connection, the local player and the
    /// recorded events, and destroys the objects made by Instantiate.
    /// </summary>
    public static void Reset()
    {
        OnEventCall = null;
        foreach (GameObject go in instantiated)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
        if (handler != null)
        {
            Object.Destroy(handler.gameObject);
        }
        handler = null;
        instantiated.Clear();
        instantiationDataById.Clear();
        rooms.Clear();
        state = PeerState.PeerCreated;
        gameVersion = null;
        localPlayer = new PhotonPlayer(-1, "");
        currentRoom = null;
        roomToCreate = null;
        roomToJoin = null;
        lastViewSubId = 0;
        peer = new NetworkingPeer();
        sentRPCs.Clear();
    }

    internal static PhotonPlayer FindPlayer(int id)
    {
        return currentRoom != null ? currentRoom.players.Find(p => p.ID == id) : null;
    }

    internal static object[] GetInstantiationData(int instantiationId)
    {
        object[] data;
        return instantiationDataById.TryGetValue(instantiationId, out data) ? data : null;
    }

    /// <summary>Answers the pending request, once a frame (called by the handler's Update).</summary>
    internal static void Step()
    {
        switch (state)
        {
            case PeerState.Connecting:
                state = PeerState.JoinedLobby;
                SendWhile(PeerState.JoinedLobby, "OnConnectedToPhoton", "OnJoinedLobby", "OnReceivedRoomList");
                break;
            case PeerState.Joining:
                FinishJoin();
                break;
            case PeerState.Leaving:
                LeaveCurrentRoom();
                state = PeerState.JoinedLobby;
                SendWhile(PeerState.JoinedLobby, "OnLeftRoom", "OnJoinedLobby", "OnReceivedRoomList");
                break;
            case PeerState.Disconnecting:
                LeaveCurrentRoom();
                state = PeerState.Disconnected;
                SendWhile(PeerState.Disconnected, "OnDisconnectedFromPhoton");
                break;
        }
    }

    internal static bool IsHandler(PhotonHandler candidate)
    {
        return candidate == handler;
    }

    private static void Request(PeerState next)
    {
        state = next;
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
    }

    /// <summary>
    /// Creating fails when a room of that name exists; joining fails when the room is unknown,
    /// closed or full.
    /// </summary>
    private static void FinishJoin()
    {
        Room target;
        bool created = roomToCreate != null;
        if (created)
        {
            target = FindRoom(roomToCreate.name) == null ? roomToCreate : null;
        }
        else
        {
            target = FindRoom(roomToJoin);
            if (target != null && (!target.open || (target.maxPlayers > 0 && target.playerCount >= target.maxPlayers)))
            {
                target = null;
            }
        }
        roomToCreate = null;
        roomToJoin = null;
        if (target == null)
        {
            state = PeerState.JoinedLobby;
            SendWhile(PeerState.JoinedLobby, created ? "OnPhotonCreateGameFailed" : "OnPhotonJoinGameFailed");
            return;
        }
        if (created)
        {
            rooms.Add(target);
        }
        target.lastActorNumber++;
        localPlayer.ID = target.lastActorNumber;
        target.Add(localPlayer);
        currentRoom = target;
        state = PeerState.Joined;
        if (created)
        {
            SendWhile(PeerState.Joined, "OnCreatedRoom", "OnJoinedRoom");
        }
        else
        {
            SendWhile(PeerState.Joined, "OnJoinedRoom");
        }
        // Then what the room cached for players who join later arrives, in the order it was sent.
        foreach (System.Action cached in target.cache.ToArray())
        {
            if (currentRoom == target)
            {
                cached();
            }
        }
    }

    /// <summary>
    /// Leaving a room destroys the networked objects of it, as PUN does; a room closes when its last
    /// player has left.
    /// </summary>
    private static void LeaveCurrentRoom()
    {
        if (currentRoom == null)
        {
            return;
        }
        foreach (GameObject go in instantiated)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
        instantiated.Clear();
        instantiationDataById.Clear();
        currentRoom.Remove(localPlayer);
        if (currentRoom.players.Count == 0)
        {
            rooms.Remove(currentRoom);
        }
        currentRoom = null;
        localPlayer.ID = -1;
    }

    private static Room FindRoom(string roomName)
    {
        return FindRoom(roomName, gameVersion);
    }

    private static Room FindRoom(string roomName, string version)
    {
        foreach (Room r in rooms)
        {
            if (r.name == roomName && r.version == version)
            {
                return r;
            }
        }
        return null;
    }

    /// <summary>View ids are the owner's actor number times 1000 plus a free number from 1 to 999.</summary>
    private static int AllocateViewID(int[] taken, int count)
    {
        for (int tries = 0; tries < MaxViewIds - 1; tries++)
        {
            lastViewSubId = lastViewSubId % (MaxViewIds - 1) + 1;
            int id = localPlayer.ID * MaxViewIds + lastViewSubId;
            if (System.Array.IndexOf(taken, id, 0, count) < 0 && !ViewIdInUse(id))
            {
                return id;
            }
        }
        throw new System.Exception("AllocateViewID() failed. All view ids of player " + localPlayer.ID + " are in use.");
    }

    private static bool ViewIdInUse(int id)
    {
        foreach (PhotonView found in Object.FindObjectsOfType(typeof(PhotonView)))
        {
            if (found.viewID == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sends each callback by name to every live script's object, once an object, and stops when a
    /// callback has changed the state (e.g. disconnected).
    /// </summary>
    private static void SendWhile(PeerState expected, params string[] callbacks)
    {
        foreach (string callback in callbacks)
        {
            if (state != expected)
            {
                return;
            }
            SendMonoMessage(callback, null);
        }
    }

    /// <summary>A callback by name to every live script's object, once an object, as PUN sends them.</summary>
    internal static void SendMonoMessage(string callback, object parameter)
    {
        HashSet<GameObject> sent = new HashSet<GameObject>();
        foreach (Object found in Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
        {
            UnityEngine.MonoBehaviour behaviour = found as UnityEngine.MonoBehaviour;
            if (behaviour != null && sent.Add(behaviour.gameObject))
            {
                behaviour.gameObject.SendMessage(callback, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

/// <summary>Runs the stand-in server's answers once a frame.</summary>
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
    private void Update()
    {
        if (!PhotonNetwork.IsHandler(this))
        {
            Destroy(gameObject);
            return;
        }
        PhotonNetwork.Step();
    }
}
