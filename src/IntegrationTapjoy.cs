/*
 * Tapjoy: the offer wall where the player earns MP, and the display ad (banner) shown on the result
 * screen. PayPerActionPolling polls GetCoins for the points earned on the offer wall.
 */
using System;
using System.Collections;
using System.ComponentModel;
using UnityEngine;

public static class IntegrationTapjoy
{
    private static bool _initd = false;

    public static void Init()
    {
        if (_initd)
        {
            return;
        }

        Debug.Log("[TAPJOY] Initializing");
        TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY");
        _initd = true;
    }

    public static void ShowOffers()
    {
        TapjoyPlugin.ShowOffers();
    }

    public static void HideDisplayAd()
    {
        TapjoyPlugin.HideDisplayAd();
    }

    /// <summary>
    /// Shows a new display ad where SetupBannerPositionAndWidth placed it.
    /// </summary>
    public static void RefreshDisplayAd()
    {
        TapjoyPlugin.ShowDisplayAd();
    }

    /// <summary>
    /// Takes the widest ad size that fits in width (the narrowest when none fits) and centres the
    /// ad in the band that starts at x, at height y (screen pixels).
    /// </summary>
    public static void SetupBannerPositionAndWidth(int x, int y, int width)
    {
        TapjoyDisplayAdSize best = TapjoyDisplayAdSize.SIZE_320X50;
        foreach (TapjoyDisplayAdSize size in Enum.GetValues(typeof(TapjoyDisplayAdSize)))
        {
            int adWidth = GetAdWidth(size);
            if (adWidth <= width && adWidth > GetAdWidth(best))
            {
                best = size;
            }
        }

        TapjoyPlugin.SetDisplayAdSize(GetAdSizeText(best));
        TapjoyPlugin.MoveDisplayAd(x + (width - GetAdWidth(best)) / 2, y);
    }

    /// <summary>
    /// Sets amount.v to the points earned on the offer wall since the last poll, or 0. The points are
    /// spent once read, so each is given only once.
    /// </summary>
    public static IEnumerator GetCoins(IntContainer amount)
    {
        amount.v = 0;

        bool answered = false;
        int points = 0;
        Action<int> pointsReceived = delegate(int balance) { points = balance; answered = true; };
        Action<string> pointsFailed = delegate(string error) { Debug.Log("[TAPJOY] Getting points failed: " + error); answered = true; };
        TapjoyPlugin.getTapPointsSucceeded += pointsReceived;
        TapjoyPlugin.getTapPointsFailed += pointsFailed;
        TapjoyPlugin.GetTapPoints();
        while (!answered)
        {
            yield return null;
        }
        TapjoyPlugin.getTapPointsSucceeded -= pointsReceived;
        TapjoyPlugin.getTapPointsFailed -= pointsFailed;

        if (points <= 0)
        {
            yield break;
        }

        answered = false;
        bool spent = false;
        Action<int> pointsSpent = delegate(int balance) { spent = true; answered = true; };
        Action<string> spendFailed = delegate(string error) { Debug.Log("[TAPJOY] Spending points failed: " + error); answered = true; };
        TapjoyPlugin.spendTapPointsSucceeded += pointsSpent;
        TapjoyPlugin.spendTapPointsFailed += spendFailed;
        TapjoyPlugin.SpendTapPoints(points);
        while (!answered)
        {
            yield return null;
        }
        TapjoyPlugin.spendTapPointsSucceeded -= pointsSpent;
        TapjoyPlugin.spendTapPointsFailed -= spendFailed;

        if (spent)
        {
            Debug.Log("[TAPJOY] Earned " + points + " points");
            amount.v = points;
        }
    }

    // The size's pixel dimensions, "<width>x<height>", from its Description.
    private static string GetAdSizeText(TapjoyDisplayAdSize size)
    {
        DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(
            typeof(TapjoyDisplayAdSize).GetField(size.ToString()), typeof(DescriptionAttribute));
        return description.Description;
    }

    private static int GetAdWidth(TapjoyDisplayAdSize size)
    {
        return int.Parse(GetAdSizeText(size).Split('x')[0]);
    }
}
