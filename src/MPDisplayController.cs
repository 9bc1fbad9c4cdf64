/*
 * The price on the garage's buy-car button. controltext is the button's own text: it holds the
 * cash price, or the MP price when the car costs no cash; mp and plus add "+ MP price" when a car
 * costs both. Like cars show the Facebook like request (or that the like is being checked) and
 * boss cars keep the button's "not for sale" text. Each price is coloured by whether the player
 * can afford it: green for cash, blue for MP, red when short.
 */
using UnityEngine;

public class MPDisplayController : MonoBehaviour
{
	public SpriteText controltext;
	public SpriteText mp;
	public SpriteText plus;

	private CarType carType;
	private int mpPrice;
	private int cashPrice;

	public void HideMP()
	{
		mp.Text = string.Empty;
		plus.Text = string.Empty;
	}

	public void RegularCarType(int mpCost, int cashCost)
	{
		carType = CarType.REGULAR;
		mpPrice = mpCost;
		cashPrice = cashCost;

		HideMP();
		if (cashPrice > 0)
		{
			controltext.Text = Money.FormattedMoney(cashPrice);
			if (mpPrice > 0)
			{
				plus.Text = "+";
				mp.Text = Money.FormattedMPMoney(mpPrice);
			}
		}
		else
		{
			controltext.Text = Money.FormattedMPMoney(mpPrice);
		}
	}

	public void LikeCarType(bool checking)
	{
		carType = CarType.LIKE;
		HideMP();
		controltext.Text = Localization.get(checking ? Messages.Checking : Messages.LikeUsOnFacebook);
		controltext.SetColor(GlobalVars.blueColor);
	}

	// Sent by GarageGUI when a boss car is shown; the button's text already says it is not for sale.
	void BossCarType()
	{
		carType = CarType.BOSS;
		HideMP();
	}

	public void EnableMPInterface(bool canMP, bool canCash)
	{
		if (carType != CarType.REGULAR)
			return;

		SetColors(canMP, canCash);
	}

	public void UnableMPInterface(bool cashFree)
	{
		if (carType != CarType.REGULAR)
			return;

		bool canMP = Money.Instance.currentMPMoney >= mpPrice;
		bool canCash = cashFree || Money.Instance.currentMoney >= cashPrice;
		SetColors(canMP, canCash);
	}

	private void SetColors(bool canMP, bool canCash)
	{
		if (cashPrice > 0)
			controltext.SetColor(canCash ? GlobalVars.greenColor : GlobalVars.redColor);
		else
			controltext.SetColor(canMP ? GlobalVars.blueColor : GlobalVars.redColor);
		mp.SetColor(canMP ? GlobalVars.blueColor : GlobalVars.redColor);
		plus.SetColor(GlobalVars.yellowColor);
	}
}
