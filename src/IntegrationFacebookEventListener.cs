/*
 * Survives scene loads and, while enabled, turns Prime31 Facebook session-opened and login-failed
 * events into a simple success or failure result recorded through IntegrationFacebook, logging
 * each one.
 */
using System;
using UnityEngine;

public class IntegrationFacebookEventListener : MonoBehaviour
{
	public IntegrationFacebookEventListener()
	{
	}

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void OnEnable()
	{
		FacebookManager.sessionOpenedEvent += new Action(this.sessionOpenedEvent);
		FacebookManager.loginFailedEvent += new Action<Prime31.P31Error>(this.loginFailedEvent);
	}

	private void OnDisable()
	{
		// Removing a new delegate still detaches the handler added in OnEnable, because delegates
		// for the same instance method compare equal.
		FacebookManager.sessionOpenedEvent -= new Action(this.sessionOpenedEvent);
		FacebookManager.loginFailedEvent -= new Action<Prime31.P31Error>(this.loginFailedEvent);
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
