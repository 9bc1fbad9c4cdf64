/*
 * Saves and loads two arrays of per-car records (CarData setups and CarOwnedData ownership)
 * through ValteRixPlayerPrefs, storing each field as one preference string that joins every car's
 * value. A count key is written first and later tells the loaders whether data exists and how many
 * records to build. Loading reads all field strings in one GetStringList call, splits them back
 * into per-car arrays, and fills any missing entry with zero or a converted colour. Each colour is
 * then parsed or converted from its stored colour index and corrected through
 * ColorPicker.ConstrainColorIfWrong.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  This class is responsible for saving
/// </summary>
public static class Serialization
{
    /// <summary>
    /// The count keys hold the number of saved records; the loaders test only for their presence to
    /// decide whether any stored data exists.
    /// </summary>
    public static string CAR_DATA = "CarData";
    public static string CAR_DATA_COUNT = "CarDataCount";
    public static string CAR_OWNED_DATA = "CarOwnedData";
    public static string CAR_OWNED_DATA_COUNT = "CarOwnedDataCount";

    #region OldCarData
    /// <summary>
    /// The OLD_ keys are lowerCamel strings, so they differ in case from the capitalised keys in
    /// the CarData region.
    /// </summary>
    public static string OLD_CAR_INDEX = "carIndex";
    public static string OLD_STRIP_INDEX = "stripIndex";
    public static string OLD_DECAL_INDEX = "decalIndex";
    public static string OLD_WHEEL_INDEX = "wheelIndex";
    public static string OLD_WEAPON_INDEX = "weaponIndex";
    public static string OLD_COLOR_INDEX = "colorIndex";
    public static string OLD_COLOR = "color";
    public static string OLD_WEAPON_LEVEL = "weaponLevel";
    public static string OLD_SPEED_UPGRADE_LEVEL = "speedUpgradeLevel";
    public static string OLD_BOOST_UPGRADE_LEVEL = "boostUpgradeLevel";
    public static string OLD_ARMOR_UPGRADE_LEVEL = "armorUpgradeLevel";
    public static string OLD_ACCESSORIES_MASK = "accessoriesMask";
    public static string OLD_CAR_IS_OWNED = "isCarOwned";
    
    public static string OLD_OWNED_DECALS_MASK = "decalsMask";
    public static string OLD_OWNED_STRIPS_MASK = "stripsMask";
    public static string OLD_OWNED_ACCESSORIES_MASK = "accessoriesMask";
    #endregion

    #region CarData
    public static string CAR_INDEX = "CarIndex";
    public static string STRIP_INDEX = "StripIndex";
    public static string DECAL_INDEX = "DecalIndex";
    public static string WHEEL_INDEX = "WheelIndex";
    public static string WEAPON_INDEX = "WeaponIndex";
    public static string COLOR_INDEX = "ColorIndex";
    public static string COLOR = "Color";
    public static string WEAPON_LEVEL = "WeaponLevel";
    public static string SPEED_UPGRADE_LEVEL = "SpeedUpgradeLevel";
    public static string BOOST_UPGRADE_LEVEL = "BoostUpgradeLevel";
    public static string ARMOR_UPGRADE_LEVEL = "ArmorUpgradeLevel";
    public static string ACCESSORIES_MASK = "AccessoriesMask";
    public static string CAR_IS_OWNED = "IsCarOwned";
    public static string OWNED_DECALS_MASK = "OwnedDecalsMask";
    public static string OWNED_STRIPS_MASK = "OwnedStripsMask";
    public static string OWNED_ACCESSORIES_MASK = "OwnedAccessoriesMask";
    #endregion

    /// <summary>
    /// Builds one CarData per saved car and returns an empty array when the count key is absent.
    /// </summary>
    public static CarData[] LoadCarData()
    {
        if(ValteRixPlayerPrefs.HasIntKey(CAR_DATA_COUNT))
        {
            int count = ValteRixPlayerPrefs.GetInt(CAR_DATA_COUNT);
            // The order of these keys fixes the strValues indexes read below, so adding or
            // reordering a key means renumbering every strValues[n] that follows.
            List<string> valueList = new List<string>();
            valueList.Add(CAR_INDEX);
            valueList.Add(STRIP_INDEX);
            valueList.Add(DECAL_INDEX);
            valueList.Add(ACCESSORIES_MASK);
            valueList.Add(SPEED_UPGRADE_LEVEL);
            valueList.Add(BOOST_UPGRADE_LEVEL);
            valueList.Add(ARMOR_UPGRADE_LEVEL);
            valueList.Add(WHEEL_INDEX);
            valueList.Add(WEAPON_INDEX);
            valueList.Add(WEAPON_LEVEL);
            valueList.Add(COLOR_INDEX);
            valueList.Add(COLOR);
            List<string> strValues = ValteRixPlayerPrefs.GetStringList(valueList);
            int[] carIndexArray = ValteRixPlayerPrefs.StringToIntArray(strValues[0]);
            int[] stripIndexArray = ValteRixPlayerPrefs.StringToIntArray(strValues[1]);
            int[] decalIndexArray = ValteRixPlayerPrefs.StringToIntArray(strValues[2]);
            int[] accessoriesMaskArray = ValteRixPlayerPrefs.StringToIntArray(strValues[3]);
            int[] speedLevelArray = ValteRixPlayerPrefs.StringToIntArray(strValues[4]);
            int[] boostLevelArray = ValteRixPlayerPrefs.StringToIntArray(strValues[5]);
            int[] armorLevelArray = ValteRixPlayerPrefs.StringToIntArray(strValues[6]);
            int[] wheelIndexArray = ValteRixPlayerPrefs.StringToIntArray(strValues[7]);
            int[] weaponIndexArray = ValteRixPlayerPrefs.StringToIntArray(strValues[8]);
            int[] weaponLevelArray = ValteRixPlayerPrefs.StringToIntArray(strValues[9]);
            int[] colorIndexArray = ValteRixPlayerPrefs.StringToIntArray(strValues[10]);
            // Colours are split on ';' to match the colour separator used by SaveCarData. An empty
            // stored string splits into a single empty entry, which SafeGetColor treats as
            // missing.
            string[] colorArray = strValues[11].Split(';');
            
            CarData[] cds = new CarData[count];
            // The saved count can exceed the length of any field array, so every read goes through
            // SafeGetInt. For example, with a count of 3 and only "4,7" stored for car indexes,
            // car 2 gets index 0.
            for (int i = 0; i < count; i++)
            {
                cds[i] = new CarData();
                cds[i].carIndex = SafeGetInt(carIndexArray, i);
                cds[i].stripIndex = SafeGetInt(stripIndexArray, i); 
                cds[i].decalIndex = SafeGetInt(decalIndexArray, i);
                cds[i].accessoriesMask = SafeGetInt(accessoriesMaskArray, i);
                cds[i].speedUpgradeLevel = SafeGetInt(speedLevelArray, i);
                cds[i].boostUpgradeLevel = SafeGetInt(boostLevelArray, i);
                cds[i].armorUpgradeLevel = SafeGetInt(armorLevelArray, i);
                cds[i].wheelIndex = SafeGetInt(wheelIndexArray, i);
                cds[i].weaponIndex = SafeGetInt(weaponIndexArray, i);
                cds[i].weaponLevel = SafeGetInt(weaponLevelArray, i);
                // SaveCarData never writes COLOR_INDEX, so this value is only used as the fallback
                // when a car has no stored colour string.
                int defaultColorIndex = SafeGetInt(colorIndexArray, i);
                
                // The car index must already be set here because the old-index conversion depends
                // on it. Constraining afterwards covers both parsed and converted colours.
                cds[i].color = SafeGetColor(cds[i].carIndex, defaultColorIndex, colorArray, i);
                cds[i].color = ColorPicker.ConstrainColorIfWrong(cds[i].color);
            }

            return cds;
        }
        else
        {
            return new CarData[0];
        }
    }

    /// <summary>
    /// Writes the count key and then every field string; a null or empty array logs an error and
    /// leaves the stored data unchanged.
    /// </summary>
    public static void SaveCarData(CarData[] cd)
    {
    	if ( cd == null)
    	{
    		Debug.LogError("Nothing Saved");
    		return;
    	}

        if ( cd.Length == 0)
        {
            Debug.LogError("Nothing Saved");
            return;
        }

        // The count is written before the field strings, and LoadCarData trusts it even if a field
        // string is shorter.
        ValteRixPlayerPrefs.SetInt(CAR_DATA_COUNT, cd.Length);


        // Each key starts empty and the loop appends one value per car. COLOR_INDEX is not among
        // them, so whatever value was stored under it before stays as it is.
        Dictionary<string, string> strData = new Dictionary<string, string>();
        strData[CAR_INDEX] = string.Empty;
        strData[COLOR] = string.Empty;
        strData[STRIP_INDEX] = string.Empty;
        strData[DECAL_INDEX] = string.Empty;
        strData[ACCESSORIES_MASK] = string.Empty;
        strData[SPEED_UPGRADE_LEVEL] = string.Empty;
        strData[BOOST_UPGRADE_LEVEL] = string.Empty;
        strData[ARMOR_UPGRADE_LEVEL] = string.Empty;
        strData[WHEEL_INDEX] = string.Empty;
        strData[WEAPON_INDEX] = string.Empty;
        strData[WEAPON_LEVEL] = string.Empty;

        for (int i = 0; i < cd.Length; i++)
        {
	        // The first value has no separator, so cars with car indexes 4, 0 and 7 produce
	        // "4,0,7", which is the form StringToIntArray is given on load.
	        string splitter = i == 0 ? string.Empty : ",";
	        // Colours get their own ';' separator because LoadCarData splits them with Split(';')
	        // rather than through StringToIntArray.
	        string colorSplitter = i == 0 ? string.Empty : ";";
	        strData[CAR_INDEX] += splitter + cd[i].carIndex;
	        strData[STRIP_INDEX] += splitter + cd[i].stripIndex;
	        strData[DECAL_INDEX] += splitter + cd[i].decalIndex;
            strData[ACCESSORIES_MASK] += splitter + cd[i].accessoriesMask;
	        strData[SPEED_UPGRADE_LEVEL] += splitter + cd[i].speedUpgradeLevel;
	        strData[BOOST_UPGRADE_LEVEL] += splitter + cd[i].boostUpgradeLevel;
	        strData[ARMOR_UPGRADE_LEVEL] += splitter + cd[i].armorUpgradeLevel;
	        strData[WHEEL_INDEX] += splitter + cd[i].wheelIndex;
	        strData[WEAPON_INDEX] += splitter + cd[i].weaponIndex;
	        strData[WEAPON_LEVEL] += splitter + cd[i].weaponLevel;
	        strData[COLOR] += colorSplitter + ColorPicker.SerializeColor(cd[i].color);
        }

        // All field strings are handed over together in one SetStringList call after the loop has
        // built them.
        ValteRixPlayerPrefs.SetStringList(strData);
    }

    /// <summary>
    /// Mirrors LoadCarData for ownership records, using inline bounds checks so that entries past
    /// the end of a stored array become false or 0.
    /// </summary>
    public static CarOwnedData[] LoadCarOwnedData()
    {
        if(ValteRixPlayerPrefs.HasIntKey(CAR_OWNED_DATA_COUNT))
        {
            int count = ValteRixPlayerPrefs.GetInt(CAR_OWNED_DATA_COUNT);
            CarOwnedData[] cods = new CarOwnedData[count];
            List<string> valueList = new List<string>();
            valueList.Add(CAR_IS_OWNED);
            valueList.Add(OWNED_DECALS_MASK);
            valueList.Add(OWNED_STRIPS_MASK);
            valueList.Add(OWNED_ACCESSORIES_MASK);
            List<string> strValues = ValteRixPlayerPrefs.GetStringList(valueList);
            int[] isOwnedArray = ValteRixPlayerPrefs.StringToIntArray(strValues[0]);
            int[] ownedDecalsArray = ValteRixPlayerPrefs.StringToIntArray(strValues[1]);
            int[] ownedStripsArray = ValteRixPlayerPrefs.StringToIntArray(strValues[2]);
            int[] ownedAccessoriesArray = ValteRixPlayerPrefs.StringToIntArray(strValues[3]);
            for (int i = 0; i < count; i++)
            {
                cods[i] = new CarOwnedData();
                // Only a stored value of exactly 1 counts as owned; 0, 2 or a missing entry all
                // give false.
                if( i < isOwnedArray.Length)
                    cods[i].isCarOwned = isOwnedArray[i] == 1;
                else
                    cods[i].isCarOwned = false;

                if( i < ownedDecalsArray.Length)
                    cods[i].decalsMask = ownedDecalsArray[i];
                else
                    cods[i].decalsMask = 0;

                if( i < ownedStripsArray.Length)
                    cods[i].stripsMask = ownedStripsArray[i];
                else
                    cods[i].stripsMask = 0;

                if( i < ownedAccessoriesArray.Length)
                    cods[i].accessoriesMask = ownedAccessoriesArray[i];
                else
                    cods[i].accessoriesMask = 0;
            }
            return cods;
        }
        else
        {
            return new CarOwnedData[0];
        }
    }

    /// <summary>
    /// Stores ownership per car as comma-joined strings, with isCarOwned written as 1 or 0 so
    /// LoadCarOwnedData can compare it to 1.
    /// </summary>
    public static void SaveCarOwnedData(CarOwnedData[] cd)
    {
        if(cd == null || cd.Length == 0)
        {
            Debug.LogError("Nothing Saved");
            return;
        }


        // As in SaveCarData, the count is written first; an empty or null input returns before
        // this, so the previous count is kept.
        ValteRixPlayerPrefs.SetInt(CAR_OWNED_DATA_COUNT, cd.Length);

        Dictionary<string, string> strData = new Dictionary<string, string>();
        strData[CAR_IS_OWNED] = string.Empty;
        strData[OWNED_DECALS_MASK] = string.Empty;
        strData[OWNED_STRIPS_MASK] = string.Empty;
        strData[OWNED_ACCESSORIES_MASK] = string.Empty;
        for (int i = 0; i < cd.Length; i++)
        {
            string splitter = i == 0 ? string.Empty : ",";
            strData[CAR_IS_OWNED] += splitter + (cd[i].isCarOwned ? 1 : 0);
            strData[OWNED_DECALS_MASK] += splitter + cd[i].decalsMask;
            strData[OWNED_STRIPS_MASK] += splitter + cd[i].stripsMask;
            strData[OWNED_ACCESSORIES_MASK] += splitter + cd[i].accessoriesMask;
        }

        ValteRixPlayerPrefs.SetStringList(strData);
    }

    /// <summary>
    /// Returns 0 for any index at or past the end of the array, which is the default every CarData
    /// field gets when its stored string is short. A non-null array and a non-negative index are
    /// assumed.
    /// </summary>
    private static int SafeGetInt(int[] intArray, int index)
    {
        if (index < intArray.Length)
        {
            return intArray[index];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Prefers the stored colour string for this car. When the string is missing or empty, it
    /// converts the car's stored colour index, paired with its car index, through
    /// ColorPicker.ConvertOldColorIndex.
    /// </summary>
    private static Color SafeGetColor(int carIndex, int colorIndex, string[] stringArray, int index)
    {
        if (index < stringArray.Length && !string.IsNullOrEmpty(stringArray[index]))
        {
            return ColorPicker.ParseColor(stringArray[index]);
        }
        else
        {
            return ColorPicker.ConvertOldColorIndex(carIndex, colorIndex);
        }
    }
}
