/*
 * Keeps one Flurry session open while the app is in the foreground: started on wake and resume,
 * ended on pause and destruction.
 */
using UnityEngine;

internal class FlurryInitializer : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this);
		IntegrationFlurry.StartSession();
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			IntegrationFlurry.EndSession();
		}
		else
		{
			IntegrationFlurry.StartSession();
		}
	}

	private void OnDestroy()
	{
		IntegrationFlurry.EndSession();
	}
}
