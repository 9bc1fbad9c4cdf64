/*
 * Per-car record the director keeps for each computer-driven car. It holds whether the car is
 * simulated now and whether it was at the start of the frame, and its recorded-track position
 * while not simulated. It also holds the speed and ability modifiers that ease the switch between
 * the two modes.
 */
using UnityEngine;

[System.Serializable]
public class DirectorAIData
{
	public CarControllerAIDriver driverAI = null;
	public Transform carTransform;
	public bool isSimulating = false;			// if simulating then control the input
	public bool wasSimulating = false;			// needed to smart enable and disable simulation
	public bool hasNext = true;
	public float originalAbilityFactor;
	public float currentModifiersFactor;
	public float timer = 0f;
	public bool blockedBehindPlayer = false;

	public TrackSimulatedPosition fakePosition = new TrackSimulatedPosition();

	// speedModifiers
	public float speedFactorNotSimulating = 1f;
	public float maxSpeedModifier = 0.2f;
	public float currentSpeedModifier = 1f;

	// abilityModifiers for smooth transition between cars when simulating them
	public AnimationCurve aimingPointOffsetToPlayer = new AnimationCurve();
	public float maxAbilityModifier = 0.15f;
	public float distanceToUseMaxModifier = 100f;
}
