/*
 * Popup that explains a badge. When a new season starts it shows the last season badge: the
 * league the player finished the last career season in, with that league's badge. Its close
 * button hides it again.
 */
using UnityEngine;

public class BadgeInfoPopup : MonoBehaviour
{
	public SpriteText title;
	public SpriteText text;
	public Transform badgePosition;
	public BadgeInstantiator badgeInstantiator;

	private GameObject badge;

	public void ShowLastSeasonInfo()
	{
		ValterixPlayer player = ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague);

		gameObject.SetActiveRecursively(true);
		title.Text = Localization.get(Messages.BadgeInfoTitleLastLeague);
		text.Text = Localization.get(Messages.BadgeInfoLastLeague) + "\n" + LeagueUtil.GetName((League)(int)player.lastLeague).ToUpper();

		if (badge != null)
			Destroy(badge);
		badge = badgeInstantiator.InstantiatePlayerBadge(Badge.LastSeason, player, true);
		badge.transform.parent = badgePosition;
		badge.transform.localPosition = Vector3.zero;
		badge.transform.localScale = Vector3.one;
		UIPanelManager.SetLayerRecursively(badge, badgePosition.gameObject.layer);
	}

	// Close button.
	void Close()
	{
		gameObject.SetActiveRecursively(false);
	}
}
