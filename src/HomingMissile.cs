/*
 * Extends the straight-flying missile so it steers toward the nearest car in range once
 * timeToActivate seconds have passed; until then speed is held at speedBeforeActivation. The
 * owner's copy, or an unsynced one, raycasts and homes locally. A remote copy interpolates toward
 * the last received pose, chases a car named by an explode order, or just keeps flying after a -2
 * order.
 */
using UnityEngine;
using System.Collections;

public class HomingMissile : Missile2 {

	public float maxRadiansPerSecond;
	private float maxDetectionDistanceSquared;
	public float maxDetectionDistance = 50.0f;
	public float timeToActivate = 1.0f;

	public float speedBeforeActivation = 1.05f;
	public float speedAfterActivation = 1.1f;
	private float minDist;

	private bool isActive = false;

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine; lifeTime is set before base.Start so the
	/// destroy timer uses 20 seconds.
	/// </summary>
	protected IEnumerator Start () {
		lifeTime = 20.0f;
		base.Start();
		maxDetectionDistanceSquared = maxDetectionDistance * maxDetectionDistance;
		allCars = RaceControl.instance.cars;
		yield return new WaitForSeconds(timeToActivate);
		isActive = true;
	}

	Vector3 correctPlayerPos;
	Quaternion correctPlayerRot;

	private bool first = true;

	protected override void Update () {
		if(CurrentlySynchronized && missileRemoteController == null) {
			return;
		}

		if(CurrentlySynchronized && !SynchronizedAndIsMine) {
			if(explodeASAPTarget >= 0) {
				BulletUpdate();
				SearchAndDestroy(explodeASAPTarget);
				CheckIfCloseEnoughToTarget();
			} else if(explodeASAPTarget == -2) {
				BulletUpdate();
			} else {
				UpdateInterpolation();
			}
		} else {
			BulletUpdate();
		
			if(isActive) {
				SearchAndDestroy(-1);
			} else {
				speed = speed.normalized*speedBeforeActivation;
				speedMagnitude = speedBeforeActivation;
			}
		}
	}

	void SearchAndDestroy(int forcedTarget) {
		//modify speed to position to head for target
		//if target is killed or has moved out of range, find another target
		if(forcedTarget == -1) {
			Vector3 pos = transform.position;
	
			// Comparing against Mathf.Min(minDist, maxDetectionDistanceSquared) keeps the closest
			// car and drops any out of range: with range 50, a squared distance of 3000 (over
			// 2500) is ignored. If no car qualifies, target keeps its earlier value.
			minDist = float.MaxValue;
			for(int i=0; i<allCars.Length; ++i) {
				if(allCars[i] == null || i == sourceIndex) {
					continue;
				}
				Vector3 enemy = allCars[i].transform.position;
				float dist = (enemy-pos).sqrMagnitude;
				if(dist < Mathf.Min(minDist, maxDetectionDistanceSquared)) {
					minDist = dist;
					target = allCars[i];
				}
			}
		} else {
			target = allCars[forcedTarget];
		}

		if(target != null) {
			float fact = maxRadiansPerSecond;

			//if we got a direct order to explode, we need to turn faster
			if(forcedTarget != -1) {
				fact *= 3.0f;
			}

			Vector3 direction = (target.transform.position-transform.position).normalized*speedAfterActivation;
			// Turns the velocity by at most fact*deltaTime radians per frame and changes its
			// length by at most 60*deltaTime toward speedAfterActivation.
			speed = Vector3.RotateTowards(speed, direction, fact*Time.deltaTime, 60*Time.deltaTime);
			speedMagnitude = speed.magnitude;
			transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg*Mathf.Atan2(speed.y, speed.x));
		}
	}

	public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			stream.SendNext(true);
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(speed);
			stream.SendNext(sourceIndex);
		} else {
			bool networkExists = (bool)stream.ReceiveNext();
			if(networkExists && explodeASAPTarget == -1) {
				correctPlayerPos = (Vector3)stream.ReceiveNext();
				correctPlayerRot = (Quaternion)stream.ReceiveNext();
				speed = (Vector3)stream.ReceiveNext();
				sourceIndex = (int)stream.ReceiveNext();

				// Only the first packet snaps the pose; later ones are reached gradually by
				// UpdateInterpolation.
				if(first) {
					transform.position = correctPlayerPos;
					transform.rotation = correctPlayerRot;
					first = false;
				}
			}
		}
	}

	protected void UpdateInterpolation() {
		if(CurrentlySynchronized && !SynchronizedAndIsMine) {
			transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 5);
			transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 5);
		}
	}
}
