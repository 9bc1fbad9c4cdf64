/*
 * Bridges break apart when destroyed and tell the network about it. BridgeList numbers its bridges
 * by array position in Awake, and that index identifies a bridge when its break is sent over the
 * network. Each Bridge sizes its box collider to span its two handles. On death it asks every
 * child part to break with the explosion prefab, then turns off its collider and camera rail. A
 * local death is reported through the local player's CarControllerRemotePlayer, while a remote
 * death only plays the break.
 */
using UnityEngine;

// Keeps track of bridges
public class BridgeList : MonoBehaviour {
	public Bridge[] bridges;
	private void Awake() {
		// Runs in Awake so that every index is set before any Bridge can die and send it.
		for (int i = 0; i < bridges.Length; ++i) {
			bridges[i].index = i;
		}
	}
}

// Script for bridges
//  Causes the bridges to break when they die and takes care of bridge camera stuff
public class Bridge : MonoBehaviour
{
    Transform[] middleBridges;
	
	CameraRail rail;
		
	public GameObject explosion;
	
	/// <summary>
	/// Keeps a second death call, local or remote, from breaking the parts or reporting the break
	/// twice.
	/// </summary>
	bool dead = false;
	
	[HideInInspector]
	public int index = -1;
	
	void Awake () {
		dead = false;
	}
	
	void Start () {

        rail = GetComponentInChildren<CameraRail>();

        Vector3 leftHandlePos = transform.FindChild("LeftBridge").localPosition;
        Vector3 rightHandlePos = transform.FindChild("RightBridge").localPosition;

        // The collider spans between the two handle positions. For example, left (-5,0) and right
        // (5,2) give a center of (0,1) and a size of (10,2,1).
        float midX = (leftHandlePos.x + rightHandlePos.x) / 2;
        float midY = (leftHandlePos.y + rightHandlePos.y) / 2;

        float xSize = rightHandlePos.x - leftHandlePos.x;
        float ySize = rightHandlePos.y - leftHandlePos.y;

        ((BoxCollider)collider).center = new Vector3(midX, midY, 0);
        ((BoxCollider)collider).size = new Vector3(xSize, ySize, 1);
	}
	
	void OnDeath(int aggressor)
	{
		HandleDeath(false);
	}
	
	public void RemoteDeath()
	{
		HandleDeath(true);
	}
	
	void HandleDeath(bool remote)
	{
		if (dead)
			return;
		
		dead = true;
		
		if (!remote)
		{
			// Only a local death goes out through the local player; remote deaths skip this, so a
			// break that was received is not sent out again.
			CarControllerRemotePlayer local = RaceControl.instance.localCcrp;
			if (local != null)
			{
				local.BreakBridge(index);
			}
		}
		
		// Causes the explosion that will throw the bridge into the sea :~C.
		foreach(Transform part in transform) {
			part.gameObject.GetComponent<BridgePart>().Break(explosion);
		}
		
		// Disables the camera rail. This is needed so that the camera won't go until the end of the bridge.
		collider.enabled = false;
		if( rail ){
			rail.enabled = false;
		}
	}
}
