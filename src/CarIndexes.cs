/// <summary>
/// Sixteen cars indexed 0 to 15, with TheBlack3 first and ThunderGod last.
/// </summary>
public enum CarIndexes
{
	TheBlack3,
	Predator,
	Interceptor,
	Dreadnaught,
	DesertStorm,
	Eleanor,
	GraveDigger,
	Outlaw,
	Butcher,
	Wraith,
	Vindicator,
	Pillager,
	CarJacker,
	SandRat,
	Behemoth,
	ThunderGod
}
