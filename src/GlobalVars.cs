/*
 * Holds game-wide settings and session state as static fields that other code reads and writes
 * directly. These include the selected game and league mode, cached rank lists, reward and
 * consumable constants, display colours and scene-flow flags. Apart from myLeague, nothing here
 * persists, so every field starts from these initialisers on each launch. myLeague reads the
 * stored league through ValteRixPlayerPrefs on every access.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GlobalVars {
    public enum GameMode {
        Singleplayer,
        Multiplayer
    }

    public enum LeagueMode {
        RandomLeague,
        CareerLeague
    }

    public static string CURRENT_MULTIPLAYER_VERSION = "4.0";

    public static int devicePerformanceLevel;

    public static GameMode gameMode = GameMode.Singleplayer;
    public static LeagueMode leagueMode = LeagueMode.CareerLeague;
    public static bool bet = false;

    /// <summary>
    /// Null until a rank response arrives. ValterixPlayer.UpdateWithResponse stores the random-mode
    /// list in randomRankList and the career list here, so readers must handle null before the
    /// first response.
    /// </summary>
    public static List<ValterixRankEntry> leagueRankList = null;
    public static System.DateTime leagueRankListTime;
    public static List<ValterixRankEntry> randomRankList = null;
    public static System.DateTime randomRankListTime;

    public static float maxGlobalVelocity = 1000;

    public static bool isGooglePlayEnabled = true;

    /// <summary>
    /// These are compile-time constants, so their values are baked into every use site and cannot
    /// be changed at runtime, unlike the static fields around them.
    /// </summary>
    public const int disconnectPenalty = 2;
    public const int bossCount = 3;
    public const int moneyPerKill = 100;
    public const int moneyPerFlip = 10;
    public const int moneyPerRecord = 200;
    public const int moneyPerItemCollected = 400;
    public const int shieldLifeFactor = 4;
    public const int missilesConsumableAmount = 5;
    public const float boostConsumableForce = 40;
    public const float boostConsumableTime = 4;

    public static CarAndBadges[] carAndBadges;

    public const int currentSaveVersion = 3;

    public const int initialMoney = 2000;
    public static int totalMoneySpentInCents;
    public const int initialMP = 10;

    public const string VALTERIX_URL = "http://www.games.example";
    public const string VALTERIX_ROADWARRIOR_URL = "http://games.example/game.php?id=7";
    public const string ICON_URL = "http://games.example/images/games/road_warrior/Icon.png";

    public const int COINS_PER_FRIEND = 3000;

    public static bool isEarlyAdopter;

    public const string pingTestIP = "8.8.8.8";
    public const float pingTestTimeout = 1f;

    // Market URLS and more games URL
	public const string MarketURL = "market://details?id=com.example.roadwarrior";
	public const string MarketLINKFULL = "http://market.android.com/details?id=com.example.roadwarrior";
	public const string MarketLINKSHORT = "http://bit.ly/us8Me3";
	public const string ITUNES_URL = "bit.ly/tMNbmJ";
	public const string ITUNES_URL_FULL = "http://itunes.apple.com/us/app/idYOUR_APP_ID";

    public const int MoneyCarBigMultiplyFactor = 1500;
    public const int MoneyCarMediumMultiplyFactor = 500;
    public const int MoneyCarSmallMultiplyFactor = 1000;

	/// <summary>
	/// Computed once when the class is first initialised. The int overload of Random.Range excludes
	/// its upper bound, so the suffix runs from 1 to 9998, giving names such as Player42.
	/// </summary>
	public static string playerName = "Player" + UnityEngine.Random.Range(1, 9999);

	public const string moreGamesURL = "http://www.games.example/pgam?id=roadwarrior";

    /// <summary>
    /// Each Color32 converts implicitly to Color by dividing every byte by 255, so the 148 red
    /// channel here becomes about 0.58.
    /// </summary>
    public static Color greenColor      = new Color32(148, 177, 47, 255);
    public static Color redColor        = new Color32(163, 163, 163, 255);
    public static Color yellowColor     = new Color32(240, 181, 0, 255);
    public static Color blueColor       = new Color32(73, 166, 200, 255);
    public static Color purpleColor     = new Color32(154, 160, 175, 255);
    public static Color bostaSerenadaColor     = new Color32(211, 176, 109, 255);

    public static bool goToStageSelect;

    public static bool animatedLeagues = false;
    public static bool watchedTutorialInThisRun = false;

    public static string sceneToLoad = string.Empty;

	public static bool showTutorial = false;

    public static bool displayOpponentNames = true;

    /// <summary>
    /// Each nitro array has five entries, and an entry lines up by index with the same entry in the
    /// matching Second array. The fourth byte is alpha: 96 becomes about 0.38 and 0 becomes fully
    /// transparent after the Color32 to Color conversion.
    /// </summary>
    public static Color[] specialNitroColorMain = new Color[] { new Color32(0, 159, 255, 96), new Color32(0, 105, 255, 162), new Color32(0, 200, 232, 255), new Color32(190, 172, 133, 83), new Color32(48, 0, 0, 0) };
    public static Color[] specialNitroColorSecond = new Color[] { new Color32(173, 255, 251, 96), new Color32(105, 223, 255, 162), new Color32(0, 181, 255, 255), new Color32(0, 114, 255, 120), new Color32(0, 0, 0, 0) };

    public static Color[] nitroColorMain = new Color[] { new Color32(63, 32, 16, 96), new Color32(15, 15, 15, 163), new Color32(51, 42, 38, 255), new Color32(190, 172, 133, 83), new Color32(48, 0, 0, 0) };
    public static Color[] nitroColorSecond = new Color[] { new Color32(255, 241, 171, 96), new Color32(255, 202, 152, 162), new Color32(196, 60, 0, 255), new Color32(0, 0, 0, 120), new Color32(0, 0, 0, 0) };
    
	public static string suggestion = string.Empty;

    public static string SceneToLoad = string.Empty;

    public static System.TimeSpan tenMinutes = new System.TimeSpan(0, 10, 0);

    /// <summary>
    /// Reads the stored value on every access rather than caching it. It uses the bare LEAGUE_KEY
    /// with no RANDOM_KEY suffix, so it returns what SaveValterixPlayer last wrote for
    /// CareerLeague. The cast to League does not check the range.
    /// </summary>
    public static League myLeague {
        get {
            return (League) ValteRixPlayerPrefs.GetInt(ValterixPlayer.LEAGUE_KEY);
        }
    }
}
