/*
 * Waits for a target, then records or replays its position, velocity and z angle in
 * data.respawnPoints, one entry every interval seconds. Replay writes all MAX_POINTS entries back
 * onto the rigidbody.
 */
using UnityEngine;
using System.Collections;

public class SaveTrajectory : MonoBehaviour 
{
	public Rigidbody target;
	public TrajectoryData data;
	public float interval = 0.5f;

	public bool recording = true;

	IEnumerator Start() 
	{
		while(target == null)
			yield return new WaitForEndOfFrame();

		if(recording) {
			// The recording flag picks the branch once, and is also rechecked each iteration so
			// that clearing it stops recording early.
			for (int i = 0; i < TrajectoryData.MAX_POINTS && recording; i++) {

				data.respawnPoints[i].position = target.position;
				data.respawnPoints[i].velocity = target.velocity;
				data.respawnPoints[i].angle = target.rotation.eulerAngles.z;
				
				yield return new WaitForSeconds(interval);
			}
		}
		else {
			for (int i = 0; i < TrajectoryData.MAX_POINTS; i++) {
				target.position = data.respawnPoints[i].position;
				target.velocity = data.respawnPoints[i].velocity;
				target.rotation = Quaternion.Euler(0, 0, data.respawnPoints[i].angle);

				yield return new WaitForSeconds(interval);
			}
		}
	}
}
