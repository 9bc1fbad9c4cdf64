/*
 * Relays Facebook callback messages, which arrive as strings, to static C# events. Subscribers
 * attach to the events without needing an instance. Each handler checks that its event has
 * listeners before raising it, so a message with no subscriber is dropped instead of throwing.
 * Handlers for success notices take an unused string because every message carries one argument.
 * The token callback converts its text into a UTC DateTime first. The friends and custom-request
 * handlers do nothing, so those events are never raised from here.
 */
using UnityEngine;
using System;
using System.Collections;

public class SocialNetworkingWebPlayerManager : MonoBehaviour
{
	public static event Action facebookLogin;
	public static event Action<string> facebookLoginFailed;
	public static event Action facebookDidLogoutEvent;
	public static event Action<DateTime> facebookDidExtendTokenEvent;
	public static event Action facebookSessionInvalidatedEvent;
	public static event Action<string> facebookReceivedUsername;
	public static event Action<string> facebookUsernameRequestFailed;
	public static event Action facebookPost;
	public static event Action<string> facebookPostFailed;
	public static event Action<ArrayList> facebookReceivedFriends;
	public static event Action<string> facebookFriendRequestFailed;
	public static event Action facebookDialogCompleted;
	public static event Action<string> facebookDialogFailed;
	public static event Action facebookDialogDidntComplete;
	public static event Action<string> facebookDialogCompletedWithUrl;
	public static event Action<object> facebookReceivedCustomRequest;
	public static event Action<string> facebookCustomRequestFailed;
	
	void Awake()
	{
		// Renames the object to its type name so messages addressed by that name reach it.
		gameObject.name = GetType().ToString();
	}

	public void facebookLoginSucceeded(string empty)
	{
		if (facebookLogin != null)
			facebookLogin();
	}
	
	public void facebookLoginDidFail(string error)
	{
		if (facebookLoginFailed != null)
			facebookLoginFailed(error);
	}
	
	public void facebookDidLogout(string empty)
	{
		if (facebookDidLogoutEvent != null)
			facebookDidLogoutEvent();
	}
	
	public void facebookDidExtendToken(string secondsSinceEpoch) 
	{
		if (facebookDidExtendTokenEvent != null)
		{
			// double.Parse throws on non-numeric text and follows the current culture. For
			// example, "90.5" gives the Unix epoch plus 90.5 seconds in UTC.
			double seconds = double.Parse(secondsSinceEpoch);
			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime dt = epoch.AddSeconds(seconds);
			facebookDidExtendTokenEvent(dt);
		}
	}
	
	public void facebookSessionInvalidated(string empty)
	{
		if (facebookSessionInvalidatedEvent != null)
			facebookSessionInvalidatedEvent();
	}
	
	public void facebookDidReceiveUsername(string username)
	{
		if (facebookReceivedUsername != null)
			facebookReceivedUsername(username);
	}
	
	public void facebookUsernameRequestDidFail(string error) 
	{
		if (facebookUsernameRequestFailed != null)
			facebookUsernameRequestFailed(error);
	}
	
	public void facebookPostSucceeded(string empty) 
	{
		if (facebookPost != null)
			facebookPost();
	}
	
	public void facebookPostDidFail(string error) 
	{
		if (facebookPostFailed != null)
			facebookPostFailed(error);
	}
	
	public void facebookDidReceiveFriends(string jsonResult) 
	{
	}
	
	public void facebookFriendRequestDidFail(string error) 
	{
		if (facebookFriendRequestFailed != null)
			facebookFriendRequestFailed(error);
	}
	
	public void facebookDialogDidComplete(string empty)
	{
		if (facebookDialogCompleted != null)
			facebookDialogCompleted();
	}
	
	/// <summary>
	/// Passes the URL the dialog finished with straight to subscribers.
	/// </summary>
	public void facebookDialogDidCompleteWithUrl(string url)
	{
		if (facebookDialogCompletedWithUrl != null)
			facebookDialogCompletedWithUrl(url);
	}
	
	public void facebookDialogDidNotComplete(string empty)
	{
		if (facebookDialogDidntComplete != null)
			facebookDialogDidntComplete();
	}
	
	public void facebookDialogDidFailWithError(string error)
	{
		if (facebookDialogFailed != null)
			facebookDialogFailed(error);
	}
	
	public void facebookDidReceiveCustomRequest(string result) 
	{
	}

	/// <summary>
	/// The error text is forwarded unchanged.
	/// </summary>
	public void facebookCustomRequestDidFail(string error) 
	{
		if (facebookCustomRequestFailed != null)
			facebookCustomRequestFailed(error);
	}
}
