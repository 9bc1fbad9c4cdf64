/*
 * A race template: the story (boss) races and the random races that GameProgression clones and
 * fills in (track, special rule, button) before the race is set up. levelIndex -1 lets
 * GameProgression pick the track; bossIndex is -1 for a race without a boss.
 *
 * CalculateRandomParameters runs when the race is set up, on the clone. Each enemy with
 * useRandomCarConfig gets a generated car near the player's performance index (plus its own
 * offset) that keeps the race's rule: the fixed car or weapon, no weapon, or on the bonus track
 * the money cars of the race's difficulty. Each enemy with useRandomAIConfig starts with an
 * ability factor drawn between its minimum and maximum.
 */
using UnityEngine;

public class RaceDefinition : ScriptableObject
{
	public int racesWonRequired;
	public int bossIndex = -1;
	public int levelIndex = -1;
	public SpecialRule specialRule;
	public int specialRuleIndex = -1;
	public int difficultyLevel;
	public GameObject buttonPrefab;
	public EnemyCarConfig[] enemies;
	
	public void CalculateRandomParameters(int performance, CarInstantiator carInstantiator)
	{
		int fixedCar = -1;
		int fixedWeapon = -1;
		int[] bonusCarTypes = null;
		switch (specialRule)
		{
		case SpecialRule.FixedCar:
			fixedCar = specialRuleIndex;
			break;
		case SpecialRule.FixedWeapon:
			fixedWeapon = specialRuleIndex;
			break;
		case SpecialRule.NoWeapon:
			fixedWeapon = -2;
			break;
		case SpecialRule.BonusTrack:
			bonusCarTypes = GameProgression.CreateBonusCarTypeList(difficultyLevel);
			break;
		}
		
		for (int i = 0; i < enemies.Length; i++)
		{
			EnemyCarConfig enemy = enemies[i];
			int targetPerformance = performance + enemy.randomConfigPerformanceOffset;
			
			if (enemy.useRandomCarConfig)
			{
				if (bonusCarTypes != null)
					enemy.fixedConfig = carInstantiator.GenerateMoneyCarData(targetPerformance, bonusCarTypes[i % bonusCarTypes.Length]);
				else
					enemy.fixedConfig = carInstantiator.GenerateRandomCarData(targetPerformance, fixedCar, fixedWeapon);
			}
			
			if (enemy.useRandomAIConfig)
			{
				// The director moves the ability factor during the race; this is where it starts.
				enemy.startingAIProfile.abilityFactor = Random.Range(enemy.randomStartingAIMinAbility, enemy.randomStartingAIMaxAbility);
			}
		}
	}
}
