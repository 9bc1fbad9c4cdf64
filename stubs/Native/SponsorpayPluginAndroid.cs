// Stand-in for the SponsorPay SDK's Java class SponsorpayPluginAndroid (called through the Java bridge by
// PayPerActionPolling): its virtual currency server answers the points earned on the offer wall since the last request.
using System;

public static class SponsorpayPluginAndroid
{
    public const string JavaClassName = "SponsorpayPluginAndroid";

    // Stand-in only: the total points the user has earned on the offer wall; the run or a test sets it (none by default).
    public static int OfferPoints;

    private static string appId;

    private static int reportedPoints;

    private static bool responseReceived;

    private static bool lastRequestFailed;

    private static double lastDelta;

    // Stand-in only: back to the state before any call.
    public static void Reset()
    {
        OfferPoints = 0;
        appId = null;
        reportedPoints = 0;
        responseReceived = false;
        lastRequestFailed = false;
        lastDelta = 0;
    }

    public static object CallStatic(string methodName, object[] args)
    {
        switch (methodName)
        {
            case "setAppId":
                appId = (string)args[0];
                UnityEngine.Debug.Log("[SponsorPay] offer polling set up for app " + appId);
                return null;
            case "requestNewCoins":
                RequestNewCoins((string)args[0]);
                return null;
            case "didReceiveVCSResponse":
                return responseReceived;
            case "didLastVCSRequestFail":
                return lastRequestFailed;
            case "getLastReceivedDeltaOfCoins":
                return lastDelta;
            default:
                return null;
        }
    }

    private static void RequestNewCoins(string userId)
    {
        responseReceived = true;
        lastDelta = 0;
        lastRequestFailed = string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(userId);
        if (!lastRequestFailed)
        {
            lastDelta = OfferPoints - reportedPoints;
            reportedPoints = OfferPoints;
        }
    }
}
