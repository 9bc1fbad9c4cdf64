/// <summary>
/// Garage screens for car, stage or tournament selection; CarSelection is 0.
/// </summary>
public enum GarageState
{
	CarSelection,
	StageSelection,
	TournamentSelection
}
