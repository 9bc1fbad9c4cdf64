/*
 * Handles menu bar actions: more games, social pages and the leaderboard. Each logs an analytics
 * event first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobBar : MonoBehaviour
{
	public GameObject _greeLeaderboard;

	void Awake()
	{
		// The assigned leaderboard object is removed as soon as this bar wakes.
		Destroy(_greeLeaderboard);
	}
	
	void DoMoreGames()
	{
		IntegrationFlurry.LogEvent("MoreGames", false);
		
		// Any vendor other than MoVend opens the more-games page. MoVend shows the offer wall
		// instead.
		if (ValterixSettings.marketVendor != ValterixSettings.MarketVendor.MoVend)
		{
			MoreGames.Open("http://www.studio.example/pgam?id=roadwarrior");
		}
		else if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.MoVend)
		{
			IntegrationTapjoy.ShowOffers();
		}
	}
	
	void DoShareFacebook()
	{
		IntegrationFlurry.LogEvent("ShareFacebook", false);
		
		WebBrowser.OpenBrowser("http://www.facebook.com/pages/ExampleStudio/100000000000000");
	}
	
	void DoShareTwitter()
	{
		IntegrationFlurry.LogEvent("ShareTwitter", false);
		
		WebBrowser.OpenBrowser("http://twitter.com/examplestudio");
	}
	
	void DoShowLeaderboard()
	{
		var eventParams = new Dictionary<string, string>();
		eventParams["MobBar"] = "_to_GameCenter";
		// Records which screen the leaderboard was reached from.
		IntegrationFlurry.LogEventWithParameters ("Transition", eventParams, false);
		
		LeaderboardManager.ShowLeaderboard("com.valterix.roadwarrior.alltracks", LeaderboardTimeScope.AllTime);
		
		Debug.Log("leaderboard");
	}
}
