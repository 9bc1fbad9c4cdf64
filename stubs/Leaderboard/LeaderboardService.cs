// Stand-in for the platform leaderboard service (a sign-in service): it is available, and signs the local player in,
// only with the account that the environment setting GAME_LEADERBOARD_ACCOUNT gives as "id;alias"; without one every
// request fails. It keeps the scores posted to it in memory, per board id and per player, and answers them ranked,
// best first: the lowest value (the game's boards hold race times), over all time or over the last 7 days of the
// wall clock (DateTime.UtcNow). Answers arrive on a later frame, as the native service's do; a shown board is logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class LeaderboardService
{
    // Stand-in only: the environment setting naming the account of the local player.
    public const string AccountSetting = "GAME_LEADERBOARD_ACCOUNT";

    private class PostedScore
    {
        public string playerId;
        public string alias;
        public long value;
        public string formattedValue;
        public DateTime date;
    }

    private static readonly Dictionary<string, List<PostedScore>> boards = new Dictionary<string, List<PostedScore>>();

    // The signed-in account's id and alias (null when signed out).
    private static string[] signedIn;

    public static bool IsAvailable()
    {
        return ParseAccount() != null;
    }

    public static bool IsSignedIn()
    {
        return signedIn != null;
    }

    // The signed-in player's alias, or "".
    public static string LocalPlayerAlias()
    {
        return signedIn == null ? string.Empty : signedIn[1];
    }

    // Answers null on success, or the error.
    public static void SignIn(Action<string> completion)
    {
        string[] account = ParseAccount();
        HostLoop.Later(delegate
        {
            Debug.Log("[Leaderboard] sign-in " + (account == null ? "refused" : "as " + account[1]));
            if (account == null)
            {
                signedIn = null;
                completion("Sign-in refused: no account is set up");
                return;
            }
            signedIn = account;
            completion(null);
        });
    }

    // Answers null on success, or the error.
    public static void SubmitScore(string boardId, long value, string formattedValue, Action<string> completion)
    {
        string[] player = signedIn;
        HostLoop.Later(delegate
        {
            if (player == null)
            {
                completion("Not signed in");
                return;
            }
            PostScore(boardId, player[0], player[1], value, formattedValue, DateTime.UtcNow);
            completion(null);
        });
    }

    // Answers the scores ranked from..from+count-1 (ranks from 1), each with the keys playerId, rank, alias, value,
    // isFriend, formattedValue and date (seconds since 1970, as text), and a null error; or null and the error.
    // friendsOnly: the player's friends and the player; the service knows no friends, so the player alone.
    public static void LoadScores(string boardId, bool friendsOnly, bool lastWeekOnly, int from, int count,
                                  Action<List<Dictionary<string, object>>, string> completion)
    {
        string[] player = signedIn;
        HostLoop.Later(delegate
        {
            if (player == null)
            {
                completion(null, "Not signed in");
                return;
            }
            List<PostedScore> ranked = Rank(boardId, lastWeekOnly);
            if (friendsOnly)
            {
                ranked = ranked.FindAll(delegate(PostedScore s) { return s.playerId == player[0]; });
            }
            List<Dictionary<string, object>> scores = new List<Dictionary<string, object>>();
            for (int rank = Math.Max(from, 1); rank < from + count && rank <= ranked.Count; rank++)
            {
                PostedScore s = ranked[rank - 1];
                Dictionary<string, object> score = new Dictionary<string, object>();
                score["playerId"] = s.playerId;
                score["rank"] = rank;
                score["alias"] = s.alias;
                score["value"] = s.value;
                score["isFriend"] = false;
                score["formattedValue"] = s.formattedValue;
                score["date"] = (s.date - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture);
                scores.Add(score);
            }
            completion(scores, null);
        });
    }

    public static void ShowLeaderboard(string boardId, bool lastWeekOnly)
    {
        if (signedIn == null)
        {
            Debug.Log("[Leaderboard] not signed in, board " + boardId + " not shown");
            return;
        }
        Debug.Log("[Leaderboard] board " + boardId + (lastWeekOnly ? " (this week)" : " (all time)") + " shown: "
                  + Rank(boardId, lastWeekOnly).Count + " players");
    }

    // Stand-in only: a score posted by any player (e.g. other players, or one posted days ago).
    public static void PostScore(string boardId, string playerId, string alias, long value, string formattedValue, DateTime date)
    {
        List<PostedScore> board;
        if (!boards.TryGetValue(boardId, out board))
        {
            board = new List<PostedScore>();
            boards[boardId] = board;
        }
        board.Add(new PostedScore { playerId = playerId, alias = alias, value = value, formattedValue = formattedValue, date = date });
    }

    // Stand-in only: signed out, no scores.
    public static void Reset()
    {
        signedIn = null;
        boards.Clear();
    }

    // Each player's best score on the board (over the last 7 days only, if asked), best first; ties: the earlier first.
    private static List<PostedScore> Rank(string boardId, bool lastWeekOnly)
    {
        Dictionary<string, PostedScore> best = new Dictionary<string, PostedScore>();
        List<PostedScore> board;
        if (boards.TryGetValue(boardId, out board))
        {
            DateTime weekStart = DateTime.UtcNow.AddDays(-7);
            foreach (PostedScore s in board)
            {
                if (lastWeekOnly && s.date < weekStart)
                {
                    continue;
                }
                PostedScore current;
                if (!best.TryGetValue(s.playerId, out current) || s.value < current.value)
                {
                    best[s.playerId] = s;
                }
            }
        }
        List<PostedScore> ranked = new List<PostedScore>(best.Values);
        ranked.Sort(delegate(PostedScore a, PostedScore b)
        {
            int order = a.value.CompareTo(b.value);
            return order != 0 ? order : a.date.CompareTo(b.date);
        });
        return ranked;
    }

    private static string[] ParseAccount()
    {
        string setting = Environment.GetEnvironmentVariable(AccountSetting);
        if (string.IsNullOrEmpty(setting))
        {
            return null;
        }
        string[] parts = setting.Split(';');
        if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
        {
            return null;
        }
        return parts;
    }
}
