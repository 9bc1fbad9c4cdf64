/// <summary>
/// Four AI driving modes, ranging from AggressiveTail (0) to Flee (3).
/// </summary>
public enum AIState
{
	AggressiveTail,
	AggressiveDrive,
	FastDrive,
	Flee
}
