/*
 * Builds car GameObjects from per-car prefab data and computes the numbers that drive them. Car
 * indices below 100 address cars and indices from 100 upward address moneyCars, and GetCar is the
 * one place that decodes this; the two static garage lists map garage slots to car indices, picked
 * by GlobalVars.gameMode. Random opponents come from GenerateRandomCarData or
 * GenerateMoneyCarData, which first fill performance ranges lazily through
 * CalculatePerformanceLimits and then spend a target performance index on random upgrades. The
 * resulting CarData goes to InstantiateRaceCar, which assembles graphics, weapon and stats, while
 * garage cars, icons, multiplayer randomization and shop values reuse the same data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CarInstantiator : MonoBehaviour
{
	/// <summary>
	/// Flat prices that GetCarFullValue and GetWheelsValue add per owned accessory, decal, strip or
	/// wheel set; colorCost is not read here.
	/// </summary>
	public int accessoryCost;
	public int decalCost;
	public int stripCost;
	public int wheelCost;
	public int colorCost;
	/// <summary>
	/// Indexed directly by car index (0 to 99); GetCar, GetCarType and GetCarFullValue read this
	/// array, and CalculatePerformanceLimits writes min and max performance back into its entries.
	/// </summary>
	public CarInstantiatorData[] cars;
	/// <summary>
	/// Addressed through GetCar with index + 100, so moneyCars[2] is car index 102.
	/// </summary>
	public CarInstantiatorData[] moneyCars;
	/// <summary>
	/// Wheel graphic prefabs; a CarData wheelIndex outside this array falls back to entry 0 when a
	/// car is built.
	/// </summary>
	public Transform[] wheels;
	/// <summary>
	/// Entry order matters: CalculatePerformanceLimits takes the first entry as the cheapest and
	/// the last as the most expensive weapon when computing a car's range.
	/// </summary>
	public WeaponData[] weapons;
	/// <summary>
	/// Added as a second, selectable weapon only on player cars.
	/// </summary>
	public WeaponFire specialWeapon;
	/// <summary>
	/// Cache flag; CheckPerformanceLimitsCalculated runs the calculation once, before the first
	/// random or money car is generated.
	/// </summary>
	[NonSerialized]
	public bool performanceLimitsUpdated;
	[NonSerialized]
	public int minPerformance;
	/// <summary>
	/// Together with minPerformance, the clamp range for random cars; only cars in
	/// CARS_TO_RANDOMIZE_FROM that have an emptyCar prefab widen it.
	/// </summary>
	[NonSerialized]
	public int maxPerformance;
	/// <summary>
	/// Performance points each level adds; GetPerformanceIndex, the range calculation and both
	/// generators use the same per-step amounts, so changing one shifts all of them consistently.
	/// </summary>
	public int performanceIndexPerSpeedUpgrade = 10;
	public int performanceIndexPerArmorUpgrade = 10;
	public int performanceIndexPerBoostUpgrade = 10;
	/// <summary>
	/// Highest weapon level a generator will reach, and the count added to the upgrade total that
	/// sets the appearance ratio.
	/// </summary>
	public int weaponUpgradesCount = 10;
	public int performanceIndexPerWeaponLevel = 5;
	public PlayerSoundController playerSoundPrefab;
	public Transform shadowPrefab;
	/// <summary>
	/// Car indices that random opponents and random multiplayer cars are drawn from.
	/// </summary>
	public static int[] CARS_TO_RANDOMIZE_FROM = new int[]
	{
		0,
		1,
		2,
		3,
		4,
		5,
		6,
		7,
		11,
		13,
		14
	};
	/// <summary>
	/// Garage slot order in singleplayer: slot i shows car garageCars[i], so slot 1 is car 13.
	/// </summary>
	private static int[] garageCars = new int[]
	{
		0,
		13,
		1,
		2,
		3,
		4,
		5,
		6,
		7,
		14,
		11,
		12,
		8,
		9,
		10,
		15
	};
	/// <summary>
	/// Multiplayer garage order; cars 12, 8, 9, 10 and 15 are not in it.
	/// </summary>
	private static int[] multiplayerGarageCars = new int[]
	{
		0,
		13,
		1,
		2,
		3,
		4,
		5,
		6,
		7,
		14,
		11
	};

	/// <summary>
	/// Linear search by reference; a car that is not found also yields 0, the same as the first
	/// car.
	/// </summary>
	public int getCarIndex(CarInstantiatorData car)
	{
		for (int i = 0; i < this.cars.Length; i++)
		{
			if (this.cars[i] != null && this.cars[i] == car)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the owned car that comes last in garage order, not the highest index. Example in
	/// singleplayer with cars 0, 13 and 1 owned: the loop visits 0, 13, then 1, so the result is 1.
	/// carsOwned must be indexable by every car index in the active list.
	/// </summary>
	public int LastCarUnlocked(CarOwnedData[] carsOwned)
	{
		int[] carList;
		if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
		{
			carList = CarInstantiator.garageCars;
		}
		else
		{
			carList = CarInstantiator.multiplayerGarageCars;
		}
		int lastCar = 0;
		for (int i = 0; i < carList.Length; i++)
		{
			if (carsOwned[carList[i]].isCarOwned)
			{
				lastCar = carList[i];
			}
		}
		return lastCar;
	}

	/// <summary>
	/// Inverse of MapGarageIndex: the slot showing car index, or -1 when the mode's list lacks it,
	/// e.g. car 12 in multiplayer.
	/// </summary>
	public int getCarGarageIndex(int index)
	{
		int[] carList;
		if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
		{
			carList = CarInstantiator.garageCars;
		}
		else
		{
			carList = CarInstantiator.multiplayerGarageCars;
		}
		for (int i = 0; i < carList.Length; i++)
		{
			if (carList[i] == index)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Slot count for the current mode: 16 in singleplayer, 11 otherwise.
	/// </summary>
	public int garageCarCount
	{
		get
		{
			if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
			{
				return CarInstantiator.garageCars.Length;
			}
			return CarInstantiator.multiplayerGarageCars.Length;
		}
	}

	/// <summary>
	/// Always the singleplayer list length, whatever the mode, so loops over cars cover car indices
	/// 0 to 15.
	/// </summary>
	public int carCount
	{
		get
		{
			return CarInstantiator.garageCars.Length;
		}
	}

	/// <summary>
	/// Maps a garage slot to a car index; i must be below garageCarCount or the array lookup
	/// throws.
	/// </summary>
	public int MapGarageIndex(int i)
	{
		if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
		{
			return CarInstantiator.garageCars[i];
		}
		return CarInstantiator.multiplayerGarageCars[i];
	}

	/// <summary>
	/// Same result as getCarGarageIndex, computed through MapGarageIndex and garageCarCount.
	/// </summary>
	public int MapGarageIndexInverse(int car)
	{
		for (int i = 0; i < this.garageCarCount; i++)
		{
			if (this.MapGarageIndex(i) == car)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Decodes the shared index space: 5 returns cars[5], 103 returns moneyCars[3].
	/// </summary>
	public CarInstantiatorData GetCar(int i)
	{
		if (i < 100)
		{
			return this.cars[i];
		}
		return this.moneyCars[i - 100];
	}

	/// <summary>
	/// Reads cars directly, so it takes only indices below 100.
	/// </summary>
	public CarType GetCarType(int carIndex)
	{
		return this.cars[carIndex].type;
	}

	public bool IsCarBoss(int carIndex)
	{
		return this.GetCarType(carIndex) == CarType.BOSS;
	}

	/// <summary>
	/// Sums base car value, per-level upgrade points and, when a weapon is fitted (index &gt;= 0),
	/// the weapon's base value plus its level points. Example with base 100, speed 2, armor 1,
	/// weapon base 20 at level 3 and default steps: 100 + 20 + 10 + 20 + 15 = 165. A negative
	/// weapon index such as -2 adds nothing.
	/// </summary>
	public int GetPerformanceIndex(CarData data)
	{
		int performance = this.GetCar(data.carIndex).basePerformanceIndex;
		if (data.speedUpgradeLevel > 0)
		{
			performance += data.speedUpgradeLevel * this.performanceIndexPerSpeedUpgrade;
		}
		if (data.armorUpgradeLevel > 0)
		{
			performance += data.armorUpgradeLevel * this.performanceIndexPerArmorUpgrade;
		}
		if (data.boostUpgradeLevel > 0)
		{
			performance += data.boostUpgradeLevel * this.performanceIndexPerBoostUpgrade;
		}
		if (data.weaponIndex >= 0)
		{
			performance += this.weapons[data.weaponIndex].basePerformanceIndex;
			if (data.weaponLevel > 0)
			{
				performance += data.weaponLevel * this.performanceIndexPerWeaponLevel;
			}
		}
		return performance;
	}

	/// <summary>
	/// Stores each car's reachable performance range in its CarInstantiatorData entry and the
	/// overall range in minPerformance and maxPerformance, starting from extreme values so the
	/// first car sets both.
	/// </summary>
	public void CalculatePerformanceLimits()
	{
		this.performanceLimitsUpdated = true;
		this.minPerformance = int.MaxValue;
		this.maxPerformance = int.MinValue;
		for (int i = 0; i < this.carCount; i++)
		{
			CarInstantiatorData car = this.GetCar(i);
			// Cars without an emptyCar prefab are built whole from fullCar, so their range
			// collapses to the base value.
			if (!car.emptyCar)
			{
				car.minPerformanceIndex = car.basePerformanceIndex;
				car.maxPerformanceIndex = car.basePerformanceIndex;
			}
			else
			{
				// A table of length n allows levels 0 to n-1, so it gives n-1 steps; with tables
				// of length 5 and steps of 10 this adds 3 × 4 × 10 = 120.
				int upgradesPerformance = (car.speedUpgradeTable.Length - 1) * this.performanceIndexPerSpeedUpgrade + (car.armorUpgradeTable.Length - 1) * this.performanceIndexPerArmorUpgrade + (car.boostUpgradeTable.Length - 1) * this.performanceIndexPerBoostUpgrade;
				car.minPerformanceIndex = car.basePerformanceIndex + this.weapons[0].basePerformanceIndex;
				// Top of range: most expensive weapon, every stat upgrade and every weapon level;
				// with default steps the weapon levels add 10 × 5 = 50.
				car.maxPerformanceIndex = car.basePerformanceIndex + this.weapons[this.weapons.Length - 1].basePerformanceIndex + upgradesPerformance + this.weaponUpgradesCount * this.performanceIndexPerWeaponLevel;
				// Only the randomizable cars feed the range that GenerateRandomCarData clamps to
				// when no car is fixed.
				if (CarInstantiator.CARS_TO_RANDOMIZE_FROM.Contains(i))
				{
					this.minPerformance = Mathf.Min(this.minPerformance, car.minPerformanceIndex);
					this.maxPerformance = Mathf.Max(this.maxPerformance, car.maxPerformanceIndex);
				}
			}
		}
		// Money car ranges have no weapon term: they run from the base value to the base value
		// plus full stat upgrades.
		for (int j = 0; j < this.moneyCars.Length; j++)
		{
			int moneyCarUpgradesPerformance = (this.moneyCars[j].speedUpgradeTable.Length - 1) * this.performanceIndexPerSpeedUpgrade + (this.moneyCars[j].armorUpgradeTable.Length - 1) * this.performanceIndexPerArmorUpgrade + (this.moneyCars[j].boostUpgradeTable.Length - 1) * this.performanceIndexPerBoostUpgrade;
			this.moneyCars[j].minPerformanceIndex = this.moneyCars[j].basePerformanceIndex;
			this.moneyCars[j].maxPerformanceIndex = this.moneyCars[j].basePerformanceIndex + moneyCarUpgradesPerformance;
		}
	}

	private void CheckPerformanceLimitsCalculated()
	{
		if (!this.performanceLimitsUpdated)
		{
			this.CalculatePerformanceLimits();
		}
	}

	/// <summary>
	/// Builds upgrade levels for one money car: the target is clamped into that car's range, then
	/// random upgrades are added until the running total reaches the target. The total can end
	/// above the target by up to one step. weaponIndex is not set here.
	/// </summary>
	public CarData GenerateMoneyCarData(int targetPerformanceIndex, int moneyCarType)
	{
		this.CheckPerformanceLimitsCalculated();
		CarData carData = new CarData();
		int performance = this.moneyCars[moneyCarType].basePerformanceIndex;
		// Encodes the money car in the shared index space so GetCar and InstantiateRaceCar find it
		// in moneyCars.
		carData.carIndex = moneyCarType + 100;
		targetPerformanceIndex = Mathf.Clamp(targetPerformanceIndex, this.moneyCars[moneyCarType].minPerformanceIndex, this.moneyCars[moneyCarType].maxPerformanceIndex);
		carData.armorUpgradeLevel = 0;
		carData.boostUpgradeLevel = 0;
		carData.speedUpgradeLevel = 0;
		carData.weaponLevel = 0;
		// Each pass lists the upgrades still below their cap (0 armor, 1 boost, 2 speed, 3 weapon
		// level) and picks one with equal chance among them, so a capped stat stops drawing picks.
		List<int> upgradeChoices = new List<int>();
		while (performance < targetPerformanceIndex)
		{
			upgradeChoices.Clear();
			if (carData.armorUpgradeLevel + 1 < this.moneyCars[moneyCarType].armorUpgradeTable.Length)
			{
				upgradeChoices.Add(0);
			}
			if (carData.boostUpgradeLevel + 1 < this.moneyCars[moneyCarType].boostUpgradeTable.Length)
			{
				upgradeChoices.Add(1);
			}
			if (carData.speedUpgradeLevel + 1 < this.moneyCars[moneyCarType].speedUpgradeTable.Length)
			{
				upgradeChoices.Add(2);
			}
			if (carData.weaponLevel < this.weaponUpgradesCount)
			{
				upgradeChoices.Add(3);
			}
			// Once every upgrade is at its cap the loop ends even if the target is not reached.
			if (upgradeChoices.Count == 0)
			{
				break;
			}
			int choice = UnityEngine.Random.Range(0, upgradeChoices.Count);
			switch (upgradeChoices[choice])
			{
			case 0:
				carData.armorUpgradeLevel++;
				performance += this.performanceIndexPerArmorUpgrade;
				break;
			case 1:
				carData.boostUpgradeLevel++;
				performance += this.performanceIndexPerBoostUpgrade;
				break;
			case 2:
				carData.speedUpgradeLevel++;
				performance += this.performanceIndexPerSpeedUpgrade;
				break;
			case 3:
				carData.weaponLevel++;
				performance += this.performanceIndexPerWeaponLevel;
				break;
			}
		}
		return carData;
	}

	/// <summary>
	/// Money cars are built with their prefab look (no random appearance) and as non-player cars.
	/// </summary>
	public Transform InstantiateMoneyCar(int targetPerformanceIndex, int moneyCarType, Vector3 position, Quaternion rotation)
	{
		CarData usedParts = this.GenerateMoneyCarData(targetPerformanceIndex, moneyCarType);
		return this.InstantiateRaceCar(usedParts, position, rotation, false, false);
	}

	/// <summary>
	/// Picks a car, a weapon and upgrade levels for a target performance index. A fixedCar in range
	/// is used as given; any other value picks a random car whose range contains the clamped
	/// target. fixedWeapon -2 means no weapon, a valid index fixes that weapon, and any other value
	/// draws a weapon whose base value still fits under the target.
	/// </summary>
	public CarData GenerateRandomCarData(int targetPerformanceIndex, int fixedCar, int fixedWeapon)
	{
		this.CheckPerformanceLimitsCalculated();
		List<int> candidates = new List<int>();
		CarData carData = new CarData();
		int performance;
		if (fixedCar >= 0 && fixedCar < this.carCount)
		{
			performance = this.GetCar(fixedCar).basePerformanceIndex;
			carData.carIndex = fixedCar;
			targetPerformanceIndex = Mathf.Clamp(targetPerformanceIndex, this.GetCar(fixedCar).minPerformanceIndex, this.GetCar(fixedCar).maxPerformanceIndex);
		}
		else
		{
			// Clamping to the overall range keeps the target reachable by at least one
			// randomizable car, since those bounds come from the same per-car ranges.
			targetPerformanceIndex = Mathf.Clamp(targetPerformanceIndex, this.minPerformance, this.maxPerformance);
			for (int i = 0; i < CarInstantiator.CARS_TO_RANDOMIZE_FROM.Length; i++)
			{
				CarInstantiatorData car = this.GetCar(CarInstantiator.CARS_TO_RANDOMIZE_FROM[i]);
				// Only cars with an emptyCar prefab have a range wider than their base value, so
				// only they are candidates here.
				if (car.emptyCar && car.minPerformanceIndex <= targetPerformanceIndex && car.maxPerformanceIndex >= targetPerformanceIndex)
				{
					candidates.Add(CarInstantiator.CARS_TO_RANDOMIZE_FROM[i]);
				}
			}
			int chosenCar = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			performance = this.GetCar(chosenCar).basePerformanceIndex;
			carData.carIndex = chosenCar;
			// The list is reused for weapon candidates and later for upgrade choices, so it must
			// be emptied between uses.
			candidates.Clear();
		}
		CarInstantiatorData carInfo = this.GetCar(carData.carIndex);
		if (fixedWeapon == -2)
		{
			// -2 is the no-weapon code that InstantiateRaceCar checks; it adds no performance.
			carData.weaponIndex = -2;
		}
		else if (fixedWeapon >= 0 && fixedWeapon < this.weapons.Length)
		{
			carData.weaponIndex = fixedWeapon;
			performance += this.weapons[fixedWeapon].basePerformanceIndex;
		}
		else
		{
			for (int j = 0; j < this.weapons.Length; j++)
			{
				// Example: running total 100, target 130, weapon base values 10, 25 and 40:
				// weapons 0 and 1 qualify.
				if (performance + this.weapons[j].basePerformanceIndex <= targetPerformanceIndex)
				{
					candidates.Add(j);
				}
			}
			int chosenWeapon = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			carData.weaponIndex = chosenWeapon;
			performance += this.weapons[chosenWeapon].basePerformanceIndex;
		}
		carData.armorUpgradeLevel = 0;
		carData.boostUpgradeLevel = 0;
		carData.speedUpgradeLevel = 0;
		carData.weaponLevel = 0;
		// Same random spending loop as for money cars, but with caps taken from the chosen car's
		// own tables.
		while (performance < targetPerformanceIndex)
		{
			candidates.Clear();
			if (carData.armorUpgradeLevel + 1 < carInfo.armorUpgradeTable.Length)
			{
				candidates.Add(0);
			}
			if (carData.boostUpgradeLevel + 1 < carInfo.boostUpgradeTable.Length)
			{
				candidates.Add(1);
			}
			if (carData.speedUpgradeLevel + 1 < carInfo.speedUpgradeTable.Length)
			{
				candidates.Add(2);
			}
			if (carData.weaponLevel < this.weaponUpgradesCount)
			{
				candidates.Add(3);
			}
			if (candidates.Count == 0)
			{
				break;
			}
			int choice = UnityEngine.Random.Range(0, candidates.Count);
			switch (candidates[choice])
			{
			case 0:
				carData.armorUpgradeLevel++;
				performance += this.performanceIndexPerArmorUpgrade;
				break;
			case 1:
				carData.boostUpgradeLevel++;
				performance += this.performanceIndexPerBoostUpgrade;
				break;
			case 2:
				carData.speedUpgradeLevel++;
				performance += this.performanceIndexPerSpeedUpgrade;
				break;
			case 3:
				carData.weaponLevel++;
				performance += this.performanceIndexPerWeaponLevel;
				break;
			}
		}
		return carData;
	}

	/// <summary>
	/// carToAvoid is not read; the car is built with a random appearance and as a non-player car.
	/// </summary>
	public Transform InstantiateRandomRaceCarWithPerformanceIndex(int targetPerformanceIndex, int fixedCar, int fixedWeapon, CarData carToAvoid, Vector3 position, Quaternion rotation)
	{
		CarData usedParts = this.GenerateRandomCarData(targetPerformanceIndex, fixedCar, fixedWeapon);
		return this.InstantiateRaceCar(usedParts, position, rotation, true, false);
	}

	/// <summary>
	/// Short form for the player's own car: saved appearance, with the special weapon and player
	/// sound.
	/// </summary>
	public Transform InstantiateRaceCar(CarData instanceData, Vector3 position, Quaternion rotation)
	{
		return this.InstantiateRaceCar(instanceData, position, rotation, false, true);
	}

	/// <summary>
	/// Creates a race car. Cars with an emptyCar prefab are assembled part by part from fullCar:
	/// body graphics, color, decals, strips, accessories, wheels, movable parts, weapon and upgrade
	/// stats. Other cars are copies of fullCar with only the weapon setup and, for money cars,
	/// stats changed. Both paths end by resetting input and adding a shadow, plus a sound
	/// controller for the player. Returns null on a null or out-of-range car index.
	/// </summary>
	public Transform InstantiateRaceCar(CarData instanceData, Vector3 position, Quaternion rotation, bool randomizeAppearance, bool isPlayerCar)
	{
		if (instanceData == null)
		{
			UnityEngine.Debug.LogError("instanceData == null");
			return null;
		}
		// Valid indices are 0 to cars.Length-1 or 100 to moneyCars.Length+99; with 16 cars and 3
		// money cars, 15 and 102 pass while 50 and 103 are rejected.
		if ((instanceData.carIndex < 0 || instanceData.carIndex >= this.cars.Length) && (instanceData.carIndex < 100 || instanceData.carIndex >= this.moneyCars.Length + 100))
		{
			UnityEngine.Debug.LogError("carIndex is wrong: " + instanceData.carIndex);
			return null;
		}
		CarInstantiatorData car = this.GetCar(instanceData.carIndex);
		float upgradeRatio = 0f;
		if (randomizeAppearance)
		{
			// Share of upgrade capacity used, which sets the chance of each cosmetic part.
			// Example: levels 2+1+3+4 = 10 over tables 5+5+5 plus 10 weapon levels = 25 gives 0.4,
			// so each decal, strip and accessory roll succeeds about 40% of the time.
			int upgradeSum = instanceData.armorUpgradeLevel + instanceData.boostUpgradeLevel + instanceData.speedUpgradeLevel + instanceData.weaponLevel;
			int upgradeMax = car.armorUpgradeTable.Length + car.boostUpgradeTable.Length + car.speedUpgradeTable.Length + this.weaponUpgradesCount;
			upgradeRatio = (float)upgradeSum / upgradeMax;
		}
		Transform carTransform;
		if (car.emptyCar)
		{
			carTransform = (UnityEngine.Object.Instantiate(car.emptyCar, position, rotation) as GameObject).transform;
			// Body graphics come from the fullCar prefab and are cloned under the new instance's
			// own BodyGraphics child.
			Transform bodyGraphics = car.fullCar.transform.FindChild("BodyGraphics");
			Transform backGraphics = bodyGraphics.FindChild("Back");
			Transform frontGraphics = bodyGraphics.FindChild("Front");
			Color color = (!randomizeAppearance) ? instanceData.color : ColorPicker.GetRandomColor();
			Transform back = UnityEngine.Object.Instantiate(backGraphics) as Transform;
			back.SetParent(carTransform.FindChild("BodyGraphics"));
			Transform front = UnityEngine.Object.Instantiate(frontGraphics) as Transform;
			front.SetParent(carTransform.FindChild("BodyGraphics"));
			// Boss cars keep their prefab colors; other cars get the chosen color after
			// ColorPicker.ConstrainColorIfWrong adjusts it.
			if (car.type != CarType.BOSS)
			{
				color = ColorPicker.ConstrainColorIfWrong(color);
				front.GetComponent<PackedSprite>().SetColor(color);
			}
			if (randomizeAppearance)
			{
				if (UnityEngine.Random.value <= upgradeRatio)
				{
					Transform randomOption = car.GetDecals().GetRandomOption();
					Transform decal = UnityEngine.Object.Instantiate(randomOption) as Transform;
					decal.SetParent(carTransform.FindChild("Decals"));
				}
			}
			else if (instanceData.decalIndex != -1)
			{
				Transform option = car.GetDecals().GetOption(instanceData.decalIndex);
				Transform decal = UnityEngine.Object.Instantiate(option) as Transform;
				decal.SetParent(carTransform.FindChild("Decals"));
			}
			if (randomizeAppearance)
			{
				if (UnityEngine.Random.value <= upgradeRatio)
				{
					Transform randomOption = car.GetStrips().GetRandomOption();
					Transform strip = UnityEngine.Object.Instantiate(randomOption) as Transform;
					strip.SetParent(carTransform.FindChild("Strips"));
				}
			}
			else if (instanceData.stripIndex != -1)
			{
				Transform option = car.GetStrips().GetOption(instanceData.stripIndex);
				Transform strip = UnityEngine.Object.Instantiate(option) as Transform;
				strip.SetParent(carTransform.FindChild("Strips"));
			}
			if (randomizeAppearance)
			{
				CarUseMask accessories = car.GetAccessories();
				int accessoryCount = accessories.options.Length;
				Transform accessoriesParent = carTransform.FindChild("Accessories");
				for (int k = 0; k < accessoryCount; k++)
				{
					if (UnityEngine.Random.value <= upgradeRatio)
					{
						Transform accessoryPrefab = accessories.options[k];
						Transform accessory = UnityEngine.Object.Instantiate(accessoryPrefab) as Transform;
						accessory.SetParent(accessoriesParent);
					}
				}
			}
			else if (instanceData.accessoriesMask != 0)
			{
				CarUseMask accessories = car.GetAccessories();
				int accessoryCount = accessories.options.Length;
				Transform accessoriesParent = carTransform.FindChild("Accessories");
				for (int l = 0; l < accessoryCount; l++)
				{
					if ((instanceData.accessoriesMask & 1 << l) != 0)
					{
						Transform accessoryPrefab = accessories.options[l];
						Transform accessory = UnityEngine.Object.Instantiate(accessoryPrefab) as Transform;
						accessory.SetParent(accessoriesParent);
					}
				}
			}
			// Wheel count comes from the full prefab's setup; the empty prefab's setup must have
			// at least as many wheel slots, as each copy is stored back into setup.wheels[m].
			Transform wheelsParent = carTransform.FindChild("Wheels");
			CarSetupNoTorque fullSetup = car.fullCar.GetComponent<CarSetupNoTorque>();
			CarSetupNoTorque setup = carTransform.GetComponent<CarSetupNoTorque>();
			int wheelCount = fullSetup.wheels.Length;
			Transform wheelGraphics = null;
			if (randomizeAppearance)
			{
				wheelGraphics = this.wheels[UnityEngine.Random.Range(0, this.wheels.Length)];
			}
			else if (instanceData.wheelIndex >= 0 && instanceData.wheelIndex < this.wheels.Length)
			{
				wheelGraphics = this.wheels[instanceData.wheelIndex];
			}
			else
			{
				wheelGraphics = this.wheels[0];
			}
			for (int m = 0; m < wheelCount; m++)
			{
				Transform wheel = UnityEngine.Object.Instantiate(wheelGraphics) as Transform;
				wheel.parent = wheelsParent;
				Transform sourceWheel = fullSetup.wheels[m].wheelGraphic;
				// Each wheel copies the local placement of the matching wheel in the full prefab,
				// so the wheel prefab only supplies the look.
				wheel.localPosition = sourceWheel.localPosition;
				wheel.localRotation = sourceWheel.localRotation;
				wheel.localScale = sourceWheel.localScale;
				setup.wheels[m].wheelGraphic = wheel;
			}
			// Must run after the wheel loop: each copied part is aimed at
			// setup.wheels[0].wheelGraphic, which only then points at the new wheel.
			CarMovablePart[] movableParts = bodyGraphics.GetComponentsInChildren<CarMovablePart>(true);
			if (movableParts.Length > 0)
			{
				foreach (CarMovablePart part in movableParts)
				{
					CarMovablePart partCopy = UnityEngine.Object.Instantiate(part) as CarMovablePart;
					Transform partTransform = partCopy.transform;
					partTransform.parent = carTransform.FindChild("BodyGraphics");
					partTransform.localPosition = part.transform.localPosition;
					partTransform.localRotation = part.transform.localRotation;
					partTransform.localScale = part.transform.localScale;
					partCopy.targetLookAt = setup.wheels[0].wheelGraphic;
				}
			}
			Transform weaponParent = carTransform.FindChild("Weapon");
			CarInput input = carTransform.GetComponent<CarInput>();
			WeaponFire weaponPrefab = null;
			Transform builtInWeapon = null;
			// Weapon codes: -2 no weapon, -3 the weapon already under the prefab's Weapon child 0,
			// a valid index a prefab from weapons, anything else falls back to weapon 0 and writes
			// 0 back into instanceData.
			if (instanceData.weaponIndex == -2)
			{
				weaponPrefab = null;
			}
			else if (instanceData.weaponIndex == -3)
			{
				builtInWeapon = weaponParent.GetChild(0);
			}
			else if (instanceData.weaponIndex >= 0 && instanceData.weaponIndex < this.weapons.Length)
			{
				weaponPrefab = this.weapons[instanceData.weaponIndex].weapon;
			}
			else
			{
				instanceData.weaponIndex = 0;
				weaponPrefab = this.weapons[0].weapon;
			}
			if (weaponPrefab != null || builtInWeapon != null)
			{
				WeaponFire weapon;
				if (builtInWeapon == null)
				{
					weapon = UnityEngine.Object.Instantiate(weaponPrefab) as WeaponFire;
				}
				else
				{
					weapon = builtInWeapon.GetComponent<WeaponFire>();
				}
				Transform weaponTransform = weapon.transform;
				weaponTransform.parent = weaponParent;
				weaponTransform.localPosition = Vector3.zero;
				weaponTransform.localRotation = Quaternion.identity;
				// Negative x scale mirrors the weapon horizontally.
				weaponTransform.localScale = new Vector3(-1f, 1f, 1f);
				weapon.input = input;
				if (builtInWeapon == null)
				{
					// Without a per-level ammo table, ammo grows 40% per level in integer math:
					// base 20 at level 3 gives 20 × 22 / 10 = 44. With a table, weaponLevel
					// indexes it and must be within its length.
					if (this.weapons[instanceData.weaponIndex].maxAmmoPerLevel.Length == 0)
					{
						weapon.maxAmmo = this.weapons[instanceData.weaponIndex].baseAmmo * (10 + 4 * instanceData.weaponLevel) / 10;
					}
					else
					{
						weapon.maxAmmo = this.weapons[instanceData.weaponIndex].maxAmmoPerLevel[instanceData.weaponLevel];
					}
					weapon.SetCurrentAmmo(weapon.maxAmmo);
					// Damage uses the same scale: level 5 gives (10 + 20) / 10, three times the
					// base.
					weapon.GetComponent<FireSpread>().damage = this.weapons[instanceData.weaponIndex].baseDamage * (10 + 4 * instanceData.weaponLevel) / 10;
					EmpBullet empBullet;
					if ((empBullet = weapon.GetComponentInChildren<EmpBullet>()) != null)
					{
						// Level 5 gives explosion size 2.5 and pre-explosion time 1 - 0.7 = 0.3.
						empBullet.explosionSize = 2f + 0.1f * instanceData.weaponLevel;
						empBullet.preExplosionTime = 1f - 0.14f * instanceData.weaponLevel;
					}
				}
				// Player cars get a CarUseOne chooser holding the main weapon at option 0 and the
				// special weapon at option 1; the missile keeps a reference to the chooser.
				if (isPlayerCar)
				{
					WeaponFire missile = UnityEngine.Object.Instantiate(this.specialWeapon) as WeaponFire;
					Transform missileParent = weaponParent.FindChild("Missile");
					Transform missileTransform = missile.transform;
					missileTransform.parent = missileParent;
					missileTransform.localPosition = Vector3.zero;
					missileTransform.localRotation = Quaternion.identity;
					missileTransform.localScale = new Vector3(-1f, 1f, 1f);
					missile.input = input;
					CarUseOne weaponChooser = weaponParent.gameObject.AddComponent<CarUseOne>();
					missile.weaponChooser = weaponChooser;
					weaponChooser.options = new Transform[2];
					weaponChooser.options[0] = weaponTransform;
					weaponChooser.options[1] = missileTransform;
					weaponChooser.canUseNone = false;
					weaponChooser.disableOnlyTopElement = true;
				}
				else
				{
					// Other cars get a chooser with the main weapon as the only option.
					CarUseOne weaponChooser = weaponParent.gameObject.AddComponent<CarUseOne>();
					weaponChooser.options = new Transform[1];
					weaponChooser.options[0] = weaponTransform;
					weaponChooser.canUseNone = false;
					weaponChooser.disableOnlyTopElement = true;
				}
			}
			// Each stat is copied from its upgrade table only when the level indexes the table;
			// otherwise the prefab's values stay.
			if (instanceData.speedUpgradeLevel >= 0 && instanceData.speedUpgradeLevel < car.speedUpgradeTable.Length)
			{
				setup.topSpeed = car.speedUpgradeTable[instanceData.speedUpgradeLevel].topSpeed;
				setup.topSpeedFullTorque = car.speedUpgradeTable[instanceData.speedUpgradeLevel].topSpeedFullTorque;
				setup.acceleration = car.speedUpgradeTable[instanceData.speedUpgradeLevel].acceleration;
			}
			if (instanceData.boostUpgradeLevel >= 0 && instanceData.boostUpgradeLevel < car.boostUpgradeTable.Length)
			{
				setup.boostTimePerFlip = car.boostUpgradeTable[instanceData.boostUpgradeLevel].boostDuration;
				setup.boostForce = car.boostUpgradeTable[instanceData.boostUpgradeLevel].boostForce;
			}
			if (instanceData.armorUpgradeLevel >= 0 && instanceData.armorUpgradeLevel < car.armorUpgradeTable.Length)
			{
				Destructible destructible = carTransform.GetComponent<Destructible>();
				destructible.maxLife = car.armorUpgradeTable[instanceData.armorUpgradeLevel].health;
				destructible.SetCurrentToMax();
			}
		}
		else
		{
			// Whole-prefab cars keep the prefab's looks and stats; only the weapon arrangement
			// below is changed.
			carTransform = (UnityEngine.Object.Instantiate(car.fullCar, position, rotation) as GameObject).transform;
			// Unity defers Destroy to the end of the frame, so child indices still refer to the
			// original children when child 1 and then child 0 are removed. The chooser is then
			// emptied and set to index -1.
			if (instanceData.weaponIndex == -2)
			{
				if (car.description != "Vindicator")
				{
					Transform weaponParent = carTransform.FindChild("Weapon");
					weaponParent.gameObject.AddComponent<CarUseOne>();
					UnityEngine.Object.Destroy(carTransform.FindChild("Weapon").GetChild(1).gameObject);
				}
				UnityEngine.Object.Destroy(carTransform.FindChild("Weapon").GetChild(0).gameObject);
				carTransform.FindChild("Weapon").GetComponent<CarUseOne>().options = new Transform[0];
				carTransform.FindChild("Weapon").GetComponent<CarUseOne>().SetIndex(-1);
			}
			else if (isPlayerCar)
			{
				// A main weapon named Missile is skipped by taking child 1 instead, then the
				// special weapon is added as the second option, as in the assembled path.
				if (car.description != "Vindicator")
				{
					Transform weaponParent = carTransform.FindChild("Weapon");
					Transform mainWeapon = weaponParent.GetChild(0);
					if (mainWeapon.name == "Missile")
					{
						mainWeapon = weaponParent.GetChild(1);
					}
					CarInput input = carTransform.GetComponent<CarInput>();
					WeaponFire missile = UnityEngine.Object.Instantiate(this.specialWeapon) as WeaponFire;
					Transform missileParent = weaponParent.FindChild("Missile");
					Transform missileTransform = missile.transform;
					missileTransform.parent = missileParent;
					missileTransform.localPosition = Vector3.zero;
					missileTransform.localRotation = Quaternion.identity;
					missileTransform.localScale = new Vector3(-1f, 1f, 1f);
					missile.input = input;
					CarUseOne weaponChooser = weaponParent.gameObject.AddComponent<CarUseOne>();
					missile.weaponChooser = weaponChooser;
					weaponChooser.options = new Transform[2];
					weaponChooser.options[0] = mainWeapon;
					weaponChooser.options[1] = missileTransform;
					weaponChooser.canUseNone = false;
					weaponChooser.disableOnlyTopElement = true;
				}
				else
				{
					Transform weaponParent = carTransform.FindChild("Weapon");
					Transform mainWeapon = weaponParent.GetChild(0);
					// For the car described as Vindicator the player path adds no special weapon
					// and sets child 0's ammo to 3.
					mainWeapon.GetComponent<WeaponFire>().SetCurrentAmmo(3);
				}
			}
			else if (car.description != "Vindicator")
			{
				Transform weaponParent = carTransform.FindChild("Weapon");
				// Non-player cars get a single-option chooser only when the Weapon object has more
				// than one child.
				if (weaponParent.childCount > 1)
				{
					Transform mainWeapon = weaponParent.GetChild(0);
					if (mainWeapon.name == "Missile")
					{
						mainWeapon = weaponParent.GetChild(1);
					}
					CarUseOne weaponChooser = weaponParent.gameObject.AddComponent<CarUseOne>();
					weaponChooser.options = new Transform[1];
					weaponChooser.options[0] = mainWeapon;
					weaponChooser.canUseNone = false;
					weaponChooser.disableOnlyTopElement = true;
				}
			}
			// Money cars apply their upgrade tables to the whole prefab; other whole-prefab cars
			// keep prefab stats.
			if (instanceData.carIndex >= 100)
			{
				CarSetupNoTorque setup = carTransform.GetComponent<CarSetupNoTorque>();
				if (instanceData.speedUpgradeLevel >= 0 && instanceData.speedUpgradeLevel < car.speedUpgradeTable.Length)
				{
					setup.topSpeed = car.speedUpgradeTable[instanceData.speedUpgradeLevel].topSpeed;
					setup.topSpeedFullTorque = car.speedUpgradeTable[instanceData.speedUpgradeLevel].topSpeedFullTorque;
					setup.acceleration = car.speedUpgradeTable[instanceData.speedUpgradeLevel].acceleration;
				}
				if (instanceData.boostUpgradeLevel >= 0 && instanceData.boostUpgradeLevel < car.boostUpgradeTable.Length)
				{
					setup.boostTimePerFlip = car.boostUpgradeTable[instanceData.boostUpgradeLevel].boostDuration;
					setup.boostForce = car.boostUpgradeTable[instanceData.boostUpgradeLevel].boostForce;
				}
				if (instanceData.armorUpgradeLevel >= 0 && instanceData.armorUpgradeLevel < car.armorUpgradeTable.Length)
				{
					Destructible destructible = carTransform.GetComponent<Destructible>();
					destructible.maxLife = car.armorUpgradeTable[instanceData.armorUpgradeLevel].health;
					destructible.SetCurrentToMax();
				}
			}
		}
		carTransform.GetComponent<CarInput>().Reset();
		if (isPlayerCar)
		{
			PlayerSoundController playerSoundController = UnityEngine.Object.Instantiate(this.playerSoundPrefab) as PlayerSoundController;
			// The sound controller becomes a sibling of the car under the car's parent, not a
			// child, and the car control keeps a reference to it.
			playerSoundController.transform.parent = carTransform.parent;
			carTransform.GetComponent<CarControlNoTorque>().playerSound = playerSoundController;
		}
		Transform shadow = UnityEngine.Object.Instantiate(this.shadowPrefab) as Transform;
		shadow.parent = carTransform;
		return carTransform;
	}

	/// <summary>
	/// Builds a display car at a fixed spot with kinematic physics, showing the saved accessories,
	/// color, decal and strip by toggling options already in fullCar instead of instantiating
	/// parts.
	/// </summary>
	public Transform InstantiateGarageCar(CarData usedParts)
	{
		Vector3 position = new Vector3(-5f, 0f, 10f);
		CarInstantiatorData car = this.GetCar(usedParts.carIndex);
		Transform carTransform = (UnityEngine.Object.Instantiate(car.fullCar, position, Quaternion.identity) as GameObject).transform;
		carTransform.rigidbody.isKinematic = true;
		carTransform.FindChild("Accessories").GetComponent<CarUseMask>().SetMask(usedParts.accessoriesMask);
		Transform front = carTransform.FindChild("BodyGraphics").FindChild("Front");
		if (front != null)
		{
			// Black is read as no saved color, so the car's initialColor is shown instead.
			if (usedParts.color == Color.black)
			{
				if (car.type != CarType.BOSS)
				{
					Color color = ColorPicker.ConstrainColorIfWrong(car.initialColor);
					front.GetComponent<PackedSprite>().SetColor(color);
				}
			}
			else if (car.type != CarType.BOSS)
			{
				Color color = ColorPicker.ConstrainColorIfWrong(usedParts.color);
				front.GetComponent<PackedSprite>().SetColor(color);
			}
		}
		carTransform.FindChild("Decals").GetComponent<CarUseOne>().SetIndex(usedParts.decalIndex);
		carTransform.FindChild("Strips").GetComponent<CarUseOne>().SetIndex(usedParts.stripIndex);
		return carTransform;
	}

	/// <summary>
	/// Same as a garage car, with control, setup and rigidbody removed so it only renders.
	/// </summary>
	public Transform InstantiateCarIcon(CarData usedParts)
	{
		Transform carTransform = this.InstantiateGarageCar(usedParts);
		UnityEngine.Object.Destroy(carTransform.GetComponent<CarControlNoTorque>());
		UnityEngine.Object.Destroy(carTransform.GetComponent<CarSetupNoTorque>());
		UnityEngine.Object.Destroy(carTransform.rigidbody);
		return carTransform;
	}

	/// <summary>
	/// Random multiplayer car: Random.Range with int bounds excludes the maximum, so each upgrade
	/// level lies in 0 to table length - 1 and weapon level in 0 to weaponUpgradesCount - 1. At
	/// most one accessory is chosen, and decal and strip indices are never -1.
	/// </summary>
	public CarData GenerateCarDataForRandomMultiplayer(RaceParameters rp)
	{
		CarData carData = new CarData();
		carData.carIndex = CarInstantiator.CARS_TO_RANDOMIZE_FROM[UnityEngine.Random.Range(0, CarInstantiator.CARS_TO_RANDOMIZE_FROM.Length)];
		CarInstantiatorData car = this.GetCar(carData.carIndex);
		carData.armorUpgradeLevel = UnityEngine.Random.Range(0, car.armorUpgradeTable.Length);
		carData.boostUpgradeLevel = UnityEngine.Random.Range(0, car.boostUpgradeTable.Length);
		carData.speedUpgradeLevel = UnityEngine.Random.Range(0, car.speedUpgradeTable.Length);
		if (rp != null && rp.specialRule == SpecialRule.NoWeapon)
		{
			carData.weaponIndex = -2;
			carData.weaponLevel = 0;
		}
		else
		{
			carData.weaponIndex = UnityEngine.Random.Range(0, this.weapons.Length);
			carData.weaponLevel = UnityEngine.Random.Range(0, this.weaponUpgradesCount);
		}
		// A draw of -1 gives an empty mask, otherwise a single bit; with 3 accessories each of the
		// four outcomes is equally likely.
		int accessory = UnityEngine.Random.Range(-1, car.GetAccessories().options.Length);
		if (accessory == -1)
		{
			carData.accessoriesMask = 0;
		}
		else
		{
			carData.accessoriesMask = 1 << accessory;
		}
		carData.color = ColorPicker.GetRandomColor();
		carData.decalIndex = UnityEngine.Random.Range(0, car.GetDecals().options.Length);
		carData.stripIndex = UnityEngine.Random.Range(0, car.GetStrips().options.Length);
		carData.wheelIndex = UnityEngine.Random.Range(0, this.wheels.Length);
		return carData;
	}

	public void RandomizeColor(CarData cd)
	{
		cd.color = ColorPicker.GetRandomColor();
	}

	/// <summary>
	/// Rerolls looks only: one accessory or none, strip, decal and wheel set, with the same ranges
	/// as the multiplayer generator.
	/// </summary>
	public void RandomizeAccessories(CarData cd)
	{
		CarInstantiatorData car = this.GetCar(cd.carIndex);
		int accessory = UnityEngine.Random.Range(-1, car.GetAccessories().options.Length);
		if (accessory == -1)
		{
			cd.accessoriesMask = 0;
		}
		else
		{
			cd.accessoriesMask = 1 << accessory;
		}
		cd.stripIndex = UnityEngine.Random.Range(0, car.GetStrips().options.Length);
		cd.decalIndex = UnityEngine.Random.Range(0, car.GetDecals().options.Length);
		cd.wheelIndex = UnityEngine.Random.Range(0, this.wheels.Length);
	}

	/// <summary>
	/// Resale-style total for a car. For each option index below that part's option count in
	/// fullCar where CarOwnedData.getMaskIndex reports the mask set, it adds the flat cost, then
	/// adds cashPrice, mpPrice × 100 and the upgrade levels times upgradeCashPrice. Example: two
	/// accessories at 50, cashPrice 1000, mpPrice 2, three upgrades at 200: 100 + 1000 + 200 + 600
	/// = 1900. The index goes straight into cars.
	/// </summary>
	public int GetCarFullValue(int carIndex, int decalsMask, int stripMask, int accessoryMask, int armorUpgrade, int boostUpgrade, int speedUpgrade)
	{
		int value = 0;
		if (this.cars[carIndex].fullCar)
		{
			int accessoryCount = this.cars[carIndex].fullCar.transform.FindChild("Accessories").GetComponent<CarUseMask>().options.Length;
			for (int i = 0; i < accessoryCount; i++)
			{
				if (CarOwnedData.getMaskIndex(accessoryMask, i))
				{
					value += this.accessoryCost;
				}
			}
			int decalCount = this.cars[carIndex].fullCar.transform.FindChild("Decals").GetComponent<CarUseOne>().options.Length;
			for (int j = 0; j < decalCount; j++)
			{
				if (CarOwnedData.getMaskIndex(decalsMask, j))
				{
					value += this.decalCost;
				}
			}
			int stripCount = this.cars[carIndex].fullCar.transform.FindChild("Strips").GetComponent<CarUseOne>().options.Length;
			for (int k = 0; k < stripCount; k++)
			{
				if (CarOwnedData.getMaskIndex(stripMask, k))
				{
					value += this.stripCost;
				}
			}
		}
		value += this.cars[carIndex].cashPrice + this.cars[carIndex].mpPrice * 100;
		return value + (boostUpgrade + armorUpgrade + speedUpgrade) * this.cars[carIndex].upgradeCashPrice;
	}

	/// <summary>
	/// Owned weapons count their purchase cost plus level × upgrade cost; unowned or out-of-range
	/// indices give 0.
	/// </summary>
	public int GetWeaponValue(int weaponIndex, int ownedWeaponsMask, int weaponLevel)
	{
		int value = 0;
		bool owned = CarOwnedData.getMaskIndex(ownedWeaponsMask, weaponIndex);
		if (owned && weaponIndex < this.weapons.Length)
		{
			int purchaseCost = this.weapons[weaponIndex].purchaseCost;
			int upgradesCost = weaponLevel * this.weapons[weaponIndex].upgradeCost;
			value += purchaseCost + upgradesCost;
		}
		return value;
	}

	/// <summary>
	/// An owned wheel set counts one flat wheelCost, whatever its index.
	/// </summary>
	public int GetWheelsValue(int wheelsIndex, int ownedWheelMask)
	{
		int value = 0;
		bool owned = CarOwnedData.getMaskIndex(ownedWheelMask, wheelsIndex);
		if (owned)
		{
			value += this.wheelCost;
		}
		return value;
	}
}
