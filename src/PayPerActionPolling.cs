/*
 * Polls three reward services for earned premium currency and credits the player. Init creates one
 * persistent polling object, and Start runs a coroutine per service.
 */
using UnityEngine;
using System.Collections;

public class PayPerActionPolling : MonoBehaviour 
{	
	private static PayPerActionPolling checker = null;
	static AndroidJavaObject androidActivity;
	static AndroidJavaClass jc;
	
	public static void Init()
	{
		// Repeated calls return early, so only one poller is ever created.
		if(checker != null)
			return;
		
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		androidActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		jc = new AndroidJavaClass ("SponsorpayPluginAndroid");
		
		jc.CallStatic("setAppId", "YOUR_SPONSORPAY_APP_ID", androidActivity);
		
		checker = new GameObject("PayPerActionPolling").AddComponent<PayPerActionPolling>();
	}

	void Awake () 
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start ()
	{
		// The three loops run independently, at 5, 3.5 and 4.1 second intervals.
		StartCoroutine(KeepCheckingTapjoy());
		StartCoroutine(KeepCheckingAppCircle());
		StartCoroutine(KeepCheckingSponsorPay());
	}
	
	IEnumerator KeepCheckingTapjoy()
	{
		IntContainer amount = new IntContainer();
		while(true)
		{
			if(ShouldCheck())
			{
				yield return StartCoroutine(IntegrationTapjoy.GetCoins(amount));
				
				// Only positive amounts are credited.
				if(amount.v > 0)
					GiveMP(amount.v);
			}
			
			yield return new WaitForSeconds(5.0f);
		}
	}

	IEnumerator KeepCheckingAppCircle()
	{
		while(true)
		{
			if(ShouldCheck())
			{
				IntContainer amount = new IntContainer();
				yield return StartCoroutine(IntegrationFlurry.GetCoins(amount));
			
				if(amount.v > 0)
					GiveMP(amount.v);
			}
			
			yield return new WaitForSeconds(3.5f);
		}
	}
	
	IEnumerator KeepCheckingSponsorPay()
	{
		while(true)
		{
			if(ShouldCheck())
			{
				IntContainer amount = new IntContainer();
				yield return StartCoroutine(PollForCoinsStatus(amount));
				
				if(amount.v > 0)
					GiveMP(amount.v);
			}
			
			yield return new WaitForSeconds(4.1f);
		}
	}
	
	/// <summary>
	/// Waits until the plugin is ready, sends the request, then spins each frame until a response
	/// arrives.
	/// </summary>
	IEnumerator PollForCoinsStatus(IntContainer amount)
	{
		while (!SponsorPayPlugin.IsReady())
			yield return null;
	
		jc.CallStatic("requestNewCoins", SponsorPayPlugin.requestData.UserID, "valterix.rw");
		
		while (!jc.CallStatic<bool>("didReceiveVCSResponse"))
			yield return null;
		
		if (!jc.CallStatic<bool>("didLastVCSRequestFail"))
		{
			// The double is truncated, so 2.9 credits 2. A failed or non-positive result leaves
			// amount untouched.
			int delta = (int)jc.CallStatic<double>("getLastReceivedDeltaOfCoins");
			if (delta > 0)
				amount.v = delta;
		}

		yield break;
	}
	
	bool ShouldCheck()
	{
		// Polling pauses during a race, while loading, and during matchmaking.
		return RaceControl.instance == null && !GameManager.Instance.IsLoading && GameManager.Instance.CurrentState != GameManager.State.MatchMaking;
	}
	
	void GiveCash(int cash)
	{
		if (Money.Instance == null)
		{
			// With no Money instance, the stored balance is updated directly, defaulting to the
			// initial amount, and then saved.
			ValteRixPlayerPrefs.SetInt("Money", ValteRixPlayerPrefs.GetInt("Money", GlobalVars.initialMoney) + cash);
			ValteRixPlayerPrefs.Save(true);
		}
		else
		{
			Money.Instance.UpdateMoney(cash);
		}
		AlertDialog.OpenAlert1(Localization.get(Messages.CashEarned).Replace ("[cash]", cash.ToString ()),
							   Localization.get(Messages.GetBackOnYourTrack),
							   Localization.get(Messages.OK), gameObject.name);
	}
	
	void GiveMP(int mp)
	{
		if (Money.Instance == null)
		{
			ValteRixPlayerPrefs.SetInt("MPMoney", ValteRixPlayerPrefs.GetInt("MPMoney", GlobalVars.initialMP) + mp);
			ValteRixPlayerPrefs.Save(true);
		}
		else
		{
			Money.Instance.UpdateMPMoney(mp);
		}
		// Replaces the [mp] token in the localized message with the amount credited.
		AlertDialog.OpenAlert1(Localization.get(Messages.MPEarned).Replace ("[mp]", mp.ToString ()),
		                       Localization.get(Messages.GetBackOnYourTrack),
		                       Localization.get(Messages.OK), gameObject.name);
	}
	
	void AlertBtnClicked(string btn)
	{
	}
}
