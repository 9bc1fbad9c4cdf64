/*
 * Turns on a crow particle emitter when the local player's car enters this trigger.
 */
using UnityEngine;

public class CrowCollision : MonoBehaviour
{
	public GameObject Corvos;
	
	void Start()
	{
		// Throws if Corvos is unset or has no emitter.
		Corvos.particleEmitter.enabled = false;
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (Corvos)
		{
			bool isResponsible = false;
			
			// In singleplayer, any object whose root has a PlayerGUI counts. Otherwise the car
			// must report that it is responsible for itself.
			if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
			{
				PlayerGUI playerGUI = other.transform.root.gameObject.GetComponent<PlayerGUI>();
				isResponsible = playerGUI != null;
			}
			else
			{
				CarControlNoTorque car = other.transform.root.GetComponent<CarControlNoTorque>();
				
				if (car)
				{
					isResponsible = car.IsResponsibleForThisCar();
				}
			}
			
			if (isResponsible)
			{
				// Nothing here turns the emitter back off.
				if (Corvos && Corvos.particleEmitter)
					Corvos.particleEmitter.enabled = true;
			}
		}
	}
}
