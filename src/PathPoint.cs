using UnityEngine;

public class PathPoint : MonoBehaviour 
{
	public PathPointType type;
	public PathPointAction action;
	public bool overrideLanding;
	public float goodAngle = 0.0f;
	public float angleGap = 0.0f; // the gap between low limit and high limit
	public float goodSpeed = 0.0f;
	public float speedGap = 0.0f;

	public Transform target;	// for chasing stuffs
}
