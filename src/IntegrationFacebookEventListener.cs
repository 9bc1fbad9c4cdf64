/*
 * Survives scene loads and, while enabled, turns Prime31 Facebook session-opened and login-failed
 * events into a simple success or failure result recorded through IntegrationFacebook, logging
 * each one.
 */
using UnityEngine;

public class IntegrationFacebookEventListener : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnEnable()
	{
		FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
		FacebookManager.loginFailedEvent += loginFailedEvent;
	}

	private void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
		FacebookManager.loginFailedEvent -= loginFailedEvent;
	}

	private void sessionOpenedEvent()
	{
		IntegrationFacebook.UpdateSimpleLoginResult(IntegrationFacebook.LoginSimpleResult.SUCCEEDED);
		UnityEngine.Debug.Log("[FACEBOOK] Session Opened");
	}

	private void loginFailedEvent(Prime31.P31Error error)
	{
		IntegrationFacebook.UpdateSimpleLoginResult(IntegrationFacebook.LoginSimpleResult.FAILED);
		UnityEngine.Debug.Log("[FACEBOOK] Login Failed");
	}
}
