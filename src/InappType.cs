/// <summary>
/// In-app purchase kinds: MP, double cash and a premium pack.
/// </summary>
public enum InappType
{
	MP,
	DOUBLE_CASH,
	PREMIUM_PACK
}
