/*
 * A body part that follows a wheel, such as a suspension arm: CarInstantiator (race cars) and
 * GarageGUI (garage cars) point targetLookAt at the car's first wheel graphic. Every frame, after
 * the wheel has moved with its suspension, the part turns about z so that it keeps pointing at the
 * wheel the way it did when it started.
 */
using UnityEngine;

public class CarMovablePart : MonoBehaviour
{
	public Transform targetLookAt;
	
	private Quaternion restRotation;
	private float restAngle;
	
	void Start()
	{
		restRotation = transform.localRotation;
		restAngle = AngleToTarget();
	}
	
	void LateUpdate()
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, AngleToTarget() - restAngle) * restRotation;
	}
	
	// Direction from the part to the target in the frame of the part's parent (the body graphics).
	float AngleToTarget()
	{
		Vector3 direction = transform.parent.InverseTransformPoint(targetLookAt.position) - transform.localPosition;
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	}
}
