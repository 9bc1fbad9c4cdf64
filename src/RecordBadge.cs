/// <summary>
/// Record badge outcomes, weekly or all-time and old or current; None is 0.
/// </summary>
public enum RecordBadge
{
	None,
	OldWeeklyRecord,
	OldAllTimeRecord,
	CurrentWeeklyRecord,
	CurrentAllTimeRecord
}
