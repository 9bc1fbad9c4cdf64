/// <summary>
/// Coin shop states with explicit values; None is 0, the default.
/// </summary>
public enum CoinShopState
{
	None = 0,
	FreeMP = 1,
	BuyMP = 2,
	MPtoCash = 3,
	MoreGames = 4,
}
