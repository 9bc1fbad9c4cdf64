/*
 * Runs the multiplayer post-race screen, which cycles through four panels: race results, the
 * player's old league ranking moving to the new one, the new league list, and track records. Start
 * builds every row set first: eight result rows, two league lists and a records list. It then
 * starts coroutines that run side by side. CheckFinishedCars re-sorts the result rows until every
 * car has a time. FetchNewLeagueList and FetchGameCenterList fill newLeagueEntries and
 * gamecenterEntries later. StateMachineRunner loops through the panels and skips one while its
 * data is still null. The move from old to new rank plays once, guarded by hasAnimated, and needs
 * myOldItem, myNewItem and both indexes set first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MultiplayerResult : MonoBehaviour {
	public CarInstantiator carInstantiator;
	public BadgeInstantiator badgeInstantiator;
	
	public Transform itemsTransform;
	public Transform gamecenterItemsTransform;
	public Transform resultsItemsTransform;
	
	/// <summary>
	/// Result rows run parallel to cars: slot i belongs to cars[i], and slots from cars.Length up
	/// to 8 stay empty.
	/// </summary>
	private GameObject[] cars;
	private GameObject[] resultItems;
	private GameObject[] leagueItems;
	/// <summary>
	/// oldLeagueItems shows the rank list cached before this race; leagueItems shows the list
	/// fetched after it.
	/// </summary>
	private GameObject[] oldLeagueItems;
	private GameObject[] gamecenterItems;
	/// <summary>
	/// The old list comes from GlobalVars for the current league mode and may be null.
	/// </summary>
	private List<ValterixRankEntry> oldLeagueEntries;
	/// <summary>
	/// Stays null until FetchNewLeagueList gets a fetched response, which blocks both league
	/// panels.
	/// </summary>
	private List<ValterixRankEntry> newLeagueEntries;
	private List<LeaderboardScore> gamecenterEntries;
	
	public GameObject resultListItem;
	public GameObject leagueListItem;

	public GameObject leagueTitles;
	public GameObject resultTitles;
	
	/// <summary>
	/// Maps each car object to its result row index, built from the order of cars in
	/// CreateResultList; a destroyed car is still found under the same reference.
	/// </summary>
	private Dictionary<GameObject, int> carResultIndex;
	
	private MultiplayerResultStates currentState;
	
	/// <summary>
	/// Vertical gap between rows: row i sits at y = -i * itemHeight, so row 3 is at about -4.17.
	/// </summary>
	private const float itemHeight = 1.389998f;
	
	public SpriteText title;
	
	
	private ValterixPlayer playerInfo;
	private ResultInfo info;
	
	/// <summary>
	/// Set true the first time the oldLeague panel has both lists, so the move plays only once.
	/// </summary>
	private bool hasAnimated;

	private GameObject myOldItem;
	private GameObject myNewItem;
	/// <summary>
	/// Both indexes stay 0 when the player's rank id is not in the list, so the top row is then
	/// treated as the player's.
	/// </summary>
	private int myOldIndex;
	private int myNewIndex;

	private void Awake(){
		// Both title sets start hidden; each state shows the set it needs.
		leagueTitles.SetActiveRecursively(false);
		resultTitles.SetActiveRecursively(false);
	}

	IEnumerator Start () {

		// On screens at least 1.5 wide per unit of height, for example 1920/1080 ≈ 1.78, the three
		// list roots move down by different amounts.
		float nativeRatio = 1.5f;
		float ratio = (float)Screen.width / (float)Screen.height;
		if (ratio >= nativeRatio){
			gamecenterItemsTransform.transform.Translate (0, -0.3f, 0);
			resultsItemsTransform.transform.Translate (0, -0.2f, 0);
			itemsTransform.transform.Translate (0, -0.4f, 0);
			
		}



		playerInfo = ValterixPlayer.GetSavedValterixPlayer(GlobalVars.leagueMode);
		info = FindObjectOfType(typeof(ResultInfo)) as ResultInfo;

		cars = RaceControl.instance.cars;
		// get rankList
		if (GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague){
			// The list is read before the fetch, so it holds the player's standing from before
			// this race.
			oldLeagueEntries = GlobalVars.leagueRankList;
		} else {
			oldLeagueEntries = GlobalVars.randomRankList;
		}
		hasAnimated = false;
		// The score is sent to the leaderboards on its own coroutine, which nothing waits for.
		StartCoroutine (ResultScreen.SendScoreToLeaderboards (this, info, playerInfo));
		CreateResultList ();
		oldLeagueItems = InstantiateLeagueList(itemsTransform);
		
		// Finds the player's row by the stored rank id.
		if (oldLeagueEntries != null){
			for (int i = 0; i < oldLeagueEntries.Count; i++){
				if (oldLeagueEntries[i].id == ValteRixPlayerPrefs.GetInt("rankid")){
					myOldIndex = i;
					break;
				}
			}
		}
		
		myOldItem = oldLeagueItems[myOldIndex];
		myOldItem.name = "My old item";
		// Hiding the normal background marks the player's own row, as CreateResultList does for
		// the local car.
		myOldItem.GetComponent<LeagueListItem> ().regularBack.renderer.enabled = false;
		
		// Laid out upward, so row 0 sits at 8 * itemHeight and row 7 at itemHeight, just above the
		// old list; a panel transition of one list height slides it into view.
		leagueItems = InstantiateLeagueList(itemsTransform, false);
		
		gamecenterItems = InstantiateLeagueList(gamecenterItemsTransform);
		
		StartCoroutine(CheckFinishedCars());
		StartCoroutine(FetchNewLeagueList());
		StartCoroutine(FetchGameCenterList ());
		// The first state is set before the runner starts so the results panel shows first.
		currentState = MultiplayerResultStates.raceResults;
		
		StartCoroutine(StateMachineRunner());
		// Record badges are checked in every rule except AllNitro and NoWeapon; Start waits for
		// them before saving playerInfo.
		if (RaceSettings.Instance.specialRule != SpecialRule.AllNitro && RaceSettings.Instance.specialRule != SpecialRule.NoWeapon){
			yield return StartCoroutine (ResultScreen.CheckAllRecordBadges(this, info.raceNumber, playerInfo));
		}

		
		ValterixPlayer.SaveValterixPlayer(playerInfo, GlobalVars.leagueMode);
		
		
		// In tester mode the game goes back to matchmaking after 3 s.
		if (ValterixSettings.useMultiplayerTester){
			yield return new WaitForSeconds(3);
			GameManager.Instance.GotoState(GameManager.State.MatchMaking);
		}
	}
	
	/// <summary>
	/// Ignores a null array and null entries, so it can run before a list exists.
	/// </summary>
	private void ShowList(GameObject[] list, bool visible){
		if (list == null){
			return;
		}
		foreach(GameObject item in list){
			if (item != null){
				item.SetActiveRecursively(visible);
			}
		}
	}


	/// <summary>
	/// Local position of the time label for finished cars; unfinished and disconnected rows put the
	/// time label where the points label is.
	/// </summary>
	private static Vector3 timeLocalPosition = new Vector3 (3.85f, 0.35f, 0.77f);

	IEnumerator FetchNewLeagueList(){
		// get ID
		ValterixRankClientManager client = ValterixRankClientManager.Instance;
		// A default of -1 means no rank id is stored, and the fetch is skipped.
		int myId = ValteRixPlayerPrefs.GetInt("rankid", -1);
		if (myId == -1){
			Debug.LogError("Could not get my id");				   
			yield break;
		}

		ValterixRankEnums.ScoreType scoreType = (GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague) ? ValterixRankEnums.ScoreType.Normal : ValterixRankEnums.ScoreType.Random;
		
		// Sends the points earned this race and picks the score table by league mode.
		yield return StartCoroutine(client.GetRankList(myId, info.rewardsPosition.points, scoreType));
		ValterixRankResponse resp = client.getResponse(ValterixRankEnums.RankRequestType.GetRankList);
		// If the fetch fails, newLeagueEntries stays null, player stats are not updated and both
		// league panels are skipped.
		if (resp.state != ValterixRankEnums.RankStateEnum.fetched){
			Debug.LogError("Connection error");
			yield break;
		}
		// Updates stats

		playerInfo.wins += (info.racePosition == 1)? 1 : 0;
		playerInfo.kills += info.carsDestroyed;
		// A best time of 0 means none is recorded yet.
		if (playerInfo.bestTime == 0|| info.raceTime < playerInfo.bestTime)
			playerInfo.bestTime = info.raceTime;
		playerInfo.raceCount++;
		playerInfo.podiumCount += (info.racePosition <= 3)?1:0;
		
		if (info.racePosition == 1)
		{
			// The streak counter stops at 100. The record changes only when the count is above 1:
			// a count of 3 against a record of 2 makes the record 3.
			if (playerInfo.winStreakCount < 100)
				playerInfo.winStreakCount++;
			if (playerInfo.winStreakCount > 1)
				playerInfo.winStreak = (playerInfo.winStreak > playerInfo.winStreakCount)? playerInfo.winStreak : playerInfo.winStreakCount;
		}
		else
		{
			// Any finish other than first resets the current streak.
			playerInfo.winStreakCount = 0;
		}
		
		
		newLeagueEntries = resp.rank;
		
		if (GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague){
			// Records when this mode's rank list was last fetched.
			GlobalVars.leagueRankListTime = System.DateTime.Now;
		} else {
			GlobalVars.randomRankListTime = System.DateTime.Now;
		}

		// Compares the server's season id with the stored one, which defaults to the server's
		// value when no key is stored.
		StartCoroutine (RankInfoConnection.testSeasonId
		                (
			resp.seasonid, 
			ValteRixPlayerPrefs.GetInt(ValterixPlayer.LeagueModeString(ValterixPlayer.SEASON_ID_KEY, (int)GlobalVars.leagueMode), resp.seasonid),
			GlobalVars.leagueMode
			));

		playerInfo.UpdateWithResponse(resp, myId, GlobalVars.leagueMode);

		// Waits one frame before filling rows.
		yield return null;
		
		UpdateLeagueList(leagueItems, newLeagueEntries);
		
		for (int i = 0; i < newLeagueEntries.Count; i++){
			if (newLeagueEntries[i].id == ValteRixPlayerPrefs.GetInt("rankid")){
				myNewIndex = i;
				break;
			}
		}
		
		// Falls back to row 0 if the player's id is missing, as with myOldIndex.
		myNewItem = leagueItems[myNewIndex];
		myNewItem.name = "My new item";
		myNewItem.GetComponent<LeagueListItem> ().regularBack.renderer.enabled = false;

		// The player's new row stays blank while the old row moves onto it; the newLeague state
		// later refills every row.
		ClearLeagueItem(myNewItem.GetComponent<LeagueListItem>());

		yield return StartCoroutine(BestPlayersServer.Inform(playerInfo));
	}
	
	IEnumerator FetchGameCenterList(){
		// PC builds use dummy scores instead of the platform leaderboard.
		if (PlatformInfo.IsPC()) {
			gamecenterEntries = SingleplayerResult.CreateDummyScores(false);
		} else {

			string leaderboardID = LeaderboardSettings.GetLeaderboardID(RaceSettings.Instance.levelIndex);
			// Waits until the leaderboard manager is idle before asking for the track's all-time
			// scores.
			yield return StartCoroutine(LeaderboardManager.WaitToBeIdle());
			
			LeaderboardManager.ExitBusy();
			var allTimeList = LeaderboardManager.RetrieveScores(false, leaderboardID, LeaderboardTimeScope.AllTime, 1, 8);
			yield return StartCoroutine(allTimeList.WaitForCompletion());
			
			gamecenterEntries = allTimeList.result;
		}
	}
	
	IEnumerator CheckFinishedCars(){
		while(true){
			// A car counts as finished once its race time is above 0, and the list is sorted
			// fastest first.
			GameObject[] finishedCars = System.Array.FindAll<GameObject>(cars, (GameObject car) => car != null && car.GetComponent<CarStatsInRace>().time > 0);
			System.Array.Sort<GameObject>(finishedCars, (GameObject x, GameObject y) => 
			                              x.GetComponent<CarStatsInRace>().time.CompareTo(y.GetComponent<CarStatsInRace>().time));
			// Gaps are measured from the fastest time.
			float timeOfWinner = finishedCars[0].GetComponent<CarStatsInRace>().time;
			
			for (int i = 0; i < finishedCars.Length; i++){
				int index = carResultIndex[finishedCars[i]];
				GameObject item = resultItems[index];
				
				ResultListItem itemComponent = item.GetComponent<ResultListItem>();
				
				itemComponent.position.Text = (i + 1).ToString();
				
				item.transform.parent = resultsItemsTransform;
				// Each row gets a depth of -3 - 0.15 * i along with its y offset, so rows keep a
				// fixed stacking order.
				item.transform.localPosition = new Vector3(0, -i * itemHeight, -3 - 0.15f * i);
				float time = finishedCars[i].GetComponent<CarStatsInRace>().time;
				itemComponent.time.transform.localPosition = timeLocalPosition;

				
				// The winner's time is blank and the others show the gap: 63.05 against 61.20
				// shows "+1.85".
				itemComponent.time.Text = (time == timeOfWinner)? "" : "+" + (time - timeOfWinner).ToString("0.00");
				if (GlobalVars.bet){
					itemComponent.points.Text = RewardAmounts.GetRewardsForMultiplayerBetRace(League.Invalid, i, 0).points.ToString(); //this is set to Invalid since it is only used for the awards of the reward race
				} else {
					itemComponent.points.Text = RewardAmounts.GetRewardsForMultiplayerNormalRace(League.Invalid, i).points.ToString();
				}
			}		
			 
			
			// Cars with time 0 are still racing and go under the finished rows, numbered on from
			// them.
			GameObject[] notFinishedCars = System.Array.FindAll<GameObject>(cars, (GameObject car) => car != null && car.GetComponent<CarStatsInRace>().time == 0);
			
			for (int i = 0; i < notFinishedCars.Length; i++){
				int index = carResultIndex[notFinishedCars[i]];
				GameObject item = resultItems[index];
				
				item.transform.parent = resultsItemsTransform;
				item.transform.localPosition = new Vector3(0, (-i - finishedCars.Length) * itemHeight, -3 - 0.15f * (i + finishedCars.Length));
				
				ResultListItem itemComponent = item.GetComponent<ResultListItem>();
				
				itemComponent.time.Text = Localization.get(Messages.StillRacing);
				itemComponent.points.Text = "";
				itemComponent.position.Text = "-";
			}
			
			// Destroyed cars compare equal to null and go last, marked disconnected.
			GameObject[] destroyedCars = System.Array.FindAll<GameObject>(cars, (GameObject car) => car == null);
			
			for (int i = 0; i < destroyedCars.Length; i++){
				GameObject item = resultItems[carResultIndex[destroyedCars[i]]];
				
				MakeItemDisconnected(item);
				item.transform.localPosition = new Vector3(0, (-i - finishedCars.Length - notFinishedCars.Length) * itemHeight, -3 - 0.15f * (i + finishedCars.Length + notFinishedCars.Length));		
			}
			
			// Slots with no car are reset on each pass.
			for (int i = cars.Length; i < resultItems.Length; i++){
				MakeItemDisconnected(resultItems[i]);
			}		

			
			// Polling stops only when the finished count equals the car count; otherwise it runs
			// again after 1 s.
			if (finishedCars.Length == cars.Length){ // All cars finished
				break;
			}

			yield return new WaitForSeconds(1);
		}
	}
	
	void MakeItemDisconnected(GameObject item){
		ResultListItem itemComponent = item.GetComponent<ResultListItem>();

		// With points blank, the status text takes the points label's place.
		itemComponent.time.transform.localPosition = itemComponent.points.transform.localPosition;

		itemComponent.time.Text = Localization.get(Messages.Disconnected);
		itemComponent.points.Text = string.Empty;
		itemComponent.position.Text = "-";
		item.transform.parent = resultsItemsTransform;
	}
	
	private void ClearLeagueItem(LeagueListItem component){
		component.position.Text = string.Empty;
		component.points.Text = string.Empty;
		component.playerName.Text = string.Empty;
	}
	
	private void UpdateLeagueList(GameObject[] items, List<ValterixRankEntry> list){
		// Fills rows in list order and clears the rest; the list must not hold more than 8
		// entries.
		for (int i = 0; i < list.Count; i++){
			ValterixRankEntry entry = list[i];
			LeagueListItem itemComponent = items[i].GetComponent<LeagueListItem>();
			
			itemComponent.position.Text = entry.position.ToString();
			itemComponent.points.Text = entry.points.ToString();
			itemComponent.playerName.Text = (entry.name == null)? string.Empty : entry.name;
		}
		
		for (int i = list.Count; i < items.Length; i++){
			LeagueListItem itemComponent = items[i].GetComponent<LeagueListItem>();
			
			ClearLeagueItem(itemComponent);
		}
	}
	
	/// <summary>
	/// Same layout for leaderboard scores, using the server rank and the pre-formatted score text.
	/// </summary>
	private void UpdateLeagueList(GameObject[] items, List<LeaderboardScore> gamecenterList){
		for (int i = 0; i < gamecenterList.Count; i++){
			LeaderboardScore entry = gamecenterList[i];
			LeagueListItem itemComponent = items[i].GetComponent<LeagueListItem>();
			
			itemComponent.position.Text = entry.rank.ToString();
			itemComponent.points.Text = entry.formattedValue;
			itemComponent.playerName.Text = (entry.alias == null)? string.Empty : entry.alias;
		}
		
		for (int i = gamecenterList.Count; i < items.Length; i++){
			LeagueListItem itemComponent = items[i].GetComponent<LeagueListItem>();
			
			ClearLeagueItem(itemComponent);
		}
	}
	
	private void CreateResultList(){
		// There are always eight slots, however many cars there are.
		resultItems = new GameObject[8];
		
		carResultIndex = new Dictionary<GameObject, int>();
		for (int i = 0; i < cars.Length; i++) {
			carResultIndex[cars[i]] = i;

			RaceCarDefinition carDefinition = RaceControl.instance.carsDefinitions[i];
			
			GameObject item = Instantiate(resultListItem) as GameObject;
			ResultListItem itemComponent = item.GetComponent<ResultListItem>();
			// Only the local player's row hides its normal background.
			if (carDefinition.type == ControllerType.LocalPlayer){
				itemComponent.regularBack.renderer.enabled = false;
			}

			itemComponent.playerName.Text = carDefinition.name;
			
			// The car icon is drawn on layer 14 at the row's icon anchor.
			Transform carInItem = carInstantiator.InstantiateCarIcon(carDefinition.carData);
			carInItem.parent = itemComponent.carIconPosition.transform;
			UIPanelManager.SetLayerRecursively(carInItem.gameObject, 14);
			carInItem.localPosition = Vector3.zero;
			carInItem.localScale = Vector3.one;
			Transform wheel = carInItem.Find("Wheels").GetChild (0).Find("Wheel");
			// Moves the icon up by the anchor's y minus the first wheel's y, plus half the scaled
			// wheel height, so the wheel's bottom rests on the anchor.
			carInItem.Translate(0, (itemComponent.carIconPosition.position.y - wheel.position.y) + 0.5f * carInItem.parent.localScale.y * carInItem.localScale.y * wheel.GetComponent<PackedSprite>().height, 0);
			
			// A badge level of -1 means no badge.
			if (carDefinition.badgeLevel != -1){
				GameObject badgeObject = badgeInstantiator.InstantiatePlayerBadge (carDefinition.badgeType, carDefinition.badgeLevel);
				badgeObject.transform.parent = item.transform;
				badgeObject.transform.localPosition = new Vector3(1.0f, 0.3f, -0.1f);
				badgeObject.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
				badgeObject.name = carDefinition.name + " Badge - " + carDefinition.badgeType + ", level " + carDefinition.badgeLevel;
			}
			itemComponent.time.Text = Localization.get(Messages.StillRacing);
			itemComponent.time.transform.localPosition = itemComponent.points.transform.localPosition;

			resultItems[i] = item;
		}
		// Spare slots are hidden with blank text so CheckFinishedCars can mark them disconnected.
		for (int i = cars.Length; i < 8; i++){
			GameObject item = (GameObject)Instantiate(resultListItem);
			item.SetActiveRecursively(false);
			resultItems[i] = item;
			
			item.transform.parent = resultsItemsTransform;
			item.transform.localPosition = new Vector3(0, -i * itemHeight, -3 - 0.15f * i);
			ResultListItem itemComponent = item.GetComponent<ResultListItem>();
			
			itemComponent.position.Text = "";
			itemComponent.playerName.Text = "";
			itemComponent.points.Text = "";
			itemComponent.time.Text = "";
		}
	}
	
	private GameObject[] InstantiateLeagueList(Transform parent, bool down = true){
		GameObject[] items = new GameObject[8];
		for (int i = 0; i < items.Length; i++){
			GameObject item = (GameObject)Instantiate(leagueListItem);
			item.transform.parent = parent;
			// A downward list starts at y 0 with depth -5; an upward list stacks one list height
			// above it with depth -3.
			if (down){
				item.transform.localPosition = new Vector3(0, -i * itemHeight, -5 - 0.15f * i);
			}
			else{
				item.transform.localPosition = new Vector3(0, (items.Length - i) * itemHeight, -3 - 0.15f * i);
			}

			items[i] = item;
		}
		
		return items;
	}
	
	enum MultiplayerResultStates  {
		none,
		waitingLeague,
		oldLeague,
		newLeague,
		raceResults,
		gameCenter
	}
	
	private IEnumerator StateMachineRunner(){
		while (true){
			switch (currentState){
			// raceResults always shows and holds 4 s. The cycle then runs oldLeague, newLeague (2
			// s), gameCenter (2 s) and back to raceResults.
			case MultiplayerResultStates.raceResults:
				title.Text = Localization.get(Messages.RaceResults);

				ShowList(resultItems, true);
				ShowList(leagueItems, false);
				ShowList(oldLeagueItems, false);
				ShowList(gamecenterItems, false);

				leagueTitles.SetActiveRecursively(false);
				resultTitles.SetActiveRecursively(true);

				yield return new WaitForSeconds(4.0f);
				
				currentState = MultiplayerResultStates.oldLeague;
				break;

			case MultiplayerResultStates.oldLeague:
				// Shows the old list, shows the rank change, then moves the player's old row to
				// its new slot while the panel scrolls.
				if (oldLeagueEntries != null && newLeagueEntries != null && !hasAnimated){
					hasAnimated = true;

					LeagueListItem myOldComponent = myOldItem.GetComponent<LeagueListItem>();

					title.Text = LeagueUtil.GetName((League)playerInfo.league.Value).ToUpper();

					UpdateLeagueList(oldLeagueItems, oldLeagueEntries);

					ShowList(oldLeagueItems, true);
					ShowList(resultItems, false);
					ShowList(gamecenterItems, false);

					leagueTitles.SetActiveRecursively(true);
					resultTitles.SetActiveRecursively(false);

					yield return new WaitForSeconds(1.5f);
				
					UpdateDeltaPosition(myOldComponent);

					ShowList(leagueItems, true);
					// The player's new row is hidden so only the moving old row marks the player.
					myNewItem.SetActiveRecursively(false);

					UIPanel panel = itemsTransform.GetComponent<UIPanel>();
					UIPanel myOldItemPanel = myOldItem.GetComponent<UIPanel>();

					UIPanelManager.SetLayerRecursively(myOldItem, 14); // nitro emitters appear above other highscores
					yield return new WaitForSeconds(1);

					// The old row comes forward and is pushed toward the camera by 12 units.
					myOldItemPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
					yield return new WaitForSeconds(.15f);
					myOldItem.transform.Translate(0, 0, -12);
				
					yield return new WaitForSeconds(1.15f);

					Transform oldParent = myOldItem.transform.parent;
					// Detached so the panel's dismiss transition scrolls the lists without it.
					myOldItem.transform.parent = null;
					panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
					yield return new WaitForSeconds(.75f);

					myOldItem.transform.parent = oldParent;
					// The return transition ends just in front of the player's new row.
					myOldItemPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInBack).animParams[0].vec = myNewItem.transform.localPosition + new Vector3(0, 0, -0.35f);
					myOldItemPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
					yield return new WaitForSeconds(.8f);

					myOldComponent.arrowUp.renderer.enabled = false;
					myOldComponent.arrowDown.renderer.enabled = false;

					// Layer 24 is restored once the move ends.
					UIPanelManager.SetLayerRecursively(myOldItem, 24);

					myNewItem.SetActiveRecursively(false);
					ShowList(oldLeagueItems, false);

					// Copies the old row's text to the hidden new row.
					myNewItem.GetComponent<LeagueListItem>().playerName.Text = myOldItem.GetComponent<LeagueListItem>().playerName.Text;
					myNewItem.GetComponent<LeagueListItem>().points.Text = myOldItem.GetComponent<LeagueListItem>().points.Text;
					myNewItem.GetComponent<LeagueListItem>().position.Text = myOldItem.GetComponent<LeagueListItem>().position.Text;

				}
				
				currentState = MultiplayerResultStates.newLeague;
				break;

			case MultiplayerResultStates.newLeague:
				// If the fetch is still pending, the league panel is skipped this pass.
				if (newLeagueEntries != null){
					title.Text = LeagueUtil.GetName((League)playerInfo.league.Value).ToUpper();

					UpdateLeagueList(leagueItems, newLeagueEntries);

					ShowList(leagueItems, true);
					ShowList(resultItems, false);
					ShowList(oldLeagueItems, false);
					ShowList(gamecenterItems, false);

					leagueTitles.SetActiveRecursively(true);
					resultTitles.SetActiveRecursively(false);

					yield return new WaitForSeconds(2);
				}
				
				currentState = MultiplayerResultStates.gameCenter;
				break;

			case MultiplayerResultStates.gameCenter:
				if (gamecenterEntries != null){
					title.Text = Localization.get(Messages.TrackRecords);
					UpdateLeagueList(gamecenterItems, gamecenterEntries);

					ShowList(resultItems, false);
					ShowList(leagueItems, false);
					ShowList(oldLeagueItems, false);
					ShowList(gamecenterItems, true);

					leagueTitles.SetActiveRecursively(true);
					resultTitles.SetActiveRecursively(false);

					yield return new WaitForSeconds(2);
				}
				
				currentState = MultiplayerResultStates.raceResults;
				break;

			// none and waitingLeague have no case and only wait 1 s.
			default:
				yield return new WaitForSeconds(1);
				break;
			}

			// Schedules the empty StopKamcord 20 s later on every pass.
			this.Invoke ("StopKamcord", 20f);
		}
	}

	private void UpdateDeltaPosition(LeagueListItem myOldComponent){
		// New position minus old: old 7 and new 4 give -3, shown as "3" in green with an up arrow.
		int deltaPos = (oldLeagueEntries != null)? newLeagueEntries[myNewIndex].position - oldLeagueEntries[myOldIndex].position : 0;
		if (deltaPos != 0){
			myOldComponent.position.Text = Mathf.Abs(deltaPos).ToString();
		}
		else {
			myOldComponent.position.Text = "-";
		}

		// By default the panel brings in one list height up and dismisses one list height down.
		Vector3 translation = new Vector3(0, 8 * itemHeight, 0);
		UIPanel panel = itemsTransform.GetComponent<UIPanel>();
		
		panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).animParams[0].vec = translation;
		panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).animParams[0].vec = -translation;

		if (deltaPos < 0){ // After race position was better than before (lesser number)
			myOldComponent.position.SetColor(GlobalVars.greenColor);
			myOldComponent.arrowUp.renderer.enabled = true;
		}
		else if (deltaPos > 0){
			myOldComponent.position.SetColor(GlobalVars.redColor);
			myOldComponent.arrowDown.renderer.enabled = true;

			// Read after the dismiss vector is set to -8 × itemHeight, so offset is about -11.12.
			float offset = panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).animParams[0].vec.y;

			for (int i = 0; i < oldLeagueItems.Length; i++){
				oldLeagueItems[i].transform.localPosition = new Vector3(0, (leagueItems.Length - i) * itemHeight, -3 - 0.15f * i);
			}

			for (int i = 0; i < leagueItems.Length; i++){
				leagueItems[i].transform.localPosition = new Vector3(0, -i * itemHeight, -5 - 0.15f * i);
			}


			float nativeRatio = 1.5f;
			float ratio = (float)Screen.width / (float)Screen.height;
			print (ratio);
			// Moving the root by offset keeps the old rows where they were on screen; narrower
			// screens move 0.8 further.
			if (ratio < nativeRatio){
				itemsTransform.Translate(new Vector3(0, offset + 0.8f, 0));
			}
			else {
				itemsTransform.Translate(new Vector3(0, offset, 0));
			}
			

			panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).animParams[0].vec = -translation;
			panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).animParams[0].vec = translation;
		}
	}
	/// <summary>
	/// Target of the Invoke in StateMachineRunner; its body is empty.
	/// </summary>
	private void StopKamcord(){
	}
}
