/*
 * Holds the recorded track as slices of points and answers lookups on them: the nearest point, the
 * point at a position, and advancing a position by one point. Slices are linked by split points
 * naming another slice and point index, so Tick can branch into or continue onto another slice. A
 * slice with no split at its last point ends the path.
 */
using UnityEngine;

public class TrackData : MonoBehaviour
{
	public TrackSlice[] slices;
	
	void Start()
	{
		for (int i = 0; i < slices.Length; i++)
		{
			slices[i].sliceIndex = i;
		}
	}

	public Vector2 GetClosestPoint(Vector2 position)
	{
		Vector2 bestTarget = Vector2.zero;
		float bestDistance = float.PositiveInfinity;
		for (int i = 0; i < slices.Length; i++)
		{
			for (int j = 0; j < slices[i].points.Length; j++)
			{
				float sqrDist = (position - slices[i].points[j].position).sqrMagnitude;
				if (bestDistance > sqrDist)
				{
					bestDistance = sqrDist;
					bestTarget = slices[i].points[j].position;
				}
			}
		}
		return bestTarget;
	}

	public TrackPoint GetTrackPoint(TrackSimulatedPosition position)
	{
		return slices[position.sliceIndex].points[position.pointIndex];
	}

	/// <summary>
	/// Finds the nearest point by squared distance over all slices, or only over slices of
	/// trackPiece when one is given. With no points it returns slice 0, point 0.
	/// </summary>
	public TrackSimulatedPosition GetBestTrackPoint(Transform trackPiece, Vector2 position)
	{
		TrackSimulatedPosition bestPosition = new TrackSimulatedPosition();
		float bestDistance = float.PositiveInfinity;
		for (int i = 0; i < slices.Length; i++)
		{
			// Check if target trackpiece is found and if current slice is in the target trackpiece
			if (trackPiece != null && slices[i].correspondingTrackPiece != trackPiece)
			{
				continue;
			}

			for (int j = 0; j < slices[i].points.Length; j++)
			{
				float sqrDist = (position - slices[i].points[j].position).sqrMagnitude;
				if (bestDistance > sqrDist)
				{
					bestDistance = sqrDist;
					bestPosition.sliceIndex = i;
					bestPosition.pointIndex = j;
				}
			}
		}
		return bestPosition;
	}

	// Returns false if slice has ended
	public bool Tick(TrackSimulatedPosition position)
	{
		// With followPlayerChance 0.5, every split becomes an even coin flip.
		return Tick(position, null, 0.5f);
	}

	public bool Tick(TrackSimulatedPosition position, Transform playerBase, float followPlayerChance)
	{
		TrackPoint trackPoint = slices[position.sliceIndex].points[position.pointIndex];
		if (position.pointIndex + 1 < slices[position.sliceIndex].points.Length)
		{
			if (trackPoint.splitPointSliceIndex >= 0)
			{
				// chance is the probability of staying on the current slice: followPlayerChance
				// when this slice is the player's piece, its complement when the split leads
				// there, and 0.5 otherwise. A value of 0.8 keeps a car on the player's piece 80%
				// of the time.
				float chance = 0f;
				if (slices[position.sliceIndex].correspondingTrackPiece == playerBase)
				{
					chance = followPlayerChance;
				}
				else if (slices[trackPoint.splitPointSliceIndex].correspondingTrackPiece == playerBase)
				{
					chance = 1f - followPlayerChance;
				}
				else
				{
					chance = 0.5f;
				}
				
				if (Random.value <= chance)
				{
					// regular move
					position.pointIndex++;
				}
				else
				{
					// return to next slice
					position.sliceIndex = trackPoint.splitPointSliceIndex;
					position.pointIndex = trackPoint.splitPointPointIndex;
				}
			}
			else
			{
				// regular move
				position.pointIndex++;
			}
		}
		else if (trackPoint.splitPointSliceIndex >= 0)
		{
			// return to next slice
			position.sliceIndex = trackPoint.splitPointSliceIndex;
			position.pointIndex = trackPoint.splitPointPointIndex;
		}
		else
		{
			// job done, cannot move anymore
			return false;
		}
		return true;
	}
}
