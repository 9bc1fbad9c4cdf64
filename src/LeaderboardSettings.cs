using System;
using UnityEngine;

public class LeaderboardSettings : ScriptableObject
{	
	// these are the identifiers for each of the leaderboards.
	// they need to be setup in the iTunes connect and google play
	public static string[] leaderboardIDs = 
	{
		/*01*/"LEADERBOARD_ID_01", /*Venice Beach*/
		/*02*/"LEADERBOARD_ID_02", /*Everglades*/
		/*03*/"LEADERBOARD_ID_03", /*West Texas*/
		/*04*/"LEADERBOARD_ID_04", /*Crazy Mayhem*/
		/*05*/"LEADERBOARD_ID_05", /*Roller Power*/
		/*06*/"LEADERBOARD_ID_06", /*Dead End Ave*/
		/*07*/"LEADERBOARD_ID_07", /*Ghostville*/
		/*08*/"LEADERBOARD_ID_08", /*Neon City*/
		/*09*/"LEADERBOARD_ID_09", /*Arctic Smash*/
		/*10*/"LEADERBOARD_ID_10", /*Chinatown*/
		/*11*/"LEADERBOARD_ID_11", /*New York*/	
		/*12*/"LEADERBOARD_ID_12", /*Alcatraz*/
		/*13*/"LEADERBOARD_ID_13", /*Yellowstone*/
	};

	/// <summary>
	/// Gets the leaderboard ID
	/// </summary>
	/// <returns>
	/// The string corresponding to the index. Special Track shows Special Rule leaderboard. 
	/// In multiplayer shows multiplayer leaderboard
	/// </returns>
	/// <param name='index'>
	/// Index of the track
	/// </param>
	public static string GetLeaderboardID (int index)
	{
		if (RaceSettings.Instance.specialRule == SpecialRule.NoWeapon)
		{
			return "LEADERBOARD_ID_NO_WEAPONS";
		}
		else if (RaceSettings.Instance.specialRule == SpecialRule.AllNitro)
		{
			return "LEADERBOARD_ID_NO_TOLERANCE";
		}
		else if (GlobalVars.gameMode == GlobalVars.GameMode.Multiplayer && GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague)
		{
			return "LEADERBOARD_ID_MULTIPLAYER";
		}
		else
		{
			return LeaderboardSettings.leaderboardIDs[index];
		}
	}
}
