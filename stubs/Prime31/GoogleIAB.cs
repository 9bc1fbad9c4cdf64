// Stand-in for the Prime31 Google in-app billing plugin for Android (IABAndroid, IABAndroidManager):
// billing is supported while the service is started, and a purchase ends unpaid: failed when the
// service is not started, otherwise as IABAndroid.purchaseAnswer says (by default: cancelled).
// Answers arrive on a later frame, as the native plugin's do.
using System;
using Prime31;
using UnityEngine;

// The events are plain delegate fields: the code only adds and removes handlers, and a test's
// purchaseAnswer raises them itself.
public static class IABAndroidManager
{
    public static Action<bool> billingSupportedEvent;
    public static Action<string> purchaseSucceededEvent;
    public static Action<string> purchaseFailedEvent;
    public static Action<string> purchaseCancelledEvent;
}

public static class IABAndroid
{
    // Stand-in only: answers a purchase of the sku while the service is started, by raising one of
    // IABAndroidManager's purchase events. The stand-in's own answer is "cancelled"; only a test
    // may replace it.
    public static Action<string> purchaseAnswer = answerCancelled;

    private static bool serviceStarted;

    public static void init(string publicKey)
    {
        serviceStarted = true;
    }

    public static void startCheckBillingAvailableRequest()
    {
        bool supported = serviceStarted;
        HostLoop.Later(delegate
        {
            if (IABAndroidManager.billingSupportedEvent != null)
            {
                IABAndroidManager.billingSupportedEvent(supported);
            }
        });
    }

    public static void stopBillingService()
    {
        serviceStarted = false;
    }

    public static void purchaseProduct(string sku)
    {
        bool started = serviceStarted;
        Debug.Log("[IAB] purchase of " + sku + " requested");
        HostLoop.Later(delegate
        {
            if (!started)
            {
                if (IABAndroidManager.purchaseFailedEvent != null)
                {
                    IABAndroidManager.purchaseFailedEvent(sku);
                }
                return;
            }
            purchaseAnswer(sku);
        });
    }

    // Stand-in only: service stopped, the stand-in's own purchase answer back, no handlers on the
    // events (as when the game starts).
    public static void Reset()
    {
        serviceStarted = false;
        purchaseAnswer = answerCancelled;
        IABAndroidManager.billingSupportedEvent = null;
        IABAndroidManager.purchaseSucceededEvent = null;
        IABAndroidManager.purchaseFailedEvent = null;
        IABAndroidManager.purchaseCancelledEvent = null;
    }

    private static void answerCancelled(string sku)
    {
        if (IABAndroidManager.purchaseCancelledEvent != null)
        {
            IABAndroidManager.purchaseCancelledEvent(sku);
        }
    }
}
