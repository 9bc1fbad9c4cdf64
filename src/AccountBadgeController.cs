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
			bool flag = CredentialManager.HasFacebookId();
			flag = (flag || CredentialManager.HasGreeId());
			base.gameObject.SetActiveRecursively(!ValteRixPlayerPrefs.HasKey("rankuser") || !flag);
		}
	}
}
