/*
 * Sets the object's yaw to initialRotation on Start. Each frame after that, while isRotating is
 * set, it turns the object about Y by the negated degreesPerSecond scaled by frame time.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour {
	public float degreesPerSecond = 180f;
	public float initialRotation;
	public bool isRotating = true;
	Transform cachedTransform;
	
	void Start() {
		cachedTransform = transform;
		cachedTransform.rotation = Quaternion.Euler(0f, initialRotation, 0f);
	}
	
	void Update () {
		if(isRotating) {
			float degrees = Time.deltaTime * degreesPerSecond;
			cachedTransform.Rotate(0f,-degrees,0f);
		}
	}
}
