/*
 * Lives in the preloader scene and keeps the badge info popup across scene loads, so that the
 * popup can be found from any scene (RankInfoConnection looks for the holder when a new season
 * starts). The popup stays hidden until it is shown.
 */
using UnityEngine;

public class BadgeInfoHolder : MonoBehaviour
{
	public BadgeInfoPopup popup;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		popup.gameObject.SetActiveRecursively(false);
	}
}
