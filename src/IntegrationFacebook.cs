/*
 * Posts a Facebook feed dialog on Android through the Prime31 FacebookAndroid and Facebook
 * classes, sharing a race time, a redemption code, a badge or a league promotion. Each Send method
 * stores what to share in static fields (opportunity, iconUrl, time, messageBadge) and starts
 * ShowDialog on the caller's MonoBehaviour. ShowDialog initializes the plugin once, logs in
 * through LoginSimple when no session is valid, and fetches the user's name for badge and league
 * posts. It then builds the text and shows the dialog. Login and user-info outcomes reach the
 * waiting coroutines through the static _loginResult and _getUserInfoResult fields, which
 * callbacks set, while post callbacks are attached just before the dialog and detached when it
 * completes or fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class IntegrationFacebook : MonoBehaviour
{
	/// <summary>
	/// Selects the text GetSharingText builds; Invalid is the starting value and produces empty
	/// text.
	/// </summary>
	private enum SharingOpportunity
	{
		Race,
		Code,
		DialogBadge,
		DialogLeague,
		Invalid
	}
	
	private enum GetUserInfoResult
	{
		SUCCEEDED,
		FAILED,
		NONE
	}
	
	public enum LoginSimpleResult
	{
		SUCCEEDED,
		FAILED,
		NONE
	}
	
	/// <summary>
	/// Static, so FacebookAndroid.init runs at most once per process rather than once per instance.
	/// </summary>
	private static bool initd = false;
	private static SharingOpportunity opportunity = SharingOpportunity.Invalid;
	public static string facebookUserName = "";
	public static string facebookUserID = "";
	public static string facebookUserEmail = "";
	public static bool loggingIn = false;
	
	/// <summary>
	/// Picture URL for the post; SendDialogBadge and SendDialogLeague replace it, and SendCode and
	/// SendScore reset it to the default.
	/// </summary>
	private static string iconUrl = GlobalVars.ICON_URL;
	
	public static void SendCode(MonoBehaviour mb)
	{
		opportunity = SharingOpportunity.Code;
		iconUrl = GlobalVars.ICON_URL;
		// The coroutine runs on the caller's object, so Unity stops it if that object is destroyed
		// or deactivated.
		mb.StartCoroutine(ShowDialog(mb));
	}
	
	public static void SendScore(MonoBehaviour mb, string levelName, string time)
	{
		// Read later by GetSharingText for the Race text, so it has to be stored before the
		// coroutine starts.
		IntegrationFacebook.time = time;
		opportunity = SharingOpportunity.Race;
		iconUrl = GlobalVars.ICON_URL;
		mb.StartCoroutine(ShowDialog(mb));
	}
	
	private static Badge messageBadge;
	private static string time;
	
	public static void SendDialogBadge (MonoBehaviour mb, Badge badge, string url)
	{
		opportunity = SharingOpportunity.DialogBadge;
		messageBadge = badge;
		iconUrl = url;
		mb.StartCoroutine(ShowDialog(mb));
	}
	
	public static void SendDialogLeague (MonoBehaviour mb)
	{
		opportunity = SharingOpportunity.DialogLeague;
		ValterixPlayer savedValterixPlayer = ValterixPlayer.GetSavedValterixPlayer(GlobalVars.leagueMode);
		iconUrl = "http://games.example/Roadwarriorurl/Badges/IMG_NAME.png";
		// Fills the IMG_NAME placeholder; for example, career league mode with league.Value 2
		// gives league_3, and any other league mode gives league_6.
		iconUrl = iconUrl.Replace("IMG_NAME", "league_" + (savedValterixPlayer.leagueMode == (int)GlobalVars.LeagueMode.CareerLeague ? savedValterixPlayer.league.Value + 1 : 6));
		mb.StartCoroutine(ShowDialog(mb));
	}
	
	/// <summary>
	/// The shared static fields are read only when GetSharingText runs, after any login or
	/// user-info yields, so a second Send call in that gap changes what this dialog posts.
	/// </summary>
	private static IEnumerator ShowDialog(MonoBehaviour mb)
	{
		Init();
		
		LoginSimpleResult loginResult = LoginSimpleResult.NONE;
		if (isSessionValid())
		{
			Debug.Log("[Race Results] Login succeeded");
			loginResult = LoginSimpleResult.SUCCEEDED;
		}
		else
		{
			// LoginSimple resets _loginResult to NONE and yields until something sets it, so the
			// value read next is SUCCEEDED or FAILED.
			yield return mb.StartCoroutine(LoginSimple());
			loginResult = _loginResult;
		}
		
		if (loginResult == LoginSimpleResult.SUCCEEDED)
		{
			GetUserInfoResult userInfoResult = GetUserInfoResult.NONE;
			// Only the badge and league texts use facebookUserName, so only they need the extra
			// graph request.
			if (opportunity == SharingOpportunity.DialogBadge ||
				opportunity == SharingOpportunity.DialogLeague)
			{
				yield return mb.StartCoroutine(GetUserInfo());
				userInfoResult = _getUserInfoResult;
			}
			else
			{
				userInfoResult = GetUserInfoResult.SUCCEEDED;
			}
			if (userInfoResult == GetUserInfoResult.SUCCEEDED)
			{
				string text = GetSharingText();
				Dictionary<string, string> parameters = new Dictionary<string, string> {
					{ "link", GlobalVars.VALTERIX_ROADWARRIOR_URL },
					{ "name", text },
					{ "picture", iconUrl }
				};
				
				// Attached right before the dialog opens so that one completion or failure event
				// detaches them again.
				RegisterFacebookPostCallbacks();
				FacebookAndroid.showDialog("stream.publish", parameters);
			}
		}
	}
	
	// Handles login to Facebook, acquiring read permissions only.
	public static void LoginWithReadPermissions(string[] permissions)
	{
		// SuppressSSO keeps the login in the plugin's own dialog instead of single sign-on through
		// the Facebook app.
		FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SuppressSSO);
		FacebookAndroid.loginWithReadPermissions(permissions);
		Debug.Log("[FACEBOOK] Login Result = " + _loginResult);
	}
	
	public static bool isSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	public static bool IsLoggedIn()
	{
		Init();
		return isSessionValid();
	}
	
	// callbacks for sharing
	private static void RegisterComposerCallBacks()
	{
		// Paired with the removal inside facebookComposerCompletedEvent, so each registration
		// handles a single event.
		FacebookManager.facebookComposerCompletedEvent += facebookComposerCompletedEvent;
	}
	
	private static void facebookComposerCompletedEvent (bool success)
	{
		Debug.LogWarning("FacebookComposerCompletedEvent " + success);
		FacebookManager.facebookComposerCompletedEvent -= facebookComposerCompletedEvent;
	}
	
	private static void RegisterFacebookPostCallbacks()
	{
		FacebookManager.dialogCompletedWithUrlEvent += ShareFacebookAfterPostAndroid;
		FacebookManager.dialogFailedEvent += ShareFacebookErrorPost;
	}
	
	private static void UnregisterFacebookPostCallbacks()
	{
		FacebookManager.dialogCompletedWithUrlEvent -= ShareFacebookAfterPostAndroid;
		FacebookManager.dialogFailedEvent -= ShareFacebookErrorPost;
	}
	
	/// <summary>
	/// Adapts the dialog-completed event to ShareFacebookAfterPost; the URL it receives is ignored.
	/// </summary>
	private static void ShareFacebookAfterPostAndroid(string url)
	{
		ShareFacebookAfterPost();
	}
	
	private static void ShareFacebookAfterPost()
	{
		Debug.Log("FACEBOOK dialog ok");
		UnregisterFacebookPostCallbacks();
	}
	
	private static void ShareFacebookDidntCompletePost()
	{
		Debug.Log("FACEBOOK dialogDidNotCompleteEvent");
		UnregisterFacebookPostCallbacks();
	}
	
	private static void ShareFacebookErrorPost(P31Error error)
	{
		Debug.Log("FACEBOOK dialogFailedEvent: " + error);
		UnregisterFacebookPostCallbacks();
	}
	
	public static void Init()
	{
		// Guards against calling FacebookAndroid.init again once the static flag is set.
		if (!initd)
		{
			Debug.Log("[FACEBOOK] Initializing Facebook");
			initd = true;
			FacebookAndroid.init(true);
		}
	}

	/// <summary>
	/// Polls every frame until Facebook.instance.appAccessToken is non-empty or about 5 seconds of
	/// frame time pass, roughly 300 frames at 60 fps. Both exits end the coroutine the same way, so
	/// callers check the token themselves.
	/// </summary>
	public static IEnumerator waitForGetAppAccessToken()
	{
		float count = 0;
		while (string.IsNullOrEmpty(Facebook.instance.appAccessToken))
		{
			count += Time.deltaTime;
			if (count >= 5)
			{
				yield break;
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Stores the token that waitForGetAppAccessToken polls for, which ends its wait on the next
	/// frame.
	/// </summary>
	public static void getAppAccessToken(string token)
	{
		Facebook.instance.appAccessToken = token;
		Debug.Log("[FACEBOOK] getAppAccessToken");
	}


	public static void getAccessToken()
	{
		Facebook.instance.accessToken = FacebookAndroid.getAccessToken();
	}
	
	public static void Logout()
	{
		Init();
		FacebookAndroid.logout();
	}
	
    private static string GetSharingText()
    {
		switch( opportunity )
		{
		case SharingOpportunity.Race:			
			// Uses the time last stored by SendScore; if none was stored it is null and
			// concatenates as nothing.
			return "Hi guys! I'm addicted to Road Warrior, a thrilling new Free Game for Android by Valterix! You must race against fearsome cars with deadly weapons to blow them up and get to the podium! Get it from http://market.android.com/details?id=com.valterix.roadwarrior! My current time record is " + time + "! Beat that!";
		case SharingOpportunity.Code:
			string redeemCode = ValteRixPlayerPrefs.GetString( "my_redemption_code", string.Empty );
			// Includes only a stored code of exactly 8 characters; a missing code reads as empty
			// and gets the shorter text.
			if( redeemCode.Length == 8 )
			{
				return "Road Warrior, a FREE game for Android and iOS. Get it from bit.ly/tMNbmJ for iOS or http://bit.ly/us8Me3 for Android and enter the code " + redeemCode + " so we'll both get " + ValterixInvitationManager.moneyForInviteOrRedemption + " cash!";
			}
			else
			{
				return "Road Warrior, a FREE game for Android and iOS. Get it from bit.ly/tMNbmJ for iOS or http://bit.ly/us8Me3 for Android!";
			}
		case SharingOpportunity.DialogBadge:
			// Falls back to guest_ plus the cloud Id when no rank name is saved; facebookUserName
			// comes from GetUserInfoCallback.
			string value = ValteRixPlayerPrefs.GetString("rankuser", "guest_" + ValterixCloud.Instance.Id);
			return facebookUserName + "'s racer, " + value + ", was awarded a " + BadgeInstantiator.GetName(messageBadge) + " Badge for his performace in Road Warrior for iOS and Android. Think you can beat him in a race?";
		case SharingOpportunity.DialogLeague:
			string value2 = ValteRixPlayerPrefs.GetString("rankuser", "guest_" + ValterixCloud.Instance.Id);
			return facebookUserName + "'s racer, " + value2 + ", was promoted to " + LeagueUtil.GetName(GlobalVars.myLeague) + " League for his performace in Road Warrior for iOS and Android. Think you can beat him in a race?";
		default:
			return string.Empty;
		}
    }
	
	public static List<object> getSessionPermissions()
	{
		return FacebookAndroid.getSessionPermissions();
	}
	
	// Handles login to Facebook with specific permissions.
	// Facebook accepts extended permissions (set by publish_stream_calls) OR 
	// read permissions (set by user_checkin_calls).
	public static void ReauthorizeWithReadPermissions(string[] permissions)
	{
		FacebookAndroid.reauthorizeWithReadPermissions( permissions );
	}
	
	// Handles login to Facebook with specific permissions.
	// Facebook accepts extended permissions (set by publish_stream_calls) OR 
	// read permissions (set by user_checkin_calls).
	private static void ReauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		FacebookAndroid.reauthorizeWithPublishPermissions(permissions, defaultAudience);
	}

	private static List<object> GetSessionPermissions()
	{
		return FacebookAndroid.getSessionPermissions();
	}

	//-----------------------------------------------------------------------------------

	private static LoginSimpleResult _loginResult = LoginSimpleResult.NONE;
	/// <summary>
	/// Set by GetUserInfoCallback and polled by GetUserInfo; NONE means no response has arrived
	/// yet.
	/// </summary>
	private static GetUserInfoResult _getUserInfoResult = GetUserInfoResult.NONE;

	public static LoginSimpleResult GetLoginSimpleResult()
	{
		return _loginResult;
	}
	
	/// <summary>
	/// Lets outside code end a pending LoginSimple wait by setting any result other than NONE.
	/// </summary>
	public static void UpdateSimpleLoginResult(LoginSimpleResult result)
	{
		_loginResult = result;
	}

	public static IEnumerator LoginSimple()
	{
		// Reset first so that a result left over from an earlier login cannot end this wait at
		// once.
		_loginResult = LoginSimpleResult.NONE;
		LoginWithReadPermissions(new string[] { "user_likes", "email" });
		// Yields one frame at a time, with no limit, until LoginSuccededCallback,
		// LoginFailedCallback or UpdateSimpleLoginResult changes the value.
		while (_loginResult == LoginSimpleResult.NONE)
			yield return null;
	}
	
	private static void LoginFailedCallback(P31Error error)
	{
		Debug.Log("[FACEBOOK] going to set login result to failed");
		_loginResult = LoginSimpleResult.FAILED;
		Debug.Log("Facebook LoginForRead Failed " + error);
	}
	
	private static void LoginSuccededCallback()
	{
		Debug.Log("[FACEBOOK] going to set login result to succeeded");
		_loginResult = LoginSimpleResult.SUCCEEDED;
		Debug.Log("Facebook LoginForRead Succeeded");
	}

	private static IEnumerator GetUserInfo()
	{
		// Reset first so that an earlier response cannot satisfy the loop below.
		_getUserInfoResult = GetUserInfoResult.NONE;
		Facebook.instance.graphRequest("me", HTTPVerb.GET, GetUserInfoCallback);
		while (_getUserInfoResult == GetUserInfoResult.NONE)
		{
			Debug.Log("waiting for the response");
			yield return null;
		}
	}

	private static void GetUserInfoCallback(string error, object obj)
	{
		// An error string or a null payload counts as failure and leaves the stored user fields
		// unchanged.
		if (!string.IsNullOrEmpty(error) || obj == null)
		{
			_getUserInfoResult = GetUserInfoResult.FAILED;
			Debug.Log("Facebook GetUserInfo Failed " + error);
		}
		else
		{
			Dictionary<string, object> dictionary = obj as Dictionary<string, object>;

			Debug.Log("GetUserInfo finished: " + dictionary.toJson());
			// name and id are read as required strings, while a missing email becomes an empty
			// string.
			facebookUserName = ((string)dictionary["name"]);
			facebookUserID = ((string)dictionary["id"]);
			facebookUserEmail = dictionary.ContainsKey("email") ? (string)dictionary["email"] : "";

			_getUserInfoResult = GetUserInfoResult.SUCCEEDED;
			Debug.Log("Facebook GetUserInfo Succeeded");
		}
	}

	public static void GraphRequest(string graphPath, HTTPVerb verb, Action<string, object> completionHandler)
	{
		Facebook.instance.graphRequest(graphPath, verb, completionHandler);
	}
}
