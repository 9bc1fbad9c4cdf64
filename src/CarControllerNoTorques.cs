using UnityEngine;

[System.Serializable]
public class RaceCarDefinition
{
	#region Public Members

	public string name;
	public ControllerType type = ControllerType.AINormal;
	public CarData carData;
	public float speedSimulationFactor = 1.0f;
	public bool hasShieldConsumable;
	public bool hasMissilesConsumable;
	public bool hasBoostConsumable;
	public DriverProfile driverProfile;
	public float targetOffsetStart;
	public float targetOffsetEnd;
	public Badge badgeType;
	public int badgeLevel = -1;

	public bool UseRandomVisual
	{
		get { return useRandomVisual; }
		set { useRandomVisual = value; }
	}

	#endregion

	#region Members related to the Cars

	// non serialized vars
	[System.NonSerialized] public GameObject car;

	#endregion

	#region Private Members

	// generate random visual dynamically at the Race start
	private bool useRandomVisual;

	#endregion
}

/// <summary>
/// Values for the rewards you can get on the races
/// </summary>
public static class RewardAmounts
{
	public static int[] bossRewardTable = {4, 6, 10, 6, 10, 16, 8, 12, 20, 10, 15, 25, 15, 20, 35}; // mp reward for winning each boss race, in the order the bosses are unlocked

	#region Public Functions & Methods
	/// <summary>
	/// Returns the rewards for a given position on a boss race (place is 0-4)
	/// </summary>
	/// <returns>The for boss race.</returns>
	/// <param name="place">Place.</param>
	public static RaceRewards GetRewardsForBossRace(int place, int bossIndex)
	{
		RaceRewards r = new RaceRewards();

		switch (place)
		{
		case 0:  r.cash = 5000; if (bossIndex < bossRewardTable.Length) r.mp = bossRewardTable[bossIndex]; else r.mp = (bossIndex + 1) * 10; break;
		case 1:  r.cash = 3750; break;
		case 2:  r.cash = 2500; break;
		case 3:  r.cash = 1250; break;
		case 4:  r.cash = 625;  break;
		}

		return r;
	}

	/// <summary>
	/// Returns the rewards for a given position on a singleplayer quickrace (place is 0-4)
	/// </summary>
	/// <returns>The for singleplayer race.</returns>
	/// <param name="difficulty">Difficulty.</param>
	/// <param name="place">Place.</param>
	public static RaceRewards GetRewardsForSingleplayerRace(int difficulty, int place, SpecialRule specialRule)
	{
		RaceRewards r = new RaceRewards();

		int firstPlacePrize = 1000 + difficulty * 1000;

		if (specialRule == SpecialRule.WinnerTakesAll)
		{
			if (place == 0)
				r.cash = 2 * firstPlacePrize;
		}
		else
		if (specialRule == SpecialRule.BonusTrack)
		{
			r.cash = 0;
		}
		else
		switch (place)
		{
		case 0:  r.cash = firstPlacePrize; break; // 1st: 1000 + difficulty*1000
		case 1:  r.cash = firstPlacePrize * 3 / 4; break; // 2nd: 3 / 4 of 1st
		case 2:  r.cash = firstPlacePrize / 2; break; // 3rd: 1/2 of 1st
		case 3:  r.cash = firstPlacePrize / 4; break; // 4th: 1/4 of 1st
		case 4:  r.cash = firstPlacePrize / 8; break; // 5th: 1/8 of 1st
		}

		return r;
	}
	
	private static readonly int[] rewardMpNormal = { 3,  2,  1,  0,  0,  0,  0,  0 }; 
	private static readonly int[] rewardPointsNormal = { 10, 8,  6,  4,  2, -2, -4, -6 };
	private static readonly int[][] rewardCashNormal = new int[][] 
	{
		new int[] { 5000, 2500, 1250, 625, 337, 0, 0, 0},
		new int[] { 6000, 3000, 1500, 750, 375, 0, 0, 0},
		new int[] { 7000, 3500, 1750, 875, 437, 0, 0, 0},
		new int[] { 8000, 4000, 2000, 1000, 500, 0, 0, 0},
		new int[] { 9000, 4500, 2250, 1125, 565, 0, 0, 0},
	};

	/// <summary>
	/// Returns the rewards for a given position on a multiplayer normal race (place is 0-7)
	/// </summary>
	/// <returns>The for multiplayer normal race.</returns>
	/// <param name="league">League.</param>
	/// <param name="place">Place.</param>
	public static RaceRewards GetRewardsForMultiplayerNormalRace(League league, int place)
	{
		RaceRewards r = new RaceRewards();

		r.mp = rewardMpNormal[place];
		r.points = rewardPointsNormal[place];

		if (league != League.Invalid)
			r.cash = rewardCashNormal[(int)league][place];

		return r;
	}

	/// <summary>
	/// Gets the bet amount for multi player bet race.
	/// </summary>
	/// <returns>The bet amount for multi player bet race.</returns>
	/// <param name="l">The league.</param>
	public static int GetBetAmountForLeague(League l)
	{
		switch (l)
		{
		case League.Rookies:
			return 3000;
		case League.Thugs:
			return 3500;
		case League.Mercenaries:
			return 4000;
		case League.Raiders:
			return 4500;
		case League.Warriors:
			return 5000;
		default:
			return 0;
		}
	}

	private static readonly int[] rewardMpBet = { 10, 6, 3,  2, 1, 1, 1, 1 };
	private static readonly int[] rewardPointsBet = { 25, 20, 15, 10,  5, 4, 3, 2 };

	/// <summary>
	/// Returns the rewards for a given position on a multiplayer bet race (place is 0-7, cash only for 0-3)
	/// </summary>
	/// <returns>The for multiplayer bet race.</returns>
	/// <param name="league">League.</param>
	/// <param name="place">Place.</param>
	/// <param name="bettingPot">Betting pot.</param>
	public static RaceRewards GetRewardsForMultiplayerBetRace(League league, int place, int bettingPot)
	{
		RaceRewards r = new RaceRewards();

		r.mp = rewardMpBet[place];
		r.points = rewardPointsBet[place];

		switch (place)
		{
		case 0:  r.cash = bettingPot * 325 / 1000; break;
		case 1:  r.cash = bettingPot * 225 / 1000; break;
		case 2:  r.cash = bettingPot * 175 / 1000; break;
		case 3:  r.cash = bettingPot * 150 / 1000; break;
		}

		return r;
	}

	#endregion
}

[System.Serializable]
public class CarDefinition
{
	#region Public Members

	public string name;
	public int performanceIndexRelativeToPlayer;
	public CarData carData;

	#endregion

	#region Private Members
	#endregion

	#region Public Functions & Methods
	#endregion

	#region Private Functions & Methods
	#endregion
}

public static class TrackUtils
{
	#region Public Properties

	#endregion

	#region Public Functions & Methods

	/// <summary>
	/// Gets an index of a random track, from all the available tracks in the Track enum
	/// </summary>
	/// <returns>Used to retrieve the new track</returns>
	public static int GetRandomTrack()
	{
		return Random.Range(0, (int)Track.Number);
	}

	public static int GetRandomTrackForAllNitro()
	{
		int r;
		Track t;

		do
		{
			r = Random.Range(0, (int)Track.Number);
			t = (Track)r;

		} while (t == Track.DoomedDistrict || t == Track.WinterHazard);

		return r;
	}

	#endregion

	#region Private Properties

	#endregion

	#region Private Functions & Methods
	#endregion
}
