/*
 * Flame shots spawn nothing. Fire passes this prefab's duration, damage settings and the shot's
 * damage to the FlameHelper under the firing weapon. Position, orientation, id and owned are
 * ignored.
 */
using UnityEngine;

public class FlameBullet : Projectile {
	public float duration;
	public bool doDamageOverTime;
	public bool doInstantDamage;
	public float damageProportion;
	
	public override void Fire(int damage, Vector3 weaponTipPosition, Quaternion orientation, CarControlNoTorque source, WeaponFire weaponFire, int id, bool owned)
	{
		CreateExplosion(damage, source, weaponTipPosition, weaponFire);
	}
	
	void CreateExplosion(int damage, CarControlNoTorque source, Vector3 weaponTipPosition, WeaponFire weaponFire)
	{
		var flameHelper = weaponFire.GetComponentInChildren<FlameHelper>();
		// Without a FlameHelper or a shooter nothing happens.
		if (flameHelper != null && source != null) {
			flameHelper.Setup(duration, damage, source, damageProportion, doDamageOverTime, doInstantDamage);
		}
	}
}
