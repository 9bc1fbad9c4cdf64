/// <summary>
/// Sync modes for a networked view; Off is 0, the default.
/// </summary>
public enum ViewSynchronization
{
	Off,
	ReliableDeltaCompressed,
	Unreliable
}
