using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class manages the drawing of the race result screen.
/// </summary>
public class SingleplayerResult : MonoBehaviour
{
	/// <summary>
	/// DownloadScores manages the state machine of getting scores from all-time and friends high scores
	/// </summary>
	private enum GameCenterState
	{
		none,
		waitingFriends,
		waitingAllTime,
		fadetofriends,
		friends,
		fadetoalltime,
		alltime
	}
	
	/// <summary>
	/// The defined height between each top 8 position item.
	/// </summary>
	private const float itemHeight = 1.579998f;

	/// <summary>
	/// The amount of items to display in the leaderboards.
	/// </summary>
	private const int rankingPositions = 8;

	/// <summary>
	/// The 'ScoreTop' object.
	/// </summary>
	public GameObject ScoreTop;

	/// <summary>
	/// The ScoreBot object.
	/// </summary>
	public GameObject ScoreBot;
	
	/// <summary>
	/// The GameSimpleResult object.
	/// </summary>
	public GameObject leagueListItem;

	/// <summary>
	/// The items.
	/// </summary>
	private GameObject[] items;

	/// <summary>
	/// The player connected boolean.
	/// </summary>
	private bool isPlayerConnected = false;

	/// <summary>
	/// The game center state machine.
	/// </summary>
	private GameCenterState gameCenterStateMachine = GameCenterState.none;

	// the race info which got passed by the race controller
	[HideInInspector]
	public ResultInfo info;

	public GameObject bossDefeated;
	public GameObject PositionLabel;
	public GameObject NameLabel;
	public GameObject TimeLabel;
	public GameObject FriendsLabel;
	public GameObject AllPlayersLabel;
	public GameObject LoadingImage;
	public GameObject LoadingText;
	
	// stores the retrieved scores
	private List<LeaderboardScore> scoresFriends = null;
	private List<LeaderboardScore> scoresAllTime = null;

	public GameObject bossDefeatedPrefab;
	public float timeWaitingInsideEachHighScores = 2f;
	
	// creates a static variable to tell if the scores were able to be retrieved or not
	public static bool receivedScores = false;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		FriendsLabel.active = false;
		AllPlayersLabel.active = false;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private IEnumerator Start ()
	{
		CreateList ();
		gameCenterStateMachine = GameCenterState.none;
		
		info = FindObjectOfType(typeof(ResultInfo)) as ResultInfo;
		if (info.isRunningAgainstBoss && info.racePosition == 1)
			StartCoroutine(BossDefeatedCoroutine());	
		
		ValterixPlayer playerInfo = ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague);

		// send the score regardless if the player is connected or not
		yield return StartCoroutine(ResultScreen.SendScoreToLeaderboards(this, info, playerInfo));
		
		// check if the user is connected. if not, don't show the scorelist
		if (RaceSettings.Instance.specialRule != SpecialRule.BonusTrack && LeaderboardManager.IsLeaderboardAvailable() &&
			Application.internetReachability != NetworkReachability.NotReachable || PlatformInfo.IsPC())
		{
			// check if the user has logged in or not
			if (Application.platform == RuntimePlatform.Android && !LeaderboardManager.IsPlayerLoggedIn())
			{
				LoadingImage.active = true;
				LoadingText.active = true;
				LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.WaitingForLogin);
				LeaderboardRequestAction action = LeaderboardManager.AskPlayerLogin();
				yield return StartCoroutine(action.WaitForCompletion());
				print(action.errorMessage);
			}

			// if the highscores are supported, we need to set everything up
			if (LeaderboardManager.IsPlayerLoggedIn() || PlatformInfo.IsPC())
			{
				LoadingImage.active = true;
				LoadingText.active = true;
				LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.SubmittingScoreTo).Replace ("[provider]","GOOGLE PLAY");
				isPlayerConnected = true;
				StartCoroutine(StateMachineRunner());
			}
			else
			{
				LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.PlayerNotLoggedIn);
				Invoke("StopKamcord", 20);
			}
		}
		else
		{
			if (RaceSettings.Instance.specialRule == SpecialRule.BonusTrack)
			{
				LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.ModeNotValidForLeaderboard);
			}
			else if (!LeaderboardManager.IsLeaderboardAvailable())
			{
				LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.LeaderboardsNotSupported);
			}
			else
			{
				LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.ConnectionFailed).ToUpper();
			}
			Invoke("StopKamcord", 20);
		}

		if (isPlayerConnected)
		{
			// the user is connected, so it's going to be set up
			StartCoroutine(SetupPanel ());

			// record badges aren't checked for the special rule leaderboards
			if (RaceSettings.Instance.specialRule != SpecialRule.AllNitro && RaceSettings.Instance.specialRule != SpecialRule.NoWeapon)
			{
				yield return StartCoroutine(ResultScreen.CheckAllRecordBadges(this, info.raceNumber, playerInfo));
			}
			
			ValterixPlayer.SaveValterixPlayer(playerInfo, GlobalVars.LeagueMode.CareerLeague);
		}
		else
		{
			LoadingImage.active = false;
			LoadingText.active = true;
		}
	}
	
	void StopKamcord()
	{
	}
	
	IEnumerator BossDefeatedCoroutine()
	{
		IntegrationFlurry.LogEvent("Boss" + RaceSettings.Instance.specialRuleIndex + "Defeated", false);
		yield return new WaitForSeconds(2);
		Instantiate(bossDefeatedPrefab, bossDefeated.transform.position, Quaternion.identity);
	}
	
	/// <summary>
	/// Defines the amount of items to be displayed inside the TOP 8 leaderboard
	/// </summary>
	private void CreateList ()
	{
		items = new GameObject[rankingPositions];		
		for (int i = 0; i < rankingPositions; i++)
		{
			GameObject leadingItem = Instantiate (leagueListItem) as GameObject;
			leadingItem.transform.parent = ScoreTop.transform;
			float posY = -itemHeight * i;
			leadingItem.transform.localPosition = new Vector3 (0, posY, -1f - (i * 0.1f));
			items[i] = leadingItem;
		}
	}
	
	/// <summary>
	/// Manages the states machines (fetch and displays scores)
	/// </summary>
	private IEnumerator StateMachineRunner ()
	{
		while (true)
		{
			switch (gameCenterStateMachine)
			{
				case GameCenterState.friends:
					if (scoresFriends != null && scoresFriends.Count > 0)
					{
						AllPlayersLabel.active = false;
						FriendsLabel.active = true;
						SetDataPanel (scoresFriends);
						yield return new WaitForSeconds(timeWaitingInsideEachHighScores);
					}
					gameCenterStateMachine = GameCenterState.alltime;
					break;
				case GameCenterState.alltime:
					if (scoresAllTime != null && scoresAllTime.Count > 0)
					{
						AllPlayersLabel.active = true;
						FriendsLabel.active = false;
						SetDataPanel (scoresAllTime);				
						yield return new WaitForSeconds(timeWaitingInsideEachHighScores);
					}
					gameCenterStateMachine = GameCenterState.friends;
					break;
			}
			StopKamcord ();
			yield return null;
		}
	}
	
	/// <summary>
	/// Formats the time to be displayed in the interface to show [00:00:00]
	/// </summary>
	public static string FormatTime (int time)
	{
		return (time/6000).ToString("00") + ":" + (time/100%60).ToString("00") + ":" + (time%100).ToString("00");
	}

	/// <summary>
	/// Setups the leaderboard panel.
	/// </summary>
	// retrieves the scores from the leaderboards and then sets up the panel
	// with all required information
	IEnumerator SetupPanel()
	{
		// back out if it's not available
		if (!LeaderboardManager.IsLeaderboardAvailable())
		{
			yield break;
		}

		LoadingImage.active = true;
		LoadingText.active = true;
		LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.SubmittingScoreTo).Replace ("[provider]","GOOGLE PLAY");
		gameCenterStateMachine = GameCenterState.waitingFriends;

		// wait for the race info
		while(info == null)
		{
			yield return null;
		}

		string leaderboardID = LeaderboardSettings.GetLeaderboardID (info.raceNumber);

		if (PlatformInfo.IsPC())
		{
			scoresFriends = CreateDummyScores (true);
		}
		else
		{
			yield return StartCoroutine (LeaderboardManager.WaitToBeIdle ());
			LeaderboardManager.ExitBusy ();
			
			// get the friends first
			LeaderboardRequestResult<List<LeaderboardScore>> friendsList = LeaderboardManager.RetrieveScores(true, leaderboardID, LeaderboardTimeScope.AllTime, 1, rankingPositions);
			yield return StartCoroutine(friendsList.WaitForCompletion());
			
			scoresFriends = friendsList.result;
			
			if (scoresFriends == null)
			{
				Debug.Log("[LEADERBOARD] Failed to retrieve scores from friends. Error:" + friendsList.errorMessage);
			}
			else 
			{
				Debug.Log("[LEADERBOARD] Scores from friends retrieved successfully");
			}
		}
		
		LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.RetrievingBestPlayerWeek).Replace ("[provider]","GOOGLE PLAY");
		gameCenterStateMachine = GameCenterState.waitingAllTime;
		if (PlatformInfo.IsPC())
		{
			scoresAllTime = CreateDummyScores (false);
		}
		else
		{
			yield return StartCoroutine (LeaderboardManager.WaitToBeIdle ());
			LeaderboardManager.ExitBusy ();
			// also get all time highscores	
			LeaderboardRequestResult<List<LeaderboardScore>> allPlayersList = LeaderboardManager.RetrieveScores(false, leaderboardID, LeaderboardTimeScope.Week, 1, rankingPositions);
			yield return StartCoroutine(allPlayersList.WaitForCompletion());
			
			scoresAllTime = allPlayersList.result;
			
			if (scoresAllTime == null)
			{
				Debug.Log("[LEADERBOARD] Retrieving scores from all time failed. Error: " + allPlayersList.errorMessage);
			}
			else
			{
				Debug.Log("[LEADERBOARD] Retrieving scores from all time successfull");
			}
		}
		
		LoadingImage.active = false;
		LoadingText.active = false;
		gameCenterStateMachine = GameCenterState.friends;
		
		// show an error if the score retrieval failed for either of them
		if (scoresFriends == null && scoresAllTime == null)
		{
			LoadingText.GetComponent<SpriteText>().Text = Localization.get(Messages.RetrieveScoresFailed);
			LoadingText.active = true;
			Invoke("StopKamcord", 0.5f);
		}
		yield return null;
	}

	private void SetDataPanel(List<LeaderboardScore> scores)
	{
		string playerName = LeaderboardManager.GetLocalPlayerName();

		LeaderboardScore playerEntry = scores.Find (delegate(LeaderboardScore entry) {return entry.alias == playerName;});

		int scoreCount = Mathf.Min (scores.Count, rankingPositions);
		for (int i = 0; i < scoreCount; i++)
		{
			SetEntry (scores[i].rank - 1, scores[i].rank, scores[i].alias, scores[i].formattedValue);
		}
		
		for (int i = scoreCount; i < rankingPositions; i++)
		{
			SetEntry (i, -1, string.Empty, string.Empty);
		}

		if (playerEntry != null && (playerEntry.rank > rankingPositions))
		{
			SetEntry(rankingPositions - 1, playerEntry.rank, playerName, playerEntry.formattedValue);
		}
	}
	
	public static List<LeaderboardScore> CreateDummyScores(bool friends)
	{
		List<LeaderboardScore> returnObject = new List<LeaderboardScore>();
		
		for (int i = 0; i < rankingPositions; i++)
		{
			Dictionary<string, object> dummyScore = new Dictionary<string, object>();
			dummyScore.Add ("playerId", (friends ? "friend" : "pro") + i);
			dummyScore.Add ("rank", 1 + i);
			dummyScore.Add ("alias", "" + (friends ? "Friend " : "Pro ") + i);
			dummyScore.Add ("value", 1000 + 11 * i  + (friends ? 0 : 1000));
			dummyScore.Add ("isFriend", friends);
			dummyScore.Add ("formattedValue", "11:22:33");
			dummyScore.Add ("date", "123456.0");
			returnObject.Add (new LeaderboardScore (dummyScore));
		}
		
		return returnObject;
	}
	
	/// <summary>
	/// Sets the leaderboard row at the given position with the supplied values.
	/// </summary>
	/// <param name='pos'>
	/// Index of the row
	/// </param>
	/// <param name='rank'>
	/// Rank to display, or -1 to clear the row
	/// </param>
	/// <param name='alias'>
	/// Player name
	/// </param>
	/// <param name='score'>
	/// Formatted score
	/// </param>
	public void SetEntry (int pos, int rank, string alias, string score)
	{
		if (pos >= items.Length)
		{
			return;
		}
		GameObject newObj = items[pos];
		LeagueListItem leagueListItem = newObj.GetComponent<LeagueListItem>();
		if (rank == -1)
		{
			leagueListItem.position.Text = string.Empty;
			leagueListItem.playerName.Text = string.Empty;
			leagueListItem.points.Text = string.Empty;
		}
		else
		{
			leagueListItem.position.Text = "#" + rank.ToString();
			if (alias == null) alias = "NNxi3b";
			leagueListItem.playerName.Text = alias.Length > 18 ? alias.Substring(0, 18) : alias;
			leagueListItem.points.Text = score;
		}
	}

}
