/*
 * Stores up to MAX_POINTS samples of position, velocity and z angle, which SaveTrajectory records
 * and replays.
 */
using UnityEngine;

public class TrajectoryData : MonoBehaviour 
{
	public const int MAX_POINTS = 1000;
	public AIRespawnPoints[] respawnPoints = new AIRespawnPoints[MAX_POINTS];
}

[System.Serializable]
public class AIRespawnPoints 
{
	public Vector3 position;
	public Vector3 velocity;
	public float angle;
}
