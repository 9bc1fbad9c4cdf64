/*
 * One tick's snapshot of a car's 2D position, velocity, rotation and grounded flag.
 */
using UnityEngine;

public struct StoredData
{
	public int tick;

	public Vector2 position;

	public Quaternion rotation;

	public Vector2 velocity;

	public bool isGrounded;
}
