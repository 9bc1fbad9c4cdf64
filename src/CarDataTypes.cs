/*
 * Holds a car's setup and a race's parameters and turns each into a flat delimited string and
 * back. CarData joins its eleven fields with '|'. RaceParameters joins five fields with '#', and
 * the last of these is a CarData string or empty. CarAndBadges joins a CarData string and a
 * ValterixPlayer string with '#'. Each string constructor expects exactly the part count and order
 * that its GetSerializedString writes.
 */
using UnityEngine;
using System;

[Serializable]
public class CarData
{
	public int carIndex;
	public int accessoriesMask = 0;
	public int wheelIndex = 0;
	public int weaponLevel;
	public Color color = Color.black;
	public int stripIndex = -1;
	public int decalIndex = -1;
	public int speedUpgradeLevel = -1;
	public int boostUpgradeLevel = -1;
	public int armorUpgradeLevel = -1;
	public int weaponIndex = -1;


	public CarData() {}

	/// <summary>
	/// Parses the '|' format from GetSerializedString. On any count other than 11 it logs an error
	/// and leaves every field at its initializer, e.g. color black and stripIndex -1.
	/// </summary>
	public CarData(string s)
	{
		string[] tmp = s.Split(new char[] {'|'});
		if (tmp.Length != 11)
		{
			Debug.LogError("There should be 11 parts, but there were " + tmp.Length + " parts in string.");
			return;
		}

		// The parts come in string order, not declaration order: color is second, and wheelIndex,
		// weaponIndex and weaponLevel are last.
		carIndex = Int32.Parse(tmp[0]);
		color = ColorPicker.ParseColor(tmp[1]);
		stripIndex = Int32.Parse(tmp[2]);
		decalIndex = Int32.Parse(tmp[3]);
		accessoriesMask = Int32.Parse(tmp[4]);
		speedUpgradeLevel = Int32.Parse(tmp[5]);
		boostUpgradeLevel = Int32.Parse(tmp[6]);
		armorUpgradeLevel = Int32.Parse(tmp[7]);
		wheelIndex = Int32.Parse(tmp[8]);
		weaponIndex = Int32.Parse(tmp[9]);
		weaponLevel = Int32.Parse(tmp[10]);
	}

	/// <summary>
	/// Copies field by field. Color is a struct, so the copy shares no state with the source.
	/// </summary>
	public CarData Clone()
	{
		return new CarData()
		{
			carIndex = carIndex,
			color = color,
			stripIndex = stripIndex,
			decalIndex = decalIndex,
			accessoriesMask = accessoriesMask,
			speedUpgradeLevel = speedUpgradeLevel,
			boostUpgradeLevel = boostUpgradeLevel,
			armorUpgradeLevel = armorUpgradeLevel,
			wheelIndex = wheelIndex,
			weaponIndex = weaponIndex,
			weaponLevel = weaponLevel
		};
	}

	public string GetSerializedString()
	{
		return
			carIndex +
			"|" +
			ColorPicker.SerializeColor(color) +
			"|" +
			stripIndex +
			"|" + 
			decalIndex +
			"|" + 
			accessoriesMask +
			"|" +
			speedUpgradeLevel +
			"|" +
			boostUpgradeLevel +
			"|" +
			armorUpgradeLevel +
			"|" + 
			wheelIndex +
			"|" + 
			weaponIndex +
			"|" +
			weaponLevel +
			"";
	}

}

[Serializable]
public class RaceParameters
{
	public enum RaceType { Singleplayer, MultiplayerCareer, MultiplayerRandom };

	public RaceType raceType;
	public int levelIndex;
	public SpecialRule specialRule;
	public int specialRuleIndex;

	// Used for random multiplayer
	public CarData carData;

	public RaceParameters (RaceType raceType, int levelIndex, SpecialRule specialRule, int specialRuleIndex)
	{
		this.raceType = raceType;
		this.levelIndex = levelIndex;
		this.specialRule = specialRule;
		this.specialRuleIndex = specialRuleIndex;
		this.carData = null;
	}

	/// <summary>
	/// On a wrong part count it logs and returns, leaving the four numeric fields at zero and
	/// carData null. An empty fifth part means no car, which is how GetSerializedString writes a
	/// null carData.
	/// </summary>
	public RaceParameters (string s)
	{
		string[] tmp = s.Split(new char[] {'#'});
		if (tmp.Length != 5)
		{
			Debug.LogError("There should be 5 parts, but there were " + tmp.Length + " parts in string.");
			return;
		}

		// The enums travel as their integer values, so reordering the RaceType or SpecialRule
		// members changes what stored strings mean.
		raceType = (RaceType) Int32.Parse(tmp[0]);
		levelIndex = Int32.Parse(tmp[1]);
		specialRule = (SpecialRule) Int32.Parse(tmp[2]);
		specialRuleIndex = Int32.Parse(tmp[3]);

		if (tmp[4].Length > 0)
		{
			carData = new CarData(tmp[4]);
		}
		else
		{
			carData = null;
		}
	}

	public string GetSerializedString()
	{
		string carDataString;
		if (carData != null)
		{
			carDataString = carData.GetSerializedString();
		}
		else
		{
			carDataString = String.Empty;
		}

		return
			(int) raceType +
			"#" +
			levelIndex +
			"#" +
			(int) specialRule +
			"#" +
			specialRuleIndex +
			"#" +
			carDataString +
			"";
	}
}

[Serializable]
public class CarAndBadges
{
	public CarData car = null;
	public ValterixPlayer badges = null;

	public CarAndBadges(CarData car, ValterixPlayer badges)
	{
		this.car = car;
		this.badges = badges;
	}

	/// <summary>
	/// Each empty part becomes null, the inverse of GetSerializedString. Any part count other than
	/// 2 logs and leaves car and badges null.
	/// </summary>
	public CarAndBadges(string serializedString)
	{
		string[] tmp = serializedString.Split(new char[] {'#'});
		if (tmp.Length != 2)
		{
			Debug.LogError("There should be 2 parts, but there were " + tmp.Length + " parts in string.");
			return;
		}

		car = tmp[0].Length != 0 ? new CarData(tmp[0]) : null;
		badges = tmp[1].Length != 0 ? new ValterixPlayer(tmp[1]) : null;

	}

	public string GetSerializedString()
	{
		string carSerialized = car != null ? car.GetSerializedString() : string.Empty;
		string badgesSerialized = badges != null ? badges.GetSerializedString() : string.Empty;
		return carSerialized + "#" + badgesSerialized;
	}
}
