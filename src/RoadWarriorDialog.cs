/*
 * The game's modal dialog. CreateInstance clones this prefab with a title, a text and one of the
 * images it holds (the other images are hidden) and, when asked, a Facebook share button. The
 * clone stays until the player taps its close button, which destroys it, so a caller waits until
 * the instance is null. The Show coroutines fill a clone with the localized message of their case
 * and wait until it is closed; the badge and league dialogs put the badge in the Badge image.
 */
using System.Collections;
using UnityEngine;

public class RoadWarriorDialog : MonoBehaviour
{
	public SpriteText title;
	public SpriteText text;
	public RoadWarriorDialogImageMapping[] images;
	public GameObject shareButton;
	public BadgeInstantiator badgeInstantiator;
	// Where the shared badge pictures lie, with IMG_NAME in place of the picture's name.
	public string badgeImageUrl;

	// What the share button posts: a badge and its level, or the player's league for Badge.League.
	private Badge sharedBadge = Badge.None;
	private int sharedLevel;

	public RoadWarriorDialog CreateInstance(string title, string text, bool share, RoadWarriorDialogImage image)
	{
		RoadWarriorDialog dialog = (RoadWarriorDialog)Instantiate(this);
		dialog.gameObject.SetActiveRecursively(true);
		dialog.title.Text = title;
		dialog.text.Text = text;
		dialog.shareButton.SetActiveRecursively(share);
		foreach (RoadWarriorDialogImageMapping mapping in dialog.images)
		{
			mapping.go.SetActiveRecursively(mapping.image == image);
		}
		return dialog;
	}

	public IEnumerator ShowOffline()
	{
		RoadWarriorDialog dialog = CreateInstance(Localization.get(Messages.ConnectionFailure),
			Localization.get(Messages.ConnectionFailureDescriptionInternet), false, RoadWarriorDialogImage.Vanessa);
		while (dialog != null)
			yield return null;
	}

	public IEnumerator ShowOfflineAccount()
	{
		RoadWarriorDialog dialog = CreateInstance(Localization.get(Messages.ConnectionFailure),
			Localization.get(Messages.UnableToRetrieveAccountInformation), false, RoadWarriorDialogImage.Vanessa);
		while (dialog != null)
			yield return null;
	}

	public IEnumerator ShowServerUpdate()
	{
		RoadWarriorDialog dialog = CreateInstance(Localization.get(Messages.ServerUpdate),
			Localization.get(Messages.ServerUpdateDescription), false, RoadWarriorDialogImage.Vanessa);
		while (dialog != null)
			yield return null;
	}

	public IEnumerator ShowWinBadge(Badge badge, ValterixPlayer player)
	{
		Badge shown = badgeInstantiator.GetSlotBadge(badge, player);
		int level = badgeInstantiator.GetValue(shown, player);
		string badgeName = BadgeInstantiator.GetName(shown);
		RoadWarriorDialog dialog = CreateBadgeInstance(badgeName.ToUpper(),
			Localization.get(Messages.BadgeAwarded) + " " + badgeName + "\n" + Localization.get(Messages.BadgeAwardedCont),
			level >= 0, badgeInstantiator.InstantiatePlayerBadge(badge, player, true));
		dialog.sharedBadge = shown;
		dialog.sharedLevel = level;
		while (dialog != null)
			yield return null;
	}

	public IEnumerator ShowLostBadge(Badge badge, string badgeName, ValterixPlayer player)
	{
		RoadWarriorDialog dialog = CreateBadgeInstance(Localization.get(Messages.PerformanceBeaten),
			badgeName.ToUpper() + "\n" + Localization.get(Messages.PerformanceBeatenDescription),
			false, badgeInstantiator.InstantiatePlayerBadge(badge, player, true));
		while (dialog != null)
			yield return null;
	}

	public IEnumerator ShowLeagueProgression(ValterixPlayer player)
	{
		RoadWarriorDialog dialog = CreateBadgeInstance(Localization.get(Messages.LeaguePromotion),
			Localization.get(Messages.LeaguePromotionDescription) + "\n" + GetPlacedAt(player),
			true, badgeInstantiator.InstantiatePlayerBadge(Badge.League, player, true));
		dialog.sharedBadge = Badge.League;
		while (dialog != null)
			yield return null;
	}

	public IEnumerator ShowLeagueRegression(ValterixPlayer player)
	{
		RoadWarriorDialog dialog = CreateBadgeInstance(Localization.get(Messages.Reclassified),
			Localization.get(Messages.ReclassifiedDescription) + "\n" + GetPlacedAt(player),
			false, badgeInstantiator.InstantiatePlayerBadge(Badge.League, player, true));
		while (dialog != null)
			yield return null;
	}

	// "You are placed at" the player's new league.
	private string GetPlacedAt(ValterixPlayer player)
	{
		return Localization.get(Messages.LeaguePromotionPlacedAt) + " " + LeagueUtil.GetName((League)(int)player.league).ToUpper()
			+ " " + Localization.get(Messages.League).ToUpper();
	}

	private RoadWarriorDialog CreateBadgeInstance(string title, string text, bool share, GameObject badge)
	{
		RoadWarriorDialog dialog = CreateInstance(title, text, share, RoadWarriorDialogImage.Badge);
		Transform slot = dialog.GetImage(RoadWarriorDialogImage.Badge).transform;
		badge.transform.parent = slot;
		badge.transform.localPosition = Vector3.zero;
		badge.transform.localScale = Vector3.one;
		UIPanelManager.SetLayerRecursively(badge, slot.gameObject.layer);
		return dialog;
	}

	private GameObject GetImage(RoadWarriorDialogImage image)
	{
		foreach (RoadWarriorDialogImageMapping mapping in images)
		{
			if (mapping.image == image)
				return mapping.go;
		}
		Debug.LogError("The dialog has no image " + image);
		return null;
	}

	// Share button. The post runs on the GameManager, which outlives the dialog.
	void Share()
	{
		if (sharedBadge == Badge.League)
		{
			IntegrationFacebook.SendDialogLeague(GameManager.Instance);
		}
		else
		{
			string url = badgeImageUrl.Replace("IMG_NAME", sharedBadge.ToString().ToLower() + "_" + (sharedLevel + 1));
			IntegrationFacebook.SendDialogBadge(GameManager.Instance, sharedBadge, url);
		}
	}

	// Close button.
	void Close()
	{
		Destroy(gameObject);
	}
}
