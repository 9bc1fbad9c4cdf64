/// <summary>
/// Outward matchmaking status: disabled, working, in game, or no connection.
/// </summary>
public enum MatchmakingPublicState
{
	Disabled,
	Working,
	InGame,
	NoConnection
}
