/*
 * Shares the best race time by Facebook, Twitter or email after a UI click sound.
 */
using UnityEngine;

public class ScoreShareButtons : MonoBehaviour
{
	public AudioClip uibtn;
	public ResultScreen result;
	
	void doShareFacebook()
	{
		AudioSource.PlayClipAtPoint(uibtn, Vector3.zero, 0.5f);
		
		// Without a result screen or race settings, fixed fallback values are sent instead.
		if (result == null || RaceSettings.Instance == null)
		{
			IntegrationFacebook.SendScore(this, "LevelTeste", "6:66");
		}
		else
		{
			IntegrationFacebook.SendScore(this, RaceSettings.Instance.levelName, ResultScreen.FormatTime(result.levelBestTime));
			Debug.Log("[FACEBOOK] Share Score");
		}
	}
	
	void doShareTwitter()
	{
		AudioSource.PlayClipAtPoint(uibtn, Vector3.zero, 0.5f);
		
		if (result == null || RaceSettings.Instance == null)
		{
			// Random.Range with ints excludes the upper bound, so the fallback score is 0 to 998.
			IntegrationTwitter.SendScore(this, "MainMenu", Random.Range(0, 999).ToString());
		}
		else
		{
			IntegrationTwitter.SendScore(this, RaceSettings.Instance.levelName, ResultScreen.FormatTime(result.levelBestTime));
			Debug.Log("[TWITTER] Share Score");
		}
	}
	
	void doShareEmail()
	{
		AudioSource.PlayClipAtPoint (uibtn, Vector3.zero, 0.5f);
		if (result == null || RaceSettings.Instance == null)
		{
			IntegrationEmail.SendScore("LEVEL", "TIME");
		}
		else
		{
			IntegrationEmail.SendScore (RaceSettings.Instance.levelName, ResultScreen.FormatTime (result.levelBestTime));
			Debug.Log ("[EMAIL] Share Score");
		}
	}
}
