using UnityEngine;

[ExecuteInEditMode]
public class BridgePart : MonoBehaviour
{
	public Transform[] options;

	// public function called by the car when it makes a leap over the bridge part.
	public void Break(GameObject explosion)
	{
		Instantiate (explosion, transform.position, transform.rotation);
		if (options [0] != null)
			options [0].renderer.enabled = true;	// bridge-with-hole-a
		if (options [1] != null)
			options [1].renderer.enabled = true;	// bridge-with-hole-b
		if (options [2] != null)
			options [2].renderer.enabled = false;	// bridge-with-reflectors-a
		if (options [3] != null)
			options [3].renderer.enabled = false;	// bridge-with-reflectors-b
	}
}
