/*
 * Static wrapper around the Flurry Android plugin for analytics events, a full-screen catalog ad
 * and a rewarded video ad. Init runs once, subscribing handlers to the plugin's ad events and
 * creating a polling object. Update keeps requesting the video placement until
 * AdAvailableForSpaceEvent marks it ready. PlayVideo mutes the music and shows the video, and
 * VideoDidFinish clears isPlaying when it completes. AdDidDismiss restores the volume and uses
 * isPlaying to decide whether the viewer earned the reward, while GetCoins separately fetches a
 * point balance from a web service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntegrationFlurry
{
    /// <summary>
    /// Set only by the plugin's availability events or the editor timer, and cleared when a video
    /// starts. It gates both the fetching in Update and PlayVideo.
    /// </summary>
    private static bool isVideoAvailable = false;
    /// <summary>
    /// True from PlayVideo until the video completes or is dismissed. If it is still true at
    /// dismissal, the video was closed early.
    /// </summary>
    private static bool isPlaying = false;

    private static string VIDEO_PLACEMENT = "RW_VIDEO_AD";
    private static string ADS_PLACEMENT = "RW_CATALOG";

    private static bool _initd = false;
    public static bool Initd { get { return _initd; } }

    /// <summary>
    /// Invoked when the catalog placement is dismissed; callers assign it before ShowAds.
    /// </summary>
    public static Action AdDismissedEvent = null;
    /// <summary>
    /// Music volume saved by PlayVideo and restored when the video is dismissed.
    /// </summary>
    public static float volume;
    public static PromotionalVideoAppCircle promotionalVideo = null;

    public static void Init()
    {
        Debug.Log("[FLURRY] Initializing");

        // Guard so repeated calls never add the event handlers twice.
        if (_initd)
        {
            return;
        }

        FlurryAndroidManager.adAvailableForSpaceEvent += AdAvailableForSpaceEvent;
        FlurryAndroidManager.adNotAvailableForSpaceEvent += AdNotAvailableForSpaceEvent;
        FlurryAndroidManager.onVideoCompletedEvent += VideoDidFinish;
        FlurryAndroidManager.onAdClosedEvent += AdDidDismiss;

        // Records the current time in ticks and a multiplier of 2 in player prefs, once per run
        // when Init first gets past the guard.
        ValteRixPlayerPrefs.SetString("AppCircleLastShown", DateTime.Now.Ticks.ToString());
        ValteRixPlayerPrefs.SetInt("AppCircleMultiplier", 2);

        GameObject go = new GameObject("FlurryAdsPoller");
        go.AddComponent<FlurryAdsPoller>();
        go.AddComponent<FlurryInitializer>();
        // Set last, after all handlers are attached.
        _initd = true;
    }

    public static void StartSession()
    {
        Debug.Log("[FLURRY] Starting Session");
        FlurryAndroid.onStartSession("FLURRY_API_KEY_PLACEHOLDER", true, false, false);
    }

    public static void EndSession()
    {
        Debug.Log("[FLURRY] Ending Session");
        FlurryAndroid.onEndSession();
    }

    public static void Update()
    {
        // In the macOS editor the plugin is not called; the video is reported available once the
        // level has run for more than 10 seconds.
        if (Application.platform == RuntimePlatform.OSXEditor)
            isVideoAvailable = Time.timeSinceLevelLoad > 10;
        else
        {
            // Both requests are issued on the same call while no video is ready, since
            // availability changes only through the plugin's events.
            if (!isVideoAvailable)
            {
                Debug.Log("[FLURRY] Checking if Video Ad is Available");
                FlurryAndroid.checkIfAdIsAvailable(VIDEO_PLACEMENT, FlurryAdPlacement.FullScreen, 5000L);
            }

            if (!isVideoAvailable)
            {
                Debug.Log("[FLURRY] Fetching Ad for Video Space");
                FlurryAndroid.fetchAdsForSpace(VIDEO_PLACEMENT, FlurryAdPlacement.FullScreen);
            }
        }
    }

    public static bool IsVideoAvailable()
    {
        return isVideoAvailable;
    }

    public static void PlayVideo()
    {
        if (IsVideoAvailable())
        {
            Debug.Log("[FLURRY] Going to play video");
            isPlaying = true;
            // Cleared so Update starts fetching the next video right away.
            isVideoAvailable = false;

            // Music is muted for the ad; AdDidDismiss puts the saved volume back.
            volume = BGMControl.sharedAudioSource.volume;
            BGMControl.sharedAudioSource.volume = 0f;

            FlurryAndroid.displayAd(VIDEO_PLACEMENT, FlurryAdPlacement.FullScreen, 5000L);
        }
    }

    public static void ShowAds()
    {
        FlurryAndroid.displayAd(ADS_PLACEMENT, FlurryAdPlacement.FullScreen, 5000L);
    }

    public static bool IsVideoPlaying()
    {
        return isPlaying;
    }

    /// <summary>
    /// Finds or creates the AppCircleVideo object and its component. It caches the component so
    /// AdDidDismiss reports the outcome to it instead of paying the reward directly.
    /// </summary>
    public static IPromotionalVideo GetPromotionalVideo()
    {
        GameObject acVidObj = GameObject.Find("AppCircleVideo");
        
        if (acVidObj == null)
            acVidObj = new GameObject("AppCircleVideo");
        
        promotionalVideo = acVidObj.GetComponent<PromotionalVideoAppCircle>();
        if (promotionalVideo == null)
            promotionalVideo = acVidObj.AddComponent<PromotionalVideoAppCircle>();

        return promotionalVideo;
    }

    public static IEnumerator GetCoins(IntContainer amount)
    {
        // The signature is a SHA-1 hash of the device id followed by a fixed salt.
        WWW www = new WWW("http://games.example/road_warrior_flurry/get_points.php?user=" + UniqueId.Id + "&sig=" + SHA1Hash.Hash(UniqueId.Id + "SIGNATURE_SALT_PLACEHOLDER"));
        yield return www;
        // Results go into the IntContainer, with -1 meaning a network error or a reply that is not
        // an integer. For example, a body of " 250\n" trims and parses to 250.
        if (www.error != null)
        {
            amount.v = -1;
            yield break;
        }

        string answer = www.text.Trim();

        int coins = -1;
        if (Int32.TryParse(answer, out coins))
            amount.v = coins;
        else
            amount.v = -1;
    }

    /////////////////////////////////////////////////////////////////////////
    /////////////
    ////////////////
    //////////////// Flurry
    /////////////
    ///////////////////////////////////////////////////////////////////////// 
    public static void AdAvailableForSpaceEvent(string space)
    {
        if (string.Equals(VIDEO_PLACEMENT, space))
        {
            Debug.Log("[FLURRY] Video Ad is available");
            isVideoAvailable = true;
        }
    }

    public static void AdNotAvailableForSpaceEvent(string space)
    {
        if (string.Equals(VIDEO_PLACEMENT, space))
        {
            Debug.Log("[FLURRY] Video Ad is not available");
            isVideoAvailable = false;
        }
    }

    public static void LogEvent(string eventName, bool isTimed = false)
    {
        FlurryAndroid.logEvent(eventName, isTimed);
    }

    public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
    {
        FlurryAndroid.logEvent(eventName, parameters, isTimed);
    }

    public static void EndTimedEvent(string eventName)
    {
        FlurryAndroid.endTimedEvent(eventName);
    }
    
    /// <summary>
    /// Completion clears isPlaying before the dismissal event arrives, which AdDidDismiss reads as
    /// a finished view.
    /// </summary>
    static void VideoDidFinish(string space)
    {
        if (string.Equals(space, VIDEO_PLACEMENT))
        {
            isPlaying = false;
        }
    }

    static void AdDidDismiss(string space)
    {
        // The catalog placement only notifies listeners; the video placement restores the volume
        // and settles the reward.
        if (string.Equals(space, ADS_PLACEMENT))
        {
            if (AdDismissedEvent != null)
                AdDismissedEvent();
        }
        else if (string.Equals(space, VIDEO_PLACEMENT))
        {
            BGMControl.sharedAudioSource.volume = volume;
            if (promotionalVideo != null)
            {
                // isPlaying is false here only if VideoDidFinish already ran, so the video was
                // watched to the end.
                if (!isPlaying)
                {
                    promotionalVideo.VideoDidFinish();
                }
                else
                {
                    promotionalVideo.VideoDidNotFinish();
                }
            }
            else if (!isPlaying)
            {
                // Without a promotional video object, a completed view grants VideoDialog.mpReward
                // directly; a Money object must exist in the scene at this point.
                Money.Instance.UpdateMPMoney(VideoDialog.mpReward);
            }
            // Reset so the next dismissal is not mistaken for an early close.
            isPlaying = false;
        }
    }
    /////////////////////////////////////////////////////////////////////////
    /////////////
    ////////////////
    //////////////// End of Flurry
    /////////////
    ///////////////////////////////////////////////////////////////////////// 
}
