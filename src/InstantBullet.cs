/*
 * Hitscan projectile whose whole effect happens inside Fire. It casts one ray along the weapon's
 * facing from the tip, flattened to z 0. Whatever it hits goes to OnHit for damage, a hit car is
 * slowed and plays a random sound, and a pooled explosion spawns at the hit point.
 */
using UnityEngine;

public class InstantBullet : Projectile {
	public float maxDistance = 100;
	public GameObject explosionPrefab;
	public AudioClip carSound1, carSound2;

	public override void Fire (int damage, Vector3 weaponTipPosition, Quaternion orientation,
	                           CarControlNoTorque source, WeaponFire weaponFire, int id, bool owned) {
		this.damage = damage;
		this.source = source;
		weaponTipPosition.z = 0;
		RaycastHit hit;
		Vector3 direction = orientation*Vector3.right;
		if(Physics.Raycast(weaponTipPosition, direction, out hit, maxDistance, hittableLayerMask)) {
			Collider collider = hit.collider;
			// A hit on a rigidbody resolves to its car; the shooter's own car takes no damage, but
			// the explosion still spawns.
			if(collider.attachedRigidbody != null) {
				if(collider.attachedRigidbody.GetComponent<CarControlNoTorque>() != source) {
					Destructible destructible = collider.attachedRigidbody.GetComponent<Destructible>();
					OnHit(destructible);
					if(collider.attachedRigidbody != null) {
						CarControlNoTorque carControl = collider.attachedRigidbody.GetComponent<CarControlNoTorque>();
						if(carControl != null) {
							carControl.ReduceSpeed(velocityReductionFactor, true);
							if(Random.value < 0.5f){
								AudioSource.PlayClipAtPoint(carSound1, Vector3.zero, 0.5f);
							} else{
								AudioSource.PlayClipAtPoint(carSound2, Vector3.zero, 0.5f);
							}

						}
					}

				}
			} else {
				Destructible destructible = collider.GetComponent<Destructible>();
				OnHit(destructible);
			}
			if(explosionPrefab != null) {
				Vector3 pos = hit.point;
				pos.z = -30;
				ObjectPool.Create(explosionPrefab, pos);
			}
		}
	}

	protected virtual void OnHit(Destructible target) {
		if(target != null) {
			//make sure car is friended
			if(target.type != DestructibleType.Normal) {
				Destructible destructible = source.GetComponent<Destructible>();
				if(destructible.type != DestructibleType.Normal) {
					return;
				}
			}
			target.ChangeLife(-damage, true, source.GetComponent<CarControlNoTorque>().index);
		}
	}
}
