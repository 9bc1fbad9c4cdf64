/*
 * Picks one random purchase suggestion after a race and spawns its button at suggestionTransform.
 * It builds string keys for upgrades that are not maxed (only outside multiplayer and random
 * league, and subject to special rules), weapons that are not owned, and regular cars that are not
 * owned. It stores the chosen key in GlobalVars.suggestion, then splits the key on a space to find
 * the button prefab. In the scene named "Result" it does nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class ResultSugestionManager : MonoBehaviour
{
	public CarInstantiator carInstantiator;
	public List<GameObject> buttonCars;
	public List<GameObject> buttonUpgradeCars;
	public List<GameObject> buttonWeapon;
	public Transform suggestionTransform;
	
	public Transform kamcordTransform;
	
	private IEnumerator Start()
	{		
		if(Application.loadedLevelName == "Result")
			yield break;
		
		var actualCarData = RaceSettings.Instance.playerCar.carData;
		
		var ownedParts = Serialization.LoadCarOwnedData();
		string[] pieces;
		
		
		List<String> buyableElements = new List<String>();
		
		var carData = carInstantiator.cars[actualCarData.carIndex];
		if(GlobalVars.gameMode != GlobalVars.GameMode.Multiplayer && GlobalVars.leagueMode != GlobalVars.LeagueMode.RandomLeague)
		{
			if(actualCarData.weaponLevel != carInstantiator.weaponUpgradesCount 
				&& RaceSettings.Instance.specialRule != SpecialRule.NoWeapon 
				&& RaceSettings.Instance.specialRule != SpecialRule.FixedWeapon )
			{
				buyableElements.Add("Weapon");
			}
			// An upgrade is maxed when its level plus 1 equals its table length. For example, a
			// 4-entry table is maxed at level 3. The weapon level is compared directly with
			// weaponUpgradesCount.
			if(actualCarData.speedUpgradeLevel + 1 != carData.speedUpgradeTable.Length && RaceSettings.Instance.specialRule != SpecialRule.FixedCar)
			{
				buyableElements.Add("Speed");
			}
			if(actualCarData.boostUpgradeLevel + 1 != carData.boostUpgradeTable.Length && RaceSettings.Instance.specialRule != SpecialRule.FixedCar)
			{
				buyableElements.Add("Boost");
			}
			if(actualCarData.armorUpgradeLevel + 1 != carData.armorUpgradeTable.Length && RaceSettings.Instance.specialRule != SpecialRule.FixedCar)
			{
				buyableElements.Add("Armor");
			}
		}
		
		// The owned-weapons bitmask defaults to 1 when no value is stored, and weapons 1 to 5 are
		// checked through getMaskIndex.
		int ownedWeapons = ValteRixPlayerPrefs.GetInt("OwnedWeapons", 1);
		if(!CarOwnedData.getMaskIndex(ownedWeapons, 1))
		{
			buyableElements.Add("Weapon 1");
		}
		if(!CarOwnedData.getMaskIndex(ownedWeapons, 2))
		{
			buyableElements.Add("Weapon 2");
		}
		if(!CarOwnedData.getMaskIndex(ownedWeapons, 3))
		{
			buyableElements.Add("Weapon 3");
		}
		if(!CarOwnedData.getMaskIndex(ownedWeapons, 4))
		{
			buyableElements.Add("Weapon 4");
		}
		if(!CarOwnedData.getMaskIndex(ownedWeapons, 5))
		{
			buyableElements.Add("Weapon 5");
		}
		
		if(ownedParts != null && ownedParts.Length >= 0)
		{
			
			// The button index doubles as the car index into carInstantiator.cars and ownedParts,
			// and it produces keys such as "Car 2".
			for(int i = 0; i < buttonCars.Count; i++)
			{
				
				if(buttonCars[i]!=null && carInstantiator.cars[i].type == CarType.REGULAR && !ownedParts[i].isCarOwned)
				{
					buyableElements.Add("Car " + i);
				}
			}
		}
		
		if(buyableElements.Count > 0)
		{
			print("buyableelements" + buyableElements.Count);
			
			GlobalVars.suggestion = buyableElements[UnityEngine.Random.Range(0, buyableElements.Count)];
			
			pieces = GlobalVars.suggestion.Split(' ');
			// Single-word keys ("Weapon", "Speed", "Boost", "Armor") spawn the first upgrade
			// button whose name ends with that word. Every spawn position is suggestionTransform
			// plus the prefab's own position used as an offset.
			if(pieces.Length == 1)
			{
				foreach(GameObject elem in buttonUpgradeCars)
				{
					if(elem.name.EndsWith(pieces[0]))
					{
						Instantiate(elem,
							suggestionTransform.position + elem.transform.position,
							Quaternion.identity);
						break;
					}
				}
				
				yield break;
			}
			else if(pieces[0] == "Car")
			{
				{
					GameObject elem = buttonCars[Int32.Parse(pieces[1])];
					Instantiate(elem,
						suggestionTransform.position + elem.transform.position,
						Quaternion.identity);
					yield break;
				}
			}
			else if(pieces[0] == "Weapon")
			{
				{
					// Weapon numbers in the keys are 1-based, so "Weapon 3" spawns
					// buttonWeapon[2].
					GameObject elem = buttonWeapon[Int32.Parse(pieces[1]) - 1];
					Instantiate(elem,
						suggestionTransform.position + elem.transform.position,
						Quaternion.identity);
				}
			}
		}
	}
}
