/*
 * Synchronizes one car across Photon clients. The owning client streams its car's state and
 * inputs, stamped with a tick, through OnPhotonSerializeView, and every other client corrects its
 * own simulated copy toward that state. Discrete events such as entering, consumables, firing,
 * damage, explosions, bridges, finishing and leaving use pairs where a public method sends and an
 * [RPC] method applies. Most calls do nothing until Setup assigns a car, because shouldBeDestroyed
 * stays true while target is null. Corrections found on receive are spread over later FixedUpdate
 * steps: airborne state is checked against a path prediction, grounded state against this copy's
 * own recorded history for the same tick.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CarControllerRemotePlayer : CarControllerBase {

	/// <summary>
	/// A copy whose reported position is within 50 units of the main camera is simulated and
	/// corrected smoothly; beyond that it is only snapped to the reported pose.
	/// </summary>
	private const int simulationDistanceSqr = 50 * 50;
	/// <summary>
	/// Number of FixedUpdate steps that an airborne correction is spread across.
	/// </summary>
	private const int framesToApplyAirCorretionFor = 12;
	/// <summary>
	/// History depth in ticks; once the history is full, the oldest sample is dropped.
	/// </summary>
	private const int storedPositionsBufferSize = 60;

	[HideInInspector]
	public Transform target;

	private Rigidbody targetRigidbody;
	private CarControlNoTorque ccnt;
	private PathPrediction pathPrediction;

	private int remainingFramesToApply;
	private bool isUsingAirCorrection = true;

	private Vector3 positionCorrection;
	private Vector3 velocityCorrection;
	private float rotationCorrection;
	
	/// <summary>
	/// Squared 20 units: an airborne position error larger than this snaps the car instead of
	/// blending it.
	/// </summary>
	private float positionErrorLimitSqr = 20.0f * 20.0f;

	/// <summary>
	/// Highest tick whose motion has been applied; older or repeated packets still update life,
	/// boost and inputs but not motion or weapon.
	/// </summary>
	private int lastPointTick = 0;

	private StoredData[] storedPositions;
	private int storedPositionsCount;
	private Vector3 tangentCorrection;

	/// <summary>
	/// The last received inputs, replayed on every FixedUpdate. The defaults, full throttle and no
	/// rotation, match what the owner sends before the race runs.
	/// </summary>
	private float storedAccelerate = 1.0f;
	private float storedRotate = 0.0f;


	private bool _shouldBeDestroyed = false;
	private bool shouldBeDestroyed {
		get {
			// Also true while no car is assigned, which blocks most RPCs until Setup.
			return (_shouldBeDestroyed || target == null);
		}
	}


	void Awake() {
		_shouldBeDestroyed = false;
	}
	
	void Start() {
		EnterAsPlayer();
		storedPositions = new StoredData[storedPositionsBufferSize];
		storedPositionsCount = 0;
	}

	public void EnterAsPlayer() {
		if(photonView.isMine && !_shouldBeDestroyed) {
			// OthersBuffered lets clients that join later still receive the registration.
			photonView.RPC ("RPCEnterAsPlayer", PhotonTargets.OthersBuffered, index);
		}
	}

	public void Initialize() {
		if(photonView.isMine && !shouldBeDestroyed) {
			photonView.RPC ("RPCInitialize", PhotonTargets.OthersBuffered, ccnt.useMissilesConsumable, ccnt.useBoostConsumable, ccnt.useShieldConsumable);
		}
	}
	
	[RPC]
	void RPCInitialize(bool useMissilesConsumable, bool useBoostConsumable, bool useShieldConsumable) {
		if(!_shouldBeDestroyed) {
			StartCoroutine(InitializeCoroutine(useMissilesConsumable, useBoostConsumable, useShieldConsumable));
		}
	}
	
	IEnumerator InitializeCoroutine(bool useMissilesConsumable, bool useBoostConsumable, bool useShieldConsumable) {
		// A buffered RPC can arrive before Setup, so this waits until target and ccnt have been
		// assigned.
		while(target == null) {
			yield return null;
		}

		ccnt.useMissilesConsumable = useMissilesConsumable;
		ccnt.useBoostConsumable = useBoostConsumable;
		ccnt.useShieldConsumable = useShieldConsumable;
		
		ccnt.InitializeConsumables();
	}
	
	[RPC]
	void RPCEnterAsPlayer(int index) {
		if(!_shouldBeDestroyed) {
			StartCoroutine(EnterAsPlayerCoroutine(index));
		}
	}

	IEnumerator EnterAsPlayerCoroutine(int index) {
		while(RaceControl.instance == null) {
			yield return null;
		}
		
		print("Player " + (index + 1) + " entered.");
		RaceControl.instance.SetRemoteController (this, index);
	}

	public void Fire(int id) {
		if(photonView.isMine && !shouldBeDestroyed) {
			// Sent only by the owner and not buffered, so late joiners do not replay shots.
			photonView.RPC ("RPCFire", PhotonTargets.Others, id);
		}
	}

	[RPC]
	void RPCFire(int id) {
		if(!shouldBeDestroyed) {
			WeaponFire weaponFire = (ccnt.weaponChooser.GetSelected().GetComponent<WeaponFire>());
			weaponFire.Fire(true, id);
		}
	}

	public void ChangeLife(int delta, int aggressor) {
		if(!shouldBeDestroyed) {
			// Damage is sent to the owner, which holds the authoritative life; the owner's stream
			// then sends currentLife back to every copy.
			photonView.RPC ("RPCChangeLife", photonView.owner, delta, aggressor);
		}
	}

	[RPC]
	void RPCChangeLife(int delta, int aggressor) {
		if(!shouldBeDestroyed) {
			Destructible destructible = target.GetComponent<Destructible>();
			destructible.ChangeLife(delta, false, aggressor);
		}
	}

	public void ReduceSpeed(float factor) {
		if(!shouldBeDestroyed) {
			photonView.RPC ("RPCReduceSpeed", photonView.owner, factor);
		}
	}

	[RPC]
	void RPCReduceSpeed(float factor) {
		if(!shouldBeDestroyed) {
			ccnt.ReduceSpeed (factor, false);
		}
	}

	public void Explode(int aggressor, Vector2 position) {
		if(photonView.isMine && !shouldBeDestroyed) {
			photonView.RPC ("RPCExplode", PhotonTargets.Others, aggressor, position);
		}
	}

	[RPC]
	void RPCExplode(int aggressor, Vector2 position) {
		if(!shouldBeDestroyed) {
			// Places the copy at the reported position before running its death.
			target.position = position;
			ccnt.OnDeath(aggressor);
		}
	}

	public void BreakBridge(int bridgeIndex) {
		if(!shouldBeDestroyed) {
			photonView.RPC ("RPCBreakBridge", PhotonTargets.OthersBuffered, bridgeIndex);
		}
	}
	
	[RPC]
	void RPCBreakBridge(int bridgeIndex) {
		// Checks the index range but not shouldBeDestroyed, so bridge breaks still apply after
		// this car is gone.
		if(bridgeIndex >= 0 && bridgeIndex < RaceControl.instance.bridgeList.bridges.Count()) {
			RaceControl.instance.bridgeList.bridges[bridgeIndex].RemoteDeath();
		}
	}

	public override void Setup(int index, GameObject car) {

		base.Setup(index, car);
		
		if(car == null) {
			// A null car marks this controller as permanently inert.
			_shouldBeDestroyed = true;
			return;
		}
		
		target = car.transform;
		
		ccnt = target.GetComponent<CarControlNoTorque>();

		targetRigidbody = target.rigidbody;

		ccnt.SetRemoteController(this, RaceControl.instance.labelPrefab);

		pathPrediction = target.GetComponent<PathPrediction>();
	}

	void StorePosition() {
		if(RaceControl.instance.IsRunning()) {
			// Shifts the history by one slot so the newest sample sits at index 0; when all 60
			// slots are used, the loop starts at 59 and overwrites the oldest sample.
			for(int i = Mathf.Min(storedPositionsCount, storedPositionsBufferSize - 1); i > 0; --i) {
				storedPositions[i] = storedPositions[i - 1];
			}
			
			storedPositionsCount = Mathf.Min(storedPositionsCount + 1, storedPositionsBufferSize);
			
			storedPositions[0].tick = RaceControl.instance.currentTick;

			if (target.gameObject.active) {
				storedPositions[0].position = targetRigidbody.worldCenterOfMass;
			} else {
				// Same fallback as the sender uses when the car object is inactive.
				storedPositions[0].position = target.position + targetRigidbody.centerOfMass;
			}

			storedPositions[0].rotation = target.rotation;
			storedPositions[0].velocity = targetRigidbody.velocity;
			storedPositions[0].isGrounded = ccnt.isGrounded;
		}
	}

	/// <summary>
	/// Finds an exact tick match by linear search. It returns false and zeros if that tick was
	/// never recorded or has already aged out of the history.
	/// </summary>
	bool GetPastPosition(int tick, out Vector2 position, out Quaternion rotation, out Vector2 velocity) {
		for(int j = 0; j < storedPositionsCount; ++j) {
			if(storedPositions[j].tick == tick) {
				position = storedPositions[j].position;
				rotation = storedPositions[j].rotation;
				velocity = storedPositions[j].velocity;
				return true;
			}
		}
		
		position = Vector2.zero;
		rotation = Quaternion.identity;
		velocity = Vector2.zero;
		return false;
	}

	void FixedUpdate() {
		// Only copies owned by other clients are corrected here; the owner's car runs on its own
		// physics.
		if(!photonView.isMine && !shouldBeDestroyed) {

			StorePosition();
			
			if(remainingFramesToApply > 0) {
				if(isUsingAirCorrection) {
					if(!ccnt.isGrounded) {
						// Each step applies the remaining correction divided by the remaining
						// frames, so 1/12 is applied first, then 1/11 of what is left, and so on,
						// and the whole correction has been applied after the last frame. The
						// position target also grows by the velocity error still outstanding,
						// since that error keeps moving the car.
						Vector3 velocityChange = velocityCorrection / remainingFramesToApply;
						targetRigidbody.velocity += velocityChange;
						velocityCorrection -= velocityChange;

						positionCorrection += velocityCorrection * Time.fixedDeltaTime;
						
						Vector3 positionChange = positionCorrection / remainingFramesToApply;

						target.position += positionChange;
						positionCorrection -= positionChange;
						
						float rotationChange = rotationCorrection / remainingFramesToApply;
						target.RotateAround(targetRigidbody.worldCenterOfMass, Vector3.forward, rotationChange);
						rotationCorrection -= rotationChange;
						
						--remainingFramesToApply;
					} else {
						// Landing cancels an airborne correction.
						remainingFramesToApply = 0;
					}
				} else {
					if(ccnt.isGrounded) {
						// The grounded correction is stored in car-local axes and is already
						// divided per tick, so the same step is added on every frame. Leaving the
						// ground cancels it.
						targetRigidbody.velocity += target.rotation * velocityCorrection;
						target.Translate(tangentCorrection);
						
						--remainingFramesToApply;

					} else {
						remainingFramesToApply = 0;
					}
				}
			}

			if(RaceControl.instance.IsRunning()) {
				// Replays the owner's latest inputs so the local simulation drives the copy the
				// same way.
				target.GetComponent<CarInput>().accelerate = storedAccelerate;
				target.GetComponent<CarInput>().rotate = storedRotate;
			}
		}
	}

	public override void Finished(float time) {
		base.Finished (time);
		
		if (photonView.isMine && !shouldBeDestroyed) {
			// Buffered so late joiners get the finish time. Receivers call Finished with isMine
			// false, so they do not send it again.
			photonView.RPC ("SendFinished", PhotonTargets.OthersBuffered, time);
		}

		target.GetComponent<CarStatsInRace> ().time = time;
	}
	
	[RPC]
	void SendFinished(float time) {
		if(!shouldBeDestroyed) {
			Finished (time);
		}
	}

	public void LeaveBehind(int i) {
		if(!shouldBeDestroyed) {
			// AllBuffered includes the sender, so this client also leaves the car behind.
			photonView.RPC ("RPCLeaveBehind", PhotonTargets.AllBuffered, i);
		}
	}
	
	[RPC]
	void RPCLeaveBehind(int i) {
		if(!shouldBeDestroyed) {
			RaceControl.instance.LeaveCarBehind(i);
		}
	}

	void OnDestroy() {
		if(!photonView.isMine && !shouldBeDestroyed) {
			if(ccnt && !ccnt.finished) {
				// When a remote copy's object goes away before finishing, it is treated as a final
				// death.
				ccnt.FinalDeath();
			}

			_shouldBeDestroyed = true;
		}
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(shouldBeDestroyed || target == null || RaceControl.instance == null || Camera.mainCamera == null) {
			return;
		}

		if(stream.isWriting) {
			// Write order must match the read order below: tick, position, z rotation, velocity,
			// angular z, grounded, life, boost, weapon index, aim target, accelerate, rotate.
			stream.SendNext(RaceControl.instance.currentTick);

			if (target.gameObject.active) {
				stream.SendNext((Vector2)targetRigidbody.worldCenterOfMass);
			} else {
				stream.SendNext((Vector2)(target.position + targetRigidbody.centerOfMass));
			}
			
			stream.SendNext(target.rotation.eulerAngles.z);
			stream.SendNext((Vector2)targetRigidbody.velocity);
			stream.SendNext(targetRigidbody.angularVelocity.z);
			
			stream.SendNext(ccnt.isGrounded);

			stream.SendNext(target.GetComponent<Destructible>().currentLife);
			
			stream.SendNext(ccnt.GetBoostStateRemote());

			if(ccnt.weaponChooser) {
				stream.SendNext(ccnt.weaponChooser.GetSelectedIndex());
				
				AutoAim autoAim = ccnt.weaponChooser.GetSelected().GetComponent<AutoAim>();
				
				int carIndex = -1;
				if(autoAim != null && autoAim.currentTarget != null) {
					CarControlNoTorque targetCar = autoAim.currentTarget.gameObject.GetComponent<CarControlNoTorque>();
					if(targetCar != null) {
						carIndex = targetCar.index;
					}
				}
				
				stream.SendNext(carIndex);
			} else {
				// Placeholder values keep the stream order intact when there is no weapon chooser.
				stream.SendNext(0);
				stream.SendNext(-1);
			}

			if(RaceControl.instance.IsRunning()) {
				stream.SendNext(target.GetComponent<CarInput>().accelerate);
				stream.SendNext(target.GetComponent<CarInput>().rotate);
			} else {
				stream.SendNext(1.0f);
				stream.SendNext(0.0f);
			}
		} else {
			int tick = (int)stream.ReceiveNext();
			Vector2 position = (Vector2)stream.ReceiveNext();
			float rotation = (float)stream.ReceiveNext();
			Vector2 velocity = (Vector2)stream.ReceiveNext();
			float angularVelocity = (float)stream.ReceiveNext();
			bool isGrounded = (bool)stream.ReceiveNext();

			// Life, boost and inputs are applied before the stale-tick check, so even out-of-order
			// packets update them.
			target.GetComponent<Destructible>().currentLife = (int)stream.ReceiveNext();
			ccnt.SetBoostStateRemote((int)stream.ReceiveNext());
			
			CarUseOne weaponChooser = ccnt.weaponChooser;
			int index = (int)stream.ReceiveNext();
			int idTarget = (int)stream.ReceiveNext();
			
			storedAccelerate = (float)stream.ReceiveNext();
			storedRotate = (float)stream.ReceiveNext();
			
			if(lastPointTick >= tick) {
				return;
			} else {
				lastPointTick = tick;
			}

			if(ccnt.weaponChooser) {
				int selectedIndex = ccnt.weaponChooser.GetSelectedIndex();
				if(selectedIndex != index) {
					weaponChooser.SetIndex(index);

					WeaponFire weaponFire = weaponChooser.GetSelected().GetComponent<WeaponFire>();
					// Switching weapons refills the newly selected weapon to maxAmmo when the
					// copy's ammo for it is at or below zero.
					if(weaponFire.GetCurrentAmmo() <= 0) {
						weaponFire.SetCurrentAmmo (weaponFire.maxAmmo);
					}
				}

				AutoAim autoAim = weaponChooser.GetSelected().GetComponent<AutoAim>();
				
				if(autoAim != null) {
					if(idTarget != -1) {
						// -1 clears the aim target; any other index that is out of range or points
						// to a missing car leaves the current target unchanged.
						if(idTarget >= 0 && idTarget < RaceControl.instance.cars.Count() && RaceControl.instance.cars[idTarget] != null) {
							autoAim.currentTarget = RaceControl.instance.cars[idTarget].transform;
						}
					} else {
						autoAim.currentTarget = null;
					}
				}
			}

			// Converts the sender's tick to seconds on the same fixed-step clock as currentTick.
			float timestamp = tick * Time.fixedDeltaTime;
			
			Vector2 calculatedPosition = Vector2.zero;
			Vector2 calculatedVelocity = Vector2.zero;

			float distanceToCameraSqr = (position - (Vector2)Camera.mainCamera.transform.position).sqrMagnitude;
			if(distanceToCameraSqr < simulationDistanceSqr) {
				ccnt.SetSimulationEnabled();

				if(!isGrounded) {
					// Moving in the air
					pathPrediction.Recalculate(timestamp, position, velocity);

					float currentTimestamp = RaceControl.instance.currentTick * Time.fixedDeltaTime;
					
					// Corrects only while the predicted landing is still ahead; otherwise control
					// falls through to cancel any correction.
					if(currentTimestamp < pathPrediction.landingPredictedTime) {
						isUsingAirCorrection = true;
						remainingFramesToApply = framesToApplyAirCorretionFor;

						pathPrediction.GetPredictedPositionVelocity(currentTimestamp, out calculatedPosition, out calculatedVelocity);

						positionCorrection = (Vector3)calculatedPosition - targetRigidbody.worldCenterOfMass;
						velocityCorrection = (Vector3)calculatedVelocity - targetRigidbody.velocity;

						// Extrapolates the rotation over the ticks since the sample. For example,
						// 2 rad/s over 3 ticks at 0.02 s adds about 6.9 degrees.
						float calculatedRotation = rotation + angularVelocity * Mathf.Rad2Deg * (RaceControl.instance.currentTick - tick) * Time.fixedDeltaTime;
						rotationCorrection = Mathf.DeltaAngle(target.rotation.eulerAngles.z, calculatedRotation);

						if(positionCorrection.sqrMagnitude > positionErrorLimitSqr) {
							remainingFramesToApply = 0;

							target.rotation = Quaternion.Euler(0.0f, 0.0f, calculatedRotation);
							Vector2 centerOfMassToTransformOffset = targetRigidbody.worldCenterOfMass - target.position;
							// Moves the transform so that the centre of mass lands on the
							// predicted point.
							target.position = calculatedPosition - centerOfMassToTransformOffset;
							targetRigidbody.velocity = calculatedVelocity;
						}

						return;
					}
				} else {
					// Moving on ground
					Vector2 storedPosition;
					Quaternion storedRotation;
					Vector2 storedVelocity;
					
					if(GetPastPosition(tick, out storedPosition, out storedRotation, out storedVelocity)) {
						isUsingAirCorrection = false;
						// Corrections are spread over the ticks that have passed since the sample.
						// The error is divided by one more than that count, so for a sample at 100
						// and a current tick of 104, four steps of 1/5 each are applied.
						remainingFramesToApply = RaceControl.instance.currentTick - tick;
						
						Vector3 localPositionError = Quaternion.Inverse(storedRotation) * (Vector3)(position - storedPosition);
						Quaternion receivedRotation = Quaternion.Euler(0, 0, rotation);

						velocityCorrection = (Quaternion.Inverse(receivedRotation) * (Vector3)velocity 
						                      - Quaternion.Inverse(storedRotation) * (Vector3)storedVelocity);
						// Only the speed along the car's own x axis is corrected.
						velocityCorrection.y = 0;

						velocityCorrection /= 1 + RaceControl.instance.currentTick - tick;

						localPositionError /= (1 + RaceControl.instance.currentTick - tick);
						tangentCorrection = localPositionError;
						
						// Below 1 unit/s the car snaps straight to the received pose and velocity
						// instead of blending.
						if(velocity.sqrMagnitude < 1) {
							remainingFramesToApply = 0;

							target.rotation = receivedRotation;
							Vector3 centerOfMassToTransformOffset = targetRigidbody.worldCenterOfMass - target.position;
							target.position = (Vector3)position - centerOfMassToTransformOffset;
							targetRigidbody.velocity = velocity;
						}

						return;
					}
				}

				// Reached when airborne with the predicted landing already passed, or when
				// grounded with no recorded sample for the tick.
				remainingFramesToApply = 0;
				
			} else {
				// Too far from camera
				ccnt.SetSimulationDisabled();
				remainingFramesToApply = 0;

				target.rotation = Quaternion.Euler(0.0f, 0.0f, rotation);
				Vector3 centerOfMassToTransformOffset = targetRigidbody.worldCenterOfMass - target.position;
				target.position = (Vector3)position - centerOfMassToTransformOffset;
			}
		}
	}
	
}
