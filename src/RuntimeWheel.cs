/*
 * Per-wheel runtime data that CarSetupNoTorque.Setup fills in for the car control.
 */
using UnityEngine;

[System.Serializable]
public class RuntimeWheel 
{
	public WheelCollider	wheelCollider;
	public Transform		wheelGraphic;
	public bool				driveWheel			= false;
	public float			brakeTorque			= 0.0f;
}
