/*
 * The garage saleswoman who asks the player to confirm a purchase. Show opens her offer for a
 * caller (a part, an upgrade or a consumable) with its text and price, in cash or in MP; Yes sends
 * "OnConfirmation" to the caller and No sends "OnRejection", both closing the offer. The caller
 * stays readable afterwards, and callers take the money themselves. When the player cannot pay,
 * Yes opens the coin shop instead and the offer stays open. Hide closes her without an answer.
 */
using UnityEngine;

public class Woman : MonoBehaviour
{
	public static Woman Instance;

	public GameObject caller;
	public UIPanel panel;
	public SpriteText offerText;
	public SpriteText costText;

	private WomanState state = WomanState.Hidden;
	private int cost;
	private bool isMP;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void Show(GameObject caller, string text, int cost)
	{
		Show(caller, text, cost, false);
	}

	public void Show(GameObject caller, string text, int cost, bool isMP)
	{
		this.caller = caller;
		this.cost = cost;
		this.isMP = isMP;

		offerText.Text = text;
		if (isMP)
		{
			costText.Text = Money.FormattedMPMoney(cost);
			costText.SetColor(CanPay() ? GlobalVars.blueColor : GlobalVars.redColor);
		}
		else
		{
			costText.Text = Money.FormattedMoney(cost);
			costText.SetColor(CanPay() ? GlobalVars.greenColor : GlobalVars.redColor);
		}

		state = WomanState.Selling;
		panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void Hide()
	{
		state = WomanState.Hidden;
		panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	// Yes button.
	void Yes()
	{
		if (state != WomanState.Selling)
			return;

		if (!CanPay())
		{
			if (isMP)
				Money.Instance.BuyMP();
			else
				Money.Instance.BuyCoins();
			return;
		}

		Hide();
		caller.SendMessage("OnConfirmation");
	}

	// No button; also sent by a part before it opens a new offer, to undo the pending one.
	public void No()
	{
		if (state != WomanState.Selling)
			return;

		Hide();
		caller.SendMessage("OnRejection");
	}

	private bool CanPay()
	{
		return isMP ? Money.Instance.currentMPMoney >= cost : Money.Instance.currentMoney >= cost;
	}
}
