/*
 * Wraps the Amazon in-app purchase SDK events in one persistent MonoBehaviour, which exists only
 * when the configured market vendor is Amazon. Init subscribes to the SDK availability, item-data
 * and purchase-history events and then fires both requests. Each handler stores its result and
 * unsubscribes itself, and the item-data handlers set initialized. Purchase registers the shared
 * purchase callbacks once and starts a request. Callers then poll WaitForReceipt, which ends when
 * a purchase callback sets requestDone, and a successful purchase stores the receipt and grants
 * the item by its SKU.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmazonIntegration : MonoBehaviour
{
    /// <summary>
    /// Static so the registration holds across instances. registerPurchaseCallbacks checks it so
    /// the purchase handlers are not subscribed twice, and OnDestroy resets it so a later instance
    /// registers again.
    /// </summary>
    private static bool registeredPurchaseCallbacks = false;

    public List<string> unavailableSkus { get; private set; }

    public List<AmazonItem> availableItems { get; private set; }

    public List<string> unavailableHistorySkus { get; private set; }

    public List<AmazonReceipt> historyReceipts { get; private set; }

    public AmazonReceipt receipt { get; private set; }

    public string UserID { get; private set; }

    /// <summary>
    /// Product identifiers sent in the item-data request from Init. The response splits them into
    /// availableItems and unavailableSkus.
    /// </summary>
    private string[] BuyableItems = new string[] { "com.valterix.roadwarrior.mp1", 
        "com.valterix.roadwarrior.mp2", 
        "com.valterix.roadwarrior.mp3", 
        "com.valterix.roadwarrior.mp4", 
        "com.valterix.roadwarrior.mp5", 
        "com.valterix.roadwarrior.mp6", 
        "com.valterix.roadwarrior.doublecash", 
        "com.valterix.roadwarrior.premiumpack"};
    /// <summary>
    /// Set by either item-data callback, success or failure, so it means the item request has
    /// finished, not that the store works. Check isAvailable for that.
    /// </summary>
    [HideInInspector]
    public bool initialized;

    /// <summary>
    /// Written both by onSdkAvailableEvent and by the item-data callbacks, so whichever of those
    /// responses arrives last decides the value.
    /// </summary>
    [HideInInspector]
    public bool isAvailable;

    private static AmazonIntegration instance;

    public static AmazonIntegration Instance
    {
        get
        {
            // Returns null when the vendor is not Amazon. Otherwise it creates the object on first
            // access, keeps it across scene loads and starts the SDK requests at once.
            if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.Amazon && instance == null)
            {
                GameObject tmpObj = new GameObject("AmazonIAPIntegration");
                tmpObj.AddComponent<AmazonIntegration>();
                instance = tmpObj.GetComponent<AmazonIntegration>();

                DontDestroyOnLoad(instance.gameObject);
                instance.Init();
            }

            return instance;
        }
    }

    void Start()
    {
        // A scene-placed component becomes the instance if none exists yet, and on non-Amazon
        // builds it removes itself. In the remaining case an instance already exists: it is kept
        // across loads and Init runs on this component.
        if (ValterixSettings.marketVendor==ValterixSettings.MarketVendor.Amazon && instance == null)
            instance = this;
        else if (ValterixSettings.marketVendor != ValterixSettings.MarketVendor.Amazon)
            Destroy(gameObject);
        else
        {
            DontDestroyOnLoad(instance.gameObject);
            Init();
        }
    }

    /// <summary>
    /// A custom teardown, not Unity's OnDestroy: it clears the singleton and the purchase handlers
    /// before destroying the object.
    /// </summary>
    void Destroy()
    {
        instance = null;
        unRegisterPurchaseCallbacks();
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        instance = null;
        // Reset so a replacement instance subscribes its own purchase handlers.
        registeredPurchaseCallbacks = false;
        unRegisterPurchaseCallbacks();
    }

    private void Init()
    {
        // initialized only becomes true in the item-data callbacks, so this guard stops repeat
        // subscriptions only after that response has arrived.
        if (!initialized)
        {
            AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
            AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
            AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
            AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
            // Both requests answer asynchronously through the handlers subscribed just above,
            // which is why the subscriptions come first.
            AmazonIAP.initiateItemDataRequest(BuyableItems);
            AmazonIAP.initiatePurchaseUpdatesRequest();
        }
    }

    public void Purchase(string sku)
    {
        requestDone = false;
        print("tolsta initialized " + initialized);
        if (!initialized)
        {
            Init();
        }
        // Clearing the receipt lets a caller tell failure from success after WaitForReceipt: it
        // stays null unless purchaseSuccessfulEvent fires.
        receipt = null;
        requestDone = false;
        if (!registeredPurchaseCallbacks)
        {

            registerPurchaseCallbacks();
        }
        // The result arrives later through purchaseSuccessfulEvent or purchaseFailedEvent, each of
        // which sets requestDone.
        AmazonIAP.initiatePurchaseRequest(sku);
    }

    public void GetUserID()
    {
        requestDone = false;

        if (!initialized)
        {
            Init();
        }
        // One-shot handler: onGetUserIdResponseEvent logs the id and unsubscribes itself.
        AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
        requestDone = false;
        AmazonIAP.initiateGetUserIdRequest();
    }

    /// <summary>
    /// Yields once per frame until an item-data callback sets initialized. A failed request also
    /// ends the wait.
    /// </summary>
    public IEnumerator WaitForAvailableItems()
    {
        while (!initialized)
            yield return null;
    }

    public IEnumerator WaitForReceipt()
    {
        // The item wait runs first, then the loop ends when either purchase callback sets
        // requestDone.
        yield return WaitForAvailableItems();
        while (!requestDone)
        {
            yield return null;
        }
        print("request done=" + requestDone);
    }

    private bool requestDone;

    /// <summary>
    /// Unsubscribes both item-data handlers so only the first response is handled, then marks
    /// initialization finished with the store unavailable.
    /// </summary>
    private void itemDataRequestFailedEvent()
    {
        Debug.Log("itemDataRequestFailedEvent");
        AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
        initialized = true;
        isAvailable = false;
    }

    private void itemDataRequestFinishedEvent(List<string> strings, List<AmazonItem> items)
    {
        Debug.Log("itemDataRequestFinishedEvent");
        // Stores the SKUs from BuyableItems that the store did not return, and the item details
        // for those it did.
        unavailableSkus = strings;
        availableItems = items;
        AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
        initialized = true;
        isAvailable = true;
    }

    public void registerPurchaseCallbacks()
    {
        if (!registeredPurchaseCallbacks)
        {
            AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
            AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
            registeredPurchaseCallbacks = true;
        }
    }

    
    public void unRegisterPurchaseCallbacks()
    {
        AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
    }

    
    public void purchaseFailedEvent(string str)
    {
        Debug.Log("purchaseFailedEvent " + str);
        requestDone = true;
    }

    
    /// <summary>
    /// The parameter shadows the receipt property, hence this.receipt.
    /// </summary>
    public void purchaseSuccessfulEvent(AmazonReceipt receipt)
    {
        Debug.Log("purchaseSuccessfulEvent");
        Debug.Log(receipt);
        this.receipt = receipt;
        requestDone = true;
        // Credits the purchase to the game by SKU right away, before any caller waiting in
        // WaitForReceipt resumes.
        AddCoins.GrantItem(receipt.sku);
    }

    private void purchaseUpdatesRequestFailedEvent()
    {
        Debug.Log("purchaseUpdatesRequestFailedEvent");
        // Purchase history is requested once per Init. On failure both handlers are removed and
        // historyReceipts stays unset.
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
    }

    private void purchaseUpdatesRequestSuccessfulEvent(List<string> strings, List<AmazonReceipt> Receipts)
    {
        Debug.Log("purchaseUpdatesRequestSuccessfulEvent");
        // Stores the past receipts and the SKUs the history could not return.
        unavailableHistorySkus = strings;
        historyReceipts = Receipts;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
    }

    private void onSdkAvailableEvent(bool available)
    {
        isAvailable = available;
        Debug.Log("onSdkAvailableEvent=" + available);
        // Handles only the first availability report.
        AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
    }


    private void onGetUserIdResponseEvent(string userid)
    {
        Debug.Log("onGetUserIdResponseEvent");
        Debug.Log(userid);
        AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
    }
}
