/*
 * Drives the garage rank screen. It fills the stats texts, rebuilds the badge row and plays
 * dialogs for badge changes since the last saved state. GetRankInfo first draws the saved player
 * without dialogs. It then waits for the post-race message and the backend connection, and leaves
 * for the main menu if the server is offline. After waiting for tournament selection, it runs
 * UpdateRank again with dialogs. UpdateRank compares stored badge levels with current ones, awaits
 * one dialog per change in a fixed order, then saves the player and redraws the badges.
 */
using UnityEngine;
using System.Collections;

public class RankStats : MonoBehaviour
{
    public SpriteText rankStats;
    public SpriteText winsStats;
    public SpriteText pointsStats;
    public SpriteText nextLeagueStats;
    public SpriteText podiumRatioStats;
    public SpriteText bestTimeStats;
    public SpriteText bestRankStats;
    public SpriteText killsStats;

    public RoadWarriorDialog alertDialog;
    public BadgeInstantiator badgeInstantiator;
    public GameObject badgeBoard;
    public GameObject leagueInfoScreen;
    public BadgeInfoPopup badgePopup;
    public GameObject[] bosses;
    public GameObject[] leagues;
    public UIPanel league;

    /// <summary>
    /// True from the start of UpdateRank until it finishes or takes its early exit, including while
    /// its dialogs are open.
    /// </summary>
    public bool updating;

    // Prevents showing badges while exiting
    private bool isExiting = false;

    /// <summary>
    /// Holds the badge objects created by SetBadges in creation order. Indexes 0 to 5 are used to
    /// align their labels.
    /// </summary>
    private ArrayList badgeList = new ArrayList();

    /// <summary>
    /// A backend rank request is sent on start only in multiplayer mode.
    /// </summary>
    void Start()
    {
        if (GlobalVars.gameMode == GlobalVars.GameMode.Multiplayer)
        {
            RankInfoConnection.GetRankInfo();
        }
    }

    /// <summary>
    /// Calling Start again repeats the multiplayer request. In tournament selection, a further
    /// request is sent and GetRankInfo restarts only when both list timestamps are less than ten
    /// minutes old.
    /// </summary>
    public void OnPause()
    {
        //Refresh information from backend
        Start();
        if (GameObject.Find("Garage").GetComponent<GarageGUI>().garageState == GarageState.TournamentSelection)
        {
            if (GlobalVars.leagueRankListTime + GlobalVars.tenMinutes > System.DateTime.Now
                && GlobalVars.randomRankListTime + GlobalVars.tenMinutes > System.DateTime.Now)
            {
                RankInfoConnection.GetRankInfo();
                StartCoroutine(GetRankInfo());
            }
        }
    }

    public IEnumerator UpdateRank(ValterixPlayer playerInfo, bool showBadgeDialogs)
    {
        updating = true;
        SetStats(playerInfo);
        SetBadges(playerInfo);

        // Career mode shows the player's own league boss and updates the bet cost. Other modes
        // show the boss of the saved career player.
        if (GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague)
        {
            SetBossImage(playerInfo.league);
            GameObject.Find("Bet").GetComponent<BetCost>().UpdateLeague((League) playerInfo.league.Value);
        }
        else
        {
            SetBossImage(ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague).league);
        }

        // Without dialogs, only stats and badges are drawn and the player is not saved.
        if (!showBadgeDialogs)
        {
            updating = false;
            yield break;
        }
        	
        int savedLevel;
        int actualLevel;
        int v;

        // The saved wins level is raised before the dialog, so each new level is announced once. A
        // lower current level leaves the saved value untouched.
        savedLevel = ValteRixPlayerPrefs.GetInt(ValterixPlayer.LeagueModeString(ValterixPlayer.BADGE_LEVEL_WINS_KEY, (int)GlobalVars.leagueMode));
        actualLevel = badgeInstantiator.GetCurrentLimit(Badge.Wins, playerInfo.wins);
        if(actualLevel>savedLevel) {
            ValteRixPlayerPrefs.SetInt(ValterixPlayer.LeagueModeString(ValterixPlayer.BADGE_LEVEL_WINS_KEY, (int)GlobalVars.leagueMode), actualLevel);
            yield return StartCoroutine(alertDialog.ShowWinBadge(Badge.Wins, playerInfo));
        }

        // Kills badge, handled the same way as wins.
        savedLevel = ValteRixPlayerPrefs.GetInt(ValterixPlayer.LeagueModeString(ValterixPlayer.BADGE_LEVEL_KILLS_KEY, (int)GlobalVars.leagueMode));
        actualLevel = badgeInstantiator.GetCurrentLimit(Badge.Kills, playerInfo.kills);
        if (actualLevel > savedLevel)
        {
            ValteRixPlayerPrefs.SetInt(ValterixPlayer.LeagueModeString(ValterixPlayer.BADGE_LEVEL_KILLS_KEY, (int)GlobalVars.leagueMode), actualLevel);
            yield return StartCoroutine(alertDialog.ShowWinBadge(Badge.Kills, playerInfo));
        }

        // A nonzero return from GetLevelBadge triggers the dialog. For the top and league badges
        // below, its sign chooses between win and loss.
        v = ValterixPlayer.GetLevelBadge(ValterixPlayer.BADGE_LEVEL_WIN_STREAK_KEY, (int)GlobalVars.leagueMode);
        if (v != 0)
        {
            yield return StartCoroutine(alertDialog.ShowWinBadge(Badge.WinStreak, playerInfo));
        }

        v = ValterixPlayer.GetLevelBadge(ValterixPlayer.BADGE_LEVEL_LAST_SEASON_KEY, (int)GlobalVars.leagueMode);
        if (v != 0)
        {
            yield return StartCoroutine(alertDialog.ShowWinBadge(Badge.LastSeason, playerInfo));
        }

        v = ValterixPlayer.GetLevelBadge(ValterixPlayer.BADGE_LEVEL_TOP_0_0_8_KEY, (int)GlobalVars.leagueMode);
        // A value of 2 or -2 selects the top-20 text, anything else the top-50 text. For example,
        // v = -2 shows the lost dialog with the top-20 text. A zero value shows nothing.
        string topString = (v == 2 || v == -2) ? Localization.get(Messages.BadgeTop20) : Localization.get(Messages.BadgeTop50);
        if (v > 0) {
            yield return StartCoroutine(alertDialog.ShowWinBadge(Badge.Top8P, playerInfo));
        } else if(v < 0) {
            yield return StartCoroutine(alertDialog.ShowLostBadge(Badge.Top8P, topString, playerInfo));
        }

        // Levels with a hasRecordInLevel value of 3 or more each get their record badge check,
        // awaited one at a time.
        for (int i = 0; i < playerInfo.hasRecordInLevel.Length; ++i)
        {
            if (playerInfo.hasRecordInLevel[i] >= 3)
            {
                yield return StartCoroutine(ResultScreen.CheckAllRecordBadges(this, i, playerInfo));
            }
        }
        // Unlike wins and kills, the saved record level is always overwritten, so both a rise and
        // a drop produce exactly one dialog.
        savedLevel = ValteRixPlayerPrefs.GetInt(ValterixPlayer.LeagueModeString(ValterixPlayer.BADGE_LEVEL_TIME_RECORD_KEY, (int)GlobalVars.leagueMode));
        actualLevel = playerInfo.RecordBadge;
        ValteRixPlayerPrefs.SetInt(ValterixPlayer.LeagueModeString(ValterixPlayer.BADGE_LEVEL_TIME_RECORD_KEY, (int)GlobalVars.leagueMode), actualLevel);
        if (actualLevel > savedLevel)
        {
            yield return StartCoroutine(alertDialog.ShowWinBadge(Badge.Record, playerInfo));
        } else if (actualLevel < savedLevel)
        {
            yield return StartCoroutine(alertDialog.ShowLostBadge(Badge.Record, Localization.get(Messages.BadgeRecord), playerInfo));	
        }

        v = ValterixPlayer.GetLevelBadge(ValterixPlayer.BADGE_LEVEL_LEAGUE_KEY, (int)GlobalVars.leagueMode);
        if (v > 0)
        {
            yield return StartCoroutine(alertDialog.ShowLeagueProgression(playerInfo));
        }
        else if (v < 0)
        {
            yield return StartCoroutine(alertDialog.ShowLeagueRegression(playerInfo));
        }
        
        // Saving happens only after every dialog, and the badge row is redrawn to match the final
        // state.
        ValterixPlayer.SaveValterixPlayer(playerInfo, GlobalVars.leagueMode);
        SetBadges(playerInfo);
        updating = false;
    }

    public void InitGetRankInfo()
    {
        if (GameObject.Find("Garage").GetComponent<GarageGUI>().garageState ==
            GarageState.TournamentSelection)
        {
            StartCoroutine(GetRankInfo());
        }
    }

    /// <summary>
    /// Once the offline exit has started, later calls return at once.
    /// </summary>
    IEnumerator GetRankInfo()
    {
        if(isExiting)
        {
            yield break;
        }
        // Drawing the cached player first fills the screen while the backend request is still
        // pending.
        ValterixPlayer playerInfo = ValterixPlayer.GetSavedValterixPlayer(GlobalVars.leagueMode);
        yield return StartCoroutine(UpdateRank(playerInfo, false));
        
        // Waits one frame at a time until no post-race message remains and the connection has
        // finished.
        while (GarageGUI.postRaceMessage != null || RankInfoConnection.IsConnecting)
        {
            yield return null;
        }
        // When offline, shows the offline dialog, switches to the main menu and sets isExiting so
        // that no further badge pass runs.
        if (!RankInfoConnection.IsServerOnline)
        {
            yield return StartCoroutine(alertDialog.ShowOffline());
            GameManager.Instance.GotoState(GameManager.State.MainMenu);
            isExiting = true;
            yield break;
        }

        while (GameObject.Find("Garage").GetComponent<GarageGUI>().garageState != GarageState.TournamentSelection)
            yield return null;	

        bool needShowBadges = true;
        // On the first visit, the league info screen is placed 3 units in front of the HUD camera
        // along z, and the loop waits until it is destroyed. GetLevelBadge is then called for both
        // league modes with its results discarded, and badge dialogs are skipped this time.
        if (ValteRixPlayerPrefs.GetInt("SetLeagueFirstTime") == 0)
        {
            ValteRixPlayerPrefs.SetInt("SetLeagueFirstTime", 1);
            GameObject leagueScreen = Instantiate( leagueInfoScreen) as GameObject;
            leagueScreen.GetComponent<LeagueInfo>().SetInfo(playerInfo.league);
            Vector3 camPos = GameObject.Find("HUDCamera").transform.position;
            leagueScreen.transform.position = new Vector3(camPos.x, camPos.y, camPos.z + 3.0f);
            while (leagueScreen != null)
                yield return null;				
            ValterixPlayer.GetLevelBadge(ValterixPlayer.BADGE_LEVEL_LEAGUE_KEY, (int)GlobalVars.LeagueMode.RandomLeague);
            ValterixPlayer.GetLevelBadge(ValterixPlayer.BADGE_LEVEL_LEAGUE_KEY, (int)GlobalVars.LeagueMode.CareerLeague);
            needShowBadges = false;
        }

        // Not awaited, and it uses the player read at the start of this coroutine.
        StartCoroutine(UpdateRank(playerInfo, needShowBadges));
    }
    
    /// <summary>
    /// Activates only the boss and league objects whose index equals league. An out-of-range value
    /// hides them all. The leagues array must be at least as long as bosses.
    /// </summary>
    public void SetBossImage(int league)
    {
        for (int i = 0; i < bosses.Length; i++)
        {
            bosses[i].active = (league == i);
            leagues[i].active = (league == i);
        }
        GameObject.Find("League Name").GetComponent<SpriteText>().Text = LeagueUtil.GetName((League)league).ToUpper();
    }

    /// <summary>
    /// In career mode, points to the next league show 0 in the Warriors league. Best rank reads "#N
    /// LeagueName" when positive and "#" otherwise. Other modes hide the next-league text and
    /// write, for example, "#3 Random".
    /// </summary>
    public void SetStats(ValterixPlayer player)
    {
        rankStats.Text = "" + player.rankInLeague;
        winsStats.Text = "" + player.wins;
        pointsStats.Text = "" + player.score;

        if (GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague)
        {
            SpriteText nextLeagueText = nextLeagueStats.gameObject.GetComponent<SpriteText>();
            nextLeagueText.gameObject.SetActiveRecursively(true);
            nextLeagueStats.Text = "" + (player.league.Value == (int) League.Warriors ? 0 : player.pointsToNextLeague.Value);
            bestRankStats.Text = player.bestRankInBestLeague.Value > 0 ? 
                "#" + player.bestRankInBestLeague.Value + " " + LeagueUtil.GetName((League)player.bestLeague.Value) : 
                "#";
        }
        else
        {
            SpriteText nextLeagueText = nextLeagueStats.gameObject.GetComponent<SpriteText>();
            nextLeagueText.gameObject.SetActiveRecursively(false);
            bestRankStats.Text = player.bestRankInBestLeague > 0 ?
                "#" + player.bestRankInBestLeague + " Random" :
                "#";
        }

        // podiumRuns is shown as stored, with a percent sign appended.
        podiumRatioStats.Text = "" + player.podiumRuns + "%";
        bestTimeStats.Text = ResultScreen.FormatTime(player.bestTime);
        killsStats.Text = "" + player.kills;
    }

    /// <summary>
    /// Destroys the previous badges, then creates six badges under badgeBoard at scale 0.24. Their
    /// x positions are -1.75 plus 0.70 times their order: -1.75, -1.05, -0.35, 0.35, 1.05, 1.75.
    /// Each label, found by name, is moved to its badge's world x while keeping its own y and z.
    /// </summary>
    private void SetBadges(ValterixPlayer playerInfo)
    {
        while(badgeList.Count > 0)
        {
            Destroy((GameObject)badgeList[0]);
            badgeList.RemoveAt(0);
        }

        float separation = 0.70f;
        Vector3 badgeScale = new Vector3(0.24f, 0.24f, 0.24f);
        GameObject newBadge = badgeInstantiator.InstantiatePlayerBadge(Badge.Wins, playerInfo, true);
        newBadge.transform.parent = badgeBoard.transform;
        float delta = -1.75f;
        newBadge.transform.localPosition = new Vector3(delta, 0, 0);
        newBadge.transform.localScale = badgeScale;
        badgeList.Add(newBadge);
        // Label alignment reads badgeList by index, so the order of these blocks must match the
        // indexes used.
        newBadge = GameObject.Find("WinsLabel");
        newBadge.transform.position = new Vector3( ((GameObject)badgeList[0]).transform.position.x, newBadge.transform.position.y, newBadge.transform.position.z);
        
        newBadge = badgeInstantiator.InstantiatePlayerBadge(Badge.WinStreak, playerInfo, true);
        newBadge.transform.parent = badgeBoard.transform;
        delta += separation;
        newBadge.transform.localPosition = new Vector3(delta, 0, 0);
        newBadge.transform.localScale = badgeScale;
        badgeList.Add(newBadge);
        newBadge = GameObject.Find("WinStreakLabel");
        newBadge.transform.position = new Vector3(((GameObject)badgeList[1]).transform.position.x, newBadge.transform.position.y, newBadge.transform.position.z);

        newBadge = badgeInstantiator.InstantiatePlayerBadge(Badge.Kills, playerInfo, true);
        newBadge.transform.parent = badgeBoard.transform;
        delta += separation;
        newBadge.transform.localPosition = new Vector3(delta, 0, 0);
        newBadge.transform.localScale = badgeScale;
        badgeList.Add(newBadge);
        newBadge = GameObject.Find("KillsLabel");
        newBadge.transform.position = new Vector3(((GameObject)badgeList[2]).transform.position.x, newBadge.transform.position.y, newBadge.transform.position.z);

        newBadge = badgeInstantiator.InstantiatePlayerBadge(Badge.LastSeason, playerInfo, true);
        newBadge.transform.parent = badgeBoard.transform;
        delta += separation;
        newBadge.transform.localPosition = new Vector3(delta, 0, 0);
        newBadge.transform.localScale = badgeScale;
        badgeList.Add(newBadge);
        newBadge = GameObject.Find("LastSeasonLabel");
        newBadge.transform.position = new Vector3(((GameObject)badgeList[3]).transform.position.x, newBadge.transform.position.y, newBadge.transform.position.z);

        newBadge = badgeInstantiator.InstantiatePlayerBadge(Badge.Top8P, playerInfo, true);
        newBadge.transform.parent = badgeBoard.transform;
        delta += separation;
        newBadge.transform.localPosition = new Vector3(delta, 0, 0);
        newBadge.transform.localScale = badgeScale;
        badgeList.Add(newBadge);
        newBadge = GameObject.Find("TopLabel");
        // The top-20 text appears only for rank 20 or better in the Warriors league in random
        // mode. Otherwise a rankRelative above 8 shows the league text, and anything else shows
        // top-50.
        if (playerInfo.rankInLeague <= 20 && playerInfo.league == (int) League.Warriors && playerInfo.leagueMode == (int) GlobalVars.LeagueMode.RandomLeague)
        {
            newBadge.GetComponent<SpriteText>().Text = Localization.get(Messages.BadgeTop20);
        }
        else
        {
            newBadge.GetComponent<SpriteText>().Text = playerInfo.rankRelative > 8 ? Localization.get(Messages.League) : Localization.get(Messages.BadgeTop50);
        }
        newBadge.transform.position = new Vector3(((GameObject)badgeList[4]).transform.position.x, newBadge.transform.position.y, newBadge.transform.position.z);

        newBadge = badgeInstantiator.InstantiatePlayerBadge(Badge.Record, playerInfo, true);
        newBadge.transform.parent = badgeBoard.transform;
        delta += separation;
        newBadge.transform.localPosition = new Vector3(delta, 0, 0);
        newBadge.transform.localScale = badgeScale;
        badgeList.Add(newBadge);
        newBadge = GameObject.Find("RecordLabel");
        newBadge.transform.position = new Vector3(((GameObject)badgeList[5]).transform.position.x, newBadge.transform.position.y, newBadge.transform.position.z);
    }
}
