/*
 * Builds a five-race selection list and tracks story boss progress, which is kept in saved integer
 * prefs keyed by each story race name. GenerateLevels first stamps boss indexes onto the race
 * assets and reads the current boss to schedule a notification. It then clones random race
 * definitions, gives each a track, and passes two different slots to ApplySpecialRule. SetupRace
 * takes the chosen clone, loads it into the shared RaceSettings instance and returns the scene
 * name to load.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TrackInfo
{
	public string name;
	public string sceneName;
	public GameObject buttonPrefab;
	/// <summary>
	/// Tracks with the same group number are kept from following each other when GenerateLevels
	/// picks tracks.
	/// </summary>
	public int groupNumber;
}

public class GameProgression : MonoBehaviour
{
	public bool ForceSpecialRule = false;
	public SpecialRule specialRuleForced;
	public RaceDefinition[] storyRaces;
	public RaceDefinition[] randomRaces;
	public RaceDefinition allBossesRace;
	
	public TrackInfo[] tracks;
	
	public CarInstantiator carInstantiator;
	
	/// <summary>
	/// Returns an empty string for None and for any rule without a case. For FixedCar and
	/// FixedWeapon, specialRuleIndex is read as a car index or a weapon index respectively.
	/// </summary>
	public string FormattedSpecialRule(SpecialRule specialRule, int specialRuleIndex)
	{
		string specialRuleText = string.Empty;
		switch ( specialRule )
		{
		case SpecialRule.FixedCar:
			specialRuleText = carInstantiator.GetCar( specialRuleIndex ).description.ToUpper();
			break;
		case SpecialRule.FixedWeapon:
			specialRuleText = carInstantiator.weapons[ specialRuleIndex ].description.ToUpper();
			break;
		case SpecialRule.NoWeapon:
			specialRuleText = Localization.get( Messages.RuleNoWeapon );
			break;
		case SpecialRule.WinnerTakesAll:
			specialRuleText = Localization.get( Messages.RuleWinnerTakesAll );
			break;
		case SpecialRule.AllNitro:
			specialRuleText = Localization.get( Messages.RuleAllNitro );
			break;
		case SpecialRule.BonusTrack:
			specialRuleText = Localization.get( Messages.RuleHeist );
			break;
		case SpecialRule.AllBosses:
			specialRuleText = Localization.get( Messages.RuleAllBosses );
			break;
		}
		
		return specialRuleText;
	}
    
	public int GetNumberOfBosses()
	{
		return storyRaces.Length;
	}
	
	/// <summary>
	/// Returns -1 while the StartCountdown pref is above zero (it defaults to 3) and once the last
	/// boss is beaten. The scan runs from the last boss down, so the highest defeated boss decides
	/// the result. For example, with four bosses where boss 1 is the highest beaten, the result is
	/// 2. With none beaten, the result is 0.
	/// </summary>
	public int GetCurrentBossIndex()
	{
		int startCountDown = ValteRixPlayerPrefs.GetInt( "StartCountdown", 3 );
		if ( startCountDown > 0 )
			return -1;
		
		for ( int n = storyRaces.Length - 1; n >= 0; --n )
		{
			if ( ValteRixPlayerPrefs.GetInt( "DefeatedBoss" + storyRaces[n].name ) == 1 )
			{
				if ( n == storyRaces.Length - 1 )
					return -1;
				else
					return n + 1;
			}
		}
		
		return 0;
	}
	
	public bool PlayerDefeatedAllBosses()
	{
		return ( ValteRixPlayerPrefs.GetInt( "DefeatedBoss" + storyRaces[storyRaces.Length - 1].name ) == 1 );
	}
	
	public int GetRacesRequired()
	{
		int bossIndex = GetCurrentBossIndex();
		if ( bossIndex < 0 || bossIndex >= storyRaces.Length )
			return -1;
		
		return storyRaces[bossIndex].racesWonRequired;
	}
	
	/// <summary>
	/// The result is the boss index, or -1 with an empty name. For a boss needing 5 wins with 3
	/// won, racesNeeded is 2, and it is clamped at 0 once wins exceed the requirement.
	/// </summary>
	public int GetCurrentBossInfo( out string bossName, out int racesNeeded )
	{
		int bossIndex = GetCurrentBossIndex();
		if ( bossIndex == -1 )
		{
			bossName = string.Empty;
			racesNeeded = -1;
			return -1;
		}
		
		bossName = storyRaces[ bossIndex ].name;
		racesNeeded = Mathf.Max ( 0,
			storyRaces[ bossIndex ].racesWonRequired - ValteRixPlayerPrefs.GetInt( "RacesWonFor" + storyRaces[ bossIndex ].name ) );
		
		return bossIndex;
	}
	
	/// <summary>
	/// Writes into the shared race assets themselves. GenerateLevels runs this first so that every
	/// clone made from them carries the right bossIndex.
	/// </summary>
	void GenerateBossIndexes()
	{
		for ( int i = 0; i < storyRaces.Length; ++i )
			storyRaces[ i ].bossIndex = i;
		
		for ( int i = 0; i < randomRaces.Length; ++i )
			randomRaces[ i ].bossIndex = -1;
	}
	
	public RaceDefinition GetCurrentBossLevel()
	{
		int bossIndex = GetCurrentBossIndex();
		if ( bossIndex == -1 )
			return null;
		
		// Cloning keeps the asset untouched when the level index is filled in. The name is copied
		// back because Unity appends "(Clone)" to instantiated names.
		RaceDefinition newBossRace = Object.Instantiate( storyRaces[ bossIndex ] ) as RaceDefinition;
		newBossRace.name = storyRaces[ bossIndex ].name;
		if ( newBossRace.levelIndex == -1 )
			newBossRace.levelIndex = TrackUtils.GetRandomTrack();
		
		return newBossRace;
	}
	
	public RaceDefinition[] GenerateLevels()
	{
		// The weapon mask 15 sets bits 0 to 3, so a FixedWeapon rule picks one of weapons 0 to 3.
		// The car mask is only tested against zero.
		return GenerateLevels( 2 | 4 | 8 | 1 , 2047 );
	}
	public RaceDefinition[] GenerateLevels( int weaponsOwned, int carsOwned )
	{
		GenerateBossIndexes();
		
		RaceDefinition[] levelsView = new RaceDefinition[ 5 ];
		
		bool includesBoss = false;
		string bossName;
		int racesNeeded;
		int bossIndex = GetCurrentBossInfo( out bossName, out racesNeeded );
		IntegrationNotifications.ScheduleSingleLocalNotification( bossIndex, racesNeeded );
		
		int beginRandomRacesAt = includesBoss ? 1 : 0;
		// With beginRandomRacesAt at 0, this holds five race indexes, one per slot.
		int[] randomRacesSelectedIndexes = new int[ 5 - beginRandomRacesAt ];
		for ( int i = 0; i < randomRacesSelectedIndexes.Length; ++i )
			randomRacesSelectedIndexes[ i ] = Random.Range( 0, randomRaces.Length );
		
		// The last three entries are forced to 0, 1 and 2, so those three random races are always
		// offered alongside two random picks.
		randomRacesSelectedIndexes[ randomRacesSelectedIndexes.Length - 3 ] = 0;
		randomRacesSelectedIndexes[ randomRacesSelectedIndexes.Length - 2 ] = 1;
		randomRacesSelectedIndexes[ randomRacesSelectedIndexes.Length - 1 ] = 2;
		
		
		// After sorting, slot i reads entry 4 - i, so slots run from the highest index down. For
		// example, picks [7,3,0,1,2] sort to [0,1,2,3,7], giving slot 0 race 7 and slot 4 race 0.
		System.Array.Sort( randomRacesSelectedIndexes );
		
		int chosenGroup = -1;
		for ( int i = beginRandomRacesAt; i < 5; ++i )
		{
			levelsView[ i ] = Object.Instantiate( randomRaces[ randomRacesSelectedIndexes[4 - i] ] ) as RaceDefinition;
			levelsView[ i ].name = randomRaces[ randomRacesSelectedIndexes[4 - i] ].name;
			
			// Only races without a fixed track get one here. Candidates skip the group of the last
			// randomly chosen track and any track already used in earlier slots. If nothing is
			// left, track 0 is used.
			if ( levelsView[ i ].levelIndex == -1 )
			{
				List<int> availableLevels = new List<int>();
				for ( int n = 0; n < tracks.Length; n++ )
				{
					if ( chosenGroup != tracks[ n ].groupNumber )
						availableLevels.Add( n );
				}
				
				for ( int n = beginRandomRacesAt; n < i; ++n )
					availableLevels.Remove( levelsView[ n ].levelIndex );
				
				if ( availableLevels.Count > 0 )
					levelsView[ i ].levelIndex = availableLevels[ Random.Range( 0, availableLevels.Count ) ];
				else
					levelsView[ i ].levelIndex = 0;
				
				// chosenGroup only changes when a track was picked at random, so a fixed-track
				// slot does not reset the group filter.
				chosenGroup = tracks[ levelsView[ i ].levelIndex ].groupNumber;
			}
			
			// The display name and button are always taken from the track, replacing the race name
			// copied above.
			levelsView[ i ].name = tracks[ levelsView[ i ].levelIndex ].name;
			levelsView[ i ].buttonPrefab = tracks[ levelsView[ i ].levelIndex ].buttonPrefab;
		}
		
		// Random.Range with int arguments excludes the upper bound, so this picks a slot from 0 to
		// 4 and a rule from 1 to 6. That means the first special slot always gets a real rule
		// unless a rule is forced.
		int firstSpecialRuleIndex = Random.Range( beginRandomRacesAt, 5 );
		int firstSpecialRule = Random.Range( 1, 7 );
		
		if( ForceSpecialRule )
		{
			switch( specialRuleForced )
			{
				case SpecialRule.None			: 		firstSpecialRule = 0;	break;
				case SpecialRule.WinnerTakesAll	: 		firstSpecialRule = 1;	break;
				case SpecialRule.FixedWeapon	: 		firstSpecialRule = 2;	break;
				case SpecialRule.FixedCar		: 		firstSpecialRule = 3;	break;
				case SpecialRule.NoWeapon		:		firstSpecialRule = 4;	break;
				case SpecialRule.AllNitro		:		firstSpecialRule = 5;	break;
				case SpecialRule.BonusTrack		:		firstSpecialRule = 6;	break;
				case SpecialRule.AllBosses		:		firstSpecialRule = 7;	break;
			}
		}
		
		//Random Special Race
		ApplySpecialRule( levelsView[ firstSpecialRuleIndex ], firstSpecialRule, weaponsOwned, carsOwned );
		
		//Random., but exclude the special race and set another rule
		if ( beginRandomRacesAt == 0 )
		{
			// Rolling 0 to 3 and stepping past the first slot covers 0 to 4 without it. For
			// example, with the first slot at 2, a roll of 2 becomes 3 and a roll of 1 stays 1.
			int secondSpecialRuleIndex = Random.Range( 0, 4 );
			if ( secondSpecialRuleIndex >= firstSpecialRuleIndex )
				++secondSpecialRuleIndex;
			
			// This rolls 0 to 11 and steps past the first rule, so the two rules differ. Any value
			// above 6 falls to the default case in ApplySpecialRule and clears the rule to None.
			int secondSpecialRule = Random.Range( 0, 12 );
			if ( secondSpecialRule >= firstSpecialRule )
				++secondSpecialRule;
			
			if( ForceSpecialRule )
			{
				switch( specialRuleForced )
				{
					case SpecialRule.None			:		secondSpecialRule = 0; break;
					case SpecialRule.WinnerTakesAll	: 		secondSpecialRule = 1; break;
					case SpecialRule.FixedWeapon	: 		secondSpecialRule = 2; break;
					case SpecialRule.FixedCar		: 		secondSpecialRule = 3; break;
					case SpecialRule.NoWeapon		:		secondSpecialRule = 4; break;
					case SpecialRule.AllNitro		:		secondSpecialRule = 5; break;
					case SpecialRule.BonusTrack		:		secondSpecialRule = 6; break;
					case SpecialRule.AllBosses		:		secondSpecialRule = 7; break;
				}
			}
			
			ApplySpecialRule( levelsView[ secondSpecialRuleIndex ], secondSpecialRule, weaponsOwned, carsOwned );
		}
		
		return levelsView;
	}
	
	/// <summary>
	/// Maps rule numbers to SpecialRule values and fills specialRuleIndex or a replacement track
	/// where the rule needs one. Numbers 0 and 7 and above land in the default case and set None.
	/// </summary>
	public void ApplySpecialRule( RaceDefinition raceDefinition, int specialRule, int weaponsOwned, int carsOwned )
	{
		switch ( specialRule )
		{
			case 1:
				raceDefinition.specialRule = SpecialRule.WinnerTakesAll;
				break;
			case 2:
				// The mask is read over bits 0 to 5 only. The code counts the set bits, draws k,
				// then walks to the k-th set bit. For example, a mask of 15 gives a count of 4,
				// and a draw of 2 selects weapon 2.
				if ( weaponsOwned == 0 )
					Debug.LogError( "No weapons owned" );
				else
				{
					raceDefinition.specialRule = SpecialRule.FixedWeapon;
					int countOwned = 0;
					for ( int w = 0; w < 6; ++w )
						countOwned += ( weaponsOwned & (1 << w) ) != 0 ? 1 : 0;
					
					int random = Random.Range( 0, countOwned );
					countOwned = 0;
					for ( int w = 0; w < 6; ++w )
					{
						if ( ( weaponsOwned & (1 << w) ) != 0 )
						{
							if ( countOwned == random )
							{
								raceDefinition.specialRuleIndex = w;
								break;
							}
							countOwned++;
						}
					}
				}
				break;
			case 3:
				// carsOwned only gates this case. The actual choice comes from the cars in
				// CARS_TO_RANDOMIZE_FROM that the Inventory reports as owned.
				if ( carsOwned == 0 )
					Debug.LogError( "No cars owned" );
				else
				{
					raceDefinition.specialRule = SpecialRule.FixedCar;
					
					List<int> ownedCars = new List<int>();
					Inventory inventory = Inventory.GetInstance( carInstantiator );
					for (int i = 0; i < CarInstantiator.CARS_TO_RANDOMIZE_FROM.Length; ++i)
					{
						if (inventory.IsCarOwned(CarInstantiator.CARS_TO_RANDOMIZE_FROM[i]))
							ownedCars.Add( CarInstantiator.CARS_TO_RANDOMIZE_FROM[i] );
					}
					raceDefinition.specialRuleIndex = ownedCars[Random.Range( 0, ownedCars.Count )];
				}
				break;
			case 4:
				raceDefinition.specialRule = SpecialRule.NoWeapon;
				break;
			case 5:
				raceDefinition.specialRule = SpecialRule.AllNitro;
				if ( raceDefinition.levelIndex == 8 || raceDefinition.levelIndex == 11 ) //nitro track, can't play
				{
					// The draw covers 0 to 10, and 8 is remapped to 12, so the new track is never
					// 8 or 11. The tracks array must therefore hold at least 13 entries.
					int randNum = Random.Range( 0, 11 );
					if ( randNum == 8 ) //if it rolls number 8, use track 12 instead
						randNum = 12;
					raceDefinition.levelIndex = randNum;
					raceDefinition.name = tracks[randNum].name;
					raceDefinition.buttonPrefab = tracks[randNum].buttonPrefab;
				}
				break;
			case 6:
				raceDefinition.specialRule = SpecialRule.BonusTrack;
				if ( /* checking for normal tracks */
					raceDefinition.levelIndex == 2 || raceDefinition.levelIndex == 3
					|| raceDefinition.levelIndex == 4 || raceDefinition.levelIndex == 5
					|| raceDefinition.levelIndex == 8 || raceDefinition.levelIndex == 9 || raceDefinition.levelIndex == 10
					)
					break; //no change if we're already on a normal track
				
				//heist should be the same as career
				int levelNum = 0;
				// The seven outcomes of Random.Range(0, 7) map one to one onto the seven tracks
				// accepted by the check above.
				switch ( Random.Range( 0, 7 ) )
				{
				case 0:
					levelNum = 2; //NORMAL
					break;
				case 1:
					levelNum = 3; //Desert
					break;
				case 2:
					levelNum = 4; //Mountain
					break;
				case 3:
					levelNum = 5; //Night
					break;
				case 4:
					levelNum = 8; //Rain
					break;
				case 5:
					levelNum = 9; //TWILIGHT
					break;
				case 6:
					levelNum = 10; //WINTER
					break;
				}
				raceDefinition.levelIndex = levelNum;
				raceDefinition.name = tracks[levelNum].name;
				raceDefinition.buttonPrefab = tracks[levelNum].buttonPrefab;
				break;
					
			default:
				raceDefinition.specialRule = SpecialRule.None;
				break;
		}
	}
	
	/// <summary>
	/// A mismatch with a fixed car or weapon rule is only logged, and setup continues with the
	/// player's data. The car data is cloned so later edits to the caller's copy do not reach the
	/// race.
	/// </summary>
	public string SetupRace( CarData playerCarData, RaceDefinition chosenRace )
	{
		if ( chosenRace.specialRule == SpecialRule.FixedCar && playerCarData.carIndex != chosenRace.specialRuleIndex )
			Debug.LogError( "Fixed Car Rule broken" );
		if ( chosenRace.specialRule == SpecialRule.FixedWeapon && playerCarData.weaponIndex != chosenRace.specialRuleIndex )
			Debug.LogError( "Fixed Weapon Rule broken" );
		
		RaceSettings raceSettings = RaceSettings.Instance;
		
		CarDefinition playerCarDef = new CarDefinition();
		playerCarDef.name = "Player";
		playerCarDef.carData = playerCarData.Clone();
		
		raceSettings.SetRaceDefinition( playerCarDef, chosenRace, carInstantiator );
		
		int bossIndex = GetCurrentBossIndex();
		if ( bossIndex >= 0 && bossIndex < storyRaces.Length )
			raceSettings.internalBossName = storyRaces[ bossIndex ].name;
		else
			raceSettings.internalBossName = "None";
		
		// The race's track index selects both the level name stored in RaceSettings and the scene
		// name returned for loading.
		raceSettings.levelName = tracks[ chosenRace.levelIndex ].name;
		
		return tracks[ chosenRace.levelIndex ].sceneName;
	}
	
	/// <summary>
	/// Builds seven car types for bonus track levels 1 to 3, with more type 2 entries and fewer
	/// type 1 entries as the level rises. Any other level logs an error and returns all zeros,
	/// which are still shuffled.
	/// </summary>
	public static int[] CreateBonusCarTypeList( int level )
	{
		int[] bonusCarTypeList = new int[7];
		
		switch(level)
		{
		default:
			Debug.LogError( "Invalid Level for Bonus Track" );
			break;
		case 1:
			bonusCarTypeList[0] = 0;
			bonusCarTypeList[1] = 1;
			bonusCarTypeList[2] = 1;
			bonusCarTypeList[3] = 1;
			bonusCarTypeList[4] = 1;
			bonusCarTypeList[5] = 1;
			bonusCarTypeList[6] = 2;
			break;
		
		case 2:
			bonusCarTypeList[0] = 0;
			bonusCarTypeList[1] = 1;
			bonusCarTypeList[2] = 1;
			bonusCarTypeList[3] = 1;
			bonusCarTypeList[4] = 1;
			bonusCarTypeList[5] = 2;
			bonusCarTypeList[6] = 2;
			break;
		
		case 3:
			bonusCarTypeList[0] = 0;
			bonusCarTypeList[1] = 0;
			bonusCarTypeList[2] = 1;
			bonusCarTypeList[3] = 1;
			bonusCarTypeList[4] = 2;
			bonusCarTypeList[5] = 2;
			bonusCarTypeList[6] = 2;
			break;
		}
		
		//to improve randomness
		RandomizeIntArray( bonusCarTypeList );
		
		return bonusCarTypeList;
	}
	
	private static void RandomizeIntArray( int[] list )
	{
		// Runs a forward Fisher-Yates shuffle. Each position swaps with a random one from itself
		// to the end. The last position is skipped because it could only swap with itself.
		for ( int i = 0, sizeOfArray = list.Length; i + 1 < sizeOfArray; ++i )
		{
			int swappingWithIndex = Random.Range( i, sizeOfArray );
			if ( swappingWithIndex != i )
			{
				int temp = list[ swappingWithIndex ];
				list[ swappingWithIndex ] = list[ i ];
				list[ i ] = temp;
			}
		}
	}
}
