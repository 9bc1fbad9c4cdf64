/*
 * Drives online matchmaking as a state machine that Update advances once per frame.
 * StartMatchmaking loads policies and connects, then the manager reads the room list, joins or
 * creates a matchmaking room, and spawns a networked MatchmakingPlayer that broadcasts this
 * player's data. When a match is arranged, GoToMatch waits for the shared Photon start time,
 * disconnects, and stores the game room name in roomToJoin. Once fully disconnected in InGameRoom,
 * it hands the peer list and master data to the client exactly once per match. Photon callbacks and public
 * Prepare/Cancel calls move the state, and a shared stateTimer measures every timeout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Photon;

/// <summary>
/// Coarse view produced by GetPublicState: Idle maps to Disabled, InGameRoom to InGame,
/// NoConnection to NoConnection, and every other state to Working.
/// </summary>
public enum MatchmakingPublicState {
    Disabled,
    Working,
    InGame,
    NoConnection,
}

/// <summary>
/// Detailed states of the manager; ShouldBeConnected lists which of them need a live Photon
/// connection.
/// </summary>
public enum MatchmakingState {
    Idle,

    LoadingPolicies,

    WaitingForDisconnect,
    WaitingForDisconnectThenReconnect,
    DisconnectedSuspended,

    WaitingForRoomList,
    LookingForMatchmakingRoom,
    CreatingMatchmakingRoom,
    JoiningMatchmakingRoom,

    InMatchmakingRoom,
    PreparingToCreateGameRoom,
    PreparingToJoinGameRoom,
    InGameRoom,

    NoConnection,
}

/// <summary>
/// The component must also be the parent of the spawned MatchmakingPlayer objects, because
/// GetAllMatchmakingPlayers searches only its own children.
/// </summary>
public class MatchmakingManager : Photon.MonoBehaviour, IMatchmakingManager
{
    public const string DEFAULT_DEBUG_ROOM = "funroom3";
    /// <summary>
    /// Seconds since this component started updating; it is never reset, so recordTime keeps the
    /// largest value reached when a game room was entered.
    /// </summary>
    public float currentTime;
    private float recordTime;
    private int rating;
    private string playerName;
    private string userData;
    private MatchmakingPlayer player;

    public MatchmakingPlayer matchmakingPlayerPrefab;
    /// <summary>
    /// Set by Photon's room list callback and cleared whenever a fresh list must be awaited, after
    /// connecting or after leaving a room.
    /// </summary>
    private bool roomListReceived;
    private MatchmakingState _state;
    /// <summary>
    /// Static so the game room name chosen here outlives this component; it starts as the debug
    /// room name.
    /// </summary>
    public static string roomToJoin = DEFAULT_DEBUG_ROOM;
    /// <summary>
    /// Seconds spent in the current state; the state setter zeroes it on every assignment.
    /// </summary>
    [HideInInspector]
    public float stateTimer;
    private IMatchmakingClient client;
    private MatchmakingPlayerData[] peerList;
    /// <summary>
    /// Guards UpdateMatchmakingStateInGameRoom so OnReceivedMatchData runs once per match.
    /// </summary>
    private bool ranCallback;
    private string masterData;
    private List<RoomInfo> matchmakingRooms;
    /// <summary>
    /// Counts failed Photon connection attempts; after the fourth one the state becomes
    /// NoConnection.
    /// </summary>
    private int connectionFailures;

    public MatchmakingState state {
        get { return _state; }
        set {
            _state = value;
            stateTimer = 0;
        }
    }

    /// <summary>
    /// Stores the player's identity for later data broadcasts and starts the policy load only if it
    /// has not already run; Update then connects once the parameters are present.
    /// </summary>
    public void StartMatchmaking(IMatchmakingClient client, int rating, string playerName, string userData) {
        this.client = client;
        this.rating = rating;
        this.playerName = playerName;
        this.userData = userData;
        PhotonNetwork.playerName = this.playerName;

        if (!Policies.ParametersLoaded) {
            StartCoroutine(Policies.LoadParameters(this));
        }
        state = MatchmakingState.LoadingPolicies;
    }

    public void StopMatchmaking() {
        Disconnect(false);
    }

    /// <summary>
    /// A failed create sends the machine back to WaitingForRoomList; roomListReceived keeps its
    /// value, so a list already received is filtered again next frame.
    /// </summary>
    void OnPhotonCreateGameFailed() {
        if (state == MatchmakingState.CreatingMatchmakingRoom) {
            state = MatchmakingState.WaitingForRoomList;
        } else {
            LogGUI.Log("OnPhotonCreateGameFailed() called with state " + state);
        }
    }

    /// <summary>
    /// A failed join falls back the same way, so another room can be chosen or created.
    /// </summary>
    void OnPhotonJoinGameFailed() {
        if (state == MatchmakingState.JoiningMatchmakingRoom) {
            state = MatchmakingState.WaitingForRoomList;
        } else {
            LogGUI.Log("OnPhotonJoinGameFailed() called with state " + state);
        }
    }

    void OnReceivedRoomList() {
        roomListReceived = true;
    }

    /// <summary>
    /// Only a join or create started by this manager spawns the networked player object; its data
    /// is broadcast at once so the other room members can see this player.
    /// </summary>
    void OnJoinedRoom() {
        if (state == MatchmakingState.JoiningMatchmakingRoom || state == MatchmakingState.CreatingMatchmakingRoom) {
            GameObject matchmakingPlayerObject = PhotonNetwork.Instantiate(matchmakingPlayerPrefab.name, transform.position, Quaternion.identity, 0);
            player = matchmakingPlayerObject.GetComponent<MatchmakingPlayer>();
            player.InitLocal(new MatchmakingPlayerData(playerName, rating, userData));
            player.BroadcastData();
            state = MatchmakingState.InMatchmakingRoom;
        } else {
            LogGUI.Log("OnJoinedRoom() called with state " + state);
        }
    }

    /// <summary>
    /// Debug overlay, drawn only when the multiplayer tester setting is on; it offers room and game
    /// buttons and lists status values in a column.
    /// </summary>
    void OnGUI() {
        if (!ValterixSettings.useMultiplayerTester) {
            return;
        }
        if (state == MatchmakingState.InGameRoom) {
            if (GUI.Button(new Rect(0, 0, 200, 40), "Leave Game")) {
                GoBackToMatchmaking();
            }
        } else if (state == MatchmakingState.InMatchmakingRoom) {
            if (GUI.Button(new Rect(0, 0, 100, 40), "Switch MM room")) {
                LogGUI.Log("Quitting matchmaking room " + PhotonNetwork.room.name);
                GoBackToMatchmaking();
            }
            if (GUI.Button(new Rect(100, 0, 100, 40), "Start NOW")) {
                player.PromoteGame(true);
            }
        }
        string currentRoom = "-";
        if (PhotonNetwork.room != null) {
            currentRoom = PhotonNetwork.room.name;
        }
        // Starts at -20 so the first pre-increment draws at y 0, then 20, 40 and so on.
        int i = -20;
        GUI.Label(new Rect(420, i += 20, 400, 20), "Record: " + recordTime + " / Current: " + currentTime);
        GUI.Label(new Rect(420, i += 20, 400, 20), "Room: " + currentRoom);
        GUI.Label(new Rect(420, i += 20, 400, 20), "State: " + state);
        GUI.Label(new Rect(420, i += 20, 400, 20), "StateTimer: " + stateTimer);
        GUI.Label(new Rect(420, i += 20, 400, 20), "Player Name: " + PhotonNetwork.playerName);
        GUI.Label(new Rect(420, i += 20, 400, 20), "Rating: " + rating);
        GUI.Label(new Rect(420, i += 20, 400, 20), "Is Leader: " + PhotonNetwork.isMasterClient);
        GUI.Label(new Rect(420, i += 20, 400, 20), "Player#: " + PhotonNetwork.playerList.Length);
        GUI.Label(new Rect(420, i += 20, 400, 20), "Photon State: " + PhotonNetwork.connectionState);
        GUI.Label(new Rect(420, i += 20, 400, 20), "Photon Detailed State: " + PhotonNetwork.connectionStateDetailed);
    }

    /// <summary>
    /// Entering a Preparing state starts the invite timeout checked in
    /// UpdateMatchmakingStatePreparingToCreateOrJoinGameRoom.
    /// </summary>
    public void PrepareToJoinMatch() {
        state = MatchmakingState.PreparingToJoinGameRoom;
    }

    public void PrepareToCreateMatch() {
        state = MatchmakingState.PreparingToCreateGameRoom;
    }

    public void CancelJoinMatch() {
        state = MatchmakingState.InMatchmakingRoom;
    }

    /// <summary>
    /// Builds peerList from three parallel arrays indexed by nameArray, so ratingArray and
    /// userDataArray must be at least as long. Only the peer responsible for creation runs the
    /// create coroutine; all others run the join coroutine.
    /// </summary>
    public void GoToMatch(double startTime, string roomName, bool responsibleForCreation, string[] nameArray, int[] ratingArray, string[] userDataArray, string masterData) {
        peerList = new MatchmakingPlayerData[nameArray.Length];
        this.masterData = masterData;
        ranCallback = false;
        for (int peerNumber = 0; peerNumber < nameArray.Length; peerNumber++) {
            peerList[peerNumber] = new MatchmakingPlayerData(nameArray[peerNumber], ratingArray[peerNumber], userDataArray[peerNumber]);
        }
        
        if (responsibleForCreation) {
            StartCoroutine(CreateGameCoroutine(startTime, roomName));
        } else {
            StartCoroutine(JoinGameCoroutine(startTime, roomName));
        }
    }

    /// <summary>
    /// Returns at once unless PrepareToCreateMatch ran first, and stops if the preparing ends before
    /// startTime. Waiting until PhotonNetwork.time reaches startTime makes every peer leave at the
    /// shared moment. Preparing and InGameRoom both make ShouldBeConnected false, so Update does
    /// not reconnect during the disconnect.
    /// </summary>
    IEnumerator CreateGameCoroutine(double startTime, string roomName) {
        if (state != MatchmakingState.PreparingToCreateGameRoom) {
            LogGUI.Log("CreateGameCoroutine(" + roomName + ") called with state " + state);
            yield break;
        }
        while (PhotonNetwork.time < startTime) {
            // A timeout or cancel while waiting ends the preparing, and with it this match.
            if (state != MatchmakingState.PreparingToCreateGameRoom) {
                yield break;
            }
            //we have to wait to hear from Photon to prevent our watch from going backwards :)
            yield return null;
        }
        PhotonNetwork.Disconnect();
        while (PhotonNetwork.connectionState != ConnectionState.Disconnected) {
            //wait for complete disconnection
            yield return null;
        }
        // Keeps the largest currentTime seen when a game room was entered.
        if (recordTime < currentTime) {
            recordTime = currentTime;
        }
        roomToJoin = roomName;
        state = MatchmakingState.InGameRoom;
    }

    /// <summary>
    /// Same sequence as the create coroutine, but it requires PrepareToJoinMatch to have set its
    /// state.
    /// </summary>
    IEnumerator JoinGameCoroutine(double startTime, string roomName) {
        if (state != MatchmakingState.PreparingToJoinGameRoom) {
            LogGUI.Log("JoinGameCoroutine(" + roomName + ") called with state " + state);
            yield break;
        }
        while (PhotonNetwork.time < startTime) {
            // A timeout or cancel while waiting ends the preparing, and with it this match.
            if (state != MatchmakingState.PreparingToJoinGameRoom) {
                yield break;
            }
            //we have to wait to hear from Photon to prevent our watch from going backwards :)
            yield return null;
        }
        PhotonNetwork.Disconnect();
        while (PhotonNetwork.connectionState != ConnectionState.Disconnected) {
            //wait for complete disconnection
            yield return null;
        }
        if (recordTime < currentTime) {
            recordTime = currentTime;
        }
        roomToJoin = roomName;
        state = MatchmakingState.InGameRoom;
    }

    /// <summary>
    /// Any state that needs a connection first reconnects when Photon is offline; its state handler
    /// runs only in a frame where that reconnect is not due.
    /// </summary>
    void Update() {
        currentTime += Time.deltaTime;
        stateTimer += Time.deltaTime;

        if (ShouldBeConnected() && !PhotonNetwork.connected) {
            Connect();
        } else {
            switch (state) {
                case MatchmakingState.Idle:
                    break;
                case MatchmakingState.LoadingPolicies:
                    UpdateMatchmakingStateLoadingPolicies();
                    break;
                case MatchmakingState.WaitingForDisconnect:
                    UpdateMatchmakingStateWaitingForDisconnect();
                    break;
                case MatchmakingState.WaitingForDisconnectThenReconnect:
                    UpdateMatchmakingStateWaitingForDisconnectThenReconnect();
                    break;
                case MatchmakingState.DisconnectedSuspended:
                    UpdateMatchmakingStateDisconnectedSuspended();
                    break;
                case MatchmakingState.WaitingForRoomList:
                    UpdateMatchmakingStateWaitingForRoomList();
                    break;
                case MatchmakingState.LookingForMatchmakingRoom:
                    UpdateMatchmakingStateLookingForMatchmakingRoom();
                    break;
                case MatchmakingState.CreatingMatchmakingRoom:
                case MatchmakingState.JoiningMatchmakingRoom:
                    UpdateMatchmakingStateWaitingForCreateOrJoinEvent();
                    break;
                case MatchmakingState.InMatchmakingRoom:
                    UpdateMatchmakingStateInMatchmakingRoom();
                    break;
                case MatchmakingState.PreparingToCreateGameRoom:
                case MatchmakingState.PreparingToJoinGameRoom:
                    UpdateMatchmakingStatePreparingToCreateOrJoinGameRoom();
                    break;
                case MatchmakingState.InGameRoom:
                    UpdateMatchmakingStateInGameRoom();
                    break;
            }
        }
    }

    /// <summary>
    /// Once the policies are loaded and Photon is already connected, no new room list event will
    /// come, so the flag is set by hand to use the current list. If loading outlasts
    /// DEFAULT_TIMEOUT, the load starts again and the timer restarts.
    /// </summary>
    void UpdateMatchmakingStateLoadingPolicies() {
        if (Policies.ParametersLoaded) {
            if (!PhotonNetwork.connected) {
                Connect();
            } else {
                roomListReceived = true;
                state = MatchmakingState.WaitingForRoomList;
            }
        } else if (stateTimer > Policies.DEFAULT_TIMEOUT) {
            StartCoroutine(Policies.LoadParameters(this));
            state = MatchmakingState.LoadingPolicies;
        }
    }

    void UpdateMatchmakingStateWaitingForDisconnect() {
        if (!PhotonNetwork.connected) {
            state = MatchmakingState.Idle;
        }
    }

    /// <summary>
    /// Connect acts only once Photon reports Disconnected, then moves the state to
    /// WaitingForRoomList.
    /// </summary>
    void UpdateMatchmakingStateWaitingForDisconnectThenReconnect() {
        if (!PhotonNetwork.connected) {
            Connect();
        }
    }

    /// <summary>
    /// Reached when the server was too full; it waits DEFAULT_TIMEOUT before trying to reconnect.
    /// </summary>
    void UpdateMatchmakingStateDisconnectedSuspended() {
        if (stateTimer > Policies.DEFAULT_TIMEOUT) {
            state = MatchmakingState.WaitingForDisconnectThenReconnect;
        }
    }

    /// <summary>
    /// Keeps only matchmaking rooms as join candidates but counts players in every room toward the
    /// global cap. A cap of zero or less disables that check. Example: paid player, paid cap 100,
    /// 120 players counted gives suspend and reconnect; 80 players gives room selection. Without a
    /// list yet, the create or join timeout rule applies.
    /// </summary>
    void UpdateMatchmakingStateWaitingForRoomList() {
        if (roomListReceived) {
            matchmakingRooms = new List<RoomInfo>();
            int totalPlayerNumber = 0;
            RoomInfo[] roomList = PhotonNetwork.GetRoomList();
            foreach (RoomInfo info in roomList) {
                if (RoomName.IsMatchmakingRoom(info.name)) {
                    matchmakingRooms.Add(info);
                }
                totalPlayerNumber += info.playerCount;
            }
            bool paid = client.IsPaid();
            if ((Policies.GLOBAL_MAXIMUM_PLAYERS_PAID > 0 && paid && totalPlayerNumber >= Policies.GLOBAL_MAXIMUM_PLAYERS_PAID) ||
                (Policies.GLOBAL_MAXIMUM_PLAYERS_FREE > 0 && !paid && totalPlayerNumber >= Policies.GLOBAL_MAXIMUM_PLAYERS_FREE)) {
                LogGUI.Log("Player number " + totalPlayerNumber + " is too much.");
                DisconnectWaitReconnect();
            } else {
                state = MatchmakingState.LookingForMatchmakingRoom;
            }
        } else {
            UpdateMatchmakingStateWaitingForCreateOrJoinEvent();
        }
    }

    void UpdateMatchmakingStateLookingForMatchmakingRoom() {
        if (!roomListReceived) {
            return;
        }
        // The policy picks from the filtered list; null means no room fits, so a new room with a
        // generated matchmaking name is created instead.
        RoomInfo info = Policies.ChooseMatchmakingRoom(matchmakingRooms);
        if (info != null) {
            PhotonNetwork.JoinRoom(info.name);
            state = MatchmakingState.JoiningMatchmakingRoom;
        } else {
            string roomName = RoomName.GenerateMatchmaking();
            // Creates a visible, open room capped at the policy's matchmaking room capacity.
            PhotonNetwork.CreateRoom(roomName, true, true, Policies.MATCHMAKING_ROOM_CAPACITY);
            state = MatchmakingState.CreatingMatchmakingRoom;
        }
    }

    /// <summary>
    /// The policy decides from the time spent in this room when to leave and search again.
    /// </summary>
    void UpdateMatchmakingStateInMatchmakingRoom() {
        if (Policies.ShouldQuitMatchmakingRoom(stateTimer)) {
            GoBackToMatchmaking();
        }
    }

    /// <summary>
    /// The window grows with the invite cycles: for example 2 cycles and a 5-second short timeout
    /// allow 15 seconds. On expiry the creator leaves the room entirely, while a joiner only
    /// returns to waiting in the same room.
    /// </summary>
    void UpdateMatchmakingStatePreparingToCreateOrJoinGameRoom() {
        if (stateTimer > (Policies.INVITE_CYCLES + 1) * Policies.SHORT_COMMUNICATION_TIMEOUT) {
            player.NotifyJoinGameRoomTimeout();
            if (state == MatchmakingState.PreparingToCreateGameRoom) {
                GoBackToMatchmaking();
            } else {
                state = MatchmakingState.InMatchmakingRoom;
            }
        }
    }

    /// <summary>
    /// A create or join, or a room list, not answered within DEFAULT_TIMEOUT leads to a full
    /// disconnect and reconnect.
    /// </summary>
    void UpdateMatchmakingStateWaitingForCreateOrJoinEvent() {
        if (stateTimer > Policies.DEFAULT_TIMEOUT) {
            Disconnect(true);
        }
    }

    /// <summary>
    /// Match data goes out only after the game coroutine's disconnect has finished.
    /// </summary>
    void UpdateMatchmakingStateInGameRoom() {
        if (!ranCallback && !PhotonNetwork.connected) {
            ranCallback = true;
            client.OnReceivedMatchData(peerList, masterData);
        }
    }

    /// <summary>
    /// True only for the room list, room search, create, join and in-room states; Update forces a
    /// connection for these.
    /// </summary>
    bool ShouldBeConnected() {
        switch (state) {
            case MatchmakingState.Idle:
            case MatchmakingState.LoadingPolicies:
            case MatchmakingState.WaitingForDisconnect:
            case MatchmakingState.WaitingForDisconnectThenReconnect:
            case MatchmakingState.DisconnectedSuspended:
            case MatchmakingState.PreparingToCreateGameRoom:
            case MatchmakingState.PreparingToJoinGameRoom:
            case MatchmakingState.InGameRoom:
            case MatchmakingState.NoConnection:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Leaving a room clears roomListReceived so selection waits for the list sent after leaving;
    /// without a room the current list is reused.
    /// </summary>
    public void GoBackToMatchmaking() {
        state = MatchmakingState.WaitingForRoomList;
        if (PhotonNetwork.room != null) {
            roomListReceived = false;
            PhotonNetwork.LeaveRoom();
        }
    }

    /// <summary>
    /// Does nothing unless fully disconnected. If Photon still reports Disconnected right after the
    /// connect call, the attempt has failed; NoConnection has no handler and needs no connection,
    /// so the manager stays there.
    /// </summary>
    void Connect() {
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected) {
            state = MatchmakingState.WaitingForRoomList;
            roomListReceived = false;
            PhotonNetwork.ConnectUsingSettings(GlobalVars.CURRENT_MULTIPLAYER_VERSION);
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected) {
                state = MatchmakingState.NoConnection;
            }
        }
    }

    /// <summary>
    /// Drops the connection and parks in DisconnectedSuspended, whose timeout later leads to a
    /// reconnect.
    /// </summary>
    void DisconnectWaitReconnect() {
        PhotonNetwork.Disconnect();
        state = MatchmakingState.DisconnectedSuspended;
    }

    /// <summary>
    /// The state is set before disconnecting, so Update never sees a connection-needing state while
    /// going offline.
    /// </summary>
    void Disconnect(bool reconnect) {
        if (reconnect) {
            state = MatchmakingState.WaitingForDisconnectThenReconnect;
        } else {
            state = MatchmakingState.WaitingForDisconnect;
        }
        PhotonNetwork.Disconnect();
    }

    public MatchmakingPublicState GetPublicState() {
        switch (state) {
            case MatchmakingState.Idle:
                return MatchmakingPublicState.Disabled;
            case MatchmakingState.InGameRoom:
                return MatchmakingPublicState.InGame;
            case MatchmakingState.NoConnection:
                return MatchmakingPublicState.NoConnection;
            default:
                return MatchmakingPublicState.Working;
        }
    }

    public string GetMasterDataArrayFromClient() {
        return client.GetMasterData();
    }

    public string GetUserDataArrayFromClient(string masterData) {
        return client.GetUserData(masterData);
    }

    /// <summary>
    /// Index 0 is always the local player, so only entries 1 onward are sorted, with the default
    /// comparer, and the first PLAYERS_IN_MATCH entries are returned. Example: 5 players and a
    /// limit of 4 give the local player plus the first three others. An empty list happens only
    /// before the local player is spawned; then just the local data is returned.
    /// </summary>
    public MatchmakingPlayerData[] GetRandomPals() {
        List<MatchmakingPlayer> candidates = GetMatchmakingPlayers();
        int num = candidates.Count;
        if (num <= 0) {
            return new MatchmakingPlayerData[1] { new MatchmakingPlayerData(playerName, rating, userData) };
        } else {
            candidates.Sort(1, num - 1, null);
            int returnedSize = Mathf.Min(num, Policies.PLAYERS_IN_MATCH);
            MatchmakingPlayerData[] ret = new MatchmakingPlayerData[returnedSize];
            for (int i = 0; i < returnedSize; i++) {
                ret[i] = candidates[i].playerData;
            }
            return ret;
        }
    }

    /// <summary>
    /// Leaves out anyone with the local player's name and any negative rating. The static
    /// myRatingToCompare must be set before sorting because the comparer reads it. The local player
    /// is inserted first afterwards.
    /// </summary>
    public List<MatchmakingPlayer> GetMatchmakingPlayers() {
        List<MatchmakingPlayer> candidates = new List<MatchmakingPlayer>();
        if (player == null) {
            return candidates;
        }
        MatchmakingPlayer[] allPlayers = GetAllMatchmakingPlayers();
        foreach (MatchmakingPlayer other in allPlayers) {
            if (other.playerData.playerName != playerName && other.playerData.rating >= 0) {
                candidates.Add(other);
            }
        }
        Policies.myRatingToCompare = player.playerData.rating;
        candidates.Sort(Policies.ComparePlayersAscendingRating);
        candidates.Insert(0, player);
        return candidates;
    }

    /// <summary>
    /// Includes only MatchmakingPlayer components on this object or its children.
    /// </summary>
    public MatchmakingPlayer[] GetAllMatchmakingPlayers() {
        return GetComponentsInChildren<MatchmakingPlayer>();
    }

    /// <summary>
    /// Failures one to three only add to the count; the fourth sets NoConnection.
    /// </summary>
    void OnFailedToConnectToPhoton() {
        connectionFailures++;
        print("Failed to connect to photon " + connectionFailures + " times");
        if (connectionFailures > 3) {
            state = MatchmakingState.NoConnection;
        }
    }
}
