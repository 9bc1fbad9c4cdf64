/*
 * A race button in the garage's stage list; its EZ GUI control invokes onClick. GoButton gives
 * each button its race; BossUIManager extends this class for the boss race. onClick sets the race
 * up with the player's car (swapped or stripped as the race's special rule asks), then starts it:
 * a boss race through the boss popup, any other race at once.
 */
using UnityEngine;

public class StageButton : MonoBehaviour
{
	public GameProgression gameProgression;
	public RaceDefinition raceDefinition;
	
	public void onClick()
	{
		Inventory inventory = Inventory.GetInstance(gameProgression.carInstantiator);
		RaceParameters raceParameters = new RaceParameters(RaceParameters.RaceType.Singleplayer,
			raceDefinition.levelIndex, raceDefinition.specialRule, raceDefinition.specialRuleIndex);
		
		string sceneName = gameProgression.SetupRace(inventory.GetCarDataForRace(raceParameters), raceDefinition);
		
		if (raceDefinition.bossIndex >= 0)
			BossManager.Instance.LoadLevelWithBoss(raceDefinition.bossIndex, sceneName);
		else
			GameManager.Instance.GotoRace(sceneName);
	}
}
