/*
 * Keeps a saved running total of race time in centiseconds and reports it in minutes, at 6000
 * centiseconds per minute.
 */
using UnityEngine;

public class TotalPlayTime
{
	private const string SAVE_KEY = "TotalTimeRacing";

	public static void AddRaceTime(int timeInCentiseconds)
	{
		ValteRixPlayerPrefs.SetInt(SAVE_KEY, ValteRixPlayerPrefs.GetInt(SAVE_KEY) + timeInCentiseconds);
	}

	public static float GetTotalRaceTimeInMinutes()
	{
		return ValteRixPlayerPrefs.GetInt(SAVE_KEY) / 6000.0f;
	}
}
