// Stand-in for the Prime31 Vungle plugin for Android (VungleAndroid, VungleAndroidManager): once
// initialised a video is available; displayAdvert shows it blank and reports it watched to its end
// on a later frame, as the native plugin would.
using System;
using Prime31;
using UnityEngine;

// The event is a plain delegate field; the code only adds and removes handlers.
public static class VungleAndroidManager
{
    // Seconds watched, seconds long.
    public static Action<double, double> onVungleViewEvent;
}

public static class VungleAndroid
{
    // Length in seconds of the blank video.
    private const double VideoLength = 15.0;

    private static string appId;

    public static void init(string appId)
    {
        VungleAndroid.appId = appId;
    }

    public static bool isVideoAvailable()
    {
        return appId != null;
    }

    public static void displayAdvert()
    {
        if (!isVideoAvailable())
        {
            Debug.Log("[Vungle] not initialised, no video shown");
            return;
        }
        Debug.Log("[Vungle] video shown blank");
        HostLoop.Later(delegate
        {
            if (VungleAndroidManager.onVungleViewEvent != null)
            {
                VungleAndroidManager.onVungleViewEvent(VideoLength, VideoLength);
            }
        });
    }

    // Stand-in only: back to not initialised.
    public static void Reset()
    {
        appId = null;
    }
}
