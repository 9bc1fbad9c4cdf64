/// <summary>
/// The span of a leaderboard's scores: all of them, or those of the last week.
/// </summary>
public enum LeaderboardTimeScope
{
    AllTime,
    Week
}
