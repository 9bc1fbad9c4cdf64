/*
 * Casts a sprite shadow straight down from the parent onto ground layers 10 and 11 each frame. The
 * shadow is tilted to the surface and widened to the car's rotated width. Start caches the
 * half-diagonal and corner angle that Update needs for the width. The shadow hides when nothing is
 * hit, or when a CarControlNoTorque on this object is not simulating.
 */
using UnityEngine;

public class CarShadow : MonoBehaviour
{
	private const int groundLayerMask = (1 << 10) | (1 << 11); // Ground && GroundAI
	
	private CarControlNoTorque carControl;

	public float zDepth = -2;
	public float halfX = 2;
	public float halfY = 0.5f;
	
	Transform parentTransform;
	Transform transformRef;
	
	PackedSprite sprite;
	
	float diagonal;
	float variation;
	
	void Start() {
		transformRef = transform;
		parentTransform = transformRef.parent;
		sprite = GetComponent<PackedSprite>();
		
		carControl = GetComponent<CarControlNoTorque>();
		
		// With halfX 2 and halfY 0.5, diagonal ≈ 2.06 and variation ≈ 0.245 rad.
		diagonal = Mathf.Sqrt(halfX * halfX + halfY * halfY);
		variation = Mathf.Atan2(halfY, halfX);
	}

	void Update() {
		
		if(carControl && !carControl.isSimulating) {
			// hide
			renderer.enabled = false;
			return;
		}
		
		RaycastHit raycastHit;
		if(Physics.Raycast(parentTransform.position, Vector3.down, out raycastHit, Mathf.Infinity, groundLayerMask)) {
			renderer.enabled = true;
			
			Vector3 raycastPointRefPos = raycastHit.point;
			raycastPointRefPos.z = zDepth;
			transformRef.position = raycastPointRefPos;
			transformRef.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(-raycastHit.normal.x, raycastHit.normal.y) * Mathf.Rad2Deg);
			
			float carAngle = parentTransform.rotation.eulerAngles.z * Mathf.Deg2Rad;
			// Horizontal half-extent of the rotated box: at angle 0 it is 2.06·cos(0.245) ≈ 2, and
			// at 90° it is about 0.5.
			float halfWidth = diagonal * Mathf.Max(Mathf.Abs(Mathf.Cos(carAngle + variation)),Mathf.Abs(Mathf.Cos(carAngle - variation)));
			
			// Dividing by normal.y stretches the shadow on slopes. Flat ground, where normal.y is
			// 1, keeps the plain width.
			transformRef.localScale = new Vector3(halfWidth/raycastHit.normal.y, 1, 1);
			
			// Full strength within 10 units, and 0.5 at 20 units. Alpha also falls with the square
			// of normal.y.
			float distanceFade = Mathf.Min(1, 10/raycastHit.distance);
			
			sprite.SetColor(new Color(1, 1, 1, raycastHit.normal.y*raycastHit.normal.y*distanceFade));
		} else {
			renderer.enabled = false;
		}
	}
	
	void OnDrawGizmos() {
		Gizmos.DrawWireCube(transform.parent.position, new Vector3(2*halfX, 2*halfY, 1));
	}
}
