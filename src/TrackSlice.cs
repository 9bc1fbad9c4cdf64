/*
 * Holds the recorded points for one track slice. When selected in the editor, it draws a blue cube
 * at each point and green lines joining consecutive points.
 */
using UnityEngine;

public class TrackSlice : MonoBehaviour 
{
	public Transform correspondingTrackPiece;
	public TrackPoint[] points;
	public int sliceIndex;

	public void OnDrawGizmosSelected() 
	{
		if(points==null) return;

		for (int i = 0; i < points.Length; ++i) {
			Gizmos.color = Color.blue;
			Gizmos.DrawCube(points[i].position, Vector3.one);
			if(i+1 < points.Length) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine(points[i].position, points[i+1].position);
			}
		}
	}
}
