/// <summary>
/// Car categories; REGULAR is 0, so it is the default value.
/// </summary>
public enum CarType
{
	REGULAR,
	BOSS,
	LIKE,
	MINIBOSS
}
