/*
 * Base for weapon shots. Fire is called on a prefab and makes a copy at the weapon tip with z set
 * to 0. It then records the shooter and damage on the copy. In synchronized multiplayer the copy
 * gets the shared id, and an owned Missile2 also gets a network-created MissileRemoteController.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
	/// <summary>
	/// Raycast mask for layers 8, 10, 11 and 17.
	/// </summary>
	protected const int hittableLayerMask = (1 << 8) + (1 << 10) + (1 << 11) + (1 << 17);
		
	public Vector3 launchSpeed;
	
	// Used for hurting!!
	[System.NonSerialized] [HideInInspector]
	public CarControlNoTorque source;
	[HideInInspector]
	public int sourceIndex;
	
	public int damage = 20;
	
	public float velocityReductionFactor = 0.95f;
	
	public bool isSynchronized;
	
	public GameObject missileControllerPrefab;
	
	/// <summary>
	/// True only when this prefab is marked to sync and the game is in multiplayer mode.
	/// </summary>
	public bool CurrentlySynchronized {
		get {
			return isSynchronized && GlobalVars.gameMode == GlobalVars.GameMode.Multiplayer;
		}
	}
	
	public int id; // Used for syncing
	
	public MissileRemoteController missileRemoteController;

	public bool SynchronizedAndIsMine
	{
		get {
			// Needs a linked remote controller whose PhotonView belongs to this client.
			return missileRemoteController != null && missileRemoteController.photonView.isMine; // Synchronized and mine :D.
		}
	}
	
	public virtual void Fire(int damage, Vector3 weaponTipPosition, Quaternion orientation, CarControlNoTorque source, WeaponFire weaponFire, int id, bool owned) {
		weaponTipPosition.z = 0;
		Projectile projectile;
		if (CurrentlySynchronized) {
			projectile = Instantiate(this, weaponTipPosition, orientation) as Projectile;
			projectile.id = id;
			if (owned && projectile.GetComponent<Missile2>() != null) {
				object[] instantiationData = new object[1];
				instantiationData[ 0 ] = id;
				// The id travels as instantiation data so that other clients can match the
				// controller to their local copy.
				MissileRemoteController controller = (PhotonNetwork.Instantiate(missileControllerPrefab.name, Vector3.zero, Quaternion.identity, 0, instantiationData) as GameObject).GetComponent<MissileRemoteController>();
				controller.SetMissile(projectile.GetComponent<Missile2>());
			}
		} else {
			projectile = Instantiate(this, weaponTipPosition, orientation) as Projectile;
		}
		projectile.source = source;
		// source must not be null, since its index is read here.
		projectile.sourceIndex = source.index;
		projectile.damage = damage;
	}
	
}
