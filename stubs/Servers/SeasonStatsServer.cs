// Stand-in for the game's season stats server (seasons_functions.php?op=user_info), to which
// src/BestPlayersServer.cs posts the season stats of a player among the best of his league: it
// keeps the last stats each player posted in each league mode, and answers with the number of
// players whose stats it holds for that season and league mode.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public static class SeasonStatsServer
{
    private static readonly Dictionary<string, Dictionary<string, string>> stats = new Dictionary<string, Dictionary<string, string>>();

    // The stats (the posted fields) a player last posted in a league mode, or null.
    public static Dictionary<string, string> StatsOf(int id, int leagueMode)
    {
        lock (stats)
        {
            Dictionary<string, string> posted;
            return stats.TryGetValue(leagueMode + "/" + id, out posted) ? posted : null;
        }
    }

    [ModuleInitializer]
    internal static void Register()
    {
        StandInServers.Route("seasons_functions.php", Answer);
        StandInServers.OnReset(delegate { lock (stats) { stats.Clear(); } });
    }

    private static string Answer(ServerRequest request)
    {
        string op, id, mode, season;
        if (!request.Query.TryGetValue("op", out op) || op != "user_info"
            || !request.Form.TryGetValue("infoid", out id) || !request.Form.TryGetValue("infoleaguemode", out mode)
            || !request.Form.TryGetValue("infoseasonid", out season))
        {
            return "0";
        }
        lock (stats)
        {
            stats[mode + "/" + id] = new Dictionary<string, string>(request.Form);
            int players = 0;
            foreach (KeyValuePair<string, Dictionary<string, string>> entry in stats)
            {
                if (entry.Key.StartsWith(mode + "/") && entry.Value["infoseasonid"] == season)
                {
                    players++;
                }
            }
            return players.ToString();
        }
    }
}
