/*
 * Fires a harpoon by raycast along the orientation's right axis from the weapon tip. Depth is
 * flattened for the cast, then spawns a HarpoonHelper aimed at what was hit.
 */
using UnityEngine;

public class HarpoonBullet : Projectile {
	public float maxDistance = 100;
	public HarpoonHelper harpoonHelperPrefab;

    public override void Fire(int damage, Vector3 weaponTipPosition, Quaternion orientation, 
		CarControlNoTorque source, WeaponFire weaponFire, int id, bool owned) {
		var pos = weaponTipPosition;
		pos.z = 0;
        RaycastHit hit;
		var direction = orientation * Vector3.right;
		var harpoonHelper = Instantiate(harpoonHelperPrefab) as HarpoonHelper;
		// There are three cases. Another car's rigidbody becomes a moving target. A collider
		// without a rigidbody becomes a fixed point. A miss aims at full range with hitSomething
		// false.
		if (Physics.Raycast(pos, direction, out hit, maxDistance, hittableLayerMask)) {
			var collider = hit.collider;
			if (collider.attachedRigidbody != null) {
				// Does not attach into its own source.
				if (collider.attachedRigidbody.GetComponent<CarControlNoTorque>() != source) {
					// The hook point moves 1 unit from the hit point toward the body's origin, and
					// stops at the origin if that is closer.
					var targetPosition = Vector3.MoveTowards(hit.point, collider.attachedRigidbody.transform.position, 1);
					harpoonHelper.Setup(weaponFire, 
						source.transform, pos,
						collider.attachedRigidbody.transform, targetPosition,
						weaponTipPosition.z, damage, true);
				} else {
					Destroy(harpoonHelper.gameObject);
				}
			} else {
				harpoonHelper.Setup(weaponFire, 
					source.transform, pos,
					null, hit.point,
					weaponTipPosition.z, damage, true);
			}
		} else {
			harpoonHelper.Setup(weaponFire, 
				source.transform, pos,
				null, pos + maxDistance * direction,
				weaponTipPosition.z, damage, false);
		}
	}
}
