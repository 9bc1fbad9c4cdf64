/// <summary>
/// Thirteen tracks numbered 0 to 12; Number equals 13, the track count.
/// </summary>
public enum Track
{
	Quicksand,
	DryBoneyard,
	WastelandTrail,
	DeathPass,
	PitfallSnare,
	HighChasm,
	Route666,
	ForsakenCity,
	DoomedDistrict,
	AvalancheFall,
	MountainSlope,
	WinterHazard,
	IcicleInsanity,
	Number
}
