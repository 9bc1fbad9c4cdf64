using System.Collections;
using UnityEngine;

/// <summary>
/// This script is responsible for displaying the race results on the table when the race is over.
/// </summary>
public class ResultScreen : MonoBehaviour
{
	public GameObject             singleplayerResult;					// singleplayer result prefab
	public GameObject             multiplayerResult;						// multiplayer result prefab
	private Transform 			  MainMenuBtn;

	public Transform rewardsFirstLine;									// rewards table line information start position
	public Transform rewardsLastLine;									// rewards table line information end position
	public GameObject prefabRewardMoney;								// prefab object that represents the money component on the rewards table
	public GameObject prefabRewardDescription;							// prefab object that represents the description component on the rewards table
	[HideInInspector]public ResultInfo info;							// information regarding this race that was stored by this specific level
	public int moneyTrackRecord 		= 0;							// money bonus received for beating the track record
	public int levelBestTime = 10000000;								// stores the valterixPlayerPrefs with the current level track record.
	private System.Collections.Generic.List<GameObject> rewardsMoney = null;		// lines on the money component of the rewards table
	private System.Collections.Generic.List<GameObject> rewardsDescription = null; // lines on the description component of the rewards table
	public SpriteText trackName;

    // Use this for initialization
	void Start () 
	{
		trackName.Text = RaceSettings.Instance.levelName.ToUpper();

		//Disables multitouch
		Input.multiTouchEnabled = false;
		
		// gets the game object on the scene
		info = (ResultInfo)FindObjectOfType(typeof(ResultInfo));
		
		// error checking. result screen must have the game object from the running scene.
		if(info == null)
		{
			Debug.LogError("BELSALIX BUG Result");
			return;
		}
		
		if(RaceSettings.Instance.specialRule == SpecialRule.AllNitro)
		{
			levelBestTime = ValteRixPlayerPrefs.GetInt("LevelBestTimeAllNitro" + info.raceNumber, int.MaxValue);
		}
		else if(RaceSettings.Instance.specialRule == SpecialRule.NoWeapon)
		{
			levelBestTime = ValteRixPlayerPrefs.GetInt("LevelBestTimeNoWeapon" + info.raceNumber, int.MaxValue);
		}
		else
		{
			levelBestTime = ValteRixPlayerPrefs.GetInt("LevelBestTime" + info.raceNumber, int.MaxValue);
		}

		// did we break our record?
		if( levelBestTime >= info.raceTime && RaceSettings.Instance.specialRule != SpecialRule.BonusTrack )
		{
			moneyTrackRecord 	= GlobalVars.moneyPerRecord;
			levelBestTime 		= info.raceTime;

			if(RaceSettings.Instance.specialRule == SpecialRule.AllNitro)
			{
				ValteRixPlayerPrefs.SetInt("LevelBestTimeAllNitro" + info.raceNumber, levelBestTime);
			}
			else if(RaceSettings.Instance.specialRule == SpecialRule.NoWeapon)
			{
				ValteRixPlayerPrefs.SetInt("LevelBestTimeNoWeapon" + info.raceNumber, levelBestTime);
			}
			else
			{
				ValteRixPlayerPrefs.SetInt("LevelBestTime" + info.raceNumber, levelBestTime);
			}
		}

		TotalPlayTime.AddRaceTime(info.raceTime);

		IUIObject rate = (IUIObject)transform.FindChild("Time").FindChild("HiddenRateButton").GetComponent(typeof(IUIObject));
		rate.AddInputDelegate(Rate);
		
		// initializes everything on the result table once this script has a reference to the scene game object.
		WriteFields();
		
		// synchronize all data that was changed by this script.
		ValteRixPlayerPrefs.Save(true); 

		if (RaceControl.IsMultiplayer())
		{
			Instantiate(multiplayerResult);
		} 
		else
		{
			Instantiate(singleplayerResult);
		}
    }

    public static IEnumerator SendScoreToLeaderboards(MonoBehaviour mb, ResultInfo info, ValterixPlayer playerInfo)
    {
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            string raceTimeText = FormatTime(info.raceTime);
            yield return mb.StartCoroutine(LeaderboardManager.WaitToBeIdle());
            LeaderboardManager.ExitBusy();
            Debug.Log("[LEADERBOARD] Race Time: " + info.raceTime);
            LeaderboardRequestResult<string> postScoreResult = LeaderboardManager.PostScore(info.raceTime, raceTimeText, LeaderboardSettings.GetLeaderboardID(info.raceNumber));
            yield return mb.StartCoroutine(postScoreResult.WaitForCompletion());
            if (postScoreResult.requestState == LeaderboardRequestState.Fail)
            {
                Debug.Log("[LEADERBOARD] Post Score failed. Error: " + postScoreResult.errorMessage);
            }
            yield return mb.StartCoroutine(LeaderboardManager.WaitToBeIdle());
            LeaderboardManager.ExitBusy();
        }
    }

    public static IEnumerator CheckAllRecordBadges(MonoBehaviour mb, int raceNumber, ValterixPlayer playerInfo)
    {
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
            yield return mb.StartCoroutine(CheckRecordBadge(mb, raceNumber, playerInfo, LeaderboardTimeScope.AllTime));
            yield return mb.StartCoroutine(CheckRecordBadge(mb, raceNumber, playerInfo, LeaderboardTimeScope.Week));
        }
    }

    private static IEnumerator CheckRecordBadge(MonoBehaviour mb, int raceNumber, ValterixPlayer playerInfo, LeaderboardTimeScope timeScope)
    {
        if (!LeaderboardManager.IsPlayerLoggedIn ())
        {
            yield break;
        }

        if (GlobalVars.leagueMode == GlobalVars.LeagueMode.RandomLeague)
        {
            raceNumber = 0;
        }

        RecordBadge recordBadge = timeScope == LeaderboardTimeScope.Week ? RecordBadge.CurrentWeeklyRecord : RecordBadge.CurrentAllTimeRecord;
        RecordBadge oldRecordBadge = timeScope == LeaderboardTimeScope.Week ? RecordBadge.OldWeeklyRecord : RecordBadge.OldAllTimeRecord;
        yield return mb.StartCoroutine(LeaderboardManager.WaitToBeIdle());
        LeaderboardManager.ExitBusy();
        LeaderboardRequestResult<System.Collections.Generic.List<LeaderboardScore>> topRequest = LeaderboardManager.RetrieveScores(false, LeaderboardSettings.GetLeaderboardID(raceNumber),
                         timeScope, 1, 8);
        yield return mb.StartCoroutine(topRequest.WaitForCompletion());
        System.Collections.Generic.List<LeaderboardScore> top = topRequest.result;
        if (top != null)
        {
            if (top.Count > 0)
            {
                int i = 0;
                while (i < top.Count)
                {
                    LeaderboardScore score = top[i];
                    Debug.Log("[LEADERBOARD] formattedValue: " + top[i].formattedValue + " scoreValue: " + top[i].scoreValue);
                    if (LeaderboardManager.AreAliasesEqual(score.alias, LeaderboardManager.GetLocalPlayerName()))
                    {
                        if (i == 0)
                        {
                            print("Track record for timeScope " + timeScope + " track " + raceNumber);
                            playerInfo.hasRecordInLevel [raceNumber] = Mathf.Max(playerInfo.hasRecordInLevel [raceNumber], (int)recordBadge);
                            playerInfo.scoreInLevel [raceNumber] = score.scoreValue;
                        }
                        else
                        {
                            if (playerInfo.hasRecordInLevel [raceNumber] ==  (int)recordBadge)
                            {
                                playerInfo.hasRecordInLevel [raceNumber] = (int)oldRecordBadge;
                            }
                            playerInfo.scoreInLevel [raceNumber] = score.scoreValue;
                        }
                    }
                    i += 1;
                }
            }
        }
    }

    //Redirects the user to rate the app
	private void Rate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ValteRixPlayerPrefs.SetInt("HasRated",1);
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_STORE_ID");
			}
			
			if (Application.platform == RuntimePlatform.Android)
			{
				Application.OpenURL("market://details?id=com.valterix.roadwarrior");
			}
		}
	}
	
	private void WriteFields()
	{
		RaceRewards rewards = info.rewardsPosition;
		
		string numberComplement;
		switch(info.racePosition)
		{
			case 1:
				numberComplement = Localization.get(Messages.NumberComplement1);
				break;
			case 2:
				numberComplement = Localization.get(Messages.NumberComplement2);
				break;
			case 3:
				numberComplement = Localization.get(Messages.NumberComplement3);
				break;
			default:
				numberComplement = Localization.get(Messages.NumberComplementOthers);
			break;
		}
		
		//In case of multiplayer pot betting, give the percent of the pot won by the player
		string potPercent = string.Empty;
		if(GlobalVars.gameMode == GlobalVars.GameMode.Multiplayer && GlobalVars.bet)
		{
			switch(info.racePosition)
			{
				case 1:
					potPercent = " (" + Localization.get(Messages.PercentOfPot).Replace("[percent]","32.5%") + ")";
					break;
				case 2:
					potPercent = " (" + Localization.get(Messages.PercentOfPot).Replace("[percent]","22.5%") + ")";
					break;
				case 3:
					potPercent = " (" + Localization.get(Messages.PercentOfPot).Replace("[percent]","17.5%") + ")";
					break;
				case 4:
					potPercent = " (" + Localization.get(Messages.PercentOfPot).Replace("[percent]","15%") + ")";
					break;
			}
		}
		
		InitRewardsMoneyAndDescription();
		
		if(RaceSettings.Instance && RaceSettings.Instance.specialRule == SpecialRule.BonusTrack)
		{
			SetMoneyAndDescription(info.SmallCarsDestroyed * GlobalVars.MoneyCarSmallMultiplyFactor, Localization.get(Messages.SmallCarsDestroyed)+info.SmallCarsDestroyed);
			SetMoneyAndDescription(info.MediumCarsDestroyed * GlobalVars.MoneyCarMediumMultiplyFactor, Localization.get(Messages.MediumCarsDestroyed)+info.MediumCarsDestroyed);
			SetMoneyAndDescription(info.BigCarsDestroyed * GlobalVars.MoneyCarBigMultiplyFactor, Localization.get(Messages.BigCarsDestroyed)+info.BigCarsDestroyed);
		}
		
		if(RaceSettings.Instance && RaceSettings.Instance.specialRule != SpecialRule.BonusTrack)
		{
			SetMoneyAndDescription(rewards.cash,Localization.get(Messages.Place).Replace("[position]",info.racePosition.ToString()).
				Replace("[numbercomplement]",numberComplement) + potPercent);
			if(RaceSettings.Instance.specialRule == SpecialRule.NoWeapon || RaceSettings.Instance.specialRule == SpecialRule.BonusTrack)
			{
				info.carsDestroyed = 0;
			}
			else
			{
				SetMoneyAndDescription(info.moneyCarDestroyed,Localization.get(Messages.CarsDestroyed)+info.carsDestroyed);
			}
		}
		
		SetMoneyAndDescription(info.moneyFlipsDone,Localization.get(Messages.Flips)+info.flipsDone);
		
		// show the information how many coins were collected during the race if we're not playing the bonus track.
		if(RaceSettings.Instance.specialRule == SpecialRule.BonusTrack)
		{
			info.moneyCollected = 0;
		}
		else
		{
			SetMoneyAndDescription(info.moneyCollected, Localization.get(Messages.MoneyCollected));
		}
		
		// did we break our record for this track ?
		if(moneyTrackRecord != 0)
		{
			if(RaceSettings.Instance.specialRule == SpecialRule.AllNitro)
			{
				SetMoneyAndDescription(moneyTrackRecord, Localization.get(Messages.NewAllNitroRecord));
			}
			else if(RaceSettings.Instance.specialRule == SpecialRule.NoWeapon)
			{
				SetMoneyAndDescription(moneyTrackRecord, Localization.get(Messages.NewNoWeaponRecord));
			}
			else
			{
				SetMoneyAndDescription(moneyTrackRecord, Localization.get(Messages.NewTrackRecord));
			}
		}
		
		// did we stored any temporary bonus during the entire race from the biker dude, yellow boxes or whatever?
		int totalTemporaryBonus = NotificationsHandler.totalTemporaryBonus;
		if(totalTemporaryBonus > 0)
		{
			if(ValteRixPlayerPrefs.GetInt("CounterfeitMachine") == 1)
			{
				SetPercentageAndDescription(totalTemporaryBonus+100, Localization.get(Messages.TemporaryBonus) + " + " + Localization.get(Messages.DoubleCash));
			}
			else
			{
				SetPercentageAndDescription(totalTemporaryBonus, Localization.get(Messages.TemporaryBonus));
			}
		}
		else if(ValteRixPlayerPrefs.GetInt("CounterfeitMachine") == 1)
		{
			SetPercentageAndDescription(100, Localization.get(Messages.DoubleCash));
		}

		// sets the prefabs properly so they're well aligned on the table
		Transform rewardsNode = transform.FindChild("Rewards");
		ConsolidateRewardsMoneyAndDescription(rewardsNode);

		// calculate the total money from all stats gathered during this race
		int totalCash = rewards.cash + 
						info.moneyFlipsDone + 
						info.moneyCollected + 
						(info.BigCarsDestroyed  * GlobalVars.MoneyCarBigMultiplyFactor)  + 
						(info.SmallCarsDestroyed * GlobalVars.MoneyCarSmallMultiplyFactor) + 
						(info.MediumCarsDestroyed * GlobalVars.MoneyCarMediumMultiplyFactor) + 
						info.moneyCarDestroyed + 
						moneyTrackRecord;
		
		//Double amount of cash counterfeit machine
		if(ValteRixPlayerPrefs.GetInt("CounterfeitMachine") == 1)
		{
			totalCash = (int)(totalCash*(200+totalTemporaryBonus)/100f);
		}
		else
		{
			totalCash = (int)(totalCash*(100+totalTemporaryBonus)/100f);
		}

		SpriteText totalCashSpriteText = rewardsNode.FindChild("TotalCash").GetComponent<SpriteText>();
		totalCashSpriteText.Text = totalCash.ToString();
		
		SpriteText totalMPText = rewardsNode.FindChild("TotalMP").GetComponent<SpriteText>();
		totalMPText.Text = "MP "+rewards.mp;

		ValteRixPlayerPrefs.SetInt("Money",ValteRixPlayerPrefs.GetInt("Money",GlobalVars.initialMoney) + totalCash);
		ValteRixPlayerPrefs.SetInt("MPMoney",ValteRixPlayerPrefs.GetInt("MPMoney",GlobalVars.initialMP)+ rewards.mp);

		Transform timeNode = transform.FindChild("Time");

		SpriteText yourTime = timeNode.FindChild("YourTime").GetComponent<SpriteText>();
		yourTime.Text = FormatTime(info.raceTime);

		// use the track record only when the track is not the bonus track
		if(RaceSettings.Instance.specialRule != SpecialRule.BonusTrack)
		{
			SpriteText trackRecordText = timeNode.FindChild("TrackRecord").GetComponent<SpriteText>();
			trackRecordText.Text = FormatTime(levelBestTime);
		}
		else
		{
			SpriteText trackRecordText = timeNode.FindChild("TrackRecord").GetComponent<SpriteText>();
			trackRecordText.Text = "--:--:--";
		}
	}

	/// <summary>
	/// Creates a new instance of rewardsMoney and rewardsDescriptions 
	/// </summary>
	private void InitRewardsMoneyAndDescription()
	{
		rewardsMoney = new System.Collections.Generic.List<GameObject>();
		rewardsDescription = new System.Collections.Generic.List<GameObject>();
	}
	
	/// <summary>
	/// Sets the money and description for rewards table.
	/// </summary>
	/// <param name='money'>
	/// Money.
	/// </param>
	/// <param name='description'>
	/// Description.
	/// </param>
	private void SetMoneyAndDescription(int money, string description)
	{
		this.SetStringAndDescription(money.ToString(),description);
	}
	
	/// <summary>
	/// Sets the percentage and description on the rewards table.
	/// </summary>
	/// <param name='percentage'>
	/// Percentage.
	/// </param>
	/// <param name='description'>
	/// Description.
	/// </param>
	private void SetPercentageAndDescription(int percentage, string description)
	{
		this.SetStringAndDescription("+"+percentage+"%",description);
	}
	
	/// <summary>
	/// Consolidates the rewardsMoney and rewardsDescription in order to show it all together on the rewards table
	/// </summary>
	/// <param name='rewardsNode'>
	/// Rewards node.
	/// </param>
	private void ConsolidateRewardsMoneyAndDescription(Transform rewardsNode)
	{
		int nObjects = rewardsMoney.Count;
		while(nObjects < 5)
		{
			this.SetStringAndDescription(string.Empty,string.Empty);
			nObjects = rewardsMoney.Count;
		}
		float firstLineX = rewardsFirstLine.localPosition.x;
		float lastLineX = rewardsLastLine.localPosition.x;
		float firstLineY = rewardsFirstLine.localPosition.y;
		float deltaLineY = (rewardsLastLine.localPosition.y-rewardsFirstLine.localPosition.y)/(nObjects-1);
		for(int i=0;i<nObjects;i++)
		{
			rewardsMoney[i].transform.parent = rewardsNode;
			rewardsMoney[i].transform.localPosition = new Vector3(firstLineX,firstLineY+i*deltaLineY,-0.01f);
			rewardsDescription[i].transform.parent = rewardsNode;
			rewardsDescription[i].transform.localPosition = new Vector3(lastLineX,firstLineY+i*deltaLineY,-0.01f);
		}
	}
	
	/// <summary>
	/// Returns a string representing the formatted time
	/// </summary>
	/// <returns>
	/// The time.
	/// </returns>
	/// <param name='time'>
	/// Time.
	/// </param>
	public static string FormatTime(int time)
	{
		return (time/6000).ToString("00") + ":" + ((time/100)%60).ToString("00") + "." + ((time%100).ToString("00"));
	}
	
	/// <summary>
	/// Instantiates a money and a description GameObject with the given strings on them
	/// </summary>
	/// <param name='s'>
	/// S.
	/// </param>
	private void SetStringAndDescription(string s, string description)
	{
		GameObject rewardMoney = (GameObject)Instantiate(prefabRewardMoney);
		GameObject rewardDescription = (GameObject)Instantiate(prefabRewardDescription); 
		SpriteText moneyText = rewardMoney.GetComponent<SpriteText>();
		SpriteText descriptionText = rewardDescription.GetComponent<SpriteText>();
		moneyText.Text = s;
		descriptionText.Text = description;
		rewardsMoney.Add(rewardMoney);
		rewardsDescription.Add(rewardDescription);
	}
}
