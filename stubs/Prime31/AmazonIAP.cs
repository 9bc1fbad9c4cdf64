// Stand-in for the Prime31 Amazon in-app purchasing plugin (AmazonIAP, AmazonIAPManager, AmazonItem,
// AmazonReceipt): the SDK is available, item data lists every requested sku as available, the
// purchase history is empty, the user id is a fixed stand-in id, and a purchase ends unpaid as
// AmazonIAP.purchaseAnswer says (by default: failed). Answers arrive on a later frame, as the native plugin's do.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class AmazonItem
{
    public string sku;
}

public class AmazonReceipt
{
    public string sku;
}

// The events are plain delegate fields: the code only adds and removes handlers, and a test's
// purchaseAnswer raises them itself.
public static class AmazonIAPManager
{
    public static Action<bool> onSdkAvailableEvent;
    public static Action itemDataRequestFailedEvent;
    public static Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
    public static Action purchaseUpdatesRequestFailedEvent;
    public static Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
    public static Action<string> purchaseFailedEvent;
    public static Action<AmazonReceipt> purchaseSuccessfulEvent;
    public static Action<string> onGetUserIdResponseEvent;
}

public static class AmazonIAP
{
    // Stand-in only: the user id the SDK reports.
    public const string UserId = "standin-amazon-user";

    // Stand-in only: answers a purchase of the sku by raising one of AmazonIAPManager's purchase
    // events. The stand-in's own answer is "failed"; only a test may replace it.
    public static Action<string> purchaseAnswer = answerFailed;

    private static bool sdkStarted;

    public static void initiateItemDataRequest(string[] skus)
    {
        startSdk();
        List<AmazonItem> items = new List<AmazonItem>();
        List<string> seen = new List<string>();
        foreach (string sku in skus)
        {
            if (!seen.Contains(sku))
            {
                seen.Add(sku);
                AmazonItem item = new AmazonItem();
                item.sku = sku;
                items.Add(item);
            }
        }
        HostLoop.Later(delegate
        {
            if (AmazonIAPManager.itemDataRequestFinishedEvent != null)
            {
                AmazonIAPManager.itemDataRequestFinishedEvent(new List<string>(), items);
            }
        });
    }

    public static void initiatePurchaseRequest(string sku)
    {
        startSdk();
        Debug.Log("[AmazonIAP] purchase of " + sku + " requested");
        HostLoop.Later(delegate { purchaseAnswer(sku); });
    }

    // The user's earlier purchases of items kept for good: none, since no purchase is paid here.
    public static void initiatePurchaseUpdatesRequest()
    {
        startSdk();
        HostLoop.Later(delegate
        {
            if (AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent != null)
            {
                AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent(new List<string>(), new List<AmazonReceipt>());
            }
        });
    }

    public static void initiateGetUserIdRequest()
    {
        startSdk();
        HostLoop.Later(delegate
        {
            if (AmazonIAPManager.onGetUserIdResponseEvent != null)
            {
                AmazonIAPManager.onGetUserIdResponseEvent(UserId);
            }
        });
    }

    // Stand-in only: SDK not started, the stand-in's own purchase answer back.
    public static void Reset()
    {
        sdkStarted = false;
        purchaseAnswer = answerFailed;
    }

    // The SDK reports itself available once, when first used.
    private static void startSdk()
    {
        if (sdkStarted)
        {
            return;
        }
        sdkStarted = true;
        HostLoop.Later(delegate
        {
            if (AmazonIAPManager.onSdkAvailableEvent != null)
            {
                AmazonIAPManager.onSdkAvailableEvent(true);
            }
        });
    }

    private static void answerFailed(string sku)
    {
        if (AmazonIAPManager.purchaseFailedEvent != null)
        {
            AmazonIAPManager.purchaseFailedEvent(sku);
        }
    }
}
