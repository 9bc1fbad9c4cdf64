using System;
using UnityEngine;

[Serializable]
public class EnemyCarConfig
{
	public string name;
	public bool isBoss;

	//overrides custom game and season car upgrades
	public bool useRandomCarConfig = true;
	public int randomConfigPerformanceOffset = 0;
	public CarData fixedConfig = null;

	//overrides custom game and season ai settings
	public bool useRandomAIConfig = true;
	public DriverProfile startingAIProfile = null;
	public float randomStartingAIMinAbility = 0.7f;
	public float randomStartingAIMaxAbility = 0.7f;
	public float targetOffsetStart;
	public float targetOffsetEnd;

	public float speedSimulationFactor = 1f;
}
