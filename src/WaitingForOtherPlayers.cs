/*
 * Shows the multiplayer pre-race status: once a second it reads the waiting counts from
 * RaceControl and shows a connecting countdown or the number of players still awaited. It destroys
 * itself and shows the hidden renderers when nobody is left to wait for. Outside multiplayer it
 * removes itself at once.
 */
using UnityEngine;
using System.Collections;

public class WaitingForOtherPlayers : MonoBehaviour {

	private SpriteText spriteText;

	public Renderer[] renderersToHide;

	private IEnumerator Start () {
		if (GlobalVars.gameMode != GlobalVars.GameMode.Multiplayer)
        {
			Destroy(gameObject);
        }
        else
		{
			spriteText = GetComponent<SpriteText>();
            spriteText.Text = Localization.get(Messages.Connecting);

			foreach (Renderer r in renderersToHide)
			{
				r.enabled = false;
			}
		}

        // The one-second wait also lets the Destroy above take effect, so a non-multiplayer object
        // never reaches the polling loop.
        yield return new WaitForSeconds(1f);

		while (true)
		{
			int count = RaceControl.instance.WaitingForPlayersCount;
			int time = RaceControl.instance.WaitingForPlayersTime;
			int connectTime = RaceControl.instance.WaitingConnectTime;

			// A count of 0 means all players are in; −1 means still connecting, where a negative
			// connectTime sends the player back to the garage.
			if (count == 0)
			{
				Destroy(gameObject);

				foreach (Renderer r in renderersToHide)
				{
					r.enabled = true;
				}
			}
			else if (count == -1)
			{
				spriteText.Text = Localization.get(Messages.Connecting).ToUpper() + " (" + connectTime + ")";

				if (connectTime < 0)
				{
					RaceControl.GoBackToGarageOnDisconnect();
				}
			}
			else if (count == 1)
			{
				spriteText.Text = Localization.get(Messages.WaitingFor1Player) + " (" + time + ")";
			}
			else
			{
				// Fills the count into the localized template, for example 3 players and 12 s
				// gives the template with 3 followed by " (12)".
				spriteText.Text = Localization.get(Messages.WaitingForXPlayers).Replace ("[x]", count.ToString()) + " (" + time + ")";
			}
			yield return new WaitForSeconds(1f);
		}
    }
}
