/*
 * Drives one computer car by filling its CarInput each physics step. SetInput caches the car's
 * components, and the director then switches the car between physics and path playback with
 * SetSimulationEnabled and SetSimulationDisabled. While simulated, FixedUpdate derives clamped
 * abilities from the profile, DecideState picks a path point, a target and an AIState, and
 * ExecuteAI turns these into accelerate, shoot and rotate values. Abilities act as probabilities
 * against Random.value, so weaker profiles use path points, fire and land straight less often.
 */
using UnityEngine;
using System;

public class CarControllerAIDriver : CarControllerBase
{
	// Base profile
	public DriverProfile driverProfile = new DriverProfile();

	// Tweak constants
	public float toleranceDegrees = 10f;
	public float shootDistanceCheck = 100f;
	public float carDetectionRadius = 50f;
	public float pathPointsUseRadius = 100f;
	public float turningTime = 1f;

	// components
	private CarInput input;
	private CarControlNoTorque carControl;
	private PathPrediction pathPrediction;
	private CarUseOne weaponGroup;
	private Destructible life;
	private Rigidbody carRigidbody;
	private int obstaclesLayerMask;
	private int pathPointsLayerMask;

	// internal state
	private bool isSimulating = true;
	private float manueverSide = 1f;
	public float entryAngle = 0f;
	public PathPoint currentPathPoint;
	public PathPoint lastCheckedPathPoint;
	public PathPrediction targetEnemy;
	private AIState state;
	private bool agressiveTowardsTarget;
	private bool lastIsGroundedOrHasCollided;
	private float currentDrivingAbility;
	private float currentAimAbility;
	private float currentPathingAbility;
	public bool denyAgressiveTail;
	// extraWeapon support
	AutoAim extraWeapon;
	CarInput extraWeaponInput;

	public override void Setup(int index, GameObject car)
	{
		base.Setup(index, car);
		SetInput(car.GetComponent<CarInput>());
	}

	public void SetInput(CarInput carInput)
	{
		input = carInput;
		carControl = input.GetComponent<CarControlNoTorque>();
		pathPrediction = input.GetComponent<PathPrediction>();
		// Expects a child named Weapon carrying a CarUseOne. The ExtraWeapon child is optional and
		// leaves extraWeapon null when absent.
		weaponGroup = input.transform.FindChild("Weapon").GetComponent<CarUseOne>();
		carRigidbody = input.rigidbody;
		life = input.GetComponent<Destructible>();

		Transform extraWeaponTransform = input.transform.FindChild("ExtraWeapon");
		if (extraWeaponTransform != null)
		{
			extraWeapon = extraWeaponTransform.GetComponent<AutoAim>();
			extraWeaponInput = extraWeaponTransform.GetComponent<CarInput>();
		}
	}

	public Transform GetCarTransform()
	{
		return carRigidbody.transform;
	}

	/// <summary>
	/// Hands a path-driven car back to physics, seeding its velocity and z rotation from the
	/// recorded track point so it carries on at the recorded speed and heading.
	/// </summary>
	public void SetSimulationEnabled(Vector3 velocity, float angle)
	{
		isSimulating = true;
		carControl.SetSimulationEnabled();
		carRigidbody.velocity = velocity;
		carRigidbody.rotation = Quaternion.Euler(0f, 0f, angle);

		// to prevent a hit ground glitch
		carRigidbody.position = carRigidbody.position + transform.up;
	}

	public void SetSimulationDisabled()
	{
		isSimulating = false;
		carControl.SetSimulationDisabled();
		// FixedUpdate returns before ExecuteAI while not simulated, so these inputs stay as set
		// here: nothing pressed except full throttle.
		input.Reset();
		input.accelerate = 1f;
	}

	void Start ()
	{
		// Layers 10, 11 and 17 are raycast for shoot path points; layer 19 is searched for path
		// points.
		obstaclesLayerMask = (1 << 10) | (1 << 11) | (1 << 17);
		pathPointsLayerMask = 1 << 19;

		// Random.Range with ints excludes the maximum, so this yields 0 or 1, mapped to -1 or +1:
		// the rotate value used when nothing else steers.
		manueverSide = UnityEngine.Random.Range(0, 2) * 2 - 1;
	}

	void FixedUpdate()
	{
		if (!RaceControl.instance.IsRunning())
		{
			return;
		}

		if (carControl == null)
		{
			Destroy(this);
			return;
		}

		// Recomputed every step because the director rewrites abilityFactor while the car is
		// simulated. Clamping to 0..1 lets each ability be compared with Random.value as a
		// probability.
		currentDrivingAbility = Mathf.Clamp01(driverProfile.abilityFactor * driverProfile.drivingAbility);
		currentAimAbility = Mathf.Clamp01(driverProfile.abilityFactor * driverProfile.aimAbility);
		currentPathingAbility = Mathf.Clamp01(driverProfile.abilityFactor * driverProfile.pathingAbility);

		// Don't process AI if we're not on the simulation list
		if (!isSimulating)
		{
			return;
		}

		if (carControl.hasCollided || carControl.isGrounded)
		{
			// On contact a new landing offset is rolled: up to ±90 degrees scaled by lack of
			// driving ability. Ability 1 gives 0, and ability 0.5 gives up to ±45.
			entryAngle = 90f * UnityEngine.Random.Range(-1f, 1f) * (1f - currentDrivingAbility);
		}

		DecideState();
		ExecuteAI();
	}

	void DecideState()
	{
		// Check if we're overlaping a new path point to set the one we're going to use
		Collider[] colliders = Physics.OverlapSphere(carRigidbody.position, 1f, pathPointsLayerMask);
		if (colliders.Length > 0)
		{
			PathPoint point = colliders[0].GetComponent<PathPoint>();
			// The pathing roll happens once per newly entered point, so staying inside a point
			// doesn't re-roll. Leaving all points clears both fields, so the same point can be
			// rolled again later.
			if (lastCheckedPathPoint != point)
			{
				// Start checking this path point and decice to use it or not
				lastCheckedPathPoint = point;
				if (currentPathingAbility >= UnityEngine.Random.value)
				{
					currentPathPoint = point;
				}
				else
				{
					currentPathPoint = null;
				}
			}
		}
		else
		{
			lastCheckedPathPoint = null;
			currentPathPoint = null;
		}

		PathPrediction lastTargetEnemy = targetEnemy;
		// Check if the current target is obsolete
		if (targetEnemy != null)
		{
			// Drops a target beyond carDetectionRadius, comparing squared lengths.
			if ((targetEnemy.transform.position - input.transform.position).sqrMagnitude > carDetectionRadius * carDetectionRadius)
			{
				targetEnemy = null;
			}
		}

		// Get new target if we don't have one
		if (targetEnemy == null)
		{
			GameObject nearestCar;
			float dist;
			if (driverProfile.targetPlayerOnly)
			{
				nearestCar = RaceControl.instance.GetPlayerCar();
				dist = (input.transform.position - nearestCar.transform.position).sqrMagnitude;
			}
			else
			{
				nearestCar = RaceControl.instance.GetNearestCar(input.transform.position, input.gameObject, out dist);
			}
			if (nearestCar != null && dist < carDetectionRadius * carDetectionRadius)
			{
				targetEnemy = nearestCar.GetComponent<PathPrediction>();
			}
		}

		// Decide state
		if (targetEnemy != null)
		{
			bool hasCollidedOrIsGrounded = carControl.hasCollided || carControl.isGrounded;

			// decide if it's time to start/stop being agressive
			if (lastTargetEnemy != targetEnemy || (hasCollidedOrIsGrounded && !lastIsGroundedOrHasCollided))
			{
				if (weaponGroup != null && weaponGroup.GetSelected().GetComponent<WeaponFire>().GetCurrentAmmo() > driverProfile.saveAmmoTarget)
				{
					agressiveTowardsTarget = driverProfile.aggressive > UnityEngine.Random.value;
				}
				else
				{
					agressiveTowardsTarget = false;
				}
			}
			lastIsGroundedOrHasCollided = hasCollidedOrIsGrounded;

			// Below lifeAware relative life the car tails aggressively or flees; otherwise it
			// drives aggressively or fast.
			if (life.GetRelativeLife() < driverProfile.lifeAware)
			{
				if (!denyAgressiveTail && agressiveTowardsTarget)
				{
					state = AIState.AggressiveTail;
				}
				else
				{
					state = AIState.Flee;
				}
			}
			else
			{
				if (agressiveTowardsTarget)
				{
					state = AIState.AggressiveDrive;
				}
				else
				{
					state = AIState.FastDrive;
				}
			}
		}
		else
		{
			state = AIState.FastDrive;
			agressiveTowardsTarget = false;
		}
	}

	void ExecuteAI()
	{
		// Inputs are reset every step and then overridden; braking is done only by setting
		// accelerate to 0.
		input.accelerate = 1;
		input.shoot = 0;
		input.rotate = 0;

		if (targetEnemy != null && state == AIState.Flee)
		{
			// Break to let the player do it's thing
			if (targetEnemy.transform.position.x < input.transform.position.x + 5)
			{
				input.accelerate = 0;
			}
		}
		if (currentPathPoint != null && currentPathPoint.action == PathPointAction.Brake)
		{
			// At a brake point, throttle goes off above goodSpeed + speedGap, compared squared.
			// With 10 and 2, any speed over 12 cuts throttle.
			float speedLimit = currentPathPoint.goodSpeed + currentPathPoint.speedGap;
			if (carRigidbody.velocity.sqrMagnitude > speedLimit * speedLimit)
			{
				input.accelerate = 0;
			}
		}

		// Weapon usage
		if (weaponGroup == null)
		{
			input.shoot = 0;
		}
		else
		{
			// Use Fire Spread to set the aim direction
			Transform weaponTip = weaponGroup.GetSelected().GetComponent<FireSpread>().weaponTip;
			Vector3 aimPosition = weaponTip.position;
			aimPosition.z = 0;

			if (targetEnemy != null && weaponGroup.GetSelected().GetComponent<WeaponFire>().GetCurrentAmmo() > driverProfile.saveAmmoTarget)
			{
				// Calculate use weapon chance
				bool useWeapon = (UnityEngine.Random.value <= currentAimAbility);

				// If it has AutoAim, then use it
				AutoAim aimAssist = weaponGroup.GetSelected().GetComponent<AutoAim>();
				if (aimAssist != null)
				{
					if (aimAssist.currentTarget != null)
					{
						// With targetPlayerOnly the car fires only when AutoAim has locked onto
						// the chosen target; otherwise any locked target will do.
						if (aimAssist.currentTarget == targetEnemy.transform || !driverProfile.targetPlayerOnly)
						{
							input.shoot = (useWeapon)?1f:0f;
						}
					}
				}
				else
				{
					// If it doesn't have AutoAim, use approximation
					Vector2 targetDirection = targetEnemy.transform.position - aimPosition;
					float targetAngle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
					float deltaShootAngle = Mathf.Abs(Mathf.DeltaAngle(carControl.transform.eulerAngles.z, targetAngle));
					// No ability roll gates this shot. The allowed error is the angle whose sine
					// is 2·(1 + aimAbility) over the distance, so it shrinks with distance:
					// ability 1 at 40 units gives asin(0.1) ≈ 5.7 degrees; closer than 2·(1 + aimAbility)
					// the sine is capped at 1, so any angle up to 90 degrees fires.
					float maxShootDeltaAngle = Mathf.Asin(Mathf.Min(1f, 2 * (1 + currentAimAbility) / targetDirection.magnitude)) * Mathf.Rad2Deg;
					if (deltaShootAngle < maxShootDeltaAngle)
					{
						input.shoot = 1f;
					}
				}
			}

			// extraWeapon
			if (extraWeapon != null)
			{
				// Extra weapon only supports AutoAim
				extraWeaponInput.shoot = 0;

				if (targetEnemy != null)
				{
					// Calculate use weapon chance
					bool useWeapon = (UnityEngine.Random.value <= currentAimAbility);

					// If it has AutoAim, then use it
					if (extraWeapon.currentTarget != null)
					{
						if (extraWeapon.currentTarget == targetEnemy.transform || !driverProfile.targetPlayerOnly)
						{
							extraWeaponInput.shoot = (useWeapon)?1f:0f;
						}
					}
				}
			}

			// Check usage of weapon to hit certain target
			RaycastHit hit;
			// Shoot path points fire only when a 100-unit ray along the car's local right axis
			// hits the point's own target. The hit is matched through the hit rigidbody's
			// transform, or else the collider's.
			if (currentPathPoint != null && currentPathPoint.action == PathPointAction.Shoot && Physics.Raycast(aimPosition, input.transform.right, out hit, 100f, obstaclesLayerMask))
			{
				Transform hitTransform = null;
				if (hit.rigidbody != null)
				{
					hitTransform = hit.rigidbody.transform;
				}
				else if (hit.collider != null)
				{
					hitTransform = hit.collider.transform;
				}
				if (hitTransform != null && currentPathPoint.target == hitTransform)
				{
					input.shoot = 1f;
				}
			}
		}

		// Landing handling starts when the predicted landing is within (0.5 + cautious) ×
		// turningTime seconds; cautious 0.5 and turningTime 1 give one second. It returns early,
		// so the steering below is skipped.
		if (pathPrediction.landingPredictedTime - Time.time < (0.5f + driverProfile.cautious) * turningTime)
		{
			// On landing, rotate towards landing angle
			if (currentPathPoint == null || !currentPathPoint.overrideLanding)
			{
				float targetAngle = pathPrediction.landingAngle + entryAngle;
				float deltaAngle = Mathf.DeltaAngle(carRigidbody.rotation.eulerAngles.z, targetAngle);
				// Full rotate outside toleranceDegrees, proportional inside it: 5 degrees off with
				// a tolerance of 10 gives 0.5.
				if (Mathf.Abs(deltaAngle) >= toleranceDegrees)
				{
					input.rotate = Mathf.Sign(deltaAngle);
				}
				else
				{
					input.rotate = Mathf.Sign(deltaAngle) * (Mathf.Abs(deltaAngle) / toleranceDegrees);
				}
				return;
			}
		}
		// Steering applies only without contact and without safeDrive. It starts from manueverSide
		// and is replaced by a one-frame-ahead aim at the path point target, or at the enemy when
		// driving aggressively or fleeing.
		if (!carControl.hasCollided && (!driverProfile.safeDrive))
		{
			input.rotate = manueverSide;

			if (currentPathPoint != null && currentPathPoint.target)
			{
				Vector2 predictedPosition;
				float predictedAngle;
				pathPrediction.PredictOneFrame(out predictedPosition, out predictedAngle);

				Vector2 targetDirection = (Vector2)currentPathPoint.target.position - predictedPosition;
				input.rotate = Mathf.Sign(Mathf.DeltaAngle(predictedAngle, Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg));
			}
			else if (targetEnemy != null)
			{
				if (state == AIState.AggressiveDrive || state == AIState.Flee)
				{
					Vector2 predictedPosition;
					float predictedAngle;
					pathPrediction.PredictOneFrame(out predictedPosition, out predictedAngle);

					Vector2 targetDirection = (Vector2)targetEnemy.transform.position - predictedPosition;
					float deltaAngle = Mathf.DeltaAngle(predictedAngle, Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg);
					input.rotate = Mathf.Sign(deltaAngle);
				}
			}
		}
	}
}
