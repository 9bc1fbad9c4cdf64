/*
 * The coin shop that Money opens over the garage. The shop has one panel per tab (free MP, buy
 * MP, MP to cash, more games), each holding its AddCoins items; StartUsingState brings in the
 * tab that the state names and dismisses the others.
 */
using UnityEngine;

public class CoinShopManager : MonoBehaviour
{
	// One panel per CoinShopState, from FreeMP to MoreGames in the enum's order.
	public UIPanel[] panels;

	public void StartUsingState(CoinShopState state)
	{
		for (int i = 0; i < panels.Length; i++)
		{
			if ((int)state == i + (int)CoinShopState.FreeMP)
				panels[i].StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			else
				panels[i].StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		}
	}
}
