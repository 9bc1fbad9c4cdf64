// Stand-in for the Prime31 Flurry plugin for Android (FlurryAndroid, FlurryAndroidManager): sessions
// and events are written to the log; an ad is always available, and a displayed ad is shown blank,
// its video completed and the ad closed. Answers arrive on a later frame, as the native plugin's do.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public enum FlurryAdPlacement
{
    FullScreen
}

// The events are plain delegate fields; the code only adds and removes handlers.
public static class FlurryAndroidManager
{
    public static Action<string> adAvailableForSpaceEvent;
    public static Action<string> adNotAvailableForSpaceEvent;
    public static Action<string> onAdClosedEvent;
    public static Action<string> onVideoCompletedEvent;
}

public static class FlurryAndroid
{
    private static readonly List<string> timedEvents = new List<string>();

    public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds, bool enableLogging)
    {
        Debug.Log("[Flurry] session started");
    }

    public static void onEndSession()
    {
        Debug.Log("[Flurry] session ended");
    }

    public static void logEvent(string eventName, bool isTimed)
    {
        logEvent(eventName, null, isTimed);
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        List<string> pairs = new List<string>();
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
        }
        if (isTimed && !timedEvents.Contains(eventName))
        {
            timedEvents.Add(eventName);
        }
        Debug.Log("[Flurry] event " + eventName + (isTimed ? " (timed)" : "") + (pairs.Count > 0 ? ": " + string.Join(", ", pairs.ToArray()) : ""));
    }

    public static void endTimedEvent(string eventName)
    {
        bool started = timedEvents.Remove(eventName);
        Debug.Log("[Flurry] end timed event " + eventName + (started ? "" : " (never started)"));
    }

    public static void checkIfAdIsAvailable(string adSpace, FlurryAdPlacement adSize, long timeout)
    {
        HostLoop.Later(delegate
        {
            if (FlurryAndroidManager.adAvailableForSpaceEvent != null)
            {
                FlurryAndroidManager.adAvailableForSpaceEvent(adSpace);
            }
        });
    }

    public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
    {
        // The blank ad needs no fetching.
    }

    public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
    {
        Debug.Log("[Flurry] ad " + adSpace + " shown blank");
        HostLoop.Later(delegate
        {
            if (FlurryAndroidManager.onVideoCompletedEvent != null)
            {
                FlurryAndroidManager.onVideoCompletedEvent(adSpace);
            }
            if (FlurryAndroidManager.onAdClosedEvent != null)
            {
                FlurryAndroidManager.onAdClosedEvent(adSpace);
            }
        });
    }

    // Stand-in only: forgets the timed events still open.
    public static void Reset()
    {
        timedEvents.Clear();
    }
}
