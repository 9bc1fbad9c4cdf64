/*
 * Holds a player's points, name, car number and badge count.
 */
using UnityEngine;

public class PlayerData : MonoBehaviour 
{
	public int points;
	public string playerName;
	public int car;
	public int badges;
}
