/*
 * The host side of forming a match, created by MatchmakingPlayer.PromoteGame. Promote prepares the
 * manager to create a game room, takes the guests nearest in rating from Policies.CreateGuestList
 * and invites them in up to INVITE_CYCLES rounds, each waiting SHORT_COMMUNICATION_TIMEOUT for the
 * answers that MatchmakingPlayer hands to RespondJoinMatch. When enough players confirmed, every
 * confirmed guest gets SetupMatch and the host goes to the match as the creator of the game room;
 * otherwise the confirmed guests get CancelMatch and the manager's preparing timeout ends the
 * promotion. The invitations travel through the host's own MatchmakingPlayer view, so the guests
 * answer to that same view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PromotedGame : MonoBehaviour
{
    public MatchmakingPlayer matchmakingPlayer;
    /// <summary>
    /// Set by the tester's "Start NOW" button: any guest list is accepted and the match starts
    /// with whoever confirmed.
    /// </summary>
    public bool debug;

    /// <summary>
    /// Guests invited in the current round who have not answered yet, by player name.
    /// </summary>
    private readonly Dictionary<string, MatchmakingPlayer> awaitingAnswer = new Dictionary<string, MatchmakingPlayer>();
    private readonly List<MatchmakingPlayer> confirmedGuests = new List<MatchmakingPlayer>();
    private readonly List<string> confirmedUserData = new List<string>();
    private int denials;

    /// <summary>
    /// Players in the match so far: the host and every guest who accepted.
    /// </summary>
    private int ConfirmedNumber
    {
        get { return confirmedGuests.Count + 1; }
    }

    public IEnumerator Promote()
    {
        var matchmakingManager = matchmakingPlayer.matchmakingManager;
        matchmakingManager.PrepareToCreateMatch();

        // Without a usable guest list the promotion stops here; the preparing timeout then sends
        // the host on to another matchmaking room.
        List<MatchmakingPlayer> guests;
        if (!Policies.CreateGuestList(matchmakingManager.GetMatchmakingPlayers(), out guests, debug))
        {
            yield break;
        }

        var roomName = RoomName.GenerateGame();
        var masterData = matchmakingManager.GetMasterDataArrayFromClient();

        // Each round invites the next guests in the list, as many as the match still lacks.
        // Guests who decline or do not answer in time count as denials, which lower the number
        // needed to start.
        var nextGuest = 0;
        for (var cycle = 0; cycle < Policies.INVITE_CYCLES && !Policies.IsNumberEnoughToStart(ConfirmedNumber, denials); cycle++)
        {
            var missing = Policies.PLAYERS_IN_MATCH - ConfirmedNumber;
            while (missing > 0 && nextGuest < guests.Count)
            {
                var guest = guests[nextGuest++];
                awaitingAnswer[guest.playerData.playerName] = guest;
                matchmakingPlayer.photonView.RPC(
                    "AskToJoinMatch", guest.photonView.owner, roomName, PhotonNetwork.playerName, masterData);
                missing--;
            }

            if (awaitingAnswer.Count == 0)
            {
                break;
            }

            var waited = 0f;
            while (awaitingAnswer.Count > 0 && waited < Policies.SHORT_COMMUNICATION_TIMEOUT)
            {
                waited += Time.deltaTime;
                yield return null;
            }

            denials += awaitingAnswer.Count;
            awaitingAnswer.Clear();
        }

        if (debug || Policies.IsNumberEnoughToStart(ConfirmedNumber, denials))
        {
            // The host comes first; its user data is built for this match's master data.
            var size = ConfirmedNumber;
            var nameArray = new string[size];
            var ratingArray = new int[size];
            var userDataArray = new string[size];
            nameArray[0] = matchmakingPlayer.playerData.playerName;
            ratingArray[0] = matchmakingPlayer.playerData.rating;
            userDataArray[0] = matchmakingManager.GetUserDataArrayFromClient(masterData);
            for (var i = 1; i < size; i++)
            {
                nameArray[i] = confirmedGuests[i - 1].playerData.playerName;
                ratingArray[i] = confirmedGuests[i - 1].playerData.rating;
                userDataArray[i] = confirmedUserData[i - 1];
            }

            // Everyone leaves the matchmaking room at the same Photon time.
            var startTime = PhotonNetwork.time + Policies.START_TIME_DELAY;
            foreach (var guest in confirmedGuests)
            {
                matchmakingPlayer.photonView.RPC(
                    "SetupMatch", guest.photonView.owner, startTime, roomName, nameArray, ratingArray, userDataArray, masterData);
            }

            matchmakingPlayer.Leave();
            matchmakingManager.GoToMatch(startTime, roomName, true, nameArray, ratingArray, userDataArray, masterData);
        }
        else
        {
            LogGUI.Log("Match cancelled: " + ConfirmedNumber + " confirmed, " + denials + " denials");
            foreach (var guest in confirmedGuests)
            {
                matchmakingPlayer.photonView.RPC("CancelMatch", guest.photonView.owner);
            }
        }
    }

    /// <summary>
    /// Answers from guests who were not asked in the current round are ignored; such a guest
    /// returns to the matchmaking room when its own preparing timeout expires.
    /// </summary>
    public void RespondJoinMatch(string guest, bool answer, string userData)
    {
        MatchmakingPlayer guestPlayer;
        if (!awaitingAnswer.TryGetValue(guest, out guestPlayer))
        {
            return;
        }

        awaitingAnswer.Remove(guest);
        if (answer)
        {
            confirmedGuests.Add(guestPlayer);
            confirmedUserData.Add(userData);
        }
        else
        {
            denials++;
        }
    }
}
