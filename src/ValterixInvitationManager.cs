/// <summary>
/// The cash that an invitation or a redeemed code gives to each of the two players.
/// </summary>
public static class ValterixInvitationManager
{
	public static int moneyForInviteOrRedemption = GlobalVars.COINS_PER_FRIEND;
}
