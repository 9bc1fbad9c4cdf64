/// <summary>
/// Progress bar states; Invisible is 0, so it is the default.
/// </summary>
public enum ProgressBarStates
{
	Invisible,
	Inactive,
	Active
}
