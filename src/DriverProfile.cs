/*
 * Tuning values for one computer driver; the ability fields are multiplied by abilityFactor and
 * clamped to 0..1 before they are used as probabilities.
 */
using UnityEngine;

[System.Serializable]
public class DriverProfile
{
	public bool safeDrive = false;
	public bool targetPlayerOnly = false;
	public float aggressive = 0.5f;
	public float lifeAware = 0.5f;
	public float cautious = 0.5f;
	public int saveBoostTarget = 1;
	public int saveAmmoTarget = 2;
	public float speedFactor = 1f;
	public float abilityFactor = 1f;
	public float drivingAbility = 1f;
	public float aimAbility = 1f;
	public float pathingAbility = 1f;
}
