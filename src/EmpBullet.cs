/*
 * EMP shots spawn nothing. Fire passes this bullet's settings and the shot's damage to the
 * EmpExplosionHelper under the firing weapon: the blast grows to explosionSize after
 * preExplosionTime (both set by CarInstantiator from the weapon's level), deals its damage for
 * duration seconds, and then makes the weapon ready to fire again. Position, orientation, id and
 * owned are ignored.
 */
using UnityEngine;

public class EmpBullet : Projectile {
	public float explosionSize;
	public float preExplosionTime;
	public float duration;
	public float damageProportion;
	public bool doDamageOverTime;
	public bool doInstantDamage;
	public float animationDelayDmg;
	
	public override void Fire(int damage, Vector3 weaponTipPosition, Quaternion orientation, CarControlNoTorque source, WeaponFire weaponFire, int id, bool owned)
	{
		var empHelper = weaponFire.GetComponentInChildren<EmpExplosionHelper>();
		// Without an EmpExplosionHelper or a shooter nothing happens.
		if (empHelper != null && source != null) {
			empHelper.Setup(duration, explosionSize, damage, source, preExplosionTime, damageProportion, doDamageOverTime, doInstantDamage, animationDelayDmg);
		}
	}
}
