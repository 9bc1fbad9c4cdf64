/*
 * Draws a red wire box ten units ahead as an editor gizmo.
 */
using UnityEngine;

public class BackgroundCamera : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position + new Vector3(0, 0, 10), new Vector3(1.89f, 1.00f, 1.00f));
	}
}
