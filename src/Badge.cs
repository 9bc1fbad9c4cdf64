/// <summary>
/// Badge kinds; None is -1, so Kills starts at 0 and Count equals 8.
/// </summary>
public enum Badge
{
	None = -1,
	Kills,
	LastSeason,
	Record,
	Top8P,
	Wins,
	WinStreak,
	League,
	Top20,
	Count
}
