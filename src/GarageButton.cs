/*
 * Clears any pending upgrade suggestion, then returns to the garage.
 */
using UnityEngine;



public class GarageButton : MonoBehaviour {

	private void GoBackToGarageScene()
	{
        GlobalVars.suggestion = string.Empty;
        RaceControl.GoBackToGarage();
	}
}
