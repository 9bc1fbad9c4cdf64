/*
 * Decides which computer cars are physically simulated and moves the rest along recorded track
 * points. Setup builds one DirectorAIData per controller, and StartRace simulates the last
 * maxSimulatingCarCount entries and snaps the rest onto the track. Update then runs, in order, the
 * parameter refresh, turning off distant cars, turning on nearby cars ahead and behind, and
 * advancing unsimulated cars. currentSimulatingCarCount is the shared budget these steps raise and
 * lower. wasSimulating freezes each car's mode at the start of the frame, so a car switched off
 * this frame is not switched back on in the same pass.
 */
using UnityEngine;
using System;

/// <summary>
/// A position on the recorded track, as a slice index and a point index into that slice's points;
/// TrackData.Tick changes it in place.
/// </summary>
[System.Serializable]
public class TrackSimulatedPosition
{
	public int sliceIndex = 0;
	public int pointIndex = 0;
}

public class Director : MonoBehaviour
{
	// config
	public int maxSimulatingCarCount = 2;
	/// <summary>
	/// These inverse speeds multiply a car's topSpeed to give its path playback rate;
	/// inverseDefaultSpeedForMode picks one by race rule.
	/// </summary>
	public float inverseDefaultSpeed = 0.02f;
	public float inverseDefaultSpeedNitro = 0.02f;
	public float inverseDefaultNoWeapon = 0.02f;
	public float trackDataDelta = 1f;
	/// <summary>
	/// Turn-off distance exceeds turn-on distance, so a car between 30 and 40 units from the player
	/// keeps its current mode.
	/// </summary>
	public float turnOffSimulationDistance = 40f;
	public float turnOnSimulationDistance = 30f;

	public float inverseDefaultSpeedForMode
	{
		get
		{
			if (RaceSettings.Instance.specialRule == SpecialRule.AllNitro)
			{
				return inverseDefaultSpeedNitro;
			}
			else if (RaceSettings.Instance.specialRule == SpecialRule.NoWeapon)
			{
				return inverseDefaultNoWeapon;
			}
			return inverseDefaultSpeed;
		}
	}

	// data
	public int currentSimulatingCarCount = 0;
	public TrackData trackData;
	public Transform player;
	/// <summary>
	/// The furthest x the player has reached; it decides whether a nearby car counts as ahead of or
	/// behind the player.
	/// </summary>
	private float playerMaxX;
	public DirectorAIData[] directorAIs;
	float raceStart;
	float raceDistance;
	public bool running = false;

	public void Setup(Transform player, GameObject[] cars, RaceCarDefinition[] carsDefinitions, CarControllerAIDriver[] controllers, float raceStart, float raceEnd)
	{
		this.raceStart = raceStart;
		this.raceDistance = raceEnd - raceStart;
		this.player = player;
		playerMaxX = player.position.x;

		directorAIs = new DirectorAIData[controllers.Length];
		currentSimulatingCarCount = 0;
		for (int i = 0; i < controllers.Length; i++)
		{
			DirectorAIData directorAI = new DirectorAIData();
			
			directorAI.driverAI = controllers[i];
			directorAI.carTransform = cars[i].transform;
			// A curve from targetOffsetStart at race fraction 0 to targetOffsetEnd at 0.85,
			// matching the 0.85 cutoff in UpdateAIParameters.
			directorAI.aimingPointOffsetToPlayer = AnimationCurve.EaseInOut(0, carsDefinitions[i].targetOffsetStart, 0.85f, carsDefinitions[i].targetOffsetEnd);
			directorAI.originalAbilityFactor = controllers[i].driverProfile.abilityFactor;
			// Playback rate is topSpeed × inverse speed × speedSimulationFactor. For example, 50 ×
			// 0.02 × 1 = 1 means one track point per trackDataDelta seconds.
			directorAI.speedFactorNotSimulating = directorAI.carTransform.GetComponent<CarSetupNoTorque>().topSpeed * inverseDefaultSpeedForMode * carsDefinitions[i].speedSimulationFactor;
			directorAI.timer = 0f;

			directorAIs[i] = directorAI;
		}
	}

	public void StartRace()
	{
		for (int i = 0; i < directorAIs.Length; i++)
		{
			DirectorAIData directorAI = directorAIs[i];
			directorAI.hasNext = true;
			// The last maxSimulatingCarCount entries start simulated: with 6 cars and a limit of
			// 2, these are indices 4 and 5.
			if (i >= directorAIs.Length - maxSimulatingCarCount)
			{
				// first cars start simulating
				directorAI.isSimulating = true;
				currentSimulatingCarCount++;
			}
			else
			{
				directorAI.isSimulating = false;
				directorAI.driverAI.SetSimulationDisabled();

				// The other cars are snapped to their nearest recorded point and start at their
				// full playback rate.
				directorAI.fakePosition = trackData.GetBestTrackPoint(null, directorAI.carTransform.position);
				directorAI.carTransform.position = trackData.GetTrackPoint(directorAI.fakePosition).position;

				directorAI.currentSpeedModifier = directorAI.speedFactorNotSimulating;
			}
		}
		running = true;
	}

	void Start()
	{
		if (RaceSettings.Instance.specialRule == SpecialRule.NoWeapon)
		{
			// NoWeapon races allow four simulated cars instead of the inspector value.
			maxSimulatingCarCount = 4;
		}
	}

	void UpdateAIParameters(float raceCompletedFactor)
	{
		for (int i = directorAIs.Length - 1; i >= 0; i--)
		{
			DirectorAIData directorAI = directorAIs[i];

			// Set difficulty modifiers for smooth transitions when starting AI simulation
			// only if is too close to the player
			if (raceCompletedFactor < 0.85f && directorAI.carTransform != null)
			{
				// The car's offset from the point the curve places relative to the player. Cars
				// behind that point get a positive factor and cars ahead a negative one, reaching
				// ±1 at distanceToUseMaxModifier; 50 units behind with 100 gives 0.5.
				float deltaDistanceToEvaluation = (directorAI.carTransform.position.x - (player.position.x + directorAI.aimingPointOffsetToPlayer.Evaluate(raceCompletedFactor)));
				directorAI.currentModifiersFactor = Mathf.Clamp(-deltaDistanceToEvaluation / directorAI.distanceToUseMaxModifier, -1f, 1f);
			}
			else
			{
				// From 85% of the race on, or once the car is gone, aggressive tailing is denied;
				// nothing shown sets it back.
				directorAI.driverAI.denyAgressiveTail = true;
			}

			// reset simulation blocker
			directorAI.wasSimulating = directorAI.isSimulating;
			directorAI.blockedBehindPlayer = false;
		}
	}
	
	void TurnOffCarsOutsideRange()
	{
		for (int i = directorAIs.Length - 1; i >= 0; i--)
		{
			DirectorAIData directorAI = directorAIs[i];

			// Micro management simulation
			if (directorAI.wasSimulating)
			{
				// A destroyed car frees its slot without touching its controller.
				if (directorAI.carTransform == null)
				{
					directorAI.isSimulating = false;
					currentSimulatingCarCount--;
				}
				// cars that are too far behind of ahead of the player, stop being simulated
				else if (Mathf.Abs(directorAI.carTransform.position.x - player.position.x) > turnOffSimulationDistance)
				{
					directorAI.isSimulating = false;
					currentSimulatingCarCount--;
					directorAI.driverAI.SetSimulationDisabled();

					// Set fake position through TrackData
					directorAI.fakePosition = trackData.GetBestTrackPoint(null, directorAI.carTransform.position);

					// Set fake car velocity to match force the speed to be the same as real car speed
					directorAI.currentSpeedModifier = Mathf.Clamp(Mathf.Abs(directorAI.carTransform.rigidbody.velocity.x / trackData.GetTrackPoint(directorAI.fakePosition).velocity.x), 0f, 1f);
				}
			}
		}
	}

	void CheckCarsInFrontOfPlayer()
	{
		// Macro management: start simulation when close to player
		for (int i = directorAIs.Length - 1; i >= 0; i--)
		{
			DirectorAIData directorAI = directorAIs[i];
			if (!directorAI.wasSimulating && directorAI.hasNext && directorAI.carTransform != null)
			{
				// Simulate all cars that are in the side of the player
				if (Mathf.Abs(directorAI.carTransform.position.x - player.position.x) < turnOnSimulationDistance)
				{
					// Only cars ahead of the furthest point the player has reached are taken in
					// here.
					if (directorAI.carTransform.position.x > playerMaxX)
					{
						if (currentSimulatingCarCount >= maxSimulatingCarCount)
						{
							// need to ignore cars until we have space for this new simulation
							while (directorAI.hasNext && directorAI.carTransform.position.x - player.position.x < turnOnSimulationDistance)
							{
								directorAI.hasNext = trackData.Tick(directorAI.fakePosition);
								directorAI.carTransform.position = trackData.GetTrackPoint(directorAI.fakePosition).position;
							}
						}
						else
						{
							// Enough space to simulate this car
							directorAI.timer = 0;
							directorAI.isSimulating = true;
							TrackPoint trackPoint = trackData.GetTrackPoint(directorAI.fakePosition);
							// Resumes with the recorded velocity scaled by the car's base playback
							// factor, not by its current modifier.
							directorAI.driverAI.SetSimulationEnabled(trackPoint.velocity * directorAI.speedFactorNotSimulating, trackPoint.angle);
							currentSimulatingCarCount++;
						}
					}
				}
			}
		}
	}

	void CheckCarsBehindPlayer()
	{
		// Macro management: start simulation when close to player
		for (int i = 0; i < directorAIs.Length; i++)
		{
			DirectorAIData directorAI = directorAIs[i];
			// Ignorce fake cars as they pass through lots of track pieces
			if (!directorAI.wasSimulating && directorAI.hasNext && directorAI.carTransform != null)
			{
				if (Mathf.Abs(directorAI.carTransform.position.x - player.position.x) < turnOnSimulationDistance)
				{
					if (directorAI.carTransform.position.x < playerMaxX)
					{
						if (currentSimulatingCarCount >= maxSimulatingCarCount)
						{
							// Behind the player with no free slot, the car is frozen this frame:
							// SimulateCars skips blocked cars, and UpdateAIParameters clears the
							// flag next frame.
							directorAI.blockedBehindPlayer = true;
						}
						else
						{
							// Enough space to simulate this car
							directorAI.timer = 0;
							directorAI.isSimulating = true;
							TrackPoint trackPoint = trackData.GetTrackPoint(directorAI.fakePosition);
							directorAI.driverAI.SetSimulationEnabled(trackPoint.velocity * directorAI.speedFactorNotSimulating, trackPoint.angle);
							currentSimulatingCarCount++;
						}
					}
				}
			}
		}
	}

	void SimulateCars()
	{
		for (int i = 0; i < directorAIs.Length; i++)
		{
			DirectorAIData directorAI = directorAIs[i];
			// Simulate one tick
			if (directorAI.isSimulating)
			{
				// Apply difficulty modifiers to smooth transition when starting AI simulation
				directorAI.driverAI.driverProfile.abilityFactor = directorAI.originalAbilityFactor + directorAI.maxAbilityModifier * directorAI.currentModifiersFactor;
			}
			else if (directorAI.carTransform != null && !directorAI.blockedBehindPlayer)
			{
				// Move smoothly from the speed at the end of the track to the real track speed using real track velocity lerps for gradual speed
				directorAI.currentSpeedModifier = Mathf.MoveTowards(directorAI.currentSpeedModifier, directorAI.speedFactorNotSimulating + directorAI.maxSpeedModifier * directorAI.currentModifiersFactor, 0.3f * Time.deltaTime);
				directorAI.timer += (Time.deltaTime * directorAI.currentSpeedModifier);
				if (directorAI.timer >= trackDataDelta)
				{
					// Several points can be consumed in one frame. Once Tick reports the end, the
					// position stays put, and hasNext false keeps the car from being switched on
					// again.
					while (directorAI.timer >= trackDataDelta)
					{
						directorAI.timer -= trackDataDelta;
						directorAI.hasNext = trackData.Tick(directorAI.fakePosition);
					}

					// Update imaginary simulated car position
					directorAI.carTransform.position = trackData.GetTrackPoint(directorAI.fakePosition).position;
				}
			}
		}
	}

	void Update ()
	{
		if (!running)
		{
			return;
		}

		// Keep track of the furthest position the player has reached
		playerMaxX = Mathf.Max(playerMaxX, player.position.x);

		// Check race completetion for faster checks
		float raceCompletedFactor = (player.position.x - raceStart) / raceDistance;

		UpdateAIParameters(raceCompletedFactor);

		// set cars to not being simulated if they go away from
		TurnOffCarsOutsideRange();

		// simulate cars in front of player to bring them to the race
		CheckCarsInFrontOfPlayer();

		// dont simulate cars in front of player, just simulate the ones comming from behind
		CheckCarsBehindPlayer();

		// At every tick, just simulate cars part way
		SimulateCars();
	}
}
