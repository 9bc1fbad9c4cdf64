/*
 * Grants a random pickup when a car passes through the trigger. OnTriggerEnter hands the car's
 * rigidbody transform to the OnCollect coroutine, which acts only for the player car. It shows and
 * spins the shared HUD object, waits, and picks an item, either fixed by the race's special rule
 * or random. It then turns the HUD to that item's face, applies the item through ApplyItem and
 * later hides the HUD.
 */
using UnityEngine;
using System.Collections;

public class ItemBox : MonoBehaviour {
	GameObject item_box_HUD;
	ConstantRotation constantRotation;

	public AudioClip randomizingSound;
	public AudioClip moneySound;
	public AudioClip repairSound;
	public AudioClip specialWeaponSound;
	public AudioClip ammoSound;

	public float secondsToStop;
	public float secondsToStartDeaccelerating = 2;
	public float secondsToHide = 2;

	public int moneyBonus = 1;
	public float lifeBonusPercentage = 0.2f;
	public float ammoBonusPercentage = 0.2f;

	private enum Items { money, lifePoints, specialWeapon, ammo }


	void Start () {
		
		// The HUD is looked up by name once in Start, and OnCollect relies on both it and its
		// ConstantRotation.
		item_box_HUD = GameObject.Find("item_box_HUD");

		constantRotation = item_box_HUD.GetComponent<ConstantRotation>();

	}
	
	
	// A car drives through the box.
	void OnTriggerEnter(Collider collider) {
		if (collider.attachedRigidbody != null) {
			// Only colliders with an attached rigidbody count, and OnCollect compares that
			// rigidbody's transform with the player car.
			SendMessage("OnCollect", collider.attachedRigidbody.transform);
		}
	}
	
	IEnumerator OnCollect(Transform car) {		
		// Any other car ends the coroutine here, so it gets no item and the HUD is left untouched.
		if (car.gameObject != RaceControl.instance.GetPlayerCar()) {
			yield break;
		}

		if (randomizingSound) {
			AudioSource.PlayClipAtPoint(randomizingSound, Vector3.zero);
		}

		item_box_HUD.renderer.enabled = true;
		constantRotation.isRotating = true;

		yield return new WaitForSeconds (secondsToStartDeaccelerating);

		Items item; 
		if (RaceSettings.Instance.specialRule == SpecialRule.NoWeapon) {
			item = Items.money;
		}
		else if (RaceSettings.Instance.specialRule == SpecialRule.BonusTrack) {
			item = Items.ammo;
		}
		else {
			// Integer Random.Range excludes 4, giving 0 to 3, one per item; the value also sets
			// the HUD yaw, e.g. ammo (3) turns it to 270 degrees.
			item = (Items)Random.Range(0,4);
		}

		//rotate to the side of the chosen item
		item_box_HUD.transform.eulerAngles = new Vector3(0, (int) item * 90.0f, 0);
		constantRotation.isRotating = false;

		ApplyItem(car, item);

		yield return new WaitForSeconds (secondsToHide);		
		item_box_HUD.renderer.enabled = false;
	}

	void ApplyItem (Transform car, Items item) {

		switch (item) {
			case Items.money:
				car.GetComponent<CarStatsInRace>().moneyBoxCount += moneyBonus;
				if (moneySound) {
					AudioSource.PlayClipAtPoint(moneySound, Vector3.zero);
				}
				
				break;
			case Items.lifePoints:

				Destructible destructible = car.GetComponent<Destructible>();
				// Heals by maxLife times lifeBonusPercentage rounded up, e.g. maxLife 7 at 0.2
				// gives 1.4, so 2.
				destructible.ChangeLife(Mathf.CeilToInt(destructible.maxLife * lifeBonusPercentage), false, -1);

				if (repairSound) {
					AudioSource.PlayClipAtPoint(repairSound, Vector3.zero);
				}

				break;
			case Items.specialWeapon:
				CarUseOne weapons = car.transform.FindChild("Weapon").GetComponent<CarUseOne>();		

				weapons.SetIndex(1);

				weapons.GetSelected().GetComponent<WeaponFire>().ChangeAmmo(1);
				if (weapons.options.Length > 1) {
					weapons.GetOption(0).GetComponent<WeaponFire>().OnDisable();
				}

				if (specialWeaponSound) {
					AudioSource.PlayClipAtPoint(specialWeaponSound, Vector3.zero);
				}

				break;
			case Items.ammo:

				CarUseOne carWeapons = car.transform.FindChild("Weapon").GetComponent<CarUseOne>();	

				WeaponFire weaponFire = carWeapons.GetOption(0).GetComponent<WeaponFire>();
				if (carWeapons.options.Length > 1) {
					
					// With more than one weapon option, option 0 gains maxAmmo times
					// ammoBonusPercentage rounded up, e.g. 30 at 0.2 gives 6; otherwise it gains
					// just 1.
					weaponFire.ChangeAmmo(Mathf.CeilToInt(weaponFire.maxAmmo * ammoBonusPercentage));
				}
				else {
					weaponFire.ChangeAmmo(1);
				}

				if (ammoSound) {
					AudioSource.PlayClipAtPoint(ammoSound, Vector3.zero);
				}

				break;
		}

	}
}
