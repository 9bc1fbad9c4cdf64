/*
 * Sits beside WeaponFire and shoots the weapon's projectile from the weapon tip, along the tip's
 * direction, with the damage CarInstantiator works out from the weapon's level. The shooter is the
 * car the weapon is mounted on. A harmless shot is the copy of a shot fired by a remote player: the
 * projectile is told it is not owned here.
 */
using UnityEngine;

public class FireSpread : MonoBehaviour {
    public Projectile bullet;
    public Transform weaponTip;
    public int damage;

    private WeaponFire weaponFire;

    private void Awake() {
        weaponFire = GetComponent<WeaponFire>();
    }

    public void FireBullet(bool harmless, int id) {
        // Looked up on each shot: the weapon is parented to its car after it is created.
        CarControlNoTorque rootCar = transform.root.GetComponent<CarControlNoTorque>();
        bullet.Fire(damage, weaponTip.position, weaponTip.rotation, rootCar, weaponFire, id, !harmless);
    }
}
