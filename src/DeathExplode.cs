/*
 * Carries who sent a network message and when it was sent, in whole milliseconds, together with
 * the view it arrived for. The same file holds DeathExplode, which replaces a destroyed car with
 * an explosion prefab at the car's position and rotation.
 */
using UnityEngine;

public class PhotonMessageInfo {
	/// <summary>
	/// A locally made message is stamped with the local player and the current network time. For
	/// example, PhotonNetwork.time 12.3456 stores 12345 ms.
	/// </summary>
	public PhotonMessageInfo ()
	{
		sender = PhotonNetwork.player;
		timeInt = (int) (PhotonNetwork.time * 1000);
		photonView = null;
	}
	
	public PhotonMessageInfo (PhotonPlayer player, int timestamp, PhotonView view)
	{
		sender = player;
		timeInt = timestamp;
		photonView = view;
	}
	
    // Syntactic sugar for "timeInt", using milliseconds precision
    public double timestamp {
        // The casts to uint before dividing, so the stored millisecond count is read as unsigned.
        // For example, 12345 gives 12.345 seconds.
        get { return (uint)timeInt / 1000.0; }
    }
    public int timestampMilliseconds {
        get { return timeInt; }
    }
	

   	/// <summary>Time stamp in milliseconds.</summary>
	private int timeInt;

	/// <summary>PhotonPlayer that sent this info.</summary>
   	public PhotonPlayer sender;

   	/// <summary>PhotonView that the info originally arrived for (Instantiate).</summary>
   	public PhotonView photonView;

   	/// <summary>
	///  Implements the debug output as string.
	/// </summary>
	/// <returns>A string representation of this object.</returns>
	/// <remarks>
	/// Overridden as handy for debugging to see sender and time stamp.
	/// </remarks>
	public override string ToString()
	{
		return string.Format("[PhotonMessageInfo: player='{1}' timestamp={0}]", this.timestamp, sender);
	}
}

public class DeathExplode : MonoBehaviour
{
    public Transform explosionPrefab;

    /// <summary>
    /// The explosion is optional; the car object is destroyed either way.
    /// </summary>
    void OnDeath(int aggressor)
    {
        // Creates an explosion and destroys the vehicle car.
        if (explosionPrefab != null)
        {
            Instantiate(explosionPrefab, transform.position, transform.rotation);
        }
        Destroy(gameObject);
    }
}
