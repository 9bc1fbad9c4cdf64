/// <summary>
/// Actions a path point can trigger: air boost, boost, brake or shoot.
/// </summary>
public enum PathPointAction
{
	AirBoost,
	Boost,
	Brake,
	Shoot
}
