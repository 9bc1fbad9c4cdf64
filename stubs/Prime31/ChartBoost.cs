// Stand-in for the Prime31 Chartboost plugin for Android (ChartBoostAndroid, ChartBoostAndroidManager):
// after init, caching marks an ad cached; showing a cached ad shows it blank and reports it finished
// (an uncached one fails to load) on a later frame, as the native plugin would.
using System;
using Prime31;
using UnityEngine;

// The events are plain delegate fields; the code only adds and removes handlers.
public static class ChartBoostAndroidManager
{
    public static Action<string> didFinishInterstitialEvent;
    public static Action<string> didFinishMoreAppsEvent;
    public static Action didFailToLoadInterstitialEvent;
    public static Action didFailToLoadMoreAppsEvent;
}

public static class ChartBoostAndroid
{
    // The location Chartboost reports when none is given.
    private const string DefaultLocation = "Default";

    private static bool initialised;
    private static bool interstitialCached;
    private static bool moreAppsCached;

    public static void init(string appId, string appSignature)
    {
        initialised = true;
    }

    public static void cacheInterstitial()
    {
        interstitialCached = initialised;
    }

    public static bool hasCachedInterstitial()
    {
        return interstitialCached;
    }

    public static void showInterstitial()
    {
        bool shown = interstitialCached;
        interstitialCached = false;
        Debug.Log(shown ? "[Chartboost] interstitial shown blank" : "[Chartboost] no interstitial cached");
        HostLoop.Later(delegate
        {
            if (shown && ChartBoostAndroidManager.didFinishInterstitialEvent != null)
            {
                ChartBoostAndroidManager.didFinishInterstitialEvent(DefaultLocation);
            }
            else if (!shown && ChartBoostAndroidManager.didFailToLoadInterstitialEvent != null)
            {
                ChartBoostAndroidManager.didFailToLoadInterstitialEvent();
            }
        });
    }

    public static void cacheMoreApps()
    {
        moreAppsCached = initialised;
    }

    public static bool hasCachedMoreApps()
    {
        return moreAppsCached;
    }

    public static void showMoreApps()
    {
        bool shown = moreAppsCached;
        moreAppsCached = false;
        Debug.Log(shown ? "[Chartboost] more apps shown blank" : "[Chartboost] no more apps cached");
        HostLoop.Later(delegate
        {
            if (shown && ChartBoostAndroidManager.didFinishMoreAppsEvent != null)
            {
                ChartBoostAndroidManager.didFinishMoreAppsEvent(DefaultLocation);
            }
            else if (!shown && ChartBoostAndroidManager.didFailToLoadMoreAppsEvent != null)
            {
                ChartBoostAndroidManager.didFailToLoadMoreAppsEvent();
            }
        });
    }

    // Stand-in only: back to not initialised, nothing cached.
    public static void Reset()
    {
        initialised = false;
        interstitialCached = false;
        moreAppsCached = false;
    }
}
