/*
 * Slows cars that enter this trigger, then fires OnDeath on this object. Contact in a normal
 * collision, other than with a flame, removes its mesh renderer and box collider.
 */
using UnityEngine;

public class SpeedReducer : MonoBehaviour {
	public float appliedForce = 10000000.0f;
	
	void OnTriggerEnter(Collider collider) {
		// Colliders that carry a FlameHelper are ignored.
		if (collider.GetComponent<FlameHelper>() != null) {
			return;
		}
		if (collider.gameObject.layer == 8) {
			// The push is opposite to the velocity and scales with it. A velocity of (20,0,0)
			// gives a force of (-2e8,0,0).
			collider.attachedRigidbody.AddForce((-appliedForce) * collider.attachedRigidbody.velocity);
		}
		// Sent to this object with -1 as the aggressor; it also fires for colliders that are not
		// on layer 8.
		SendMessage("OnDeath", -1, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnCollisionEnter(Collision collision) {
		if (collision.collider.GetComponent<FlameHelper>() != null) {
			return;
		}
		
		Destroy(gameObject.GetComponent<MeshRenderer>());
		Destroy(gameObject.GetComponent<BoxCollider>());
	}
}
