/*
 * Collects the coins owed for friends who redeemed this player's code, and credits them once per
 * run. It does nothing on iPhone builds. Start waits for FetchFriends, which asks the server for a
 * count using the stored eight-character code. Start then adds any count left over from an earlier
 * run under "friends_fetched" and passes the total to Award. Award pays out only when a
 * CoinAwarder object exists; otherwise it stores the total for a later run. The static running
 * flag keeps a second checker from working while one is active.
 */
using UnityEngine;
using System.Collections;

public class FriendsRedeemedChecker : MonoBehaviour
{	
	// --------------------------------
	//--------------------------------
	
	int friendsFetched = 0;
	
	/// <summary>
	/// Shared by all instances, so a checker created while another is still fetching destroys
	/// itself at once.
	/// </summary>
	static bool running = false;
	
	// --------------------------------
	//--------------------------------
	
	IEnumerator Start()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Destroy(gameObject);
			yield break;
		}
		
		if(running)
		{
			Destroy(gameObject);
			yield break;
		}
		
		running = true;
		
		// Kept alive across scene loads so the request and award can finish if the scene changes
		// while it waits.
		DontDestroyOnLoad(gameObject);
		
		yield return StartCoroutine(FetchFriends());
		
		int friends = friendsFetched;
		// Example: the server reports 2 and 1 was stored earlier, so 3 friends are awarded.
		friends += ValteRixPlayerPrefs.GetInt("friends_fetched");
		
		if(friends > 0)
		{
			Award(friends);
		}
		
		running = false;
		
		Destroy(gameObject);
	}
	
	// --------------------------------	
	//--------------------------------	
	
	IEnumerator FetchFriends()
	{
		friendsFetched = 0;
		
		string myCode = ValteRixPlayerPrefs.GetString("my_redemption_code","");
		
		// Without a stored eight-character code there is nothing to ask for, and friendsFetched
		// stays 0.
		if(myCode.Length != 8)
		{
			yield break;
		}
		
		string url  = RedeemCodePopup.URL + "get_coins.php?mine=" + myCode;
		WWW www = new WWW(url);
		yield return www;
		
		if(www.error != null)
		{
			yield break;
		}
						
		string answer = www.text.Trim();
		
		if(answer.Length <= 0)
		{
			yield break;
		}
		
		try
		{
			friendsFetched = int.Parse(answer);
		}
		catch(System.FormatException e)
		{
			// A non-numeric reply counts as zero friends instead of throwing out of the coroutine.
			friendsFetched = 0;
			print(e.StackTrace);
			yield break;
		}
	}
	
	// --------------------------------
	//--------------------------------
	
	void Award(int friends)
	{
		GameObject fx = GameObject.Find("CoinAwarder");
		
		if(fx != null)
		{
			int value = friends * GlobalVars.COINS_PER_FRIEND;
			
			AlertDialog.OpenAlert1( Localization.@get(Messages.CodeRedeemTitle), (friends == 1 ? Localization.@get(Messages.CodeRedeem1iOS) : Localization.@get(Messages.CodeRedeem2iOS)).Replace("[friends]",friends.ToString()).Replace("[coins]",value.ToString()), Localization.@get(Messages.OK), "");
			
			// Adds COINS_PER_FRIEND times friends to Money, starting from initialMoney when Money
			// is unset. The stored count is then cleared so it is not paid a second time.
			ValteRixPlayerPrefs.SetInt("Money",ValteRixPlayerPrefs.GetInt("Money",GlobalVars.initialMoney) + GlobalVars.COINS_PER_FRIEND*friends);
			ValteRixPlayerPrefs.SetInt("friends_fetched",0);
		}
		else
		{
			// No CoinAwarder exists in this scene, so the total is kept and picked up by the next
			// run instead of being lost.
			ValteRixPlayerPrefs.SetInt("friends_fetched",friends);
		}
	}
	
	// --------------------------------
	//--------------------------------
	
}
