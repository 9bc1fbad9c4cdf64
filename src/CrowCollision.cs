using UnityEngine;

public class CrowCollision : MonoBehaviour
{
	public GameObject Corvos;
	
	void Start()
	{
		Corvos.particleEmitter.enabled = false;
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (Corvos)
		{
			bool isResponsible = false;
			
			if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
			{
				PlayerGUI aux = other.transform.root.gameObject.GetComponent<PlayerGUI>();
				isResponsible = aux != null;
			}
			else
			{
				CarControlNoTorque aux = other.transform.root.GetComponent<CarControlNoTorque>();
				
				if (aux)
				{
					isResponsible = aux.IsResponsibleForThisCar();
				}
			}
			
			if (isResponsible)
			{
				if (Corvos && Corvos.particleEmitter)
					Corvos.particleEmitter.enabled = true;
			}
		}
	}
}
