/*
 * Asks the player which data to keep when the cloud finds that an id linked on this device
 * already belongs to another cloud account. It hides its screen and registers with the data
 * manager's NotifyAccountConflict while its scene is loaded (the data manager waits for that);
 * the conflict shows the screen, and the two buttons answer ChooseAccount: keep this device's
 * data, or take the other account's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AccountConflictScreenController : MonoBehaviour
{
	public GameObject screen;
	public SpriteText title;
	public SpriteText message;
	public SpriteText question;

	private Action<Dictionary<string, object>, Dictionary<string, object>> notify;

	void Start()
	{
		screen.SetActiveRecursively(false);
		notify = ShowConflict;
		DataManager.Instance.NotifyAccountConflict = notify;
	}

	void OnDestroy()
	{
		// Another scene's screen may have registered since.
		if (DataManager.Instance != null && DataManager.Instance.NotifyAccountConflict == notify)
			DataManager.Instance.NotifyAccountConflict = null;
	}

	void ShowConflict(Dictionary<string, object> cloudCredentials, Dictionary<string, object> cloudStrings)
	{
		title.Text = Localization.get(Messages.AccountConflictWarningTitle);
		message.Text = Localization.get(Messages.AccountConflictWarningMessage);
		question.Text = Localization.get(Messages.AccountConflictWarningQuestion);
		screen.SetActiveRecursively(true);
	}

	// Button: keep this device's data.
	void doKeepLocal()
	{
		Choose(true);
	}

	// Button: take the other account's data.
	void doUseCloud()
	{
		Choose(false);
	}

	void Choose(bool local)
	{
		screen.SetActiveRecursively(false);
		DataManager.Instance.ChooseAccount(local);
	}
}
