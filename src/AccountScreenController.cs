/*
 * The account screen of the main menu. It lists the ids linked to the player's account
 * (Facebook, Gree, Game Center), links the Facebook account or unlinks it, and shows the data
 * manager's answer once the cloud has taken the change in (RefreshAccountScreen, with an error
 * message or null). After each refresh it tells the menu whether the account button needs its
 * badge: as AccountBadgeController decides, when the player has no nickname yet or no Facebook or
 * Gree id is linked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class AccountScreenController : MonoBehaviour
{
	private const string FACEBOOK_ID_KEY = "facebookid";
	private const string GREE_ID_KEY = "greeid";
	private const string GAMECENTER_ID_KEY = "gamecenterid";

	public event Action<bool> UpdateAccountButtonBadge;

	public SpriteText description;
	public SpriteText facebookId;
	public SpriteText greeId;
	public SpriteText gameCenterId;
	public SpriteText errorMessage;

	private bool linking = false;
	private bool graphRequestArrived;
	private string newFacebookId;

	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		DataManager.Instance.RefreshAccountScreen -= Refresh;
		DataManager.Instance.RefreshAccountScreen += Refresh;
		Refresh(null);
	}

	void OnDestroy()
	{
		if (DataManager.Instance != null)
			DataManager.Instance.RefreshAccountScreen -= Refresh;
	}

	void Refresh(string error)
	{
		bool facebook = CredentialManager.HasFacebookId();
		bool gree = CredentialManager.HasGreeId();

		facebookId.Text = facebook ? CredentialManager.Credentials[FACEBOOK_ID_KEY].ToString() : string.Empty;
		greeId.Text = gree ? CredentialManager.Credentials[GREE_ID_KEY].ToString() : string.Empty;
		gameCenterId.Text = CredentialManager.HasGameCenterId() ? CredentialManager.Credentials[GAMECENTER_ID_KEY].ToString() : string.Empty;
		description.Text = Localization.get(facebook || gree ? Messages.AccountDescriptionMessageLogOut : Messages.AccountDescriptionMessageLogIn);
		errorMessage.Text = error == null ? string.Empty : error;

		if (UpdateAccountButtonBadge != null)
			UpdateAccountButtonBadge(!ValteRixPlayerPrefs.HasKey("rankuser") || !(facebook || gree));
	}

	// Facebook button: links the account when none is linked, else unlinks it.
	void doFacebook()
	{
		if (linking)
			return;

		if (CredentialManager.HasFacebookId())
		{
			CredentialManager.LogoutPlugin(FACEBOOK_ID_KEY);
			ValteRixPlayerPrefs.DeleteStringKey(FACEBOOK_ID_KEY);
			ValteRixPlayerPrefs.Save(false);
			CredentialManager.SyncLocalCredentials();
			Refresh(null);
		}
		else
		{
			StartCoroutine(LinkFacebook());
		}
	}

	IEnumerator LinkFacebook()
	{
		linking = true;
		newFacebookId = null;

		yield return StartCoroutine(IntegrationFacebook.LoginSimple());
		if (IntegrationFacebook.IsLoggedIn())
		{
			graphRequestArrived = false;
			IntegrationFacebook.GraphRequest("me", HTTPVerb.GET, OnFacebookInfo);
			while (!graphRequestArrived)
				yield return null;
		}

		if (newFacebookId != null)
		{
			// The data manager applies the id and, with a cloud, refreshes the screen once the
			// cloud has it.
			CredentialManager.ResolveNewFacebookId(newFacebookId);
			Refresh(null);
		}
		else
		{
			Refresh(Localization.get(Messages.FacebookError));
		}
		linking = false;
	}

	void OnFacebookInfo(string error, object result)
	{
		Dictionary<string, object> info = result as Dictionary<string, object>;
		if (string.IsNullOrEmpty(error) && info != null && info.ContainsKey("id"))
			newFacebookId = info["id"].ToString();
		graphRequestArrived = true;
	}

	// Close button.
	void doClose()
	{
		gameObject.SetActiveRecursively(false);
	}
}
