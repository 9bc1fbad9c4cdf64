/*
 * Offline stand-in for MatchmakingManager, used by MatchmakingSceneManager when useDummy is set.
 * StartMatchmaking makes up a room of peers from the player's own data (the player first, then
 * copies under other names with ratings near the player's), reports Working while they show as
 * random pals, and after secondsToMatch hands them to the client as a match, with user data built
 * for the client's master data. StopMatchmaking drops the search and reports Disabled again.
 */
using System.Collections;
using UnityEngine;

public class DummyMatchmakingManager : MonoBehaviour, IMatchmakingManager
{
    public float secondsToMatch = 10f;
    /// <summary>
    /// Made-up ratings lie within this distance of the player's own rating.
    /// </summary>
    public int ratingSpread = 200;

    private IMatchmakingClient client;
    private MatchmakingPublicState state = MatchmakingPublicState.Disabled;
    private MatchmakingPlayerData[] peers;

    public void StartMatchmaking(IMatchmakingClient client, int rating, string playerName, string userData)
    {
        this.client = client;
        StopAllCoroutines();

        peers = new MatchmakingPlayerData[Policies.PLAYERS_IN_MATCH];
        peers[0] = new MatchmakingPlayerData(playerName, rating, userData);
        for (var i = 1; i < peers.Length; i++)
        {
            peers[i] = new MatchmakingPlayerData(
                "Player" + Random.Range(100000, 1000000),
                Mathf.Max(0, rating + Random.Range(-ratingSpread, ratingSpread + 1)),
                userData);
        }

        state = MatchmakingPublicState.Working;
        StartCoroutine(MakeMatch());
    }

    /// <summary>
    /// Like a real match, every peer's user data is built for the master data, so in the random
    /// league each peer gets the match car with its own colour and accessories.
    /// </summary>
    private IEnumerator MakeMatch()
    {
        yield return new WaitForSeconds(secondsToMatch);

        var masterData = client.GetMasterData();
        for (var i = 0; i < peers.Length; i++)
        {
            peers[i] = new MatchmakingPlayerData(peers[i].playerName, peers[i].rating, client.GetUserData(masterData));
        }

        state = MatchmakingPublicState.InGame;
        client.OnReceivedMatchData(peers, masterData);
    }

    public void StopMatchmaking()
    {
        StopAllCoroutines();
        state = MatchmakingPublicState.Disabled;
    }

    public MatchmakingPublicState GetPublicState()
    {
        return state;
    }

    public MatchmakingPlayerData[] GetRandomPals()
    {
        return peers;
    }
}
