/*
 * A player's row in the multiplayer lobby list. Badges the player has earned are lined up from
 * left to right in the order they are added; badges not earned leave no gap.
 */
using UnityEngine;

public class PlayerListItem : MonoBehaviour
{
	public BadgeInstantiator badgeInstantiator;
	public float badgeXOffset = 0.9f;
	public float badgeYOffset = 0.0f;
	public float badgeSeparation = 0.35f;
	public float badgeScale = 0.12f;

	private int badgeCount = 0;

	public void AddBadge(Badge badge, ValterixPlayer player, bool showEmpty)
	{
		GameObject newBadge = badgeInstantiator.InstantiatePlayerBadge(badge, player, showEmpty);
		if (newBadge == null)
			return;

		newBadge.transform.parent = transform;
		newBadge.transform.localPosition = new Vector3(badgeXOffset + badgeCount * badgeSeparation, badgeYOffset, -0.1f);
		newBadge.transform.localScale = new Vector3(badgeScale, badgeScale, 1);
		badgeCount++;
	}
}
