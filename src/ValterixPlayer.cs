/*
 * Models a player's league statistics and moves them between three forms: a pipe-delimited string,
 * local storage through ValteRixPlayerPrefs, and a server rank response. The string constructor
 * and GetSerializedString read and write the first form, SaveValterixPlayer and
 * GetSavedValterixPlayer the second, and UpdateWithResponse applies the third and then saves.
 * While saving, incoming values are compared with previously stored ones to set badge-level flags,
 * which GetLevelBadge later reads and resets to zero. Career and random modes use separate storage
 * keys through LeagueModeString. They also get different record-array lengths from
 * InitRecordArray, which must run before those arrays are filled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ValterixPlayer {
	/// <summary>
	/// Loaded from the shared "rankid" key with -1 when nothing is stored. SaveValterixPlayer never
	/// writes it, and GetSerializedString does not include it.
	/// </summary>
	public int myId;

    public int seasonId;
    public int daysLeft;
    /// <summary>
    /// HideInteger fields are assigned from int and used directly in int comparisons and arithmetic
    /// throughout this class, so the type converts implicitly both ways.
    /// </summary>
    public HideInteger wins;
    public HideInteger winStreak;
    public HideInteger kills;
	public HideInteger rankLastSeason;
	public HideInteger top50;
	public HideInteger league;
	public HideInteger lastLeague;
	public HideInteger rankInLeague;
	public HideInteger score;
	public HideInteger pointsToNextLeague;
	public HideInteger runs;
    public HideInteger podiumRuns; //percentage
    public HideInteger bestTime;
    public HideInteger bestRankInBestLeague;
    public HideInteger bestLeague;
    public HideInteger rankRelative;

    /// <summary>
    /// These three counters are saved and loaded through ValteRixPlayerPrefs but are not part of
    /// the pipe-delimited string. raceCount and podiumCount feed the podiumRuns percentage in
    /// SaveValterixPlayer.
    /// </summary>
    public HideInteger winStreakCount;
    public HideInteger podiumCount;
    public HideInteger raceCount;

    /// <summary>
    /// Holds a GlobalVars.LeagueMode as int: 0 is RandomLeague and 1 is CareerLeague, by
    /// declaration order. It is written last in the serialized string.
    /// </summary>
    public int leagueMode;

    /// <summary>
    /// Indexed by level. There are 13 slots in career mode and 1 otherwise, and scoreInLevel always
    /// gets the same length, which the save loop relies on. Each value is compared against
    /// RecordBadge enum values.
    /// </summary>
    public int[] hasRecordInLevel;
    public int[] scoreInLevel;

    public static string KEY_PREFIX = "ValterixPlayer";
    public static string WIN_STREAK_KEY = "WinStreak";
    public static string WIN_STREAK_COUNT_KEY = "WinStreakCount";
    public static string RANK_IN_LEAGUE_KEY = "RankInLeague";
    public static string RANK_RELATIVE_KEY = "RankRelative";
    public static string RANK_LAST_SEASON_KEY = "RankLastSeason";
    public static string SEASON_ID_KEY = "SeasonId";
    public static string LEAGUE_KEY = "League";
    public static string LAST_LEAGUE_KEY = "LastLeague";
    public static string BEST_RANK_IN_BEST_LEAGUE_KEY = "BestRankInBestLeague";
    public static string BEST_LEAGUE_KEY = "BestLeague";
    public static string WINS_KEY = "Wins";
    public static string KILLS_KEY = "Kills";
    public static string TOP_50_KEY = "Top50";
    public static string SCORE_KEY = "Score";
    public static string POINTS_TO_NEXT_LEAGUE = "PointsToNextLeague";
    public static string RUNS_KEY = "Runs";
    public static string PODIUM_RUNS_KEY = "PodiumRuns";
    public static string BEST_TIME_KEY = "BestTime";
    public static string DAYS_LEFT_KEY = "DaysLeft";

    public static string RECORD_IN_TRACK_KEY = "RecordInTrack";
    public static string SCORE_IN_TRACK_KEY = "ScoreInTrack";

    public static string RACE_COUNT_KEY = "RaceCount";
    public static string PODIUM_COUNT_KEY = "PodiumCount";

    //badges
    public static string BADGE_LEVEL_KILLS_KEY = "BadgeLevelKills";
    public static string BADGE_LEVEL_WINS_KEY = "BadgeLevelWins";
    public static string BADGE_LEVEL_WIN_STREAK_KEY = "BadgeLevelWinStreak";
    public static string BADGE_LEVEL_TOP_0_0_8_KEY = "BadgeLevelTop8%";
    public static string BADGE_LEVEL_LAST_SEASON_KEY = "BadgeLevelLastSeason";
    public static string BADGE_LEVEL_LEAGUE_KEY = "BadgeLevelLeague";
    public static string BADGE_LEVEL_TIME_RECORD_KEY = "BadgeLevelTimeRecord";

    /// <summary>
    /// Appended to every storage key in random mode, so the two modes never overwrite each other's
    /// values.
    /// </summary>
    public static string RANDOM_KEY = "_Random";

    /// <summary>
    /// Returns the highest value in hasRecordInLevel, starting from 0, so all-negative or all-zero
    /// arrays give 0. For example, {0, 2, 1} gives 2.
    /// </summary>
    public int RecordBadge {
        get {
            int b = 0;
            for (int i = 0; i < hasRecordInLevel.Length; i++) {
                b = Mathf.Max(b, hasRecordInLevel[i]);
            }
            return b;
        }
    }

    /// <summary>
    /// Returns the indices of the levels whose value equals the badge, growing a new array by one
    /// element per match. It returns null rather than an empty array when nothing matches. For
    /// example, {1, 0, 1} with a badge value of 1 gives {0, 2}.
    /// </summary>
    public int[] GetLevelsForRecord(global::RecordBadge badge) {
        int[] array = null;
        for (int i = 0; i < hasRecordInLevel.Length; i++) {
            if (hasRecordInLevel[i] == (int) badge) {
                if (array == null) {
                    array = new int[1];
                    array[0] = i;
                } else {
                    int[] newArray = array;
                    array = new int[newArray.Length + 1];
                    Array.Copy(newArray, array, newArray.Length);
                    array[array.Length - 1] = i;
                }
            }
        }
        return array;
    }

    /// <summary>
    /// Only allocates the record and score arrays sized for the mode, and leaves every counter at
    /// its default.
    /// </summary>
    public ValterixPlayer(GlobalVars.LeagueMode lm) {
        InitRecordArray(lm);
    }

	/// <summary>
	/// Parses the exact layout GetSerializedString writes: 20 '|'-separated fields at fixed
	/// positions. int.Parse throws on any non-numeric part.
	/// </summary>
	public ValterixPlayer (string s) {
		string[] arr = s.Split(new char[] {'|'});
        // On a wrong part count this returns early, leaving both arrays null and every field
        // unset, so RecordBadge or saving such an object would throw.
        if (arr.Length != 20) {
            Debug.LogError("There should be 20 parts, but there were " + arr.Length + " parts in string.");
            return;
        }

        // The mode at index 19 is parsed first because InitRecordArray needs it to size the arrays
        // that index 16 fills.
        leagueMode = int.Parse(arr[19]);
        InitRecordArray((GlobalVars.LeagueMode) leagueMode);

        wins = int.Parse(arr[0]);
        winStreak = int.Parse(arr[1]);
		kills = int.Parse(arr[2]);
		rankLastSeason = int.Parse(arr[3]);
		top50 = int.Parse(arr[4]);
		league = int.Parse(arr[5]);
		rankInLeague = int.Parse(arr[6]);
		score = int.Parse(arr[7]);
		pointsToNextLeague = int.Parse(arr[8]);
		runs = int.Parse(arr[9]);
        podiumRuns = int.Parse(arr[10]);
        bestTime = int.Parse(arr[11]);
        bestRankInBestLeague = int.Parse(arr[12]);
        bestLeague = int.Parse(arr[13]);
        seasonId = int.Parse(arr[14]);
        daysLeft = int.Parse(arr[15]);
        // Part 16 is '$'-separated and must hold at least as many entries as the mode's array
        // length (13 for career), or the loop throws. Extra entries are ignored, and scoreInLevel
        // is not restored from the string.
        string[] arrRecordInLevel = arr[16].Split(new char[] { '$' });
        for (int i = 0; i < hasRecordInLevel.Length; i++) {
            hasRecordInLevel[i] = int.Parse(arrRecordInLevel[i]);
        }
        rankRelative = int.Parse(arr[17]);
        lastLeague = int.Parse(arr[18]);
	}

    /// <summary>
    /// Any value other than CareerLeague, including an out-of-range int cast from a parsed string,
    /// gets the one-slot arrays.
    /// </summary>
    private void InitRecordArray(GlobalVars.LeagueMode lm) {
        if (lm == GlobalVars.LeagueMode.CareerLeague) {
            hasRecordInLevel = new int[13];
            scoreInLevel = new int[13];
        } else {
            hasRecordInLevel = new int[1];
            scoreInLevel = new int[1];
        }
    }

    /// <summary>
    /// Mirror of the string constructor; changing the field order here requires the same change to
    /// the arr indices there. Records are joined with '$', so {0, 2, 1} becomes "0$2$1".
    /// scoreInLevel, myId and the three count fields are not written.
    /// </summary>
    public string GetSerializedString() {
        string records = string.Join("$", new List<int>(hasRecordInLevel).ConvertAll<string>(x => x.ToString()).ToArray());
        return wins + "|" + winStreak + "|" + kills + "|" + rankLastSeason + "|" + top50 + "|" + league + "|" + rankInLeague + "|" + score
            + "|" + pointsToNextLeague + "|" + runs + "|" + podiumRuns + "|" + bestTime + "|" + bestRankInBestLeague + "|" + bestLeague
            + "|" + seasonId + "|" + daysLeft + "|" + records + "|" + rankRelative + "|" + lastLeague + "|" + leagueMode;
    }

    private enum DebugMetricType {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Fills the stats with random but mutually consistent values. Each derived value is computed
    /// after its source. For example, runs 40 with a factor of 0.2 gives wins 8. A factor of 3 then
    /// gives podiumRuns 24. A random value of 0.5 gives winStreak floor(4^0.3 ≈ 1.52) = 1. The
    /// float Range includes both ends, while the int Range excludes its max, so league falls in 0
    /// to 4. bestLeague is capped at league.
    /// </summary>
    public void InitRandomDebug() {
        runs = GenerateRandomMetric(DebugMetricType.Medium);
        wins = Mathf.FloorToInt(runs * UnityEngine.Random.Range(0.05f, 0.35f));
        podiumRuns = Mathf.CeilToInt(wins * UnityEngine.Random.Range(1.5f, 4.5f));
        winStreak = (int) Mathf.Floor(Mathf.Pow(UnityEngine.Random.value * wins, 0.3f));
        kills = GenerateRandomMetric(DebugMetricType.Medium);
        rankLastSeason = UnityEngine.Random.Range(1, 1000000);
        top50 = UnityEngine.Random.value < 0.3f ? 1 : 0;
        league = UnityEngine.Random.Range(0, 5);
        rankInLeague = UnityEngine.Random.Range(1, 1000000);
        score = GenerateRandomMetric(DebugMetricType.High);
        pointsToNextLeague = GenerateRandomMetric(DebugMetricType.High) / 4;
        bestTime = 0;
        bestRankInBestLeague = (UnityEngine.Random.value < 0.3f ? -1 : UnityEngine.Random.Range(1, 10000));
        bestLeague = Mathf.Min(UnityEngine.Random.Range(0, 5), league);
    }

    /// <summary>
    /// Multiplying several small ranges skews results toward low values, and integer division
    /// halves the sum. Low spans 0 to 7. Medium reaches at most (19*9 + 9) / 2 + 1 = 91. High
    /// reaches at most (19*9*9 + 9) / 2 + 1 = 775.
    /// </summary>
    private int GenerateRandomMetric(DebugMetricType type) {
        switch (type) {
            case DebugMetricType.Low:
                return UnityEngine.Random.Range(0, 3) * UnityEngine.Random.Range(0, 4) + UnityEngine.Random.Range(0, 2);
            case DebugMetricType.Medium:
                return (UnityEngine.Random.Range(0, 20) * UnityEngine.Random.Range(0, 10) + UnityEngine.Random.Range(0, 10)) / 2 + UnityEngine.Random.Range(0, 2);
            case DebugMetricType.High:
                return (UnityEngine.Random.Range(0, 20) * UnityEngine.Random.Range(0, 10) * UnityEngine.Random.Range(0, 10) + UnityEngine.Random.Range(0, 10)) / 2 + UnityEngine.Random.Range(0, 2);
            default:
                return 0;
        }
    }

    /// <summary>
    /// Only RandomLeague (0) gets the suffix, so career keys are the bare names: ("Wins", 0) gives
    /// "Wins_Random" and ("Wins", 1) gives "Wins".
    /// </summary>
    public static string LeagueModeString(string key, int mode) {
        return mode == (int)GlobalVars.LeagueMode.RandomLeague ? key + RANDOM_KEY : key;
    }

    /// <summary>
    /// Read-and-clear: a second call returns 0 until a later save sets the flag again.
    /// </summary>
    public static int GetLevelBadge(string key, int mode) {
        int b = ValteRixPlayerPrefs.GetInt(LeagueModeString(key, mode));
        ValteRixPlayerPrefs.SetInt(LeagueModeString(key, mode), 0);
        return b;
    }

    /// <summary>
    /// Order matters here. Every badge check reads the previously stored values before SetIntList
    /// overwrites them at the end. The player object is also changed in place (lastLeague,
    /// bestLeague, bestRankInBestLeague, podiumRuns) before being written.
    /// </summary>
    public static void SaveValterixPlayer (ValterixPlayer player, GlobalVars.LeagueMode leagueMode) {
        int mode = (int) leagueMode;

        // This only ever raises the flag to 1; clearing it is left to GetLevelBadge.
        int lastWinStreak = ValteRixPlayerPrefs.GetInt(LeagueModeString(WIN_STREAK_KEY, mode));
        if (player.winStreak > lastWinStreak) {
            ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_WIN_STREAK_KEY, mode), 1);
        }

        // The int.MaxValue default makes a first save count as previously outside the top 20. In
        // the Warriors league the shared top flag becomes -2 or 2 for leaving or entering the top
        // 20. For example, a stored rank of 25 and a new rank of 18 sets 2.
        int lastRankInLeague = ValteRixPlayerPrefs.GetInt(LeagueModeString(RANK_IN_LEAGUE_KEY, mode), int.MaxValue);
        if ((player.rankInLeague <= 20 || lastRankInLeague <= 20) && player.league == (int) League.Warriors) { //global rank, whole global league
            if ((lastRankInLeague <= 20) && (player.rankInLeague > 20)) { //You lost your position in the top list! You regret.
                ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_TOP_0_0_8_KEY, mode), -2);
            } else if ((lastRankInLeague > 20) && (player.rankInLeague <= 20)) { //You climbed the mountain and entered the top list!
                ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_TOP_0_0_8_KEY, mode), 2);
            }

        } else { // Per-league positions
            // The default of 100 treats a first save as previously outside the top 8 percent. For
            // example, a stored rankRelative of 12 and a new value of 5 sets the flag to 1, and
            // the reverse sets -1.
            int lastRankRelative = ValteRixPlayerPrefs.GetInt(LeagueModeString(RANK_RELATIVE_KEY, mode), 100);
            if (lastRankRelative <= 8 && player.rankRelative > 8) {//You lost your position in the top list! You regret.
                ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_TOP_0_0_8_KEY, mode), -1);
            } else if (lastRankRelative > 8 && player.rankRelative <= 8){//You climbed the mountain and entered the top list!
                ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_TOP_0_0_8_KEY, mode), 1);
            }
        }

        // This only runs when a season id was stored (greater than 0) and it differs from the new
        // one. lastLeague takes the league stored for the old season before the new league
        // overwrites it. The flag is 1 when the new league number is higher and -1 when it is
        // lower.
        int lastSeasonId = ValteRixPlayerPrefs.GetInt(LeagueModeString(SEASON_ID_KEY, mode));
        if (lastSeasonId > 0 && lastSeasonId != player.seasonId) {
            int lastSeasonLeague = ValteRixPlayerPrefs.GetInt(LeagueModeString(LEAGUE_KEY, mode));
            player.lastLeague = lastSeasonLeague;
            if (lastSeasonLeague != player.league) {
                if (lastSeasonLeague < player.league) {
                    ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_LAST_SEASON_KEY, mode), 1);
                } else if (lastSeasonLeague > player.league) {
                    ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_LAST_SEASON_KEY, mode), -1);
                }
            }
        }
        // Still the previously stored league, because nothing has been written yet. Only career
        // mode raises the league badge.
        int leagueMemory = ValteRixPlayerPrefs.GetInt(LeagueModeString(LEAGUE_KEY, mode));
        if (leagueMode == GlobalVars.LeagueMode.CareerLeague) {
            if (leagueMemory < player.league) {
                ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_LEAGUE_KEY, mode), 1);
            } else if (leagueMemory > player.league) {
                ValteRixPlayerPrefs.SetInt(LeagueModeString(BADGE_LEVEL_LEAGUE_KEY, mode), -1);
            }
        }

        // bestLeague is raised first, so the equality test below holds whenever the current league
        // has at least matched the old best. The best rank is replaced when the league rose, when
        // none was stored (0), or when the rank improved. For example, a stored 15 and a current 9
        // gives 9.
        player.bestLeague = Mathf.Max(player.bestLeague, player.league);
        if (player.league > leagueMemory || ValteRixPlayerPrefs.GetInt(LeagueModeString(BEST_RANK_IN_BEST_LEAGUE_KEY, mode)) == 0
            || (player.league == player.bestLeague && player.rankInLeague < ValteRixPlayerPrefs.GetInt(LeagueModeString(BEST_RANK_IN_BEST_LEAGUE_KEY, mode)))) {
            player.bestRankInBestLeague = player.rankInLeague;
        }

        // Guards against dividing by zero; with no races the previous percentage is kept. For
        // example, 3 podiums in 8 races is 37.5, which truncates to 37.
        if (player.raceCount > 0) {
            player.podiumRuns = (int) (((float) player.podiumCount / (float) player.raceCount) * 100);
        }

        Dictionary<string, int> intList = new Dictionary<string, int>();
        Dictionary<string, string> stringList = new Dictionary<string, string>();

        intList[LeagueModeString(WINS_KEY, mode)] = player.wins;
        intList[LeagueModeString(WIN_STREAK_KEY, mode)] = player.winStreak;
        intList[LeagueModeString(KILLS_KEY, mode)] = player.kills;
        intList[LeagueModeString(RANK_LAST_SEASON_KEY, mode)] = player.rankLastSeason;
        intList[LeagueModeString(TOP_50_KEY, mode)] = player.top50;
        intList[LeagueModeString(LEAGUE_KEY, mode)] = player.league;
        intList[LeagueModeString(RANK_IN_LEAGUE_KEY, mode)] = player.rankInLeague;
        intList[LeagueModeString(SCORE_KEY, mode)] = player.score;
        intList[LeagueModeString(POINTS_TO_NEXT_LEAGUE, mode)] = player.pointsToNextLeague;
        intList[LeagueModeString(RUNS_KEY, mode)] = player.runs;
        intList[LeagueModeString(PODIUM_RUNS_KEY, mode)] = player.podiumRuns;
        intList[LeagueModeString(BEST_TIME_KEY, mode)] = player.bestTime;
        intList[LeagueModeString(BEST_RANK_IN_BEST_LEAGUE_KEY, mode)] = player.bestRankInBestLeague;
        intList[LeagueModeString(BEST_LEAGUE_KEY, mode)] = player.bestLeague;
        intList[LeagueModeString(SEASON_ID_KEY, mode)] = player.seasonId;
        intList[LeagueModeString(DAYS_LEFT_KEY, mode)] = player.daysLeft;
        intList[LeagueModeString(RANK_RELATIVE_KEY, mode)] = player.rankRelative;
        intList[LeagueModeString(LAST_LEAGUE_KEY, mode)] = player.lastLeague;

        intList[LeagueModeString(WIN_STREAK_COUNT_KEY, mode)] = player.winStreakCount;
        intList[LeagueModeString(RACE_COUNT_KEY, mode)] = player.raceCount;
        intList[LeagueModeString(PODIUM_COUNT_KEY, mode)] = player.podiumCount;

        // Builds comma-separated strings such as "0,2,1", unlike the '$' separator used by
        // GetSerializedString.
        string recordString = string.Empty;
        string scoreString = string.Empty;
        for (int i = 0; i < player.hasRecordInLevel.Length; i ++) {
            string delimiter = i == 0 ? string.Empty : ",";
            recordString += delimiter + player.hasRecordInLevel[i];
            scoreString += delimiter + player.scoreInLevel[i];
        }

        stringList[LeagueModeString(RECORD_IN_TRACK_KEY, mode)] = recordString;
        stringList[LeagueModeString(SCORE_IN_TRACK_KEY, mode)] = scoreString;

        // All values are written in two batches and then flushed with Save(true), so the flags set
        // above and these stats are stored together.
        ValteRixPlayerPrefs.SetIntList(intList);
        ValteRixPlayerPrefs.SetStringList(stringList);
        ValteRixPlayerPrefs.Save(true);
    }

    /// <summary>
    /// Rebuilds a player with mode-sized arrays from one batched read of 18 int keys. The order of
    /// myKeys must match the order of the i1 assignments below, or values land in the wrong fields.
    /// Three fields are read separately with their own defaults.
    /// </summary>
    public static ValterixPlayer GetSavedValterixPlayer(GlobalVars.LeagueMode leagueMode) {
        int mode = (int) leagueMode;

        ValterixPlayer mp = new ValterixPlayer(leagueMode);
        List<string> myKeys = new List<string>();

        myKeys.Add(LeagueModeString(WINS_KEY, mode));
        myKeys.Add(LeagueModeString(WIN_STREAK_KEY, mode));
        myKeys.Add(LeagueModeString(KILLS_KEY, mode));
        myKeys.Add(LeagueModeString(RANK_LAST_SEASON_KEY, mode));
        myKeys.Add(LeagueModeString(TOP_50_KEY, mode));
        myKeys.Add(LeagueModeString(LEAGUE_KEY, mode));
        myKeys.Add(LeagueModeString(SCORE_KEY, mode));
        myKeys.Add(LeagueModeString(POINTS_TO_NEXT_LEAGUE, mode));
        myKeys.Add(LeagueModeString(RUNS_KEY, mode));
        myKeys.Add(LeagueModeString(PODIUM_RUNS_KEY, mode));
        myKeys.Add(LeagueModeString(BEST_TIME_KEY, mode));
        myKeys.Add(LeagueModeString(BEST_RANK_IN_BEST_LEAGUE_KEY, mode));
        myKeys.Add(LeagueModeString(BEST_LEAGUE_KEY, mode));
        myKeys.Add(LeagueModeString(SEASON_ID_KEY, mode));
        myKeys.Add(LeagueModeString(DAYS_LEFT_KEY, mode));
        myKeys.Add(LeagueModeString(WIN_STREAK_COUNT_KEY, mode));
        myKeys.Add(LeagueModeString(RACE_COUNT_KEY, mode));
        myKeys.Add(LeagueModeString(PODIUM_COUNT_KEY, mode));

        List<int> intValues = ValteRixPlayerPrefs.GetIntList(myKeys);

        string recordValues = ValteRixPlayerPrefs.GetString(LeagueModeString(RECORD_IN_TRACK_KEY, mode));
        string scoreValues = ValteRixPlayerPrefs.GetString(LeagueModeString(SCORE_IN_TRACK_KEY, mode));
        int[] recordInLevel = ValteRixPlayerPrefs.StringToIntArray(recordValues);
        int[] scoreInLevel = ValteRixPlayerPrefs.StringToIntArray(scoreValues);

        int i1 = 0;
        mp.wins = intValues[i1++];
        mp.winStreak = intValues[i1++];
        mp.kills = intValues[i1++];
        mp.rankLastSeason = intValues[i1++];
        mp.top50 = intValues[i1++];
        mp.league = intValues[i1++];
        mp.score = intValues[i1++];
        mp.pointsToNextLeague = intValues[i1++];
        mp.runs = intValues[i1++];
        mp.podiumRuns = intValues[i1++];
        mp.bestTime = intValues[i1++];
        mp.bestRankInBestLeague = intValues[i1++];
        mp.bestLeague = intValues[i1++];
        mp.seasonId = intValues[i1++];
        mp.daysLeft = intValues[i1++];

        // Stored arrays shorter than the mode's length are padded with 0, and longer ones are cut
        // to fit.
        for (int i = 0; i < mp.hasRecordInLevel.Length; i++) {
            int recordI = (i < recordInLevel.Length ? recordInLevel[i] : 0);
            int scoreI  = (i < scoreInLevel.Length  ? scoreInLevel[i] : 0);
            mp.hasRecordInLevel[i] = recordI;
            mp.scoreInLevel[i] = scoreI;
        }
        // The i1 counter resumes after the record loop; winStreakCount is the 16th key.
        mp.winStreakCount = intValues[i1++];

        mp.raceCount = intValues[i1++];
        mp.podiumCount = intValues[i1++];

        // Read individually so a missing value gets a specific default: -1 for rank and last
        // league, and 100 for the relative rank, matching the default the save uses for that
        // comparison.
        mp.rankInLeague = ValteRixPlayerPrefs.GetInt(LeagueModeString(RANK_IN_LEAGUE_KEY, mode), -1);
        mp.rankRelative = ValteRixPlayerPrefs.GetInt(LeagueModeString(RANK_RELATIVE_KEY, mode), 100);
        mp.lastLeague = ValteRixPlayerPrefs.GetInt(LeagueModeString(LAST_LEAGUE_KEY, mode), -1);

        mp.myId = ValteRixPlayerPrefs.GetInt("rankid", -1);
        mp.leagueMode = mode;
        return mp;
    }

    /// <summary>
    /// Copies the league data from the response and publishes the full rank list to GlobalVars for
    /// the given mode. If the player's own entry is found, it also updates rank, score and
    /// rankRelative. rankRelative is a truncated percentage: position 30 of 1200 gives 2.5, stored
    /// as 2. It ends by saving, so badge flags compare the response with the previously stored
    /// values.
    /// </summary>
    public void UpdateWithResponse(ValterixRankResponse response, int ID, GlobalVars.LeagueMode leagueMode) {
        pointsToNextLeague = response.poitsNextLeague;
        league = (int) LeagueUtil.GetLeagueFromName(response.LeagueName);
        daysLeft = response.daysLeft;
        seasonId = response.seasonid;

        if (leagueMode == GlobalVars.LeagueMode.RandomLeague) {
            GlobalVars.randomRankList = response.rank;
        } else {
            GlobalVars.leagueRankList = response.rank;
        }

        ValterixRankEntry myEntry = response.GetMyEntry();
        if (myEntry != null) {
            rankInLeague = myEntry.position;
            score = myEntry.points;
            float percentRank = (float) rankInLeague / (float) response.totalPlayers;
            rankRelative = (int) (percentRank * 100);
        }

        SaveValterixPlayer(this, leagueMode);
    }
}
