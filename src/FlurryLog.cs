/*
 * On start, logs the inspector-set text as a Flurry event unless it is null or empty.
 */
using UnityEngine;

public class FlurryLog : MonoBehaviour
{
	public string TextToLogAtFlurry;

	private void Start()
	{
		if (this.TextToLogAtFlurry != null)
		{
			if (this.TextToLogAtFlurry.Length > 0)
			{
				IntegrationFlurry.LogEvent(this.TextToLogAtFlurry, false);
			}
		}
	}
}
