/*
 * Colours a SpriteText on this object and keeps its text in step with one of two Money balances,
 * chosen by isMp, by polling once per frame from a coroutine Start.
 */
using UnityEngine;

public class MoneyLabel : MonoBehaviour
{
	public bool isMp = false;
	SpriteText text;
	/// <summary>
	/// Last value written to the label, so the text is reformatted only when the watched balance
	/// differs.
	/// </summary>
	HideInteger currentShownValue;


	// Use this for initialization
	System.Collections.IEnumerator Start ()
	{	
		text = GetComponent <SpriteText>();

		if(isMp)
		{
			text.SetColor(GlobalVars.blueColor);
			text.Text = Money.Instance.FormattedMPMoney();
		}
		else
		{
			text.SetColor(GlobalVars.greenColor);
			text.Text = Money.Instance.FormattedMoney();
		}
		
		if(isMp)
			currentShownValue = Money.Instance.currentMPMoney;
		else
			currentShownValue = Money.Instance.currentMoney;
	
		while(true)
		{
			if(isMp)
			{
				if(currentShownValue != Money.Instance.currentShownMPMoney)
				{
					currentShownValue = Money.Instance.currentShownMPMoney;
					text.Text = Money.FormattedMPMoney(currentShownValue);
				}
			}
			else
			{
				if(currentShownValue != Money.Instance.currentShownMoney)
				{
					currentShownValue = Money.Instance.currentShownMoney;
					text.Text = Money.FormattedMoney(currentShownValue);
				}
			}
			
			// Resumes next frame, so the check never exits and runs once per frame.
			yield return null;
		}
	}
}
