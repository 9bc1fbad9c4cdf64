/*
 * Unlocks the garage's "like" car, the one paid for with a like of the game's Facebook page.
 * The buy button of that car calls AddLike: the player logs in to Facebook (with the user_likes
 * permission) and the check asks Facebook whether the player likes the page. If so the car is
 * unlocked and saved; if not, the page is opened so the player can like it and tap again.
 * IsChecking is true while the check runs, and the buy button says so.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class GetLikeButton : MonoBehaviour
{
	private static bool isChecking = false;

	public static bool IsChecking
	{
		get { return isChecking; }
	}

	public GarageGUI garageGUI;
	// The game's Facebook page, its id for the like check and its address for the player.
	public string pageId;
	public string pageUrl;

	private bool answered;
	private bool liked;

	// Called by the buy button of a like car.
	void AddLike()
	{
		if (isChecking)
			return;

		StartCoroutine(CheckLike(garageGUI.inventory.currentCar));
	}

	IEnumerator CheckLike(int car)
	{
		isChecking = true;
		garageGUI.SetLockStatus();

		if (!IntegrationFacebook.IsLoggedIn())
		{
			yield return StartCoroutine(IntegrationFacebook.LoginSimple());
		}

		if (IntegrationFacebook.IsLoggedIn())
		{
			answered = false;
			liked = false;
			IntegrationFacebook.GraphRequest("me/likes/" + pageId, HTTPVerb.GET, OnLikesAnswer);
			while (!answered)
				yield return null;

			if (liked)
			{
				garageGUI.inventory.UnlockCar(car);
				garageGUI.inventory.SaveOwnedData(false);
			}
			else
			{
				Application.OpenURL(pageUrl);
			}
		}

		isChecking = false;
		garageGUI.SetLockStatus();
	}

	// The answer lists the liked pages asked for: empty when the player does not like the page.
	void OnLikesAnswer(string error, object result)
	{
		if (!string.IsNullOrEmpty(error) || result == null)
		{
			Debug.Log("[FACEBOOK] Like check failed " + error);
		}
		else
		{
			Dictionary<string, object> answer = result as Dictionary<string, object>;
			List<object> pages = answer.ContainsKey("data") ? answer["data"] as List<object> : null;
			liked = pages != null && pages.Count > 0;
		}
		answered = true;
	}
}
