/*
 * Turns this object's collider into a trigger and sends OnBadLand to the root car on every physics
 * step while the trigger overlaps layer 10 or 11.
 */
using UnityEngine;

public class DestroyOnTouch : MonoBehaviour {
	
	CarControlNoTorque root;
	
	void Start () {
		root = transform.root.GetComponent<CarControlNoTorque>();
		collider.isTrigger = true;
	}
	
	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.layer == 10 
			|| collider.gameObject.layer == 11) {
			// The message is also sent from OnTriggerStay, so it repeats for as long as the
			// overlap lasts and not just once.
			root.SendMessage("OnBadLand");
		}
	}
	
	void OnTriggerStay(Collider collider) {
		if (collider.gameObject.layer == 10 
			|| collider.gameObject.layer == 11) {
			root.SendMessage("OnBadLand");
		}
	}
	
}
