/*
 * Holds the setup of the next or current race in a lazily created singleton that survives scene
 * loads. SetRaceDefinition turns a race definition and the player's car into an array of per-car
 * entries, plus rule, level and difficulty fields, and grants consumables from stored preferences.
 * SaveConsumablesUse later clears the stored consumables that the player entry was granted.
 */
using UnityEngine;

/// <summary>
/// This class holds information about the race that is or is about to begin.
/// 
/// To make sure the RaceSettings is always available (in the editor), we access it 
/// using the singleton "Instance" property.
/// </summary>
public class RaceSettings : MonoBehaviour 
{
	
	private static RaceSettings instance = null;
	public static RaceSettings Instance 
	{
	    get 
		{
	        // Created on first access by adding the component to a new GameObject;
	        // DontDestroyOnLoad is only applied once Start runs.
	        if (instance == null) 
			{
	            GameObject obj = new GameObject("RaceSettings");
	            instance = obj.AddComponent<RaceSettings>();
				instance.playerCar = new CarDefinition();
			}
	        return instance;
	    }
	}
	
	
	public CarDefinition playerCar;
	
	public RaceCarDefinition[] cars;
	
	public int levelIndex;
	public string levelName = string.Empty;
	public SpecialRule specialRule;
	public int specialRuleIndex = -1;
	public int difficulty;
	
	//New Boss Mode
	public int bettingPot;
	public string internalBossName;
	
	public void SetRaceDefinition(CarDefinition player, RaceDefinition definition, CarInstantiator carInstantiator) 
	{
		this.playerCar = player;
		
		int performance = carInstantiator.GetPerformanceIndex(player.carData);
		// The random parameters depend on the player's performance index, so this must run before
		// the enemies are read below.
		definition.CalculateRandomParameters(performance, carInstantiator);
		
		// One slot per enemy plus a last slot for the player: 3 enemies give 4 entries, with the
		// player at index 3.
		cars = new RaceCarDefinition[definition.enemies.Length + 1];
		for(int i = 0; i < definition.enemies.Length; i++) {
			EnemyCarConfig enemyCfg = definition.enemies[i];
			RaceCarDefinition car = new RaceCarDefinition();
			car.name = enemyCfg.name;
			car.carData = enemyCfg.fixedConfig; //this is not used unless UseRandomVisual below is false.
			if(enemyCfg.isBoss) {
				car.type = ControllerType.AIBoss;
			} else {
				car.type = ControllerType.AINormal;
			}
			car.UseRandomVisual = enemyCfg.useRandomCarConfig;
			
			car.driverProfile = enemyCfg.startingAIProfile;
			car.speedSimulationFactor = enemyCfg.speedSimulationFactor;
			car.targetOffsetStart = enemyCfg.targetOffsetStart;
			car.targetOffsetEnd = enemyCfg.targetOffsetEnd;
			cars[i] = car;
		}
		// This local is a RaceCarDefinition, separate from the playerCar field assigned above.
		RaceCarDefinition playerCar = new RaceCarDefinition();
		playerCar.name = player.name;
		playerCar.carData = player.carData;
		playerCar.type = ControllerType.LocalPlayer;
		
		specialRule = definition.specialRule;
		// For rules other than these three, specialRuleIndex keeps its previous value.
		if(specialRule ==  SpecialRule.FixedCar || specialRule == SpecialRule.FixedWeapon) {
			specialRuleIndex = definition.specialRuleIndex;
		} else if(specialRule == SpecialRule.BossRace) {
			specialRuleIndex = definition.bossIndex;
		}
		
		levelIndex = definition.levelIndex;
		difficulty = definition.difficultyLevel;
		
		//Starting consumables
		if(	ValteRixPlayerPrefs.GetInt("Consumable"  + ConsumableType.Shield.ToString()) != 0		&& 
			specialRule != SpecialRule.NoWeapon) 		
		{
			playerCar.hasShieldConsumable 	 = true;
		}
		
		// Like the shield above, missiles need a nonzero stored flag and a rule other than
		// NoWeapon; boost below checks only its flag.
		if(	ValteRixPlayerPrefs.GetInt("Consumable"  + ConsumableType.Missiles.ToString()) != 0	&& 
			specialRule != SpecialRule.NoWeapon) 	
		{
			playerCar.hasMissilesConsumable  = true;
		}
		
		if(	ValteRixPlayerPrefs.GetInt("Consumable"  + ConsumableType.Boost.ToString()) != 0)
		{
			playerCar.hasBoostConsumable 	 = true;
		}
		
		// The player entry goes last, after all enemy slots are filled.
		cars[definition.enemies.Length] = playerCar;
	}

	public void SaveConsumablesUse()
	{
		// Nothing to do before any race has been set up.
		if(cars == null) return;
		
		for(int i = 0; i < cars.Length; i++)
		{
			// Only the first LocalPlayer entry is handled; the loop breaks after it.
			if(cars[i].type == ControllerType.LocalPlayer)
			{
				RaceCarDefinition playerCar = cars[i];
				if(playerCar.hasShieldConsumable)
				{
					ValteRixPlayerPrefs.SetInt("Consumable" + ConsumableType.Shield.ToString(), 0);
				}
				if(playerCar.hasMissilesConsumable)
				{
					ValteRixPlayerPrefs.SetInt("Consumable" + ConsumableType.Missiles.ToString(), 0);
				}
				if(playerCar.hasBoostConsumable)
				{
					ValteRixPlayerPrefs.SetInt("Consumable" + ConsumableType.Boost.ToString(), 0);
				}
				// Stored flags are zeroed only for consumables this race granted, then saved once.
				// The entry's flags are then cleared, so a second call changes nothing.
				ValteRixPlayerPrefs.Save(true);

				playerCar.hasShieldConsumable  = false;
				playerCar.hasMissilesConsumable= false;
				playerCar.hasBoostConsumable   = false;
				break;
			}
		}
	}

	private void Start()
	{
		DontDestroyOnLoad(this.gameObject);
	}
}
