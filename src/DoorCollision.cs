/*
 * Makes a door explode on any collision, leaving the object but removing its mesh and box
 * collider.
 */
using UnityEngine;

public class DoorCollision : MonoBehaviour
{
	
	public GameObject explosion;

	void OnCollisionEnter (Collision collision)
	{
		// Sends OnDeath to every component on this object, including this one. The -1 aggressor is
		// not used here.
		SendMessage ("OnDeath", -1);
	}

	void OnDeath (int aggressor)
	{
		Instantiate (explosion, transform.position, transform.rotation);
		Destroy (gameObject.GetComponent<MeshRenderer>());
		Destroy(gameObject.GetComponent<BoxCollider>());
	}
}
