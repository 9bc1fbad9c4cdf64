/*
 * Persists across scenes and every four seconds calls IntegrationFlurry.Update, but only once
 * Flurry is initialised and while no race, loading or matchmaking is under way.
 */
using System.Collections;
using UnityEngine;

internal class FlurryAdsPoller : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this);
		StartCoroutine(PollVideos());
	}

	private bool ShouldCheck()
	{
		return RaceControl.instance == null && !GameManager.Instance.IsLoading && GameManager.Instance.CurrentState != GameManager.State.MatchMaking;
	}

	private IEnumerator PollVideos()
	{
		while (true)
		{
			if (IntegrationFlurry.Initd && ShouldCheck())
			{
				IntegrationFlurry.Update();
			}
			yield return new WaitForSeconds(4f);
		}
	}
}
