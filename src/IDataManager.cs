/*
 * Defines the abstract data-manager contract that concrete managers implement for initialization,
 * shutdown, ranking and cloud synchronization, plus shared helpers. GetCarsValue totals a player's
 * holdings from saved key-value dictionaries by asking the assigned CarInstantiator for the worth
 * of each owned car with its extras, each weapon level and each wheel index, then adds recorded
 * painting and consumable spending. Three callback properties hold delegates that other code
 * assigns and invokes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class IDataManager : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before GetCarsValue runs, since every value lookup goes through it.
	/// </summary>
	public CarInstantiator _carInstantiator;
	/// <summary>
	/// This is for indicating if DataManager is completed.
	/// </summary>
	public abstract bool Initialized { get; }
	/// <summary>
	/// Start reinit procedure w/o destroying GameObject.
	/// </summary>
	public abstract void Reinit();
	/// <summary>
	/// Completely shutdown DataManager w/ pulling GameObject.
	/// </summary>
	public abstract void Finish();
	public abstract bool RankIdReady { get; }
	public abstract void PrintType();
	public abstract IEnumerator SynchronizeRankingServer();
	
	public abstract IEnumerator SetNicknameForCloud(string nickname, Action<ValterixRankResponse> OnFinish);
	public abstract void ChooseAccount(bool local);
	public abstract void ApplyNewCredential();
	
	public abstract void SynchronizeData();
	
	/// <summary>
	/// Wait for completing data save before returning.
	/// </summary>
	public abstract IEnumerator SynchronizeDataAndWait();
	/// <summary>
	/// Returns String.Empty instead of null when the key is absent.
	/// </summary>
	private string GetString(Dictionary<string, string> dictionary, string key)
	{
		string str;
		if(dictionary.TryGetValue(key, out str))
		{
			return str;
		}
		return String.Empty;
	}
	/// <summary>
	/// Missing string keys leave their variables null and missing integer keys leave 0, so absent
	/// data is passed on to StringToIntArray or simply adds nothing.
	/// </summary>
	public int GetCarsValue(Dictionary<string, int> integerDictionary, Dictionary<string, string> stringDictionary)
	{
		int sum = 0;
		string ownedCarsMask;
		stringDictionary.TryGetValue("OwnedCars", out ownedCarsMask);
		string ownedDecalsMask;
		stringDictionary.TryGetValue("OwnedPaintings", out ownedDecalsMask);
		string ownedStripsMask;
		stringDictionary.TryGetValue("OwnedStrips", out ownedStripsMask);
		string ownedAccessoriesMask;
		stringDictionary.TryGetValue("OwnedAccessories", out ownedAccessoriesMask);
		string speedUpgradeLevel;
		stringDictionary.TryGetValue("SpeedLevel", out speedUpgradeLevel);
		string boostUpgradeLevel;
		stringDictionary.TryGetValue("BoostLevel", out boostUpgradeLevel);
		string armorUpgradeLevel;
		stringDictionary.TryGetValue("ArmorLevel", out armorUpgradeLevel);
		int[] mask = ValteRixPlayerPrefs.StringToIntArray(ownedCarsMask);
		int[] decalMask = ValteRixPlayerPrefs.StringToIntArray(ownedDecalsMask);
		int[] stripMask = ValteRixPlayerPrefs.StringToIntArray(ownedStripsMask);
		int[] accessoriesMask = ValteRixPlayerPrefs.StringToIntArray(ownedAccessoriesMask);
		int[] speedUpgradeLevels = ValteRixPlayerPrefs.StringToIntArray(speedUpgradeLevel);
		int[] boostUpgradeLevels = ValteRixPlayerPrefs.StringToIntArray(boostUpgradeLevel);
		int[] armorUpgradeLevels = ValteRixPlayerPrefs.StringToIntArray(armorUpgradeLevel);
		// Car indexes come from the owned-cars array; only entries equal to 1 count, and index i
		// selects the same car's entry in every other per-car array.
		for(int i=0; i<mask.Length; i++)
		{
			int isOwned = 0;
			mask.TryGetElement(i, ref isOwned);
			if(isOwned == 1)
			{
				// Each extra starts at 0, so if TryGetElement does not set it the car is valued
				// without it.
				int decals = 0;
				int strips = 0;
				int accessories = 0;
				int armor = 0;
				int boost = 0;
				int speed = 0;
				decalMask.TryGetElement(i, ref decals);
				stripMask.TryGetElement(i, ref strips);
				accessoriesMask.TryGetElement(i, ref accessories);
				armorUpgradeLevels.TryGetElement(i, ref armor);
				boostUpgradeLevels.TryGetElement(i, ref boost);
				speedUpgradeLevels.TryGetElement(i, ref speed);
				sum += _carInstantiator.GetCarFullValue(i, decals, strips, accessories, armor, boost, speed);
			}
		}
		int ownedWeapons;
		integerDictionary.TryGetValue("OwnedWeapons", out ownedWeapons);
		string weaponLevels;
		stringDictionary.TryGetValue("WeaponLevel", out weaponLevels);
		int[] weaponLevelArray = ValteRixPlayerPrefs.StringToIntArray(weaponLevels);
		// One call per entry in the weapon-level array, passing the same ownedWeapons integer each
		// time along with that index's level.
		for(int i=0; i<weaponLevelArray.Length; i++)
		{
			int level = weaponLevelArray[i];
			sum += _carInstantiator.GetWeaponValue(i, ownedWeapons, level);
		}
		int ownedWheels;
		integerDictionary.TryGetValue("OwnedWheels", out ownedWheels);
		// Every wheel index defined by the instantiator is queried with the single ownedWheels
		// integer; GetWheelsValue decides what each index contributes.
		for(int i=0; i<_carInstantiator.wheels.Length; i++)
		{
			sum += _carInstantiator.GetWheelsValue(i, ownedWheels);
		}
		int spentInPaintings;
		integerDictionary.TryGetValue("MoneySpentInPaintings", out spentInPaintings);
		sum += spentInPaintings;
		int spentInConsumables;
		integerDictionary.TryGetValue("MPSpentInConsumables", out spentInConsumables);
		// Consumable spending is scaled by 100 before adding, so 3 recorded gives 300.
		sum += spentInConsumables * 100;
		return sum;
	}
	/// <summary>
	/// Backing fields for the callback properties below; they stay null until assigned.
	/// </summary>
	private System.Action _notifyValterixCloudProcessing;
	private System.Action<string> _refreshAccountScreen;
	private Action<Dictionary<string, object>, Dictionary<string, object>> _notifyAccountConflict;
	public System.Action NotifyValterixCloudProcessing
	{
		get
		{
			return _notifyValterixCloudProcessing;
		}
		set
		{
			_notifyValterixCloudProcessing = value;
		}
	}
	public System.Action<string> RefreshAccountScreen
	{
		get
		{
			return _refreshAccountScreen;	
		}
		set
		{
			_refreshAccountScreen = value;	
		}
	}
	public Action<Dictionary<string, object>, Dictionary<string, object>> NotifyAccountConflict
	{
		get
		{
			return _notifyAccountConflict;
		}
		set
		{
			_notifyAccountConflict = value;
		}
	}
}
