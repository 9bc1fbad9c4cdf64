/*
 * Pauses the saw loop until a harpoon starts, pauses it again when the harpoon stops, and plays
 * the bumper animation on a hit.
 */
using UnityEngine;

public class HarpoonEffects : MonoBehaviour {
	
	public Animation bumper;
	public Animation saw;
	
	void Start () {
		saw["SerraLoop"].speed = 0;
	}
	
	public void OnHarpoonStart()
	{
		saw["SerraLoop"].speed = 1;
	}
	
	public void OnHarpoonStop()
	{
		saw["SerraLoop"].speed = 0;
	}
	
	public void OnHarpoonHit()
	{
		bumper.Play();
	}
}
