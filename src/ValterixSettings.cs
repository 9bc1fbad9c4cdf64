/*
 * Static global settings that hold the chosen graphics vendor and app store for the whole process.
 * They start at RGBA16 and GooglePlay.
 */
using UnityEngine;


public static class ValterixSettings
{
    public static GraphicsDeviceVendor graphicsDeviceVendor = GraphicsDeviceVendor.RGBA16;
    public enum GraphicsDeviceVendor
    {
	    Imagination_Technologies,
        Qualcomm,
        NVIDIA,
        RGBA16,
        Generic
    };

    public static MarketVendor marketVendor = MarketVendor.GooglePlay;
    /// <summary>
    /// These explicit numbers differ from SettingsCheckerContainer.MarketVendor, where GooglePlay
    /// is 0 and AppStore is 3.
    /// </summary>
    public enum MarketVendor
    {
        AppStore = 0,
        GooglePlay = 1,
        Amazon = 2,
        MoVend = 3

    };
	
}
