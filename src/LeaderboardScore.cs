using System;
using System.Collections.Generic;

/// <summary>
/// One row of a leaderboard: the player's alias, rank (from 1), score and the score as shown.
/// </summary>
public class LeaderboardScore
{
    public string alias;
    public int rank;
    public string formattedValue;
    public int scoreValue;

    /// <summary>
    /// From the service's answer, a dictionary with the keys playerId, rank, alias, value, isFriend,
    /// formattedValue and date; the game shows alias, rank and the values.
    /// </summary>
    public LeaderboardScore(Dictionary<string, object> score)
    {
        alias = score["alias"] as string;
        rank = Convert.ToInt32(score["rank"]);
        formattedValue = score["formattedValue"] as string;
        scoreValue = Convert.ToInt32(score["value"]);
    }
}
