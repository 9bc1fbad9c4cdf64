/*
 * Spins two child "Wheel" transforms in opposite directions by a fixed step every frame.
 */
using UnityEngine;

public class RotateWheel : MonoBehaviour
{
	
	Transform RodaDeCima ;
	Transform RodaDeBaixo ;
	
	 /// <summary>
	 /// Degrees around local Z per frame, so the spin speed follows the frame rate.
	 /// </summary>
	 Vector3 RotationVel = new Vector3(0,0,2) ;
	
	// Use this for initialization
	void Start ()
	{
		RodaDeCima = transform.FindChild("RodaDeCima").FindChild("Wheel");
		RodaDeBaixo = transform.FindChild("RodaDeBaixo").FindChild("Wheel");
	}
	
	// Update is called once per frame
	void Update ()
	{
		RodaDeBaixo.Rotate(RotationVel);
		RodaDeCima.Rotate(-RotationVel);
	}
}
