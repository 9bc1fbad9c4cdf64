/*
 * Maps a world x position to a camera height through a curve placed at the object's position.
 */
using UnityEngine;

public class CameraRail : MonoBehaviour
{
	public AnimationCurve rail;
	
	public float minX;
	public float maxX;
	
	float xOffset;
	float yOffset;
	
	void Awake ()
	{
		RecalculateMinMax ();
		
		xOffset = transform.position.x;
		yOffset = transform.position.y;
	}
	
	public void RecalculateMinMax ()
	{
		// Needs at least one key. With keys at 0 and 50 and the object at x=10, minX is 10 and
		// maxX is 60.
		minX = rail.keys [0].time + transform.position.x;
		maxX = rail.keys [rail.keys.Length - 1].time + transform.position.x;
	}
	
	public float GetHeightAt (float position)
	{
		// Offsets are fixed at Awake, so GetHeightAt(35) evaluates the curve at 25.
		return yOffset + rail.Evaluate (position - xOffset);
	}
}
