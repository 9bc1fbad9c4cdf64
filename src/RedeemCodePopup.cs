/*
 * Lets the player type a friend's eight-character code, redeem it with a reward server, and then
 * collect coins. RedeemAndClose waits for RedeemFriendCode and then destroys the popup and this
 * object, so every exit path closes the dialog. RedeemFriendCode reads and cleans the code, gets
 * the player's own code through GetMyCode, and calls redeem_code.php. On success it hands over to
 * RequestCoinsToServer. GetMyCode and RequestCoinsToServer are static; GetMyCode returns its
 * result only through outGetMyCode, which callers read after the coroutine finishes.
 */
using UnityEngine;

public class RedeemCodePopup : MonoBehaviour
{
	
	// ------------------------------------------
	// ------------------------------------------
	
	public const string URL = "http://www.rewards-server.example/3RPrizeX/";
	
	// ------------------------------------------
	// ------------------------------------------
	
	public static string outGetMyCode = "";
	/// <summary>
	/// Held in a field so the coroutine can poll done on each frame.
	/// </summary>
	TouchScreenKeyboard keyboard;
	public Popup popup;
	/// <summary>
	/// Disabled once ten redemptions have succeeded.
	/// </summary>
	public UIButton btn0;
	
	// ------------------------------------------
	// ------------------------------------------
	
	void Start()
	{
		StartCoroutine(RedeemAndClose());
	}
	
	// ------------------------------------------
	// ------------------------------------------
	
	System.Collections.IEnumerator RedeemAndClose()
	{
		yield return StartCoroutine(RedeemFriendCode());
		
		if(popup != null)
		{
			Debug.LogError("");
			Debug.LogError("");
			Destroy(popup.gameObject);
		}
		
		Destroy(gameObject);
	}
	
	// ------------------------------------------
	// ------------------------------------------
	
	System.Collections.IEnumerator RedeemFriendCode()
	{
		string friendCode = "";
		
		// ------------------------------------------
		// ------------------------------------------
		
		popup.Display("Enter your friend's code".ToUpper());
		keyboard = TouchScreenKeyboard.Open("");
		
		if(keyboard == null)
		{
			friendCode = "I53MH4E7";
			
			yield return StartCoroutine(popup.DisplayAndWait("Keyboard could not be opened.".ToUpper(), 2.0f));
			
			yield break;
		}
		else
		{
			// On other platforms nothing is read and friendCode stays empty, so the check below
			// reports an invalid code.
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// Input is blocked while the keyboard is open so buttons under it do not react to
				// touches.
				UIManager.instance.blockInput = true;
				while(!keyboard.done)
				{
					yield return null;
				}
				
				UIManager.instance.blockInput = false;
				friendCode = keyboard.text;
			}
		}
		
		// ------------------------------------------
		// ------------------------------------------
		
		friendCode = CleanAndCheckString(friendCode);
		
		if(friendCode == null || friendCode == "")
		{
			yield return StartCoroutine(popup.DisplayAndWait("Invalid code.".ToUpper(), 2.0f));
			
			yield break;
		}
		// ------------------------------------------
		// ------------------------------------------
		
		popup.Display("Contacting server...".ToUpper());
		
		yield return StartCoroutine(GetMyCode());
		
		string myCode = outGetMyCode;
		
		// An empty result means no own code could be read or fetched, so no redeem call is made.
		if(myCode.Length == 0)
		{
			yield return StartCoroutine(popup.DisplayAndWait("Connection to server could not be estabilished.".ToUpper(), 2f));
			
			yield break;
		}
		
		string url = URL + "redeem_code.php?mine=" + myCode + "&friend=" + friendCode;
		WWW www = new WWW(url);
		yield return www;
		
		// ------------------------------------------
		// ------------------------------------------
		
		if(www.error != null)
		{
			yield return StartCoroutine(popup.DisplayAndWait("Connection to server could not be estabilished.".ToUpper(), 2f));
			
			yield break;
		}
		
		string answer = www.text.Trim();
		
		// The first character is a status flag: '1' means success and '0' means failure followed
		// by a reason. Any other reply counts as a server failure.
		if(answer.Length <= 0 || (answer[0] != '0' && answer[0] != '1'))
		{
			yield return StartCoroutine(popup.DisplayAndWait("Connection to server failed.".ToUpper(), 2f));
						
			yield break;
		}
		
		// ------------------------------------------
		// ------------------------------------------
		
		if(answer[0] == '1')
		{
			yield return StartCoroutine(popup.DisplayAndWaitForOK("Code successfully redeemed.".ToUpper()));
			
			// RequestedCode counts successful redemptions on this device. At ten or more, the
			// redeem button is disabled and the ButtonRedeemCode control runs its coroutine.
			int reqCode = ValteRixPlayerPrefs.GetInt("RequestedCode");
			reqCode++;
			ValteRixPlayerPrefs.SetInt("RequestedCode",reqCode);
			ValteRixPlayerPrefs.Save(true);

			if (reqCode >= 10)
			{
				btn0.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				var go = GameObject.Find("ButtonRedeemCode");
				go.GetComponent<RedeemCodeControl>().RunCoroutine();
			}
		}
		else
		{
			// Substring(1) drops the '0' flag and shows only the server's reason text.
			yield return StartCoroutine(popup.DisplayAndWaitForOK("Error in code redemption: ".ToUpper() + answer.Substring(1) + "."));
			yield break;
		}
		
		// ------------------------------------------
		// ------------------------------------------
		
		yield return StartCoroutine(RequestCoinsToServer(popup, myCode, true));
		
		yield return null;
	}
	
	// ------------------------------------------
	// ------------------------------------------
	
	string CleanAndCheckString(string s)
	{
		s = s.Trim();
		s = s.ToUpper();
		
		if(s.Length != 8)
			return null;
		
		for(int i=0;i<s.Length;i++)
			if(!char.IsLetterOrDigit(s[i]))
			{
				return null;
			}
		
		return s;
	}
	
	// ------------------------------------------
	// ------------------------------------------
	
	public static System.Collections.IEnumerator GetMyCode()
	{
		string myCode = ValteRixPlayerPrefs.GetString("my_redemption_code");
		
		// A new code is requested from the server only when none is stored; after that the saved
		// code is reused.
		if(myCode.Length == 0)
		{
			string url = URL + "get_code.php";
			WWW www = new WWW(url);
			yield return www;
			
			if(www.error != null)
			{
				// Cleared because the static field could still hold an earlier caller's result.
				outGetMyCode = "";
				yield break;
			}
						
			string generatedCode = www.text.Trim();
			
			// Longer replies are cut to eight characters; shorter ones are kept as they are.
			if(generatedCode.Length > 8)
				generatedCode = generatedCode.Substring(0,8);
			
			myCode = generatedCode;
			
			ValteRixPlayerPrefs.SetString("my_redemption_code",myCode);
			ValteRixPlayerPrefs.Save(true);
		}
		
		outGetMyCode = myCode;
	}
	
	// ------------------------------------------
	// ------------------------------------------
	
	public static System.Collections.IEnumerator RequestCoinsToServer(Popup popup, string myCode, bool separateFirstFriend)
	{
		string url  = URL + "get_coins.php?mine=" + myCode;
		WWW www = new WWW(url);
		yield return www;
		
		if(www.error != null)
		{
			// The flag also chooses between a timed message and a plain display when the
			// connection fails.
			if(separateFirstFriend)
			{
				yield return popup.StartCoroutine(popup.DisplayAndWait("Connection failed.".ToUpper(),2f));
			}
			else
			{
				popup.Display("Connection failed.".ToUpper());
			}

			yield break;
		}
						
		string answer = www.text.Trim();
		
		if(answer.Length <= 0)
		{
			yield return popup.StartCoroutine(popup.DisplayAndWait("Connection to server failed.".ToUpper(),2f));
			yield break;
		}
		
		int friends = 0;
		
		try
		{
			friends = int.Parse(answer);
		}
		catch(System.FormatException e)
		{
			print(e.StackTrace);
			yield break;
		}
		
		// A count of zero or less awards nothing and shows no message.
		if(friends <= 0)
		{
			yield break;
		}
			
		// Example: 3 friends adds 3 × COINS_PER_FRIEND to Money, saved at once.
		ValteRixPlayerPrefs.SetInt("Money",ValteRixPlayerPrefs.GetInt("Money",GlobalVars.initialMoney) + GlobalVars.COINS_PER_FRIEND*friends);
		ValteRixPlayerPrefs.Save(true);
		
		string message;
		
		if(separateFirstFriend)
		{
			if(friends == 1)
			{
				message = "YOU GOT " + GlobalVars.COINS_PER_FRIEND + " CASH FROM THIS FRIEND!";
			}
			else
			{
				// With friends = 3, one share is credited to this friend and 2 × COINS_PER_FRIEND
				// to other people.
				message = "YOU GOT " + GlobalVars.COINS_PER_FRIEND + " CASH FROM THIS FRIEND AND AN EXTRA " + GlobalVars.COINS_PER_FRIEND*(friends-1) + " CASH FROM OTHER PEOPLE!";
			}
		}
		else
		{
			message = "YOU GOT " + GlobalVars.COINS_PER_FRIEND*friends + " CASH FROM " + friends + " FRIENDS WHO ENTERED YOUR CODE!";
		}
		
		yield return popup.StartCoroutine(popup.DisplayAndWaitForOK(message));
		
	}
	
	// ------------------------------------------
	// ------------------------------------------

}
