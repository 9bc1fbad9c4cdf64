/// <summary>
/// Two states: Hidden (0, the default) and Selling.
/// </summary>
public enum WomanState
{
	Hidden,
	Selling
}
