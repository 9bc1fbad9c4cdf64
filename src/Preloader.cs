/*
 * Runs game startup: keeps mobile screens awake, applies stored preferences and records the
 * current version. On the first run per process only, it also initializes the integrations and the
 * audio volume. Any exception in that block is logged and swallowed, and finished is set
 * afterwards either way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class Preloader : MonoBehaviour {
    public static bool finished = false;

    /// <summary>
    /// Static, so a scene reload that starts a new Preloader skips the one-time setup.
    /// </summary>
    private static bool initialized = false;
    
    public DownloadBar bar;

    // Use this for initialization
    private IEnumerator Start () {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        try {
            if (ValteRixPlayerPrefs.GetInt("EarlyAdopter") == 1)
            {
                GlobalVars.isEarlyAdopter = true;
            }
            ValteRixPlayerPrefs.SetString("Version", GameInfo.version);
            Debug.Log("[VERSION] Version updated to " + GameInfo.version);
            if (!initialized) {
                initialized = true;
                InitializeMonetizationPlugins();
                IntegrationFlurry.LogEvent("GameStarted", false);
                IntegrationNotifications.InitPush();
                IntegrationFacebook.Init();
                IntegrationTwitter.Init();
                AudioListener.volume = ValteRixPlayerPrefs.GetFloat("SFXVolume", 1);
            }
        }
        catch (Exception e) {
            Debug.Log(e.StackTrace);
        }
        
        finished = true;

        // Holds the coroutine open for two more frames after finished is set.
        yield return null;
        yield return null;
    }

    public static void InitializeMonetizationPlugins() {
        // Each initializer runs in order; an exception stops the rest and is only logged.
        try {
            SponsorPayPlugin.Init(UniqueId.Id);
            IntegrationFlurry.Init();
            IntegrationTapjoy.Init();
            IntegrationAarki.Init();
        }
        catch (Exception e) {
            Debug.Log(e.StackTrace);
        }
    }
}
