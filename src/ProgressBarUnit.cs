/*
 * Shows one bar segment: the first renderer for Inactive, the second for Active, neither for
 * Invisible.
 */
using UnityEngine;

public class ProgressBarUnit : MonoBehaviour {
	public Transform[] units = new Transform[2];

	public void SetState (ProgressBarStates state)
	{
		units[0].renderer.enabled = state == ProgressBarStates.Inactive;
		units[1].renderer.enabled = state == ProgressBarStates.Active;
	}
}
