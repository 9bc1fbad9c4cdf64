/// <summary>
/// Temporary bonuses, in percent, granted through notifications: inapp is added to the MP of a
/// bought pack (AddCoins.GrantItem) and totalTemporaryBonus to the cash of a race
/// (ResultScreen). Both are 0 while no bonus is running.
/// </summary>
public static class NotificationsHandler
{
	public static int inapp = 0;
	public static int totalTemporaryBonus = 0;
}
