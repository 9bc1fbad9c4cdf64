/*
 * Moves a debris piece along its own ballistic path, with no rigidbody, and destroys it after
 * duration seconds.
 */
using UnityEngine;

public class ExplosionPart : MonoBehaviour {
    public Vector3 velocity;
    public Vector3 randomVelocity;
    private Vector3 currentVelocity;
    private Vector3 gravity;
    public float duration = 2.0f;

    void Start () {
        currentVelocity = velocity;
        // Random.value lies in [0,1], so each axis only gains between zero and the full
        // randomVelocity on top of velocity.
        currentVelocity.x += Random.value * randomVelocity.x;
        currentVelocity.y += Random.value * randomVelocity.y;
        currentVelocity.z += Random.value * randomVelocity.z;


        gravity = Physics.gravity;

        Destroy(gameObject, duration);
    }

    void Update () {
        // Steps velocity by gravity and then position by velocity each frame.
        currentVelocity += gravity * Time.deltaTime;
        transform.position += currentVelocity * Time.deltaTime;
    }
}
