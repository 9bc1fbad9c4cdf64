/*
 * Keeps the player's per-car data in two arrays indexed by car number. One holds what is owned:
 * car ownership plus accessory, decal and strip masks. The other holds what is fitted: upgrade
 * levels, color, decal, strip, wheel and weapon. Weapon and wheel ownership are single bit masks,
 * and the selected weapon and its level are shared by all cars. One instance is created on the
 * first GetInstance call; it loads both arrays through Serialization, resizes them to the
 * instantiator's car count and is kept across scene loads. Race setup clones the fitted data and
 * overrides the weapon according to the race rule.
 */
using UnityEngine;
using System;

#pragma warning disable 219

public class Inventory : MonoBehaviour 
{
	
	private static Inventory _instance = null;
	
	/// <summary>
	/// Returns null before GetInstance has run. Unlike GetInstance, it never creates an instance.
	/// </summary>
	public static Inventory GetInstanceNullable()
	{
		return _instance;
	}
	
	/// <summary>
	/// The carInstantiator argument is used only on the first call. Later calls return the existing
	/// instance and ignore it.
	/// </summary>
	public static Inventory GetInstance(CarInstantiator carInstantiator)
	{
		if (_instance == null)
		{
			_instance = ( new GameObject( "Inventory" ) ).AddComponent<Inventory>();
			_instance.Init(carInstantiator);
		}
		
		return _instance;
	}

	public static void Reload() {
		// Does nothing until an instance exists. Re-reads saved data and replaces any unsaved
		// in-memory changes.
		if (_instance) {
			_instance.LoadOwnedParts();
			_instance.LoadUsedParts();
		}
	}
	
	private void Init(CarInstantiator carInstantiator) 
	{
		this.carInstantiator = carInstantiator;
		this.LoadOwnedParts();
		this.LoadUsedParts();
		DontDestroyOnLoad(gameObject);
	}

	private void LoadOwnedParts() 
	{
        bool didModifyOwnedData = false;
		this.ownedParts = Serialization.LoadCarOwnedData();

		// fix saved file if it is smaller or it is bigger - this happens when new cars are inserted in the game
		if (this.ownedParts.Length < carInstantiator.carCount) 
		{
			CarOwnedData[] newOwnedParts = new CarOwnedData[carInstantiator.carCount];

            int i = 0;
			for (; i < this.ownedParts.Length; i++) {
				newOwnedParts[i] = this.ownedParts[i].Clone();				
			}

			// copy remaining cars at the end of the list
            for (; i < newOwnedParts.Length; i++)
            {
                CarOwnedData carOwnedData = new CarOwnedData();
                // Index 0 is reached in this loop only when the saved array was empty, so only
                // then does the first car start owned.
                carOwnedData.isCarOwned = i == 0; // set inv car as owned by default, rest is unlockable
                carOwnedData.decalsMask = 0;
                carOwnedData.stripsMask = 0;
				newOwnedParts[i] = carOwnedData;
			}
			this.ownedParts = newOwnedParts;
            didModifyOwnedData = true;
		}
		else if (this.ownedParts.Length > carInstantiator.carCount)
		{
			CarOwnedData[] newOwnedParts = new CarOwnedData[carInstantiator.carCount];

            for (int i = 0; i < carInstantiator.carCount; i++) {
                newOwnedParts[i] = this.ownedParts[i].Clone();
            }
			this.ownedParts = newOwnedParts;
            didModifyOwnedData = true;
		}

        // Applied after resizing and on every load, so these cars end up owned whatever the saved
        // array says.
        if (ValteRixPlayerPrefs.GetInt("DefeatedBossJacker") == 1) {
            this.ownedParts[(int)CarIndexes.CarJacker].isCarOwned = true;
        }
        if (ValteRixPlayerPrefs.GetInt("DefeatedBossEscalade") == 1) {
            this.ownedParts[(int)CarIndexes.Butcher].isCarOwned = true;
        }
        if (ValteRixPlayerPrefs.GetInt("DefeatedBossWraith") == 1) {
            this.ownedParts[(int)CarIndexes.Wraith].isCarOwned = true;
        }
        if (ValteRixPlayerPrefs.GetInt("DefeatedBossCobra") == 1) {
            this.ownedParts[(int)CarIndexes.Vindicator].isCarOwned = true;
        }

        // The second argument is the value used when the key is missing, so weapon and wheel masks
        // start at 1.
        this.ownedWeapons = ValteRixPlayerPrefs.GetInt("OwnedWeapons", 1);
        this.ownedWheels = ValteRixPlayerPrefs.GetInt("OwnedWheels", 1);

        // Only resizing triggers a save here. Ownership granted by boss flags is written at the
        // next save.
        if (didModifyOwnedData) {
            this.SaveOwnedData(true);
        }
	}


	/// <summary>
	/// Resized the same way as the owned data, but nothing is saved here.
	/// </summary>
	private void LoadUsedParts() 
	{
        this.usedParts = Serialization.LoadCarData();

		// fix saved file if it is smaller or it is bigger - this happens when new cars are inserted in the game
		if (this.usedParts.Length < carInstantiator.carCount) 
		{
			CarData[] newUsedParts = new CarData[carInstantiator.carCount];
			
			int i = 0;
			for (; i < this.usedParts.Length; i++) {
				newUsedParts[i] = this.usedParts[i].Clone();				
			}

            // copy remaining cars at the end of the list
            for (; i < newUsedParts.Length; i++) {
                var carInstantiatorData = this.carInstantiator.GetCar(i);
                CarData carData = new CarData();

                carData.carIndex = i;
                carData.accessoriesMask = 0;
                carData.armorUpgradeLevel = 0;
                carData.boostUpgradeLevel = 0;
                carData.speedUpgradeLevel = 0;
                carData.color = carInstantiatorData.initialColor;
                // -1 marks no decal, strip or weapon chosen. In a race, GetCarDataForRace
                // overwrites the weapon.
                carData.decalIndex = -1;
                carData.stripIndex = -1;
                carData.weaponIndex =  -1;
                carData.wheelIndex = 0;
                newUsedParts[i] = carData;
            }
			
			this.usedParts = newUsedParts;
		}
		else if (this.usedParts.Length > carInstantiator.carCount)
		{
			CarData[] newUsedParts = new CarData[carInstantiator.carCount];

            for (int i = 0; i < carInstantiator.carCount; i++) {
                newUsedParts[i] = this.usedParts[i].Clone();
            }
			
			this.usedParts = newUsedParts;
		}
	}
	

	public void UnlockCar(int car) {

        this.ownedParts[car].isCarOwned = true;

		// Boss cars are owned locally without notifying the rank server. Neither case saves here.
		if (!carInstantiator.IsCarBoss (car)) {

			StartCoroutine(RankInfoConnection.TellRankServerThatCarWasBought(car));
		}
	}

	public bool IsCarOwned(int car) 
	{
		// An index past the end reports not owned instead of throwing.
		if (car < ownedParts.Length) {
			return this.ownedParts[car].isCarOwned;
		}
		
		return false;
	}

    public CarInstantiatorData BestCarOwned
    {
        get
        {
            // Starts from car 0 whether it is owned or a boss. Because the test is >=, the later
            // car wins a tie: with owned orders 3, 5, 5, the third car is returned.
            CarInstantiatorData bestCar = carInstantiator.cars[0];
            for (int i = 0; i < carInstantiator.cars.Length; i++)
            {
                if (carInstantiator.cars[i] == null || carInstantiator.cars[i].type == CarType.BOSS)
                    continue;
                if (IsCarOwned(i) && carInstantiator.cars[i].bestCarOrder >= bestCar.bestCarOrder) 
                {
                    bestCar = carInstantiator.cars[i];
                }
            }
            return bestCar;
        }
    }

    public bool IsCurrentCarOwned() {
        return this.ownedParts[this.currentCar].isCarOwned;
    }

    public bool IsCurrentCarUnlockable() {
        // Car 0 is always unlockable. Any other car needs its prerequisite car owned.
        return this.currentCar == 0 ||
            this.ownedParts[GetPreRequisiteCarIndex(currentCar)].isCarOwned;
    }

    public int GetPreRequisiteCarIndex(int carIndex) {
        // Traced: 5 gives 4, 14 gives 7, 11 gives 14 (so the chain runs 7 to 14 to 11), and any
        // other index such as 9 gives 0.
        if (carIndex < 8) {
            return carIndex - 1;
        } else if (carIndex == 14) {
            return 7;
        } else if (carIndex == 11) {
            return 14;
        }

        return 0;
    }

	public CarOwnedData GetCurrentCarOwnedParts() {
		return this.ownedParts[this.currentCar];
	}

			
	public CarData GetUsedParts(int car) {
        return this.usedParts[car];
	}

    public CarData GetCurrentCarUsedParts() {
        return GetUsedParts(currentCar);
    }

	public int GetCarCount(){
		return this.usedParts.Length;
	}

	public void SaveOwnedData(bool useCloud)
	{
        Serialization.SaveCarOwnedData(ownedParts);

        ValteRixPlayerPrefs.SetInt("OwnedWeapons", this.ownedWeapons);
        ValteRixPlayerPrefs.SetInt("OwnedWheels", this.ownedWheels);
        ValteRixPlayerPrefs.Save(useCloud);
	}

    public void SaveUsedDataToValterixPlayerPrefs(bool useCloud) {
        Serialization.SaveCarData(usedParts);

        ValteRixPlayerPrefs.SetInt("CurrentWeapon", this.usedWeaponIndex);
        ValteRixPlayerPrefs.SetInt("WeaponLevel" + this.usedWeaponIndex, this.usedWeaponLevel);
        ValteRixPlayerPrefs.Save(useCloud);
	}


	/// <summary>
	/// Bit i is set for each owned car. From car 32 on, bits wrap through i % 32, so car 32 shares
	/// bit 0 with car 0.
	/// </summary>
	public int ownedCars                               
    {                                                        
        get {
            int result = 0;
            for (int i = 0; i < this.ownedParts.Length; i++) { 
                if (this.ownedParts[i].isCarOwned) { 
                    result = result | (1 << (i % 32)); 
                } 
            }
            return result;
        }
    }
	
	public int GetCarToBeUsed()
	{
		return this.currentCar;
	}
	
	
	/// <summary>
	/// Color and unknown types always give false. Weapon compares against the shared
	/// usedWeaponIndex, not the car's own data.
	/// </summary>
	public bool IsPartInUse(string partType, int partIndex)
	{
		CarData carData = this.GetCurrentCarUsedParts();
		
		if (partType == "Accessory")
		{
			return CarOwnedData.getMaskIndex(carData.accessoriesMask, partIndex);
		}
		
		if (partType == "Color")
		{
			return false;
		}
		
		if (partType == "Decal")
		{
			return carData.decalIndex == partIndex;
		}
		
		if (partType == "Strip")
		{
			return carData.stripIndex == partIndex;
		}
		
		if (partType == "Weapon")
		{
			return usedWeaponIndex == partIndex;
		}
		
		if (partType == "Wheel")
		{
			return carData.wheelIndex == partIndex;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// An unknown type logs an error and is then checked against mask 0.
	/// </summary>
	public bool IsPartOwned(string partType, int partIndex)
	{
		CarOwnedData carData = this.GetCurrentCarOwnedParts();
		
		int mask = 0;
		
		if (partType == "Accessory")
		{
			mask = carData.accessoriesMask;
		}
		else if (partType == "Color")
		{
			return false;
		}
		else if (partType == "Decal")
		{
			mask = carData.decalsMask;
		}
		else if (partType == "Strip")
		{
			mask = carData.stripsMask;
		}
		else if (partType == "Weapon")
		{
			mask = ownedWeapons;
		}
		else if (partType == "Wheel")
		{
			mask = ownedWheels;
		}
		else 
		{
			Debug.LogError("Invalid partType (" + partType + ")");
		}
		
		return CarOwnedData.getMaskIndex(mask, partIndex);
	}
	

	/// <summary>
	/// The data is cloned, so rule overrides never touch the stored arrays. FixedCar uses the
	/// fitted parts of car specialRuleIndex with the player's weapon. FixedWeapon forces weapon
	/// specialRuleIndex, with its level read from "WeaponLevel" plus the index. NoWeapon sets
	/// weapon -2 and level 0. A null or other rule uses the current car as fitted.
	/// </summary>
	public CarData GetCarDataForRace(RaceParameters raceParameters)
	{
		if (raceParameters != null)
		{
			if (raceParameters.specialRule == SpecialRule.FixedCar)
			{
				CarData carData = GetUsedParts(raceParameters.specialRuleIndex).Clone();
				carData.weaponIndex = usedWeaponIndex;
				carData.weaponLevel = this.usedWeaponLevel;
				
				return carData;
			}
			else if (raceParameters.specialRule == SpecialRule.FixedWeapon)
			{
				CarData carData = GetCurrentCarUsedParts().Clone();
				carData.weaponIndex = raceParameters.specialRuleIndex;
				carData.weaponLevel = ValteRixPlayerPrefs.GetInt("WeaponLevel" + carData.weaponIndex);
				
				return carData;
			}
			else if (raceParameters.specialRule == SpecialRule.NoWeapon)
			{
				CarData carData = GetCurrentCarUsedParts().Clone();
				carData.weaponIndex = -2;
				carData.weaponLevel = 0;
				
				return carData;
			}
		}
		
		CarData data = GetCurrentCarUsedParts().Clone();
		data.weaponIndex = usedWeaponIndex;
		data.weaponLevel = this.usedWeaponLevel;
		
		return data;
	}

    public void CheckPremiumPack()
    {
        if (ValteRixPlayerPrefs.GetInt("PremiumPackNotSet", 0) == 1) {
            this.UnlockEverything();
        }
    }

    public void UnlockEverything() {
        // Runs only when both flags are 1. Deleting PremiumPackNotSet below makes it run once,
        // since both this guard and CheckPremiumPack need that key.
        if (ValteRixPlayerPrefs.GetInt("PremiumPackNotSet", 0) != 1 || ValteRixPlayerPrefs.GetInt("PremiumPack", 0) != 1)
            return;
        Money.Instance.UpdateMPMoney(300);
        ValteRixPlayerPrefs.DeleteIntKey("PremiumPackNotSet");
        // get all cars
        for (int i = 0; i < this.GetCarCount(); i++) {
            if (carInstantiator.IsCarBoss(i)) {
                continue;
            }
            // Car 13 is not made owned, but it still gets the masks and upgrade levels below.
            if (i != 13) {
                this.UnlockCar(i);
                this.ownedParts[i].isCarOwned = true;
            }

            ownedParts[i].accessoriesMask = 16777215;
            ownedParts[i].stripsMask = 16777215;
            ownedParts[i].decalsMask = 16777215;

            // Each upgrade is set to the last index of its table. For example, a table of length 4
            // gives level 3.
            usedParts[i].armorUpgradeLevel = carInstantiator.cars[i].armorUpgradeTable.Length - 1;
            usedParts[i].boostUpgradeLevel = carInstantiator.cars[i].boostUpgradeTable.Length - 1;
            usedParts[i].speedUpgradeLevel = carInstantiator.cars[i].speedUpgradeTable.Length - 1;
        }

        this.ownedWheels = 16777215;
        this.ownedWeapons = 16777215;
        usedWeaponLevel = 5;
        // save owned parts
        Serialization.SaveCarOwnedData(this.ownedParts);
        // Sets WeaponLevel0 through WeaponLevel9 to 5, matching usedWeaponLevel.
        for (int i = 0; i < 10; i++ ) {
            ValteRixPlayerPrefs.SetInt("WeaponLevel" + i,  5);
        }
        ValteRixPlayerPrefs.SetInt("OwnedWeapons", this.ownedWeapons);
        ValteRixPlayerPrefs.SetInt("OwnedWheels", this.ownedWheels);

        ValteRixPlayerPrefs.Save(false);

        // Makes upgrade views already in the scene re-read the new levels.
        Upgrades[] upgradeInstances = FindObjectsOfType(typeof(Upgrades)) as Upgrades[];
        foreach (Upgrades upgradeInstance in upgradeInstances)
        {
            upgradeInstance.LoadUpgradesFromUsedData();
        }

        if (this.currentCar != 13) {
            GameObject parent = GameObject.Find("Unlock");
            if (parent != null) {
                parent.SetActiveRecursively(false);
            }
        }
        
        UIListItem[] listItems = FindObjectsOfType(typeof(UIListItem)) as UIListItem[];
        foreach (UIListItem listItem in listItems)
        {
            // Clears the text of every list item except those whose grandparent's name contains
            // "stage". Each item needs a parent and a grandparent transform.
            if (!listItem.transform.parent.parent.name.ToLower().Contains("stage")) {
                listItem.Text = string.Empty;
            }
        }
        // Owned data is written again, and used data is then saved with the cloud flag set.
        this.SaveOwnedData(false);
        this.SaveUsedDataToValterixPlayerPrefs(true);
    }

    
	private CarOwnedData[] ownedParts;
	private CarData[] usedParts;
	
	public int ownedWeapons;
	public int ownedWheels;
	public int usedWeaponIndex;
	public int usedWeaponLevel;
	/// <summary>
	/// Index into both arrays. The accessors that use it do no range check.
	/// </summary>
	public int currentCar;
    
	private CarInstantiator carInstantiator;
}
