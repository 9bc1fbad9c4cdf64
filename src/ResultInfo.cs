/*
 * Holds one race's results for the player; MultiplayerResult finds it in the scene and reads
 * position, time, kills, race number and reward points.
 */
using UnityEngine;

public class ResultInfo : MonoBehaviour {
	public int raceNumber;
	public int raceTime;
	public int racePosition;
	public int carsDestroyed;
	public int flipsDone;
	public RaceRewards rewardsPosition;
	public int moneyCarDestroyed;
	public int moneyFlipsDone;
	public int moneyCollected;
	public bool isRunningAgainstBoss;

	public int BigCarsDestroyed;
	public int SmallCarsDestroyed;
	public int MediumCarsDestroyed;
}
