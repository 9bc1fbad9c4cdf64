/*
 * Shows the ammo count of the selected weapon on a target car, polled from a coroutine about every
 * 0.26 seconds. SetTarget finds the car's Weapon child group. "-" is shown when there is no group,
 * no selected weapon or no WeaponFire.
 */
using UnityEngine;
using System.Collections;

public class AmmoGUI : MonoBehaviour {

	private CarUseOne weaponGroup;
	private SpriteText spriteText;

	private IEnumerator Start () {
		spriteText = GetComponent<SpriteText>();

		while(true) {
			UpdateAmmo();
			yield return new WaitForSeconds(0.26f);
		}
	}

	public void SetTarget(CarControlNoTorque car) {
		weaponGroup = car.transform.FindChild("Weapon").GetComponent<CarUseOne>();
		if(weaponGroup == null) {
			spriteText.Text = "-";
		}
	}

	private void UpdateAmmo() {
		if(weaponGroup == null) {
			return;
		}
		WeaponFire weaponFire = null;
		Transform weapon = weaponGroup.GetSelected();
		if(weapon != null) {
			weaponFire = weapon.GetComponent<WeaponFire>();
		}
		if(weaponFire != null) {
			spriteText.Text = weaponFire.GetCurrentAmmo().ToString();
		} else {
			spriteText.Text = "-";
		}
	}
}
