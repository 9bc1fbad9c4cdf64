/*
 * Shows this renderer only while the weapon's cooldown timer is below its cooldown.
 */
using UnityEngine;

public class DisableRendererInCooldown : MonoBehaviour {
	
	public WeaponFire weapon;
	private Renderer meshRenderer;
	
	// Use this for initialization
	void Start () {
		meshRenderer = renderer;
	}
	
	// Update is called once per frame
	void Update () {
		var newState = weapon.GetCooldownTimer() < weapon.cooldown;
		// Writes only when the state changes.
		if (newState != renderer.enabled) {
			meshRenderer.enabled = newState;
		}
	}
}
