/*
 * Tells the player, when the main menu opens after the game restarted itself, that the game was
 * reloaded. The menu waits for Show, which returns once the player has closed the dialog.
 */
using System.Collections;
using UnityEngine;

public class RebootAlertController : MonoBehaviour
{
	public RoadWarriorDialog dialog;

	public IEnumerator Show()
	{
		RoadWarriorDialog alert = dialog.CreateInstance(string.Empty, Localization.get(Messages.GameRebootedMessage), false, RoadWarriorDialogImage.Vanessa);
		while (alert != null)
			yield return null;
	}
}
