/*
 * Maps the leagues to their names and back. The names are the League enum's own (Rookies,
 * Thugs, Mercenaries, Raiders, Warriors): they are what the screens show and what the rank
 * server sends as a player's league. Number and Invalid are not leagues: a name that is not one
 * of the five gives Invalid.
 */
using System;

public static class LeagueUtil
{
    public static string GetName(League league)
    {
        return league.ToString();
    }

    public static League GetLeagueFromName(string name)
    {
        for (League league = League.Rookies; league < League.Number; league++)
        {
            if (string.Equals(league.ToString(), name, StringComparison.OrdinalIgnoreCase))
            {
                return league;
            }
        }
        return League.Invalid;
    }
}
