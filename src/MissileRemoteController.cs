/*
 * Networked companion that pairs with a local Missile2 by the id from its instantiation data,
 * searching all Missile2 objects each frame until one matches. Once linked, it forwards
 * serialization and explode RPCs to the missile. The owner destroys this network object once the
 * missile is gone, and destroying this object destroys the missile.
 */
using UnityEngine;

public class MissileRemoteController : Photon.MonoBehaviour {
	public int id;

	//missile2 specific
	public bool foundMissile = false;
	public Missile2 missile;

	private void Awake() {
		id = (int)photonView.instantiationData[0];
	}

	public void SetMissile(Missile2 m) {
		missile = m;
		foundMissile = true;
		missile.missileRemoteController = this;
	}

	private void Update () {
		if(!foundMissile) {
			Object[] foundProjectiles = Object.FindObjectsOfType(typeof(Missile2));
			foreach(var o in foundProjectiles) {
				Missile2 m = o as Missile2;
				if(m.id == id) {
					SetMissile(m);
					break;
				}
			}
		} else if(photonView.isMine && missile == null) {
			PhotonNetwork.Destroy(gameObject);
		}
	}

	private void OnDestroy() {
		if(missile != null) {
			Destroy(missile.gameObject);
		}
	}

	[RPC]
	protected virtual void RPCBulletExplode(int target) {
		if(missile != null) {
			missile.explodeASAPTarget = target;
			if(target == -2) {
				missile.SelfDestruct(null);
			}
		}
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(missile != null) {
			missile.OnPhotonSerializeView(stream, info);
		} else {
			//we need something to send in any case, so send bogus data
			if(stream.isWriting) {
				stream.SendNext(false);
				stream.SendNext(Vector3.zero);
				stream.SendNext(Quaternion.identity);
				stream.SendNext(Vector3.zero);
				stream.SendNext(-1);
			}
		}
	}
}
