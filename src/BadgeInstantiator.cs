/*
 * Turns a player's multiplayer stats into badges. Wins, kills and win streak climb a ladder of
 * limits; last season and league take the league's index as their level; record takes the best
 * RecordBadge over all tracks; top 20 has a single level. Each badge kind has one prefab per
 * level, and a level of -1 means the player has not earned that badge. The Top8P slot of the
 * badge board shows Top20 for the twenty best of the random Warriors league, League when the
 * player is outside the top 8 % of the league, and Top8P otherwise, as the labels RankStats puts
 * under it.
 */
using UnityEngine;

public class BadgeInstantiator : MonoBehaviour
{
	// Stat needed for each level, lowest first.
	public int[] winsLimits = new int[] { 1, 5, 10, 50, 100 };
	public int[] killsLimits = new int[] { 10, 50, 100, 500, 1000 };
	public int[] winStreakLimits = new int[] { 2, 3, 5, 7, 10 };

	// One prefab per level, lowest first: the limits above, the five leagues from Rookies up, the
	// four RecordBadge outcomes from OldWeeklyRecord up, and a single Top20 badge.
	public GameObject[] winsBadges;
	public GameObject[] killsBadges;
	public GameObject[] winStreakBadges;
	public GameObject[] lastSeasonBadges;
	public GameObject[] top8Badges;
	public GameObject[] recordBadges;
	public GameObject[] leagueBadges;
	public GameObject[] top20Badges;

	// Shown in a slot whose badge the player has not earned, when the caller asks for it.
	public GameObject emptyBadge;

	public static string GetName(Badge badge)
	{
		switch (badge)
		{
		case Badge.Kills:
			return Localization.get(Messages.BadgeKills);
		case Badge.LastSeason:
			return Localization.get(Messages.BadgeLastSeason);
		case Badge.Record:
			return Localization.get(Messages.BadgeRecord);
		case Badge.Top8P:
			return Localization.get(Messages.BadgeTop50);
		case Badge.Wins:
			return Localization.get(Messages.BadgeWins);
		case Badge.WinStreak:
			return Localization.get(Messages.BadgeWinStreak);
		case Badge.League:
			return Localization.get(Messages.League);
		case Badge.Top20:
			return Localization.get(Messages.BadgeTop20);
		default:
			return Localization.get(Messages.BadgeUnknown);
		}
	}

	/// <summary>
	/// The badge kind that the given slot of the badge board shows for this player: only the Top8P
	/// slot changes, into Top20 or League.
	/// </summary>
	public Badge GetSlotBadge(Badge slot, ValterixPlayer player)
	{
		if (slot != Badge.Top8P)
			return slot;
		if (IsTop20(player))
			return Badge.Top20;
		return player.rankRelative > 8 ? Badge.League : Badge.Top8P;
	}

	/// <summary>
	/// The badge whose level lies highest on its own ladder; ties go to the rarer badge. None when
	/// the player's stats are unknown.
	/// </summary>
	public Badge GetBestPlayerBadge(ValterixPlayer player)
	{
		if (player == null)
			return Badge.None;

		Badge[] candidates = new Badge[] {
			GetSlotBadge(Badge.Top8P, player), Badge.Record, Badge.WinStreak, Badge.Wins, Badge.Kills, Badge.LastSeason
		};
		Badge best = Badge.None;
		float bestStrength = 0;
		foreach (Badge badge in candidates)
		{
			float strength = (GetValue(badge, player) + 1) / (float)GetPrefabs(badge).Length;
			if (strength > bestStrength)
			{
				best = badge;
				bestStrength = strength;
			}
		}
		return best;
	}

	/// <summary>
	/// The player's level of a badge, or -1 when the badge is not earned.
	/// </summary>
	public int GetValue(Badge badge, ValterixPlayer player)
	{
		if (player == null)
			return -1;

		switch (badge)
		{
		case Badge.Wins:
			return GetLevel(winsLimits, player.wins);
		case Badge.Kills:
			return GetLevel(killsLimits, player.kills);
		case Badge.WinStreak:
			return GetLevel(winStreakLimits, player.winStreak);
		case Badge.LastSeason:
			return GetLeagueLevel(player.lastLeague);
		case Badge.Record:
			return player.RecordBadge - 1;
		case Badge.Top8P:
			return player.rankRelative <= 8 ? GetLeagueLevel(player.league) : -1;
		case Badge.League:
			return GetLeagueLevel(player.league);
		case Badge.Top20:
			return IsTop20(player) ? 0 : -1;
		default:
			return -1;
		}
	}

	/// <summary>
	/// The highest limit of the badge's ladder that value has reached, or 0 when it has reached
	/// none. RankStats keeps the last one seen, so a bigger answer means a new badge level.
	/// </summary>
	public int GetCurrentLimit(Badge badge, int value)
	{
		int[] limits = GetLimits(badge);
		int level = GetLevel(limits, value);
		return level < 0 ? 0 : limits[level];
	}

	public GameObject InstantiatePlayerBadge(Badge badge, int level)
	{
		return (GameObject)Instantiate(GetPrefabs(badge)[level]);
	}

	/// <summary>
	/// The badge the given slot shows for the player; when it is not earned, the empty badge if
	/// showEmpty, else null.
	/// </summary>
	public GameObject InstantiatePlayerBadge(Badge slot, ValterixPlayer player, bool showEmpty)
	{
		Badge badge = player == null ? slot : GetSlotBadge(slot, player);
		int level = GetValue(badge, player);
		if (level >= 0)
			return InstantiatePlayerBadge(badge, level);
		if (showEmpty)
			return (GameObject)Instantiate(emptyBadge);
		return null;
	}

	private bool IsTop20(ValterixPlayer player)
	{
		return player.rankInLeague <= 20 && player.league == (int)League.Warriors
			&& player.leagueMode == (int)GlobalVars.LeagueMode.RandomLeague;
	}

	private int GetLeagueLevel(int league)
	{
		return league >= 0 && league < (int)League.Number ? league : -1;
	}

	private int GetLevel(int[] limits, int value)
	{
		int level = -1;
		for (int i = 0; i < limits.Length && value >= limits[i]; i++)
			level = i;
		return level;
	}

	private int[] GetLimits(Badge badge)
	{
		switch (badge)
		{
		case Badge.Wins:
			return winsLimits;
		case Badge.Kills:
			return killsLimits;
		case Badge.WinStreak:
			return winStreakLimits;
		default:
			Debug.LogError("Badge " + badge + " has no limits.");
			return new int[0];
		}
	}

	private GameObject[] GetPrefabs(Badge badge)
	{
		switch (badge)
		{
		case Badge.Wins:
			return winsBadges;
		case Badge.Kills:
			return killsBadges;
		case Badge.WinStreak:
			return winStreakBadges;
		case Badge.LastSeason:
			return lastSeasonBadges;
		case Badge.Top8P:
			return top8Badges;
		case Badge.Record:
			return recordBadges;
		case Badge.League:
			return leagueBadges;
		case Badge.Top20:
			return top20Badges;
		default:
			Debug.LogError("Badge " + badge + " has no prefabs.");
			return new GameObject[0];
		}
	}
}
