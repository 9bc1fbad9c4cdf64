/*
 * Each frame copies the rotations of the two real wheels onto the two fake wheels.
 */
using UnityEngine;

public class WheelFaker : MonoBehaviour {
	
	public Transform RealWheelFront;
	public Transform RealWheelBack;
	
	public Transform FakeWheelFront;
	public Transform FakeWheelBack;
	// Update is called once per frame
	void Update () {
		FakeWheelFront.rotation = RealWheelFront.rotation;
		FakeWheelBack.rotation = RealWheelBack.rotation;
	}
}
