/*
 * Posts a player's league statistics to the best-players web server as a form, only for players
 * ranked within the top ten of their league. RaceRewards holds three integer rewards. Inform is a
 * coroutine and must be run with StartCoroutine so that it suspends on the WWW request until a
 * reply or an error arrives. The reply is only logged.
 */
using System.Collections;
using UnityEngine;

public class RaceRewards
{
    public int cash, mp, points;
    /// <summary>
    /// Starts all three rewards at zero; the other constructor copies its arguments.
    /// </summary>
    public RaceRewards()
    {
        cash    = 0;
        mp      = 0;
        points  = 0;
    }

    public RaceRewards(int cash, int mp, int points)
    {
        this.cash   = cash;
        this.mp     = mp;
        this.points = points;
    }
}

public static class BestPlayersServer
{
    /// <summary>
    /// A rankInLeague of 10 or lower, including zero or negative, is sent; 11 and above skips the
    /// request entirely.
    /// </summary>
    const int THRESHOLD_TO_INFORM_BADGES = 10;

    public static IEnumerator Inform(ValterixPlayer playerInfo)
    {
        if(playerInfo.rankInLeague<=THRESHOLD_TO_INFORM_BADGES)
        {
            WWWForm form = new WWWForm();
            form.AddField("infoleaguemode", playerInfo.leagueMode);
            form.AddField("infoid", playerInfo.myId);
            form.AddField("infoseasonid", playerInfo.seasonId);
            form.AddField("infodaysleft", playerInfo.daysLeft);
            form.AddField("infobestleague", playerInfo.bestLeague);
            form.AddField("infobestrankinbestleague", playerInfo.bestRankInBestLeague);
            form.AddField("infobesttime", playerInfo.bestTime);
            form.AddField("infokills", playerInfo.kills);
            form.AddField("infolastleague", playerInfo.lastLeague);
            form.AddField("infoleague", playerInfo.league);
            form.AddField("infopodiumcount", playerInfo.podiumCount);
            form.AddField("infopodiumruns", playerInfo.podiumRuns);
            form.AddField("inforacecount", playerInfo.raceCount);
            form.AddField("inforankinleague", playerInfo.rankInLeague);
            form.AddField("inforankrelative", playerInfo.rankRelative);
            form.AddField("inforuns", playerInfo.runs);
            form.AddField("infoscore", playerInfo.score);
            form.AddField("infotop50", playerInfo.top50);
            form.AddField("infowins", playerInfo.wins);
            form.AddField("infowinstreak", playerInfo.winStreak);
            form.AddField("infowinstreakcount", playerInfo.winStreakCount);
            form.AddField("inforecordbadge", playerInfo.RecordBadge);
            
            // Career league mode sends 13 per-track entries, so hasRecordInLevel must hold at
            // least 13 items there; every other mode sends tracknumber 0 and no track fields.
            int recordCount = playerInfo.leagueMode == (int)GlobalVars.LeagueMode.CareerLeague ? 13 : 0;
            form.AddField("tracknumber", recordCount);
            
            for(int track = 0; track < recordCount; ++track)
            {
                // Each track adds a pair of fields suffixed with its index, e.g.
                // infohasrecordinlevel0 and besttimetrack0; a track with no stored best time sends
                // -1.
                form.AddField("infohasrecordinlevel"+track, playerInfo.hasRecordInLevel[track]);
                form.AddField("besttimetrack"+track, ValteRixPlayerPrefs.GetInt("LevelBestTime"+track, -1));
            }
                

            WWW www = new WWW(ValterixSettings.bestPlayersServerUrl, form);
            yield return www;
            // On a network error the coroutine logs and stops without reading the reply text.
            if (www.error != null)
            {
                Debug.LogError("Could not contact Best Players Server");
                yield break;
            }

            Debug.Log("Answer: " + www.text);
        }
    }
}
