/*
 * What the matchmaking room knows about one player: the name, the rating and the user data, a
 * serialized CarAndBadges. A rating of -1 means no data has arrived yet, so such players are left
 * out of guest lists and random pals.
 */
using System;
using System.Collections;

[Serializable]
public class MatchmakingPlayerData
{
    public string playerName = string.Empty;
    public int rating = -1;
    public string userData = string.Empty;

    /// <summary>
    /// Orders data by rating, highest first, like MatchmakingPlayer.CompareTo: ratings 900 and
    /// 1200 sort as 1200, 900.
    /// </summary>
    public class Comparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = (MatchmakingPlayerData) x;
            var b = (MatchmakingPlayerData) y;
            return b.rating.CompareTo(a.rating);
        }
    }

    public MatchmakingPlayerData()
    {
    }

    public MatchmakingPlayerData(string playerName, int rating, string userData)
    {
        this.playerName = playerName;
        this.rating = rating;
        this.userData = userData;
    }
}
