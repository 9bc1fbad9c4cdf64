/*
 * Keeps the order in which video suppliers are tried. A static rank list starts as 1 to 5, and
 * BuildPlayingOrder inverts it into an array of suppliers indexed by rank. The Start loop
 * refreshes the ranks from fetched parameters at launch and then at most once a day. When the
 * fetch returns no data, it falls back to ranks cached in player prefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class VideoLoadingPreference : MonoBehaviour
{
    /// <summary>
    /// Entry i is the 1-based rank of supplier i; BuildPlayingOrder needs these to form a
    /// permutation of 1 to VideoSupplier.Number.
    /// </summary>
    private static List<int> _systemPriority = new List<int>((int)VideoSupplier.Number);
    private static VideoSupplier[] _videosPlayingOrder;
    private static bool _parametersLoaded;
    private DateTime nextRequestTime;

    static VideoLoadingPreference()
    {
        for (int i = 0; i < (int)VideoSupplier.Number; i++)
            _systemPriority.Add(0);

        // These five writes and the five names in PopulateSystemPriority assume
        // VideoSupplier.Number is five.
        _systemPriority[0] = 1;
        _systemPriority[1] = 2;
        _systemPriority[2] = 3;
        _systemPriority[3] = 4;
        _systemPriority[4] = 5;

        BuildPlayingOrder();
    }

    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);

        while (true)
        {
            // nextRequestTime starts at DateTime's default, so the first pass always fetches;
            // later passes wake every 900 seconds and fetch again only after 24 hours.
            if (!_parametersLoaded || DateTime.Now > nextRequestTime)
            {
                yield return StartCoroutine(LoadParameters(this));
                nextRequestTime = DateTime.Now + new TimeSpan(24, 0, 0);
            }
            yield return new WaitForSeconds(900);
        }
    }

    public static IEnumerator LoadParameters(MonoBehaviour mb)
    {
        string url = "https://cdn.example/roadwarrior/VideoPreferences/VideoPreferencesAndroidv1.json";
        Dictionary<string, int> preferences = new Dictionary<string, int>();
        yield return mb.StartCoroutine(WWWParameters.Fetch(url, preferences));

        // Set before the result is checked, so AreParametersLoaded reports true even when only
        // cached or default ranks are in use.
        _parametersLoaded = true;

        //We didn't retrieve the data, but we may have it in our player prefs
        if (!preferences.ContainsKey("NUMBEROFVIDEOOPTIONS"))
        {
            for (int i = 0; i < _systemPriority.Count; i++)
            {
                int val = ValteRixPlayerPrefs.GetInt("VideoSupplierCache" + i, -1);
                // The first index with no cached rank ends the fallback without calling
                // BuildPlayingOrder.
                if (val == -1)
                {
                    Debug.Log("VIDPREFS VideoSupplierCache not found in playerprefs");
                    yield break;
                }
                Debug.Log("VIDPREFS VideoSupplierCache found in playerprefs");
                _systemPriority[i] = val;
            }
            BuildPlayingOrder();
            yield break;
        }      

        // Fetched ranks are made unique before being cached under "VideoSupplierCache" plus the
        // index, so a later fallback restores the same order.
        PopulateSystemPriority(preferences);
        ReorderSystemPriority();

        for (int i = 0; i < _systemPriority.Count; i++)
        {
            ValteRixPlayerPrefs.SetInt("VideoSupplierCache" + i, _systemPriority[i]);      
        } 

        ValteRixPlayerPrefs.Save(true);

        BuildPlayingOrder();

        _parametersLoaded = true;
    }

    private static void PopulateSystemPriority(Dictionary<string, int> preferences)
    {
        string[] allSuppliers = { "SAMPLEVIDEOONE", "SAMPLEVIDEOTWO", "SAMPLEVIDEOTHREE", "SAMPLEVIDEOFOUR", "SAMPLEVIDEOFIVE" }; //These need to match webservices parameters
        for (int i = 0; i < (int)VideoSupplier.Number; i++)
        {
            // A supplier missing from the response gets rank 4, e.g. only SAMPLEVIDEOTWO: 1 and
            // SAMPLEVIDEOFOUR: 2 give [4, 1, 4, 2, 4].
            if (preferences.ContainsKey(allSuppliers[i]))
                _systemPriority[i] = preferences[allSuppliers[i]];
            else
                _systemPriority[i] = 4;
        }
    }

    /// <summary>
    /// Function to keep the suppliers with unique position. Will use the other suppliers (priority 4) as padding. 
    /// Will make the remaining videos to be in the same order as before, since built-in sorting algorithms are not stable.
    /// </summary>
    private static void ReorderSystemPriority()
    {
        if (_systemPriority != null)
        {
            // With [4, 1, 4, 2, 4], the sorted indices become 1, 3, 0, 2, 4, so ties keep index
            // order and the ranks become [3, 1, 4, 2, 5].
            int[] sorted = new int[_systemPriority.Count];
            for (int i = 0; i < _systemPriority.Count; i++)
                sorted[i] = i;
            
            for (int i = 0; i < _systemPriority.Count; i++)
            {
                int min = i;
                for (int j = i + 1; j < _systemPriority.Count; j++)
                {
                    if (_systemPriority[sorted[j]] < _systemPriority[sorted[min]])
                    {
                        min = j;
                    }
                }

                //Move the minimum to i, shifting the ones before it up a place to keep their order
                int temp = sorted[min];
                for (int j = min; j > i; j--)
                    sorted[j] = sorted[j - 1];
                sorted[i] = temp;
            }

            for (int i = 0; i < _systemPriority.Count; i++)
            {
                _systemPriority[sorted[i]] = i + 1;
            }
        }
    }

    private static void BuildPlayingOrder()
    {
        _videosPlayingOrder = new VideoSupplier[(int)VideoSupplier.Number];
        for (int i = 0; i < (int)VideoSupplier.Number; i++)
            _videosPlayingOrder[_systemPriority[i] - 1] = (VideoSupplier)i;
    }

    public static bool AreParametersLoaded()
    {
        return _parametersLoaded;
    }

    public static VideoSupplier[] GetSupplierPreference()
    {
        return _videosPlayingOrder;
    }
}
