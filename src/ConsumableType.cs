/// <summary>
/// Three consumables: Shield (0), Missiles (1) and Boost (2).
/// </summary>
public enum ConsumableType
{
	Shield,
	Missiles,
	Boost
}
