/*
 * Sells a one-time consumable for MP through a UI button. Awake loads the bought flag from stored
 * prefs, and OnMoneyChange sets the button's label, colour and click target from that flag and the
 * current balance. onClick opens the confirmation dialog, and OnConfirmation records the purchase
 * and deducts the cost.
 */
using UnityEngine;

public class Consumable : MonoBehaviour 
{
	public ConsumableType type;
	
	private UIButton button;
	public int consumableCost = 2000;
	private bool isPurchased;
	
	
	void Awake ()
	{
		button  = GetComponent<UIButton>();
		// Any nonzero value stored under "Consumable" plus the type name counts as bought.
		isPurchased = ValteRixPlayerPrefs.GetInt("Consumable" + type.ToString()) != 0;
	}
	
	void Start () { OnMoneyChange();}
	
	void onClick ()
	{
		if (type == ConsumableType.Boost) Woman.Instance.Show(gameObject, "N2O Tank "+ Localization.get(Messages.Consumable), consumableCost, true);
		else Woman.Instance.Show(gameObject, type.ToString()+" "+ Localization.get(Messages.Consumable), consumableCost, true);
		
		BossUIManager g = FindObjectOfType(typeof(BossUIManager)) as BossUIManager;
		if(g!=null)
			g.transform.parent.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}
	
	void OnConfirmation () 
	{
		var dic = new System.Collections.Generic.Dictionary<string, string>();
		dic["consumable"] = type.ToString();
		IntegrationFlurry.LogEventWithParameters("Consumable", dic, false);

        isPurchased = true;
        // The flag and the running total spent are stored before the money is deducted; a
        // GarageGUI must be present in the scene for the inventory save.
        ValteRixPlayerPrefs.SetInt("Consumable" + type.ToString(), 1);
        ValteRixPlayerPrefs.SetInt("MPSpentInConsumables", ValteRixPlayerPrefs.GetInt("MPSpentInConsumables") + consumableCost);
        GarageGUI g = FindObjectOfType(typeof(GarageGUI)) as GarageGUI;
        Inventory.GetInstance(g.carInstantiator).SaveUsedDataToValterixPlayerPrefs(false);
        Money.Instance.UpdateMPMoney(-consumableCost);
		
	}
	
	void OnRejection () {}
	
	public void OnMoneyChange()
	{
		if (isPurchased)
		{
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			button.Text = Localization.get(Messages.Equipped);
			button.spriteText.SetColor(GlobalVars.yellowColor);
		}
		else
		{
			button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			
			button.Text = Money.FormattedMPMoney(consumableCost);
			// Affordable buttons call onClick on this object; otherwise they route to BuyMP on
			// Money.Instance.
			if( (int)Money.Instance.currentMPMoney >= consumableCost )
			{			
				button.spriteText.SetColor(GlobalVars.blueColor);
                button.scriptWithMethodToInvoke = this;
                button.methodToInvoke = "onClick";
			}
			else
			{
				button.spriteText.SetColor(GlobalVars.redColor);
                button.scriptWithMethodToInvoke = Money.Instance;
                button.methodToInvoke = "BuyMP";
			}
		}	
	}

    public bool CanBeBoughtNow()
    {
        return (int)Money.Instance.currentMPMoney >= consumableCost;
    }

}
