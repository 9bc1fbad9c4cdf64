/*
 * Hides the Tapjoy display ad once a second for as long as this component runs.
 */
using System.Collections;
using UnityEngine;

public class HideTapjoyAd : MonoBehaviour
{
	private IEnumerator Start()
	{
		while (true)
		{
			IntegrationTapjoy.HideDisplayAd();
			yield return new WaitForSeconds(1f);
		}
	}
}
