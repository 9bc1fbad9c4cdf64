/*
 * Drives a ten-segment bar of ProgressBarUnit entries through three display states.
 */
using UnityEngine;

public enum ProgressBarStates
{
	Invisible = 0,
	Inactive = 1,
	Active = 2
}

public class Progress : MonoBehaviour {
	public GameObject progressBarUnit;
	public ProgressBarUnit[] units;
		
	public void SetValue (int active, int total)
	{
			// units needs at least ten entries; SetValue(3, 5) fills 0-2, empties 3-4 and hides
			// 5-9.
			for (int i = 0; i < active; i++) 
			{
				units[i].SetState(ProgressBarStates.Active);
			}	
			for (int i = active; i < total; i++) 
			{
				units[i].SetState(ProgressBarStates.Inactive);
			}
			for (int i = total; i < 10; i++) 
			{
				units[i].SetState(ProgressBarStates.Invisible);
			}
	}
}
