/*
 * Represents one player in the matchmaking room, carrying their rating, name and user data and
 * ranking them against the other players. For the local owner it decides once per frame whether to
 * start promoting a game. Rating data travels by buffered RPC. Join requests arrive through
 * AskToJoinMatch, and answers come back through RespondJoinMatch into the active PromotedGame. A
 * live promotedGame or the leaving flag suppresses new promotions until NotifyJoinGameRoomTimeout
 * destroys the promotion and clears the flag.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MatchmakingPlayer : Photon.MonoBehaviour, IComparable
{
    private float chanceModifier = 1f;
    private float chanceTimer;
    public MatchmakingManager matchmakingManager;
    private bool leaving;
    public MatchmakingPlayerData playerData;
    private PromotedGame promotedGame;
    public int tempPosition;

    /// <summary>
    /// Compares the other player's rating to this one's, so sorting puts the highest rating first:
    /// ratings 900 and 1200 sort as 1200, 900.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
        var other = (MatchmakingPlayer) obj;
        return other.playerData.rating.CompareTo(playerData.rating);
    }

    private void Awake()
    {
        matchmakingManager = (MatchmakingManager) FindObjectOfType(typeof (MatchmakingManager));
        transform.parent = matchmakingManager.transform;

        // Starts with default data until InitLocal or an InformPlayerData RPC replaces it.
        playerData = new MatchmakingPlayerData();
    }

    public void InitLocal(MatchmakingPlayerData playerData)
    {
        this.playerData = playerData;
    }

    public void BroadcastData()
    {
        // AllBuffered makes Photon replay this data to players who join the room later.
        photonView.RPC(
            "InformPlayerData", PhotonTargets.AllBuffered, playerData.rating, playerData.playerName, playerData.userData);
    }

    [RPC]
    public void InformPlayerData(int rating, string playerName, string userData)
    {
        playerData = new MatchmakingPlayerData(playerName, rating, userData);
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    private void Update()
    {
        // Only the owning client times the modifier and promotes games; remote copies just hold
        // data.
        if (photonView.owner == PhotonNetwork.player)
        {
            chanceTimer += Time.deltaTime;
            if (chanceTimer > 1f)
            {
                chanceTimer = 0f;
                CalculateChanceModifier();
            }

            if (!leaving
            && promotedGame == null
            && matchmakingManager.state == MatchmakingState.InMatchmakingRoom
            && PhotonNetwork.room != null
            && RoomName.IsMatchmakingRoom(PhotonNetwork.room.name)
            && Policies.ShouldPromoteGameRoom(matchmakingManager.stateTimer, chanceModifier))
            {
                PromoteGame(false);
            }
        }
    }

    private void CalculateChanceModifier()
    {
        var players = matchmakingManager.GetAllMatchmakingPlayers();
        Array.Sort(players);
        var ownIndex =
            Array.FindIndex(players,
                delegate(MatchmakingPlayer x) { return x.photonView.owner == PhotonNetwork.player; });
        // minVal is the distance from the nearest end of the rating order, so it is 0 for the top
        // or bottom player. The cap uses integer halving. For a match size of 4, minVal 0 gives
        // 1/0.5 = 2, minVal 1 gives 1/0.75 ≈ 1.33, and minVal 2 or more gives 1.
        var minVal = Math.Min(ownIndex, players.Length - 1 - ownIndex);
        if (minVal >= Policies.PLAYERS_IN_MATCH/2)
        {
            chanceModifier = 1f;
        }
        else
        {
            chanceModifier = 1/(0.5f + (float) minVal/Policies.PLAYERS_IN_MATCH);
        }
    }

    public void PromoteGame(bool debug)
    {
        // Holding the PromotedGame here stops Update from promoting again until the promotion is
        // destroyed.
        promotedGame = new GameObject("PromotedGame").AddComponent<PromotedGame>();
        promotedGame.matchmakingPlayer = this;
        promotedGame.debug = debug;

        StartCoroutine(promotedGame.Promote());
    }

    [RPC]
    private void AskToJoinMatch(string roomName, string hostPlayerName, string masterDataArray)
    {
        PhotonPlayer hostPlayer = null;
        foreach (var pp in PhotonNetwork.otherPlayers)
        {
            if (pp.name == hostPlayerName)
            {
                hostPlayer = pp;
                break;
            }
        }

        // A request from a host who is not among the other room players is dropped without a
        // reply.
        if (hostPlayer == null)
        {
            return;
        }

        // Outside the matchmaking room the guest still answers, declining with no user data.
        if (matchmakingManager.state == MatchmakingState.InMatchmakingRoom)
        {
            matchmakingManager.PrepareToJoinMatch();
            var serializedUserDataToSend = matchmakingManager.GetUserDataArrayFromClient(masterDataArray);
            photonView.RPC("RespondJoinMatch", hostPlayer, PhotonNetwork.playerName, true, serializedUserDataToSend);
        }
        else
        {
            photonView.RPC("RespondJoinMatch", hostPlayer, PhotonNetwork.playerName, false, null);
        }
    }

    [RPC]
    private void RespondJoinMatch(string guestPlayerName, bool answer, string userData)
    {
        // Answers that arrive when this player has no active promotion are ignored.
        if (promotedGame == null)
        {
            return;
        }

        promotedGame.RespondJoinMatch(guestPlayerName, answer, userData);
    }

    [RPC]
    private void CancelMatch()
    {
        matchmakingManager.CancelJoinMatch();
    }

    [RPC]
    private void SetupMatch(double startTime, string roomName, string[] nameArray, int[] ratingArray, string[] userDataArray, string masterData)
    {
        matchmakingManager.GoToMatch(startTime, roomName, false, nameArray, ratingArray, userDataArray, masterData);
    }

    public void NotifyJoinGameRoomTimeout()
    {
        if (promotedGame != null)
        {
            // After Destroy, Unity's null check on promotedGame reports null, so Update may
            // promote again.
            Destroy(promotedGame.gameObject);
        }

        leaving = false;
    }

    public void Leave()
    {
        leaving = true;
    }
}
