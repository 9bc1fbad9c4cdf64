/// <summary>
/// Ways of entering a game: create one, join one, or join a random one.
/// </summary>
public enum JoinType
{
	CreateGame,
	JoinGame,
	JoinRandomGame
}
