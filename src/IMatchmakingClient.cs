/// <summary>
/// Client side of matchmaking: receives match data and supplies master and user data.
/// </summary>
public interface IMatchmakingClient
{
	void OnReceivedMatchData(MatchmakingPlayerData[] players, string masterData);
	
	string GetMasterData();
	
	string GetUserData(string masterData);
	
	bool IsPaid();
}
