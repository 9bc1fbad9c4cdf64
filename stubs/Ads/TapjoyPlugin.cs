// Stand-in for the Tapjoy SDK: connects with the app's id and key; its offer wall and display ad are shown blank
// (log lines); the user's tap points are the balance the run or a test sets (none by default), and points spent
// leave it. Answers to the points requests arrive on a later frame, as the native SDK's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TapjoyPlugin
{
    // Stand-in only: the tap points the user has earned on the offer wall and not yet spent; the run or a test sets it.
    public static int TapPoints;

    // The events are plain delegate fields; the code only adds and removes handlers.
    // Balance.
    public static Action<int> getTapPointsSucceeded;
    public static Action<string> getTapPointsFailed;
    // Balance left.
    public static Action<int> spendTapPointsSucceeded;
    public static Action<string> spendTapPointsFailed;

    private static string appId;
    private static string displayAdSize = "320x50";
    private static int displayAdX;
    private static int displayAdY;
    private static bool displayAdShown;

    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
        TapjoyPlugin.appId = appId;
        Debug.Log("[Tapjoy] connected");
    }

    public static void ShowOffers()
    {
        Debug.Log(appId == null ? "[Tapjoy] not connected, offer wall not shown" : "[Tapjoy] offer wall shown blank");
    }

    // Size as "<width>x<height>".
    public static void SetDisplayAdSize(string size)
    {
        displayAdSize = size;
    }

    public static void MoveDisplayAd(int x, int y)
    {
        displayAdX = x;
        displayAdY = y;
    }

    // Shows a new display ad at the set position and size.
    public static void ShowDisplayAd()
    {
        if (appId == null)
        {
            Debug.Log("[Tapjoy] not connected, display ad not shown");
            return;
        }
        displayAdShown = true;
        Debug.Log("[Tapjoy] display ad " + displayAdSize + " shown blank at " + displayAdX + "," + displayAdY);
    }

    public static void HideDisplayAd()
    {
        if (displayAdShown)
        {
            displayAdShown = false;
            Debug.Log("[Tapjoy] display ad hidden");
        }
    }

    // Answers with getTapPointsSucceeded(balance) or getTapPointsFailed(error).
    public static void GetTapPoints()
    {
        bool connected = appId != null;
        HostLoop.Later(delegate
        {
            if (!connected)
            {
                if (getTapPointsFailed != null)
                {
                    getTapPointsFailed("Not connected");
                }
                return;
            }
            if (getTapPointsSucceeded != null)
            {
                getTapPointsSucceeded(TapPoints);
            }
        });
    }

    // Answers with spendTapPointsSucceeded(balance left) or spendTapPointsFailed(error).
    public static void SpendTapPoints(int points)
    {
        bool connected = appId != null;
        HostLoop.Later(delegate
        {
            string error = null;
            if (!connected)
            {
                error = "Not connected";
            }
            else if (points <= 0 || points > TapPoints)
            {
                error = "Cannot spend " + points + " of " + TapPoints + " points";
            }
            if (error != null)
            {
                if (spendTapPointsFailed != null)
                {
                    spendTapPointsFailed(error);
                }
                return;
            }
            TapPoints -= points;
            if (spendTapPointsSucceeded != null)
            {
                spendTapPointsSucceeded(TapPoints);
            }
        });
    }

    // Stand-in only: not connected, no points, the ad hidden and back to its default size and place.
    public static void Reset()
    {
        TapPoints = 0;
        appId = null;
        displayAdSize = "320x50";
        displayAdX = 0;
        displayAdY = 0;
        displayAdShown = false;
    }
}
