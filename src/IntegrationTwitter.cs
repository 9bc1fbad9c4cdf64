/*
 * Shares on Twitter the way IntegrationFacebook shares on Facebook: the player's redeem code or a
 * track time. With no Twitter SDK in the game, the tweet is opened in the browser through
 * Twitter's web intent, where the player sends it.
 */
using System;
using UnityEngine;

public static class IntegrationTwitter
{
    private const string TWEET_URL = "https://twitter.com/intent/tweet?text=";

    public static void Init()
    {
        Debug.Log("[TWITTER] Initializing: tweets are sent through the web intent");
    }

    // The web intent opens at once, so the caller's MonoBehaviour has no coroutine to run.
    public static void SendCode(MonoBehaviour mb)
    {
        string redeemCode = ValteRixPlayerPrefs.GetString("my_redemption_code", string.Empty);
        string text = "Get this FREE car combat game: " + GlobalVars.MarketLINKSHORT + " (Android), "
            + GlobalVars.ITUNES_URL + " (iOS)";
        if (redeemCode.Length == 8)
        {
            text += " and enter my code " + redeemCode + ", we'll both get "
                + ValterixInvitationManager.moneyForInviteOrRedemption + " cash!";
        }
        else
        {
            text += "!";
        }
        Tweet(text);
    }

    public static void SendScore(MonoBehaviour mb, string level, string time)
    {
        Tweet("My time record on " + level + " is " + time + "! Beat that! " + GlobalVars.MarketLINKSHORT);
    }

    private static void Tweet(string text)
    {
        Debug.Log("[TWITTER] Tweet: " + text);
        Application.OpenURL(TWEET_URL + Uri.EscapeDataString(text));
    }
}
