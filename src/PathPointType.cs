/// <summary>
/// Path point kinds; ShootOnSight is 0, so it is the default.
/// </summary>
public enum PathPointType
{
	ShootOnSight,
	Shortcut,
	GoodDriving,
	Sabotage
}
