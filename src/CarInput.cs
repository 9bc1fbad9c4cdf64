/*
 * Holds accelerate, rotate and shoot values read by the car controller.
 */
using UnityEngine;

public class CarInput : MonoBehaviour {
	public float accelerate = 0;
	public float rotate = 0;
	public float shoot = 0;

	public void Reset() {
		accelerate = -1f;
		rotate = 0;
		shoot = 0;
	}
}
