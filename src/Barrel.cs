using UnityEngine;
using System.Collections;

/// <summary>
/// Breaks a barrel apart on death by swapping the whole mesh for falling top and bottom pieces,
/// then removes the object after six seconds.
/// </summary>
public class Barrel : MonoBehaviour
{
	Transform bottom;
	Transform top;
	Transform whole;
		
	/// <summary>
	/// Each child is found by name, so a missing child leaves its field null and OnDeath fails.
	/// </summary>
	void Start()
	{
		bottom = transform.FindChild ("bottom");
		top = transform.FindChild ("top");
		whole = transform.FindChild ("whole");
	}

	IEnumerator OnDeath()
	{
		collider.enabled = false;
		whole.renderer.enabled = false;
		bottom.renderer.enabled = true;
		top.renderer.enabled = true;
		bottom.rigidbody.useGravity = true;
		top.rigidbody.useGravity = true;
		
		Vector3 topPos = top.transform.position;
		topPos.x += UnityEngine.Random.Range(-10f, 10f);
		topPos.y -= 0.5f;
		// The top is pushed upward (y 0 to 1) and the bottom downward (y -1 to 0). Applying force
		// up to ten units off-centre in x makes the pieces spin.
		Vector3 topDir = new Vector3(UnityEngine.Random.Range(-0.7f, 0.7f), UnityEngine.Random.Range(0f, 1f)).normalized;
		
		Vector3 botPos = bottom.transform.position;
		botPos.x += UnityEngine.Random.Range(-10f, 10f);
		botPos.y -= 0.3f;
		Vector3 botDir = new Vector3(UnityEngine.Random.Range(-0.7f, 0.7f), UnityEngine.Random.Range(-1f, 0f)).normalized;
		
		top.rigidbody.AddForceAtPosition(1200 * topDir, topPos);
		bottom.rigidbody.AddForceAtPosition(1200 * botDir, botPos);
		
		yield return new WaitForSeconds (6);
		Destroy(gameObject);
	}
}
