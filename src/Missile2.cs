/*
 * Explosive projectile that can be mirrored over the network. Start turns launchSpeed into a world
 * velocity and schedules destruction after lifeTime. Each frame BulletUpdate raycasts the distance
 * about to be travelled, then moves. A hit calls SelfDestruct, which damages Destructibles within
 * explosionRadius and shows the explosion. When this copy owns the missile, it also tells remote
 * copies through MissileRemoteController which car was hit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Missile2 : Projectile {
	protected Vector3 speed;
	protected float speedMagnitude;
	[NonSerialized] protected GameObject[] allCars;
	public GameObject explosionPrefab;
	public ParticleEmitter particles;
	[NonSerialized] protected GameObject target;
	private bool exploding = false;
	public float lifeTime = 1.0f;
	public float explosionRadius = 4.0f;
	/// <summary>
	/// -1 means no explode order, a car index means fly at that car, and -2 means the owner's
	/// missile hit no car.
	/// </summary>
	[NonSerialized] public int explodeASAPTarget = -1;

	private static bool HOMING = false;

	protected void Start () {
		speed = transform.TransformDirection(launchSpeed);
		speedMagnitude = speed.magnitude;
		allCars = RaceControl.instance.cars;
		Invoke("DelayedDestroy", lifeTime);
	}

	private void DelayedDestroy() {
		if(CurrentlySynchronized) {
			if(SynchronizedAndIsMine) {
				Destroy(gameObject);
			}
		} else {
			Destroy(gameObject);
		}
	}

	protected virtual void Update() {
		// A synced missile stays idle until MissileRemoteController links itself through
		// SetMissile.
		if(CurrentlySynchronized && missileRemoteController == null) {
			return;
		}
		BulletUpdate();
		if(CurrentlySynchronized && !SynchronizedAndIsMine && explodeASAPTarget >= 0) {
			SearchAndDestroy(explodeASAPTarget);
			CheckIfCloseEnoughToTarget();
		}
	}

	protected void BulletUpdate() {
		if(exploding) {
			return;
		}
		// With HOMING false, unsynced missiles and the owner's copy run hit detection; remote
		// copies only move.
		if(HOMING || (!CurrentlySynchronized || (SynchronizedAndIsMine && !HOMING))) {
			RaycastHit hit;
			// Casting the frame's travel distance, at least 0.01, catches anything the missile
			// would pass in one step. A collider without a rigidbody counts as a wall, and a hit
			// on the source car is ignored.
			if(Physics.Raycast(transform.position, speed, out hit, Math.Max(speedMagnitude * Time.deltaTime, 0.01f), hittableLayerMask)) {
				Collider collider = hit.collider;
				if(collider.attachedRigidbody == null) {
					SelfDestruct(null);
					return;
				} else if(collider.attachedRigidbody.GetComponent<CarControlNoTorque>() != source) {
					//detect hit on enemy
					CarControlNoTorque carControl = collider.attachedRigidbody.GetComponent<CarControlNoTorque>();
					SelfDestruct(carControl);
					return;
				}
			}
		}
		if(speed.magnitude < 0.1f) {
			speed = launchSpeed;
		}
	
		transform.position += speed*Time.deltaTime;
	}

	void SearchAndDestroy(int forcedTarget) {
		if(forcedTarget == -1) {
			target = null;
		} else {
			target = allCars[forcedTarget];
		}

		if(target != null) {
			Vector3 direction = (target.transform.position-transform.position).normalized*launchSpeed.magnitude;
			speed = direction;
			speedMagnitude = speed.magnitude;
			transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg*Mathf.Atan2(speed.y, speed.x));
		}
	}

	protected void CheckIfCloseEnoughToTarget() {
		// A remote copy counts the target reached within 2 units and only shows the explosion and
		// hides; damage is left to the owner.
		if(target != null && Vector3.Distance(transform.position, target.transform.position) < 2) {
			ExplodeVisually();
			gameObject.SetActiveRecursively(false);
		}
	}

	public void SelfDestruct(CarControlNoTorque carControl) {
		ExplodeLogically();
		ExplodeVisually();
		// Unsynced missiles are destroyed now; the owner notifies others and is destroyed later
		// through ExplodeRemote; a remote copy only deactivates.
		if(CurrentlySynchronized) {
			if(SynchronizedAndIsMine) {
				if(carControl != null) {
					ExplodeRemote(carControl.index);
				} else {
					ExplodeRemote(-2);
				}
			} else {
				gameObject.SetActiveRecursively(false);
			}
		} else {
			Destroy(gameObject);
		}
	}

	private void ExplodeLogically() {
		if(!CurrentlySynchronized || SynchronizedAndIsMine) {
			//now calculate which cars are affected by the explosion
			HashSet<Destructible> destructibles = GetDestructiblesInsideExplosion();

			foreach(Destructible destructible in destructibles) {
				HandleDestructibleInsideExplosion(destructible);
			}
		}
	}

	private HashSet<Destructible> GetDestructiblesInsideExplosion() {
		// The HashSet makes a car with several colliders take damage only once.
		HashSet<Destructible> destructibles = new HashSet<Destructible>();
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);
		foreach(Collider collider in hitColliders) {
			//handle all other objects besides cars
			if(collider.attachedRigidbody == null) {
				Destructible destructible = collider.GetComponent<Destructible>();
				if(destructible != null) {
					destructibles.Add(destructible);
				}
			} else {
				//handle cars that are not the source
				if(collider.attachedRigidbody.GetComponent<CarControlNoTorque>() != source) {
					Destructible destructible = collider.attachedRigidbody.GetComponent<Destructible>();
					if(destructible != null) {
						destructibles.Add(destructible);
					}
				}
			}
		}
		return destructibles;
	}

	private void HandleDestructibleInsideExplosion(Destructible destructible) {
		//make sure car is friended
		if(destructible.type != DestructibleType.Normal && source.GetComponent<Destructible>().type != DestructibleType.Normal) {
			return;
		}
		destructible.ChangeLife(-damage, true, source.GetComponent<CarControlNoTorque>().index);
		CarControlNoTorque carControl = destructible.GetComponent<CarControlNoTorque>();
		if(carControl != null) {
			carControl.ReduceSpeed(velocityReductionFactor, true);
		}
	}

	protected void ExplodeVisually() {
		if(particles != null) {
			// Particles are detached and stop emitting, so they outlive the missile being hidden
			// or destroyed.
			particles.transform.parent = null;
			particles.emit = false;
		}
		if(explosionPrefab != null) {
			Vector3 pos = transform.position;
			pos.z = -30;
			ObjectPool.Create(explosionPrefab, pos);
		}
	}

	public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			stream.SendNext(true);
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(speed);
			stream.SendNext(sourceIndex);
		} else {
			bool networkExists = (bool)stream.ReceiveNext();
			// Once an explode order has arrived, incoming poses are ignored so they don't pull the
			// missile off its chase.
			if(networkExists && explodeASAPTarget == -1) {
				transform.position = (Vector3)stream.ReceiveNext();
				transform.rotation = (Quaternion)stream.ReceiveNext();
				speed = (Vector3)stream.ReceiveNext();
				sourceIndex = (int)stream.ReceiveNext();
			}
		}
	}

	private void ExplodeRemote(int target) {
		if(SynchronizedAndIsMine) {
			// The owner hides its first child and waits 1.5 seconds before destroying itself;
			// exploding stops movement in the meantime.
			missileRemoteController.photonView.RPC("RPCBulletExplode", PhotonTargets.Others, target);
			exploding = true;
			transform.GetChild(0).gameObject.SetActiveRecursively(false);
			Invoke("ExplodeDelayed", 1.5f);
		}
	}

	private void ExplodeDelayed() {
		Destroy(gameObject);
	}
}
