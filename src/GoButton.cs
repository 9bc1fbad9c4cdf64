/*
 * The garage's GO button; its EZ GUI control invokes onClick. It leaves car selection for the
 * garage's second screen: in single player the stage list, filled with one StageButton per race
 * that GameProgression generates; in multiplayer the tournament panel, whose rank stats it starts.
 * GarageGUI calls GoToSecondState(false) to come back straight to that screen after a race. The
 * tournament panel's race and bet buttons invoke onRace and onBet: the game goes to the MatchMaking
 * state, where the players of a race, betting or not, are found.
 */
using UnityEngine;

public class GoButton : MonoBehaviour
{
	public GarageGUI garageGUI;
	public GameProgression gameProgression;
	public UIScrollList stageList;
	public UIPanel stagePanel;
	public UIPanel tournamentPanel;
	public RankStats rankStats;
	
	void onClick()
	{
		// A car that is still for sale cannot race.
		if (!garageGUI.inventory.IsCurrentCarOwned())
			return;
		
		GoToSecondState(true);
	}
	
	public void GoToSecondState(bool animate)
	{
		UIPanel secondPanel;
		if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
		{
			garageGUI.garageState = GarageState.StageSelection;
			FillStageList();
			secondPanel = stagePanel;
		}
		else
		{
			garageGUI.garageState = GarageState.TournamentSelection;
			secondPanel = tournamentPanel;
		}
		
		UIPanel[] carSelectionPanels = new UIPanel[]
		{
			garageGUI.topList.GetComponent<UIPanel>(),
			garageGUI.bottomList,
			garageGUI.leftArrow,
			garageGUI.rightArrow
		};
		
		if (animate)
		{
			garageGUI.DismissCar();
			foreach (UIPanel panel in carSelectionPanels)
				panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
			secondPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
		else
		{
			// As the transitions leave them: the panels alone switch, not their children, so the GO
			// button (which the tournament panel's buttons call) stays on and hidden labels stay off.
			foreach (UIPanel panel in carSelectionPanels)
				panel.gameObject.active = false;
			secondPanel.gameObject.active = true;
		}
		
		// The rank stats run their coroutine on the panel, so it has to be shown first.
		if (garageGUI.garageState == GarageState.TournamentSelection)
			rankStats.InitGetRankInfo();
	}
	
	void onRace()
	{
		GlobalVars.bet = false;
		GameManager.Instance.GotoState(GameManager.State.MatchMaking);
	}
	
	void onBet()
	{
		GlobalVars.bet = true;
		GameManager.Instance.GotoState(GameManager.State.MatchMaking);
	}
	
	void FillStageList()
	{
		Inventory inventory = garageGUI.inventory;
		RaceDefinition[] races = gameProgression.GenerateLevels(inventory.ownedWeapons, inventory.ownedCars);
		
		stageList.ClearList(true);
		foreach (RaceDefinition race in races)
		{
			GameObject button = (GameObject)Instantiate(race.buttonPrefab);
			StageButton stageButton = button.GetComponent<StageButton>();
			stageButton.gameProgression = gameProgression;
			stageButton.raceDefinition = race;
			stageList.AddItem(button.GetComponent<UIListItem>());
		}
	}
}
