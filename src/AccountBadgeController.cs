/*
 * Hides the badge when the "rankuser" pref key exists and a linked account id is found.
 */
using UnityEngine;

public class AccountBadgeController : MonoBehaviour
{
	private void OnEnable()
	{
		// Until credentials initialize, the active state is left as it was.
		if (CredentialManager.Initialized)
		{
			bool linked = CredentialManager.HasFacebookId() || CredentialManager.HasGreeId();
			gameObject.SetActiveRecursively(!ValteRixPlayerPrefs.HasKey("rankuser") || !linked);
		}
	}
}
