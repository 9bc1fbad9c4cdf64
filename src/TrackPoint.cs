/*
 * One recorded sample of planar position, velocity and z angle; both split indices default to -1.
 */
using UnityEngine;

[System.Serializable]
public class TrackPoint
{
	public Vector2 position;
	public Vector2 velocity;
	public float angle;

	public int splitPointSliceIndex = -1;
	public int splitPointPointIndex = -1;
}
