/*
 * Once a target is assigned, it samples the target's position, velocity and z angle every interval
 * seconds, up to MAX_POINTS, into a list. When disabled, it copies the list into the TrackSlice's
 * points array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveTrackData : MonoBehaviour 
{
	public const int MAX_POINTS = 1000;

	public Rigidbody target;
	public float interval = 1.0f;

	public List<TrackPoint> pointList;
	public TrackSlice data;

	void OnDisable() 
	{
		// save to game object now
		data.points = pointList.ToArray();
	}

	IEnumerator Start() 
	{
		while(target == null)
			yield return new WaitForEndOfFrame();

		pointList = new List<TrackPoint>();

		for (int i = 0; i < MAX_POINTS; i++) {

			TrackPoint point = new TrackPoint();
			// Vector3 values go into Vector2 fields, dropping z.
			point.position = target.position;
			point.velocity = target.velocity;
			point.angle = target.rotation.eulerAngles.z;

			pointList.Add(point);

			yield return new WaitForSeconds(interval);
		}
	}
}
