/*
 * Sets up Android in-app billing at start: it initializes the Google IAB integration, subscribes
 * four logging handlers to billing events, starts the billing service with an availability check,
 * and keeps its GameObject across scenes. Pausing the app stops the service, and resuming
 * initializes it and checks again. OnDestroy removes the same four handlers and stops the service,
 * so the static events keep no reference to a destroyed component.
 */
using UnityEngine;

public class IABPreloaderCallbacks : MonoBehaviour
{
	void Start()
	{
		IntegrationGoogleIAB.Init();
		IABAndroidManager.billingSupportedEvent += AndroidBillingSupportedPreloader;
		IABAndroidManager.purchaseSucceededEvent += AndroidPurchaseSuccessPreloader;
		IABAndroidManager.purchaseFailedEvent += AndroidPurchaseFailedPreloader;
		IABAndroidManager.purchaseCancelledEvent += AndroidPurchaseCancelledPreloader;
        IABAndroid.init("YOUR_BASE64_ENCODED_PUBLIC_KEY");
        IABAndroid.startCheckBillingAvailableRequest();
		
		SceneManager.DontDestroy(this.gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	void OnApplicationPause( bool pause )
	{
        // Each pause stops the service, so resume has to repeat both init and the availability
        // check, the same pair Start calls.
        if (pause)
        {
            IABAndroid.stopBillingService();
            Debug.LogError("PAVEL Pause");
        }
        else
        {
            IABAndroid.init("YOUR_BASE64_ENCODED_PUBLIC_KEY");
            IABAndroid.startCheckBillingAvailableRequest();
            Debug.LogError("PAVEL Resume");
        }
	}
	
	void AndroidBillingSupportedPreloader( bool ok )
	{		
		Debug.LogError("SupportOK PAVEL" + ok.ToString());
	}

	void AndroidPurchaseSuccessPreloader( string m )
	{
		Debug.LogError("Success PAVEL" + m);
	}
	
	void AndroidPurchaseFailedPreloader( string m )
	{
		Debug.LogError("Fail PAVEL" + m);
	}
	
	void AndroidPurchaseCancelledPreloader( string m )
	{
		Debug.LogError("Cancel PAVEL" + m);
	}
    
    private void OnDestroy()
    {
        IABAndroidManager.billingSupportedEvent -= AndroidBillingSupportedPreloader;
        IABAndroidManager.purchaseSucceededEvent -= AndroidPurchaseSuccessPreloader;
        IABAndroidManager.purchaseFailedEvent -= AndroidPurchaseFailedPreloader;
        IABAndroidManager.purchaseCancelledEvent -= AndroidPurchaseCancelledPreloader;
        
        IABAndroid.stopBillingService();
        
        Debug.LogError("PAVEL ONDESTROY");
    }
}
