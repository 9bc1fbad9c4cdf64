/*
 * Editable asset that stores the default graphics vendor, the default app store and one store link
 * for each store. Unity serializes its public fields into the asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsCheckerContainer : ScriptableObject
{
    public graphicsDeviceVendor defaultGraphics;
    public enum graphicsDeviceVendor
    {
	    Imagination_Technologies,
        Qualcomm,
        NVIDIA,
        RGBA16,
        Generic
    };

    /// <summary>
    /// GooglePlay is the first member, so it has value 0 in this enum.
    /// </summary>
    public MarketVendor defaultVendor = MarketVendor.GooglePlay;
    public enum MarketVendor
    {
        GooglePlay,
        Amazon,
	    moVend,
        AppStore
    };
    /// <summary>
    /// Holds four entries, which match the four MarketVendor members in their declared order.
    /// </summary>
    public List<string> MarketURL = new List<string>()
    { 
        "market://details?id=com.valterix.roadwarrior",
        "market://details?id=com.valterix.roadwarrior",
        "bla",
        "bit.ly/tMNbmJ"
    };
   
}
