/*
 * Google Play in-app billing through the IABAndroid plugin. IABPreloaderCallbacks starts the
 * billing service in the preloader, after Init has registered this wrapper's callbacks, so the
 * preloader's billing check reaches it; this wrapper learns from the plugin whether billing works, starts
 * purchases, and ends AddCoins' transaction when the store answers: the item is granted on success,
 * and the shop's popup (if one is open) shows the outcome, as on the Amazon path.
 */
using UnityEngine;

public static class IntegrationGoogleIAB
{
    private static bool canPerformPurchases = false;
    // Supported until the store says otherwise: until its answer, billing is still initializing.
    private static bool billingSupported = true;

    public static bool CanPerformPurchases { get { return canPerformPurchases; } }
    public static bool BillingSupported { get { return billingSupported; } }

    public static void Init()
    {
        IABAndroidManager.billingSupportedEvent += BillingSupportedEvent;
        IABAndroidManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        IABAndroidManager.purchaseFailedEvent += PurchaseFailedEvent;
        IABAndroidManager.purchaseCancelledEvent += PurchaseCancelledEvent;
    }

    public static void PurchaseProduct(string sku)
    {
        Debug.Log("[IAB] Purchasing " + sku);
        IABAndroid.purchaseProduct(sku);
    }

    static void BillingSupportedEvent(bool supported)
    {
        Debug.Log("[IAB] Billing supported: " + supported);
        billingSupported = supported;
        canPerformPurchases = supported;
    }

    static void PurchaseSucceededEvent(string sku)
    {
        Debug.Log("[IAB] Purchase succeeded: " + sku);
        AddCoins.GrantItem(sku);
        EndTransaction(Localization.get(Messages.PurchaseComplete));
    }

    static void PurchaseFailedEvent(string sku)
    {
        Debug.Log("[IAB] Purchase failed: " + sku);
        EndTransaction(Localization.get(Messages.PurchaseFail));
    }

    static void PurchaseCancelledEvent(string sku)
    {
        Debug.Log("[IAB] Purchase cancelled: " + sku);
        EndTransaction(Localization.get(Messages.Cancelled));
    }

    // Ends the transaction through a shop item, which shows the message in the transaction popup
    // when one is open; with no shop item left, only the transaction flag is cleared.
    static void EndTransaction(string message)
    {
        AddCoins shopItem = Object.FindObjectOfType(typeof(AddCoins)) as AddCoins;
        if (shopItem != null)
        {
            shopItem.EndedTransaction(message);
        }
        else
        {
            AddCoins.FinishTransaction();
        }
    }
}
