/*
 * Runs the matchmaking screen through a real or dummy manager: it starts the search, polls the
 * players found into a list, and acts when match data arrives. As the client it supplies master
 * data (random race parameters, plus a generated car in the random league) and user data (car and
 * badges). Received match data fills RaceSettings and GlobalVars, and then a once-per-second
 * countdown loads the race scene. A lost connection returns to the garage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchmakingSceneManager : MonoBehaviour, IMatchmakingClient
{
	public MatchmakingManager matchmakingManager;
	public DummyMatchmakingManager dummyMatchmakingManager;
	private IMatchmakingManager matchmakingManagerUsed;
	public bool startAutomatically;
	public bool useDummy;
	public BadgeInstantiator badgeInstantiator;
	public PlayersList playerList;
	ValterixPlayer badges;
	int rating;
	public SpriteText statusText;
	public GameProgression gameProgression;
	string levelName;	
	public CarInstantiator carInstantiator;
	bool isExiting = false;
	int countdown = 3;

	void Awake()
	{
		// Every later call goes through matchmakingManagerUsed, so this choice must be made before
		// Start runs.
		if (useDummy)
		{
			matchmakingManagerUsed = dummyMatchmakingManager;
		}
		else
		{
			matchmakingManagerUsed = matchmakingManager;
		}
		badges = ValterixPlayer.GetSavedValterixPlayer(GlobalVars.leagueMode);
		GlobalVars.playerName = ValteRixPlayerPrefs.GetString("rankuser", "guest_" + ValterixCloud.Instance.Id);
		// The random suffix changes the name that OnReceivedMatchData and SortPlayersExceptMe
		// compare against player names to find the local player.
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
		{
			GlobalVars.playerName = GlobalVars.playerName + "_" + UniqueId.GenerateString(4);
		}
		rating = (int)badges.score;

		GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
	}

	void Start()
	{
		if (startAutomatically)
		{
			matchmakingManagerUsed.StartMatchmaking(
			    this,
				rating,
				GlobalVars.playerName,
				GetUserData(null)
			);
		}
		// Polls every 3 seconds, starting after 3 seconds. PollPlayerInfo acts only while the
		// state is Working.
		InvokeRepeating("PollPlayerInfo", 3, 3);
		IntegrationFlurry.LogEvent("MatchMaking", true);
	}

	void Update ()
	{
		// This check runs every frame, so the screen closes on the first frame that reports no
		// connection.
		MatchmakingPublicState state = matchmakingManagerUsed.GetPublicState();
		if (state == MatchmakingPublicState.NoConnection)
		{
			CloseScreen(true);
		}
	}

	private void PollPlayerInfo()
	{
		if (matchmakingManagerUsed.GetPublicState() == MatchmakingPublicState.Working)
		{
			MatchmakingPlayerData[] players = matchmakingManagerUsed.GetRandomPals();
			StartCoroutine(playerList.UpdatePlayerList(players));
		}
	}
	
	void OnGUI ()
	{
		if (!ValterixSettings.useMultiplayerTester)
		{
			return;
		}


		Rect rect = new Rect(200, 0, 150, 40);
		MatchmakingPublicState state = matchmakingManagerUsed.GetPublicState();

		switch (state)
		{
		case MatchmakingPublicState.Disabled:
			if (GUI.Button (rect, "START"))
			{
				matchmakingManagerUsed.StartMatchmaking(
					this,
					rating,
					GlobalVars.playerName,
					GetUserData(null)
					);
			}
			break;
		case MatchmakingPublicState.Working:
			{
				if (GUI.Button (rect, "STOP"))
				{
					matchmakingManagerUsed.StopMatchmaking();
				}
				break;
			}
	    }

	}

	void Close()
	{
		CloseScreen(false);
	}
	
	void CloseScreen(bool noConnection)
	{
		matchmakingManagerUsed.StopMatchmaking();
		GlobalVars.goToStageSelect = true;
		
		if (noConnection)
		{
			GarageGUI.GoBackToGarageWithMessage(Localization.get(Messages.ConnectionFailure), Localization.get(Messages.ConnectionFailureDescriptionInternet));
		}
		else
		{
			GarageGUI.GoBackToGarageWithMessage(null, null);
		}
	}
	
	public void OnReceivedMatchData(MatchmakingPlayerData[] players, string masterData)
	{
		// An out-of-range level returns before any settings, money or countdown change.
		RaceParameters rp = new RaceParameters(masterData);

		if (rp.levelIndex < 0 || rp.levelIndex >= gameProgression.tracks.Length)
		{
			Debug.LogError("OnReceivedMatchData(): levelIndex " + rp.levelIndex + " is out of range.");
			return;
		}

		StartCoroutine(playerList.UpdatePlayerList(SortPlayersExceptMe(players)));
		statusText.Text = Localization.get(Messages.Found);
		InvokeRepeating("UpdateStatus", 1f, 1f);
		
		// The bet leaves local money as soon as the match is found, before the race starts.
		if (GlobalVars.bet)
		{
			int currentMoney = ValteRixPlayerPrefs.GetInt("Money", GlobalVars.initialMoney);
			ValteRixPlayerPrefs.SetInt("Money", currentMoney - RewardAmounts.GetBetAmountForLeague(GlobalVars.myLeague));
		}
		
		levelName = gameProgression.tracks[rp.levelIndex].sceneName;
		
		RaceSettings settings = RaceSettings.Instance;
		settings.levelIndex = rp.levelIndex;
		settings.levelName = gameProgression.tracks[rp.levelIndex].name;
		settings.specialRule = rp.specialRule;
		settings.specialRuleIndex = rp.specialRuleIndex;
		
		settings.cars = new RaceCarDefinition[players.Length];
		int bettingPot = 0;
		// Browse list, find myself and badge type.
		int myIndex = -1;		

		GlobalVars.carAndBadges = new CarAndBadges[players.Length];
		for (int n = 0; n < players.Length; n++)
		{
			RaceCarDefinition rcd = new RaceCarDefinition();
			
			CarAndBadges carAndBadges = new CarAndBadges(players[n].userData);
			GlobalVars.carAndBadges[n] = carAndBadges;
			
			rcd.carData = carAndBadges.car;
			rcd.name = players[n].playerName;
			rcd.type = ControllerType.RemotePlayer;
			settings.cars[n] = rcd;
			
			rcd.badgeType = badgeInstantiator.GetBestPlayerBadge(carAndBadges.badges);
			rcd.badgeLevel = badgeInstantiator.GetValue(rcd.badgeType, carAndBadges.badges);
			// The local player is found by name, so names must differ within a match. Missiles and
			// shield are withheld under the NoWeapon rule.
			if (players[n].playerName == GlobalVars.playerName)
			{
				myIndex = n;
				rcd.hasBoostConsumable = ValteRixPlayerPrefs.GetInt("Consumable" + ConsumableType.Boost.ToString()) != 0;
				rcd.hasMissilesConsumable = ValteRixPlayerPrefs.GetInt("Consumable" + ConsumableType.Missiles.ToString()) != 0 && settings.specialRule != SpecialRule.NoWeapon;
				rcd.hasShieldConsumable = ValteRixPlayerPrefs.GetInt("Consumable" + ConsumableType.Shield.ToString()) != 0 && settings.specialRule != SpecialRule.NoWeapon;
			}

			// The pot sums each player's league bet. For example, bets of 100 and 200 give 300.
			bettingPot += RewardAmounts.GetBetAmountForLeague((League)carAndBadges.badges.league.Value);
		}
		settings.bettingPot = bettingPot;
		
		// If the local name is absent, every car stays a remote player and the league picture is
		// not updated.
		if (myIndex == -1)
		{
			return;
		}
		
		settings.cars[myIndex].type = ControllerType.LocalPlayer;
		GlobalVars.playerName = players[myIndex].playerName;
		settings.playerCar.carData = settings.cars[myIndex].carData;
		
		LeaguePicture leaguePicture = (LeaguePicture)FindObjectOfType(typeof(LeaguePicture));
		leaguePicture.SetRaceParameters(rp);
	}	

	MatchmakingPlayerData[] SortPlayersExceptMe(MatchmakingPlayerData[] mpds)
	{
		int size = mpds.Length;
		MatchmakingPlayerData[] mpds2 = new MatchmakingPlayerData[size];
		
		Array.Copy(mpds, mpds2, size);
		for (int n = 0; n < size; n++)
		{
			if (mpds2[n].playerName == GlobalVars.playerName)
			{
				// Swap indice 0 and n
				MatchmakingPlayerData tmp = mpds2[n];
				mpds2[n] = mpds2[0];
				mpds2[0] = tmp;
				break;
			}
		}
		// The local player has been swapped to index 0 and only indices 1 onward are sorted, so it
		// stays first. If it is absent, the entry at index 0 stays there unsorted.
		Array.Sort(mpds2, 1, size - 1, new MatchmakingPlayerData.Comparer());
		return mpds2;
	}
	
	/// <summary>
	/// Runs once a second after a match: with countdown at 3 it shows 3, 2, 1, 0. On the call that
	/// shows 0 it loads the race and sets isExiting, so any later call does nothing.
	/// </summary>
	void UpdateStatus()
	{
		if (isExiting) return;
		statusText.Text = Localization.get(Messages.StartingIn) + countdown;
		if (countdown == 0 && !isExiting)
		{
			IntegrationFlurry.EndTimedEvent("MatchMaking");
			GameManager.Instance.GotoRace(levelName);
			isExiting = true;
		}
		countdown--;
	}

	public string GetMasterData()
	{
		RaceParameters rp = DecideRaceParameters();

		if (GlobalVars.leagueMode == GlobalVars.LeagueMode.RandomLeague)
		{
			DecideCarAndWeapon(rp);
		}

		return rp.GetSerializedString();
	}

	RaceParameters DecideRaceParameters()
	{
		int randomStage;
		SpecialRule randomSpecialRule;
		int randomSpecialRuleIndex;
		// One roll picks the rule: below 0.80 (80%) no rule, below 0.92 (12%) NoWeapon, otherwise
		// (8%) AllNitro with its own track picker.
		float rnd = UnityEngine.Random.value;
		if (rnd < 0.80f)
		{
			randomSpecialRule = SpecialRule.None;
			randomSpecialRuleIndex = 0;
			randomStage = TrackUtils.GetRandomTrack();
		}
		else if (rnd < 0.92f)
		{
			randomSpecialRule = SpecialRule.NoWeapon;
			randomSpecialRuleIndex = 0;
			randomStage = TrackUtils.GetRandomTrack();
		}
		else
		{
			randomSpecialRule = SpecialRule.AllNitro;
			randomSpecialRuleIndex = 0;
			randomStage = TrackUtils.GetRandomTrackForAllNitro();
		}

		RaceParameters.RaceType raceType;
		if (GlobalVars.leagueMode == GlobalVars.LeagueMode.RandomLeague)
		{
			raceType = RaceParameters.RaceType.MultiplayerRandom;
		}
		else
		{
			raceType = RaceParameters.RaceType.MultiplayerCareer;
		}

		return new RaceParameters(raceType, randomStage, randomSpecialRule, randomSpecialRuleIndex);
	}

	void DecideCarAndWeapon(RaceParameters rp)
	{
		if (rp.raceType != RaceParameters.RaceType.MultiplayerRandom)
		{
			Debug.LogError("DecideCarAndWeapon(): raceType is " + rp.raceType);
			return;
		}

		rp.carData = carInstantiator.GenerateCarDataForRandomMultiplayer(rp);
	}

	public string GetUserData(string masterData)
	{
		// Start and OnGUI pass null, so rp is null there. The career league still asks the
		// inventory for a car, while the random league sends an empty car part and only badges.
		RaceParameters rp = masterData == null ? null : new RaceParameters(masterData);

		CarData carData = null;
		if (GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague)
		{
			// Career League
			carData = Inventory.GetInstance(carInstantiator).GetCarDataForRace(rp);
		}
		else if (rp != null)
		{
			// Joker League
			carData = rp.carData;
			// Colour and accessories are randomized on top of the car carried in the master data.
			carInstantiator.RandomizeColor(carData);
			carInstantiator.RandomizeAccessories(carData);
		}

		return new CarAndBadges(carData, badges).GetSerializedString();
	}

	public bool IsPaid()
	{
		return (GlobalVars.totalMoneySpentInCents > 0);
	}
}
