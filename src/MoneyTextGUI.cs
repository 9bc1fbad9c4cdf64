/*
 * Shows the money earned on bonus tracks and destroys itself on any other track. The total and the
 * changed flag are static, so MoneyCarDestroyed works without an instance. Start resets both, and
 * LateUpdate redraws the text only after a change.
 */
using UnityEngine;

public class MoneyTextGUI : MonoBehaviour
{
	public enum MoneyCarType { Small=0, Medium=1, Big=2 }
	static bool changed;
	
	void Start()
	{
		GetComponent<SpriteText>().Text="$0";
		totalMoney=0;
		changed=false;
		if(RaceSettings.Instance.specialRule != SpecialRule.BonusTrack) {
			Destroy(gameObject);
		}
	}
	
	void LateUpdate()
	{
		if(changed)
		{
			changed=false;
			GetComponent<SpriteText>().Text = string.Format("${0}",totalMoney);
		}
	}
	
	static int totalMoney=0;
	
	public static void MoneyCarDestroyed(MoneyCarType cartype)
	{
		changed=true;
		switch(cartype)
		{
			case MoneyCarType.Big: totalMoney+=GlobalVars.MoneyCarBigMultiplyFactor; break;
			case MoneyCarType.Medium: totalMoney+=GlobalVars.MoneyCarMediumMultiplyFactor; break;
			case MoneyCarType.Small: totalMoney+=GlobalVars.MoneyCarSmallMultiplyFactor; break;
		}
	}
}
