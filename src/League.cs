/// <summary>
/// Five leagues from Rookies (0) upward; Number is 5 and Invalid is 6.
/// </summary>
public enum League
{
	Rookies,
	Thugs,
	Mercenaries,
	Raiders,
	Warriors,
	Number,
	Invalid
}
