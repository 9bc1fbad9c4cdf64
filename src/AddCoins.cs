/*
 * Runs one in-app purchase button in a shop and applies what a purchase grants. Start works out
 * the product identifier and price, fills in the labels and sets the ready flag. BuyInapp checks
 * the game state and then hands the purchase to either the Amazon coroutine or Google Play through
 * AndroidStartActualTransaction. The popup, ongoingTransaction and isClosing are static, so every
 * button shares one popup and one busy flag. The static GrantItem overloads turn a product into MP
 * currency, a stored double-cash flag or a premium-pack unlock.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class AddCoins : MonoBehaviour {
	int costInCents = 99;
	int coinsInPackage = 100;
	public Popup popupPrefab;
	/// <summary>
	/// StartedTransaction and StartedRestoreTransaction create this shared popup only when none
	/// exists, and the wait or end coroutines destroy it.
	/// </summary>
	static Popup popup;
	/// <summary>
	/// Close sets this, and Start resets it for MP and premium buttons; while it is true,
	/// BuyInappIfSynced refuses to start a purchase.
	/// </summary>
	static bool isClosing = false;
	string productIdentifier;
	public InappType inappType;
	public CoinShopManager coinShopManager;
	public int index;
	
	// IAP-related details for the product
	private bool ready;		// is this logic ready to be used
	/// <summary>
	/// Update counts this down once per frame; AmazonBuy sets it, and reaching zero ends the
	/// transaction as cancelled.
	/// </summary>
	public int timeout;
	
	void Awake()
	{
		ready = false;
	}
	
	// below has stuff that needs to be done before the updates start
	IEnumerator Start () {
		// For MP the store suffix is index + 1, so index 2 gives an identifier ending in "mp3".
		productIdentifier = GetProductIdentifier(inappType,index);
		SpriteText bonus = transform.FindChild("bonus").GetComponent<SpriteText>();
		SpriteText cost = transform.FindChild("cost").GetComponent<SpriteText>();
		GameObject loadingCost = transform.FindChild("loadingcost").gameObject;
		
		// A double-cash button keeps its bonus label and does not reset isClosing. An unknown type
		// exits before ready is set, so that button can never buy.
		switch(inappType)
		{
			case InappType.DOUBLE_CASH:
				break;
			case InappType.MP:
				coinsInPackage = Money.inappMpPackage[index];
				bonus.Text = Money.FormattedMPMoney(coinsInPackage);
				bonus.SetColor(GlobalVars.blueColor);
				isClosing = false;
				break;
			case InappType.PREMIUM_PACK:
				coinsInPackage = Money.premiumPackMP;
				bonus.Text = Money.FormattedMPMoney(coinsInPackage);
				bonus.SetColor(GlobalVars.blueColor);
				isClosing = false;
				break;
			default:
				Debug.LogError("Invalid InappType: " + inappType);
				yield break;
		}
		
		switch(inappType)
		{
			case InappType.DOUBLE_CASH:
				costInCents = Money.doubleCashCost;
				break;
			case InappType.MP:
				costInCents = Money.inappCost[index];
				break;
			case InappType.PREMIUM_PACK:
				costInCents = Money.premiumPackCost;
				break;
		}
		
		// The real price replaces the loading placeholder only after the price is known.
		cost.Text = Money.FormattedCents(costInCents);
		loadingCost.active = false;
		cost.SetColor(GlobalVars.yellowColor);
		
		// BuyInappIfSynced rejects purchases until this point is reached.
		ready = true;
		
		yield return null;
	}
	
	public void StartedTransaction()
	{
		if(ongoingTransaction)
		{
			print("Error: some transaction is already being processed");
		}
		// The flag is set even when a transaction is already running; the clash is only logged.
		ongoingTransaction = true;
		if(!popup)
		{
			popup = (Popup)Instantiate(popupPrefab);
		}
		// This cancel path differs from the restore path only in which popup display method it
		// waits on; either way, pressing OK clears the busy flag and destroys the popup.
		StartCoroutine(WaitForCancel());
	}
	
	public void StartedRestoreTransaction()
	{
		if(ongoingTransaction)
		{
			print("Error: some transaction is already being processed");
		}
		ongoingTransaction = true;
		if(!popup)
		{
			popup = (Popup)Instantiate(popupPrefab);
		}
		StartCoroutine(Wait());
	}
	
	private IEnumerator WaitForCancel()
	{
		yield return StartCoroutine(popup.DisplayAndWaitForCancel(Localization.get(Messages.Checking)));
		if(popup.okPressed)
		{
			ongoingTransaction = false;
			Destroy(popup.gameObject);
		}
		yield return null;
	}
	
	private IEnumerator Wait()
	{
		yield return StartCoroutine(popup.DisplayAndWait(Localization.get(Messages.Checking)));
		if(popup.okPressed)
		{
			ongoingTransaction = false;
			Destroy(popup.gameObject);
		}
		yield return null;
	}
	
	public void Close()
	{
		if(!ongoingTransaction)
		{
			IntegrationFlurry.LogEvent("ShopClosed", false);
			Destroy(transform.parent.transform.parent.gameObject);
			isClosing = true;
		}
	}
	
	public void ContinueTransaction(string  message)
	{
		// The cast to Object uses Unity's overloaded null test, so a destroyed popup also counts
		// as absent.
		if((Object)popup != null)
		{
			popup.Display(message);
		}
	}
	
	public void EndedTransaction(string message)
	{
		StartCoroutine(EndedTransactionCoroutine(message));
	}
	
	public void EndedRestoreTransaction(string message)
	{
		StartCoroutine(EndedTransactionCoroutine(message));
	}
	
	/// <summary>
	/// The busy flag is cleared after the popup is dismissed with OK, or at once when no popup
	/// exists.
	/// </summary>
	public IEnumerator EndedTransactionCoroutine(string message)
	{
		if((Object)popup != null)
		{
			yield return StartCoroutine(popup.DisplayAndWaitForOK(message));
			Destroy(popup.gameObject);
			Debug.Log("BELSALIX Popup destroyed");
		}
		else
		{
			Debug.Log("BELSALIX Popup null");
		}
		
		ongoingTransaction = false;
	}
	
	public void BuyInapp()
	{
		StartCoroutine(BuyInappIfSynced());
	}
	
	private IEnumerator BuyInappIfSynced()
	{
		// MP purchases wait for data synchronisation before any other check.
		if(inappType == InappType.MP)
		{
			yield return StartCoroutine(DataManager.Instance.SynchronizeDataAndWait());
		}
		
		// don't allow any transaction if the game is currently changing state
		if(GameManager.Instance.ChangeState)
		{
			yield break;
		}
		
		// if running on unity editor, don't use the store API since it's not available
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			GrantItem(inappType,index);
			yield break;
		}
		
		print("[IAB] BuyInapp for product identifier:"+productIdentifier);
		// Log event to flurry
		IntegrationFlurry.LogEvent("TryingToBuy_"+productIdentifier, false);
		
		// The gate rejects a purchase when one is already running, the shop is closing, or Start
		// has not finished.
		if(ongoingTransaction || isClosing || !this.ready) 
		{
			print("[IAB] Transaction already active. We won't start a new one");
			print("[IAB] ongoingTransaction:"+ongoingTransaction+". isClosing:"+isClosing+". ready:"+ready);
			yield break;
		}
		GameManager.Instance.SetPauseReason(GameManager.PauseReason.InApp);
		AndroidStartActualTransaction();
		yield break;
	}
	
	IEnumerator AmazonBuy()
	{
		// That is 20 * 60 * 2 = 2400 Update calls before the purchase times out.
		timeout = 20*60*2;
		
		yield return AmazonIntegration.Instance.WaitForAvailableItems();
		
		// For these two products, an existing history receipt with the same sku means the item is
		// granted again and no new purchase is made.
		if (productIdentifier.EndsWith("doublecash") || productIdentifier.EndsWith("premiumpack"))
		{
			if (AmazonIntegration.Instance.historyReceipts.FirstOrDefault(s => s.sku == productIdentifier) != null)
			{
				print("already bought " + productIdentifier.Substring(14));
				GrantItem(productIdentifier);
				EndedTransaction(Localization.get(Messages.PurchaseComplete));
				yield break;
			}
		}
		
		AmazonIntegration.Instance.Purchase(productIdentifier);
		ContinueTransaction(Localization.get(Messages.PurchaseRequesting));
		
		yield return AmazonIntegration.Instance.WaitForReceipt();
		
		// A short pause comes before the receipt field is read.
		yield return new WaitForSeconds(.1f);
		
		if (AmazonIntegration.Instance.receipt != null)
		{
			print("receipt received");
			EndedTransaction(Localization.get(Messages.PurchaseComplete));
		}
		else
		{
			print("receipt null");
			EndedTransaction(Localization.get(Messages.Cancelled));
		}
	}
	
	//Redirects the purchase code to the correct API
	private void AndroidStartActualTransaction()
	{
		print("[IAB] AndroidStartActualTransaction");
		// A vendor other than Amazon or Google Play does nothing, and no transaction flag is set.
		if(ValterixSettings.marketVendor == ValterixSettings.MarketVendor.Amazon)
		{
			print("[IAB] Going to start purchase transaction with Amazon");
			StartedTransaction();
			StartCoroutine(AmazonBuy());
		}
		else if(ValterixSettings.marketVendor == ValterixSettings.MarketVendor.GooglePlay)
		{
			// let's try Android!
			if(IntegrationGoogleIAB.CanPerformPurchases) 
			{
				print("[IAB] going to start Google Play purchase transaction");
				StartedTransaction();
				IntegrationGoogleIAB.PurchaseProduct(productIdentifier);
			}
			else if(!IntegrationGoogleIAB.BillingSupported) 
			{
				print("[IAB] Billing is not supported");
				AlertDialog.OpenAlert1("Billing not supported","Please update your Android Market/Google Play App","Ok",string.Empty);
			}
			else 
			{
				print("[IAB] Can't perform purchases yet");
				AlertDialog.OpenAlert1("Just a second","Billing system initializing","Ok",string.Empty);
			}
		}
	}
	
	/// <summary>
	/// This flag is shared by all buttons; FinishTransaction lets outside code clear it.
	/// </summary>
	public static bool ongoingTransaction = false;
	public static void FinishTransaction()
	{
		ongoingTransaction = false;
	}
	
	void Update()
	{
		// The countdown fires once, on the frame it reaches zero; a value of zero or less stays
		// idle.
		if(timeout>0)
		{
			timeout--;
			if(timeout <=0)
			{
				EndedTransaction(Localization.get(Messages.Cancelled));
			}
		}
	}
	
	/// <summary>
	/// An unknown type logs an error and returns null.
	/// </summary>
	public static string GetProductIdentifier(InappType inappType, int index = 0)
	{
		switch(inappType)
		{
			case InappType.DOUBLE_CASH:
				return "com.valterix.roadwarrior.doublecash";
			case InappType.MP:
				return "com.valterix.roadwarrior.mp" + (index+1);
			case InappType.PREMIUM_PACK:
				return "com.valterix.roadwarrior.premiumpack";
		}
		Debug.LogError("Invalid InappType: " + inappType);
		return null;
	}
	
	/// <summary>
	/// This reverses GetProductIdentifier, so a suffix "mp3" gives index 2. A non-numeric suffix
	/// makes int.Parse throw.
	/// </summary>
	public static void GrantItem(string productIdentifier)
	{
		InappType inappType;
		int index = 0;
		if (productIdentifier == "com.valterix.roadwarrior.doublecash")
		{
			inappType = InappType.DOUBLE_CASH;
		}
		else if (productIdentifier == "com.valterix.roadwarrior.premiumpack")
		{
			inappType = InappType.PREMIUM_PACK;
		} 
		else if (productIdentifier.StartsWith("com.valterix.roadwarrior.mp"))
		{
			inappType = InappType.MP;
			index = int.Parse(productIdentifier.Remove(0, "com.valterix.roadwarrior.mp".Length)) - 1;
		} 
		else
		{
			Debug.LogError("Invalid productIdentifier: " + productIdentifier);
			return;
		}
		GrantItem(inappType, index);
	}
	
	//Update the MP and granting extra MP if there is any extra MP bonus enabled in case of IAP
	public static void GrantItem(InappType inappType, int index)
	{
		// The package size is looked up for every type, but it only changes the amount for MP; for
		// other types it appears only in the log line.
		int mp = Money.inappMpPackage[index];
		string productIdentifier = GetProductIdentifier(inappType,index);
		if(inappType == InappType.MP)
		{
			IntegrationFlurry.LogEvent("Bought_" + productIdentifier + mp, false);
		}
		else
		{
			IntegrationFlurry.LogEvent("Bought_" + productIdentifier, false);
		}
		print("[ADDCOINS] Granting item:"+productIdentifier);
		if(inappType == InappType.MP)
		{
			Money.AddToTotalMoneySpentInCents(Money.inappCost[index]);
			int inappBonus = NotificationsHandler.inapp;
			if(inappBonus > 0)
			{
				// The bonus is a percentage and is truncated: 100 MP with a bonus of 25 grants
				// 125, and 30 MP with a bonus of 15 gives 4.5, which becomes 4, for 34 in total.
				int incremento = (int)(mp * inappBonus / 100f);
				Money.Instance.UpdateMPMoney((mp + incremento));
				AlertDialog.OpenAlert1(Localization.get(Messages.BonusDialogTitle), 
					Localization.get(Messages.BonusDialogContent).Replace("[inappModifier]",inappBonus.ToString()).Replace("[increment]",incremento.ToString()), 
					Localization.get(Messages.OK), string.Empty);
			}
			else 
			{
				Money.Instance.UpdateMPMoney(mp);
			} 
		}
		else if(inappType == InappType.DOUBLE_CASH)
		{
			Money.AddToTotalMoneySpentInCents(Money.doubleCashCost);
			// ResultScreen reads this flag and doubles the race cash while it is 1.
			ValteRixPlayerPrefs.SetInt("CounterfeitMachine",1);
			ValteRixPlayerPrefs.Save(true);
		}
		else if(inappType == InappType.PREMIUM_PACK)
		{
			GrantPremiumPack();
			Money.AddToTotalMoneySpentInCents(Money.premiumPackCost);
		}
		else
		{
			Debug.LogError("Invalid InappType: " + inappType);
		}
	}
	
	public static void GrantPremiumPack()
	{
		// PremiumPackNotSet is raised only on the first grant; later grants skip this block.
		if(ValteRixPlayerPrefs.GetInt("PremiumPack",0) == 0)
		{
			ValteRixPlayerPrefs.SetInt("PremiumPackNotSet",1);
			ValteRixPlayerPrefs.SetInt("PremiumPack",1);
		}
		
		// The unlock applies only when an inventory instance already exists; the stored flag
		// covers the rest.
		Inventory inventory = Inventory.GetInstanceNullable();
		if(inventory != null)
		{
			inventory.UnlockEverything();
		}

		ValteRixPlayerPrefs.Save(true);
	}
}
