/// <summary>
/// Destructible kinds: Normal, or one of three money car sizes.
/// </summary>
public enum DestructibleType
{
	Normal,
	MoneyCarSmall,
	MoneyCarAverage,
	MoneyCarBig
}
