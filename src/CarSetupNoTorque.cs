/*
 * Applies inspector tuning to the car. Setup sets the rigidbody's mass and centre of mass, copies
 * the driving values to the CarControlNoTorque on the same object, and creates one WheelCollider
 * child per SetupWheel entry. It records each collider with its graphic and settings in a
 * RuntimeWheel. The editor gizmo shows where each wheel would sit at full suspension travel.
 */
using UnityEngine;

public class CarSetupNoTorque : MonoBehaviour 
{
	public Transform	centerOfMass;
	public SetupWheel[]	wheels;

	public float		stabilityDownforce = 10.0f;	

	public float		weight = 1500.0f;
	public float		topSpeed = 20.0f;
	public float		topSpeedFullTorque = 1.0f;
	public float		acceleration = 50.0f;
	public float		boostForce = 20.0f;
	public float		boostTimePerFlip = 1.0f;
	public float		rotationSpeed = 100.0f;

	public void Setup() 
	{
		// With no wheels it logs and returns before touching the rigidbody or the car control.
		if(wheels.Length == 0) {
			Debug.LogError("Wheels not set in CarSetup");
			return;
		}

		CarControlNoTorque carc = GetComponent<CarControlNoTorque>();
		rigidbody.mass = weight;

		rigidbody.centerOfMass = centerOfMass.localPosition;

		carc.acceleration = acceleration;
		// Torque scales with mass, so the defaults give 100 * 1500 = 150000.
		carc.rotationTorque = rotationSpeed * weight;
		carc.topSpeed = topSpeed;
		// Clamped to 1..topSpeed-1. With topSpeed 20, a value of 25 becomes 19. If topSpeed is
		// below 2, the Max makes it 1.
		carc.topSpeedFullTorque = Mathf.Max(1.0f, Mathf.Min(topSpeedFullTorque, topSpeed-1));
		carc.boostForce = boostForce;
		carc.boostTimePerFlip = boostTimePerFlip;
		carc.stabilityDownforce = stabilityDownforce;

		carc.wheels = new RuntimeWheel[wheels.Length];

		// Create colliders
		for (int i = 0; i < wheels.Length; ++i) {
			GameObject colliderObject = new GameObject("WheelCollider" + (i + 1));
			colliderObject.layer = LayerMask.NameToLayer("Car");
			Vector3 pos = wheels[i].wheelGraphic.localPosition;
			// Colliders take the graphic's local x and y but sit on the car's local z = 0 plane.
			pos.z = 0;

			colliderObject.transform.parent = transform;
			colliderObject.transform.localPosition = pos;
			colliderObject.transform.localRotation = wheels[i].wheelGraphic.localRotation * Quaternion.Euler(0,90,0);

			WheelCollider wc = colliderObject.AddComponent<WheelCollider>();

			JointSpring spring = new JointSpring();
			spring.spring = wheels[i].suspensionSpring;
			spring.damper = wheels[i].suspensionDamping;
			spring.targetPosition = 0;

			// Radius comes from the graphic's y scale. It is half of that normally, or 0.8 of it
			// when the root object has a WheelFaker.
			wc.radius = wheels[i].wheelGraphic.localScale.y;
			if(wc.transform.root.GetComponent<WheelFaker>() == null) {
				wc.radius *= 0.5f;
			}
			else {
				wc.radius *= 0.8f;
			}

			wc.suspensionSpring = spring;
			wc.suspensionDistance = wheels[i].suspensionLenght;
			
			carc.wheels[i] = new RuntimeWheel();
			carc.wheels[i].driveWheel = wheels[i].driveWheel;
			carc.wheels[i].wheelCollider = wc;
			carc.wheels[i].wheelGraphic = wheels[i].wheelGraphic;
			carc.wheels[i].brakeTorque = wheels[i].brakeTorque;
		}
	}

	void OnDrawGizmosSelected() 
	{
		for (int i = 0; i < wheels.Length; ++i) {
			if(wheels[i].wheelGraphic) {
				// Uses the same half-scale radius as the non-WheelFaker collider, drawn
				// suspensionLenght below the graphic along its up axis.
				float r = wheels[i].wheelGraphic.localScale.y * 0.5f;
				Gizmos.DrawWireSphere(wheels[i].wheelGraphic.transform.position - wheels[i].wheelGraphic.transform.up * wheels[i].suspensionLenght, r);
			}
		}
	}
}
