/*
 * Turns its object about local z by -speed degrees every fixed physics step.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {

    public float speed = 2.0f;

    void FixedUpdate()
    {
		transform.Rotate( 0, 0, -speed );
    }
}
