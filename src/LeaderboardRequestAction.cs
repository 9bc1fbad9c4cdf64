using System.Collections;

/// <summary>
/// A request to the leaderboard service. It is answered on a later frame: a coroutine waits for it
/// with WaitForCompletion, then reads requestState, and errorMessage when it failed.
/// </summary>
public class LeaderboardRequestAction
{
    public LeaderboardRequestState requestState { get; private set; }
    public string errorMessage { get; private set; }

    public LeaderboardRequestAction()
    {
        requestState = LeaderboardRequestState.Pending;
    }

    public IEnumerator WaitForCompletion()
    {
        while (requestState == LeaderboardRequestState.Pending)
        {
            yield return null;
        }
    }

    internal void Succeed()
    {
        requestState = LeaderboardRequestState.Success;
    }

    internal void Fail(string error)
    {
        errorMessage = error;
        requestState = LeaderboardRequestState.Fail;
    }
}
