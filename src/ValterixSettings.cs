/*
 * Static global settings that hold the chosen graphics vendor and app store, and the addresses of
 * the game's servers, for the whole process. They start at RGBA16 and GooglePlay.
 */
using System.Collections.Generic;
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

    // The rank server that ValterixRankResponse connects to.
    public static string rankServerAddress = "203.0.113.10";
    public static int rankServerPort = 36217;

    // The address pinged to tell a server update from being offline.
    public static string pingAddress = GlobalVars.pingTestIP;

    // Switches on the multiplayer debug overlays.
    public static bool useMultiplayerTester = false;

    // Where BestPlayersServer posts the season stats of the best players.
    public static string bestPlayersServerUrl = "http://203.0.113.20/roadwarrior/seasons_functions.php?op=user_info";

    // The push server that the notifications plugin registers the device with.
    public static string pushServerUrl = "http://203.0.113.10/push/new_device.php";

    /// <summary>
    /// The store links of SettingsCheckerContainer, indexed by this MarketVendor (AppStore first).
    /// </summary>
    public static List<string> MarketURL
    {
        get
        {
            List<string> links = new SettingsCheckerContainer().MarketURL;
            return new List<string>() { links[3], links[0], links[1], links[2] };
        }
    }
    /// <summary>
    /// These explicit numbers differ from SettingsCheckerContainer.MarketVendor, where GooglePlay
    /// is 0 and AppStore is 3.
    /// </summary>
    public enum MarketVendor
    {
        AppStore = 0,
        GooglePlay = 1,
        Amazon = 2,
        MoVend = 3,
        ChineseMarket = 4,
        BluePage = 5,
        POCKET_CHANGE = 6

    };
	
}
