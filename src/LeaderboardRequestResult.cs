/// <summary>
/// A leaderboard request that answers a value: result is set when it succeeds (default otherwise).
/// </summary>
public class LeaderboardRequestResult<T> : LeaderboardRequestAction
{
    public T result { get; private set; }

    internal void Succeed(T result)
    {
        this.result = result;
        Succeed();
    }
}
