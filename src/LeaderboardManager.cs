/*
 * The game's front for the platform leaderboard service: signs the player in, posts race times,
 * reads the ranked scores and shows a board. A request returns at once and is answered on a later
 * frame. Callers keep their requests one at a time with the busy lock: WaitToBeIdle waits until no
 * request is in flight and then holds the service, ExitBusy lets it go, and a request holds the
 * service until it is answered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class LeaderboardManager
{
    private static bool held = false;
    private static int requestsInFlight = 0;

    public static IEnumerator WaitToBeIdle()
    {
        while (held || requestsInFlight > 0)
        {
            yield return null;
        }
        held = true;
    }

    public static void ExitBusy()
    {
        held = false;
    }

    public static void Init()
    {
        AskPlayerLogin();
    }

    public static bool IsLeaderboardAvailable()
    {
        return LeaderboardService.IsAvailable();
    }

    public static bool IsPlayerLoggedIn()
    {
        return LeaderboardService.IsSignedIn();
    }

    public static string GetLocalPlayerName()
    {
        return LeaderboardService.LocalPlayerAlias();
    }

    public static bool AreAliasesEqual(string alias1, string alias2)
    {
        if (string.IsNullOrEmpty(alias1) || string.IsNullOrEmpty(alias2))
        {
            return false;
        }
        return string.Equals(alias1.Trim(), alias2.Trim(), System.StringComparison.OrdinalIgnoreCase);
    }

    public static LeaderboardRequestAction AskPlayerLogin()
    {
        LeaderboardRequestAction request = new LeaderboardRequestAction();
        requestsInFlight++;
        LeaderboardService.SignIn(delegate(string error)
        {
            requestsInFlight--;
            if (error != null)
            {
                Debug.Log("[LEADERBOARD] Login failed: " + error);
                request.Fail(error);
            }
            else
            {
                Debug.Log("[LEADERBOARD] Player logged in as " + GetLocalPlayerName());
                request.Succeed();
            }
        });
        return request;
    }

    /// <summary>
    /// Posts the local player's score to the board id; the result is the board id.
    /// </summary>
    public static LeaderboardRequestResult<string> PostScore(int score, string formatted, string id)
    {
        LeaderboardRequestResult<string> request = new LeaderboardRequestResult<string>();
        requestsInFlight++;
        LeaderboardService.SubmitScore(id, score, formatted, delegate(string error)
        {
            requestsInFlight--;
            if (error != null)
            {
                request.Fail(error);
            }
            else
            {
                Debug.Log("[LEADERBOARD] Posted " + formatted + " to " + id);
                request.Succeed(id);
            }
        });
        return request;
    }

    /// <summary>
    /// Reads count scores of the board id from rank from (ranks start at 1), best first: the
    /// player's friends' or everyone's, over all time or the last week.
    /// </summary>
    public static LeaderboardRequestResult<List<LeaderboardScore>> RetrieveScores(bool friends, string id, LeaderboardTimeScope timeScope, int from, int count)
    {
        LeaderboardRequestResult<List<LeaderboardScore>> request = new LeaderboardRequestResult<List<LeaderboardScore>>();
        requestsInFlight++;
        LeaderboardService.LoadScores(id, friends, timeScope == LeaderboardTimeScope.Week, from, count,
            delegate(List<Dictionary<string, object>> scores, string error)
            {
                requestsInFlight--;
                if (error != null)
                {
                    request.Fail(error);
                }
                else
                {
                    request.Succeed(scores.ConvertAll(delegate(Dictionary<string, object> score) { return new LeaderboardScore(score); }));
                }
            });
        return request;
    }

    /// <summary>
    /// Shows the service's own screen for the board, signing the player in first if needed.
    /// </summary>
    public static void ShowLeaderboard(string id, LeaderboardTimeScope timeScope)
    {
        bool lastWeekOnly = timeScope == LeaderboardTimeScope.Week;
        if (IsPlayerLoggedIn())
        {
            LeaderboardService.ShowLeaderboard(id, lastWeekOnly);
        }
        else if (IsLeaderboardAvailable())
        {
            LeaderboardService.SignIn(delegate(string error)
            {
                if (error != null)
                {
                    Debug.Log("[LEADERBOARD] Login failed: " + error);
                }
                else
                {
                    LeaderboardService.ShowLeaderboard(id, lastWeekOnly);
                }
            });
        }
        else
        {
            Debug.Log("[LEADERBOARD] Leaderboards not available, " + id + " not shown");
        }
    }
}
