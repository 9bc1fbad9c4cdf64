/*
 * Spawns the projectile prefab here while shoot is positive and the cooldown has reached zero,
 * sets the shooter as source and flattens z to 0.
 */
using UnityEngine;

public class Instantiator : MonoBehaviour {
	public CarInput input;
	public Projectile prefab;
	public float cooldown = 1;
	public float currentTimer = 0;

	private void Update() {
		currentTimer = Mathf.Max(currentTimer-Time.deltaTime, 0);

		if(input.shoot > 0 && currentTimer == 0) {
			Projectile projectile = (Projectile)Instantiate(prefab, transform.position, transform.rotation);
			projectile.source = input.GetComponent<CarControlNoTorque>();
			Vector3 pos = projectile.transform.position;
			pos.z = 0;
			projectile.transform.position = pos;
			currentTimer = cooldown;
		}
	}
}
