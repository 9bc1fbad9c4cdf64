using UnityEngine;

/// <summary>
/// One wheel of a car as set in the inspector; CarSetupNoTorque.Setup builds its WheelCollider
/// and RuntimeWheel from it.
/// </summary>
[System.Serializable]
public class SetupWheel
{
	public Transform	wheelGraphic;
	public float		suspensionSpring;
	public float		suspensionDamping;
	public float		suspensionLenght;
	public bool			driveWheel			= false;
	public float		brakeTorque			= 0.0f;
}
