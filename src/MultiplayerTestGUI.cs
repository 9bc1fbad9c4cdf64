/*
 * Sets up an IMGUI test screen for multiplayer races. Start sets the game mode and begins loading
 * parameters. OnGUI lets the user choose a name, a level, a car count and consumables. Pressing a
 * slot button fills RaceSettings with that many cars, makes the chosen slot the local player, and
 * loads the level.
 */
using UnityEngine;


public class MultiplayerTestGUI : MonoBehaviour
{
	static string[] LEVELS = new string[] { "LD_City1", "LD_City2", "LD_City3", "LD_Canyon1", "LD_Canyon2", "LD_Canyon3", "LD_Desert1", "LD_Desert2", "LD_Desert3", "LD_Snow1", "LD_Snow2", "LD_Snow3", "LD_Snow4" };
	static string[] SLOTS = new string[] { "1", "2", "3", "4", "5", "6", "7", "8" };
	/// <summary>
	/// slots is a selection index into SLOTS, so the car count is slots+1. The default of 1 gives
	/// two cars, and levelIndex 9 selects "LD_Snow1".
	/// </summary>
	int slots = 1;
	int levelIndex = 9;
	
	private string playerName = string.Empty;
	
	private bool missileConsumable = false;
	private bool boostConsumable = false;
	private bool shieldConsumable = false;
	
	// Use this for initialization
	void Start ()
	{
		GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
		StartCoroutine(Policies.LoadParameters(this) );
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		GUILayout.Label("Player Name");
		playerName = GUILayout.TextField(playerName);
		GUILayout.Space(20);
		levelIndex = GUILayout.SelectionGrid(levelIndex, LEVELS, 3, "toggle");
		GUILayout.Space(20);
		slots = GUILayout.SelectionGrid(slots, SLOTS, 8, "toggle");
		GUILayout.Space(20);
		missileConsumable = GUILayout.Toggle(missileConsumable, "Missile Consumable");
		boostConsumable = GUILayout.Toggle(boostConsumable, "Boost Consumable");
		shieldConsumable = GUILayout.Toggle(shieldConsumable, "Shield Consumable");
		GUILayout.Space(20);
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		// Each button's index becomes the local player's car index in StartRace.
		for(int i = 0; i < slots + 1; i++)
		{
			if(GUILayout.Button("Slot " + (i + 1)))
			{
				StartRace(i);
			}
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}
	
	void StartRace(int mine)
	{
		var settings = RaceSettings.Instance;
		// Every car gets weapon 0 at level 3. Only the local car gets the name and consumable
		// flags, and all others are marked RemotePlayer.
		settings.cars = new RaceCarDefinition[slots + 1];
		
		for(int i = 0; i < slots + 1; i++)
		{
			settings.cars[i] = new RaceCarDefinition();
			settings.cars[i].carData = new CarData();
			settings.cars[i].carData.weaponIndex = 0;
			settings.cars[i].carData.weaponLevel = 3;
			
			
			if(mine == i)
			{
				settings.cars[i].type = ControllerType.LocalPlayer;
				// An empty name becomes "Player" plus the 1-based slot, for example "Player3" for
				// index 2. The field keeps it for later presses.
				if(playerName == string.Empty)
					playerName = "Player" + (i + 1);
				GlobalVars.playerName = playerName;
				settings.cars[i].hasMissilesConsumable = missileConsumable;
				settings.cars[i].hasBoostConsumable = boostConsumable;
				settings.cars[i].hasShieldConsumable = shieldConsumable;
			}
			else
			{
				settings.cars[i].type = ControllerType.RemotePlayer;
			}
		}
		
		Application.LoadLevel(LEVELS[levelIndex]);
	}
}
