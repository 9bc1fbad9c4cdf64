/// <summary>
/// Starts and stops matchmaking for a client, and reports the public state and random pals.
/// </summary>
public interface IMatchmakingManager
{
	void StartMatchmaking(IMatchmakingClient client, int rating, string playerName, string userData);
	
	void StopMatchmaking();
	
	MatchmakingPublicState GetPublicState();
	
	MatchmakingPlayerData[] GetRandomPals();
}
