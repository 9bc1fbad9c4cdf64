/*
 * A predicted 2D position and velocity at a given time.
 */
using UnityEngine;

public struct PredictionPoint
{
	public float time;

	public Vector2 position;

	public Vector2 velocity;
}
