/// <summary>
/// Where a leaderboard request stands: waiting for the service's answer, or done with its outcome.
/// </summary>
public enum LeaderboardRequestState
{
    Pending,
    Success,
    Fail
}
