/// <summary>
/// Who controls a car: the local player, a remote player, or one of two AI kinds.
/// </summary>
public enum ControllerType
{
	LocalPlayer,
	RemotePlayer,
	AINormal,
	AIBoss
}
