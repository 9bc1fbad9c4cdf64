/*
 * Keeps the game's integer, float and string preferences in three in-memory dictionaries that
 * mirror a key-value store in an Android Java plugin, and upgrades older save data to the current
 * format. The first call that needs data runs PrepareDictionaries. It starts the plugin, imports
 * any XOR-encoded save file into the store and deletes the file, runs the version updaters over
 * the store, and then loads the store back into the dictionaries. After that, getters read only
 * the dictionaries, while setters and deletes change the dictionary first and then the plugin
 * store. The stored SaveVersion picks which updaters in UpdateSave run; each one rewrites keys
 * through the same public setters, then raises SaveVersion and calls Save, which asks DataManager
 * to synchronize.
 */
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class ValteRixPlayerPrefs {

	/// <summary>
	/// Signature of each version updater. The UpdateSave array holds them so that entry i upgrades
	/// data from SaveVersion i to i+1, and its length is the version a fully upgraded save ends at.
	/// </summary>
	private delegate void UpdateSaveMethod();

	/// <summary>
	/// Repeating key for Encode and Decode: byte i of the data is XORed with secret[i %
	/// secret.Length], so byte 12 uses secret[2]; changing these bytes makes existing files
	/// unreadable.
	/// </summary>
	private static byte[] secret = new byte[]{1, 2, 3, 4, 5, 6, 7, 8, 9, 10};
	private static Dictionary<string, int> integers = null;
	private static Dictionary<string, float> floats = null;
	private static Dictionary<string, string> strings = null;
	/// <summary>
	/// Set at the start of PrepareDictionaries, before any loading, so the SetInt and GetInt calls
	/// that the updaters make during loading see it true and do not restart initialization.
	/// </summary>
	private static bool initd = false;

	/// <summary>
	/// These three paths are built lazily by the saveFilePath, backupPath and tempPath properties.
	/// </summary>
	private static string _saveFilePath = null;
	private static string _backupPath = null;
	private static string _tempPath = null;

	//this delegates should be instances, one for each version update
	private static UpdateSaveMethod[] UpdateSave =
		new UpdateSaveMethod[]{ UpdateSave0To1,
								UpdateSave1To2,
								UpdateSave2To3};

	/// <summary>
	/// Returns the live dictionary itself, not a copy, so changes made through it never reach the
	/// plugin store.
	/// </summary>
	public static Dictionary<string, int> GetIntegersDictionary()
	{
		PrepareDictionaries();
		return integers;
	}

	public static Dictionary<string, float> GetFloatsDictionary()
	{
		PrepareDictionaries();
		return floats;
	}

	public static Dictionary<string, string> GetStringsDictionary()
	{
		PrepareDictionaries();
		return strings;
	}

	public static void Init()
	{
		PrepareDictionaries();
	}

	private static void PrepareDictionaries() 
	{
		if(!initd)
		{
			initd = true;

			SetupEmptyDictionaries();

			// DBInit must run before ConvertSaveFileToDB, because the updaters inside ReadFile and
			// UpdateAndroidSave write through the DBSet methods, which silently skip while
			// dbPlugin is null.
			DBInit();
			ConvertSaveFileToDB();

			// DBConvertVersion loads the store and upgrades it; the following DBToDictionaries
			// reloads so the dictionaries hold exactly what the store has after the updaters'
			// writes.
			DBConvertVersion();
			DBToDictionaries();

			//if everything is empty(meaning no save file and no information in db
			//then it is a new install and it is safe to set the save version to 3 (new save format)
			if (integers != null && floats != null && strings != null
			    && integers.Count == 0 && floats.Count == 0 && strings.Count == 0)
			{
				// Written through SetInt so it reaches the plugin store too; on the next start
				// UpdateSaveVersion reads 3 and runs no updater.
				SetInt("SaveVersion", 3);
			}
		}
	}

	/// <summary>
	/// Imports the file save once. When ReadFile loads a file, every entry is copied to the plugin
	/// store, and the save, temp and backup files are deleted so later starts find no file. The
	/// dictionaries are then emptied because PrepareDictionaries reloads them from the store.
	/// </summary>
	private static void ConvertSaveFileToDB()
	{
		if (ReadFile())
		{
			UpdateAndroidSave();
			SafeDeleteFile(saveFilePath);
			SafeDeleteFile(tempPath);
			SafeDeleteFile(backupPath);

			SetupEmptyDictionaries();
		}
	}

	/// <summary>
	/// Replaces all three dictionaries with fresh copies from the store; any of them becomes null
	/// if the plugin's JSON does not yield a dictionary.
	/// </summary>
	private static void DBToDictionaries() 
	{
		integers = DBGetIntegersDictionary();
		floats = DBGetFloatsDictionary();
		strings = DBGetStringsDictionary();
	}

	private static void SetupEmptyDictionaries() 
	{
		integers = new Dictionary<string, int>();
		floats = new Dictionary<string, float>();
		strings = new Dictionary<string, string>();
	}

	/// <summary>
	/// Installs the caller's dictionaries by reference, with no copy and no write to the plugin
	/// store; UpdateData follows this with UpdateAndroidSave to push them.
	/// </summary>
	public static void SetDictionaries(Dictionary<string, int> i, Dictionary<string, float> f, Dictionary<string, string> s)
	{
		integers = i;
		floats = f;
		strings = s;
	}

	/// <summary>
	/// Memory is updated first, then the store; if the plugin was never started, only memory
	/// changes.
	/// </summary>
	public static void SetInt(string key, int val)
	{
		PrepareDictionaries();
		integers[key] = val;
		DBSetInt(key, val);
	}

	public static void SetFloat(string key, float val)
	{
		PrepareDictionaries();
		floats[key] = val;
		DBSetFloat(key, val);
	}
	
	public static void SetString(string key, string val)
	{
		PrepareDictionaries();
		strings[key] = val;
		DBSetString(key, val);
	}

	/// <summary>
	/// Reads only the in-memory dictionary, so a key that is missing, or stored under another type,
	/// returns 0; after SetFloat("a", 2f), GetInt("a") is 0.
	/// </summary>
	public static int GetInt(string key)
	{
		PrepareDictionaries();
		int ret;
		if(integers.TryGetValue(key, out ret))
			return ret;
		return 0;
	}
	
	/// <summary>
	/// Same lookup with the caller's default: GetInt("StartCountdown", 3) returns 3 when the key is
	/// absent.
	/// </summary>
	public static int GetInt(string key, int val)
	{
		PrepareDictionaries();
		int ret;
		if(integers.TryGetValue(key, out ret))
			return ret;
		return val;

	}

	/// <summary>
	/// Returns 0f for a missing key, the same as a stored zero.
	/// </summary>
	public static float GetFloat(string key)
	{
		PrepareDictionaries();
		float ret;
		if(floats.TryGetValue(key, out ret))
			return ret;
		return default(float);
	}

	public static float GetFloat(string key, float val)
	{
		PrepareDictionaries();
		float ret;
		if(floats.TryGetValue(key, out ret))
			return ret;
		return val;

	}

	/// <summary>
	/// Returns an empty string, not null, for a missing key; the overload taking a default can
	/// return null to tell absence apart.
	/// </summary>
	public static string GetString(string key)
	{
		PrepareDictionaries();
		string ret;
		if(strings.TryGetValue(key, out ret))
			return ret;
		return string.Empty;
	}
	
	public static string GetString(string key, string val)
	{
		PrepareDictionaries();
		string ret;
		if(strings.TryGetValue(key, out ret))
			return ret;
		return val;

	}

	/// <summary>
	/// True if the key exists under any of the three types; one name can exist in several at once
	/// because each type has its own dictionary.
	/// </summary>
	public static bool HasKey(string key)
	{
		return HasIntKey(key) || HasFloatKey(key) || HasStringKey(key);
	}
	
	public static bool HasIntKey(string key)
	{
		PrepareDictionaries();
		return integers.ContainsKey(key);
	}

	public static bool HasFloatKey(string key)
	{
		PrepareDictionaries();
		return floats.ContainsKey(key);
	}
	
	public static bool HasStringKey(string key)
	{
		PrepareDictionaries();
		return strings.ContainsKey(key);
	}

	/// <summary>
	/// Removes the key from all three dictionaries and then asks the store to delete it; keys
	/// absent from memory are ignored there.
	/// </summary>
	public static void DeleteKey(string key)
	{
		PrepareDictionaries();
		if(integers.ContainsKey(key))
			integers.Remove(key);
		if(floats.ContainsKey(key))
			floats.Remove(key);
		if(strings.ContainsKey(key))
			strings.Remove(key);
		DBDeleteKey(key);
	}

	/// <summary>
	/// Removes only the integer entry; a float or string with the same name stays.
	/// </summary>
	public static void DeleteIntKey(string key)
	{
		PrepareDictionaries();
		if(integers.ContainsKey(key))
			integers.Remove(key);
		DBDeleteIntKey(key);
	}

	public static void DeleteFloatKey(string key)
	{
		PrepareDictionaries();
		if(floats.ContainsKey(key))
			floats.Remove(key);
		DBDeleteFloatKey(key);
	}
	
	public static void DeleteStringKey(string key)
	{
		PrepareDictionaries();
		if(strings.ContainsKey(key))
			strings.Remove(key);
		DBDeleteStringKey(key);
	}

	/// <summary>
	/// Swaps in new empty dictionaries rather than clearing the old ones, so a dictionary
	/// previously returned by GetIntegersDictionary keeps its entries; then clears the store.
	/// </summary>
	public static void DeleteAll()
	{
		SetupEmptyDictionaries();
		DBDeleteAll();
	}

	/// <summary>
	/// Returns one value per requested key in the same order, with 0 for missing keys; keys
	/// ["a","x"] with a=5 give [5, 0].
	/// </summary>
	public static List<int> GetIntList(List<string> list)
	{
		PrepareDictionaries();
		List<int> ret = new List<int>();
		for(int i = 0; i < list.Count; i++)
			ret.Add(GetInt(list[i]));
		return ret;
	}

	/// <summary>
	/// Merges into the existing integers rather than replacing them, so keys not in dict stay; the
	/// whole batch goes to the store in one plugin call.
	/// </summary>
	public static void SetIntList(Dictionary<string, int> dict)
	{
		PrepareDictionaries();
		foreach(KeyValuePair<string, int> kvp in dict)
			integers[kvp.Key] = kvp.Value;
		DBSetIntList(dict);
	}

	public static List<float> GetFloatList(List<string> list)
	{
		PrepareDictionaries();
		List<float> ret = new List<float>();
		for(int i = 0; i < list.Count; i++)
			ret.Add(GetFloat(list[i]));
		return ret;
	}

	public static void SetFloatList(Dictionary<string, float> dict)
	{
		PrepareDictionaries();
		foreach(KeyValuePair<string, float> kvp in dict)
			floats[kvp.Key] = kvp.Value;
		DBSetFloatList(dict);
	}

	public static List<string> GetStringList(List<string> list)
	{
		PrepareDictionaries();
		List<string> ret = new List<string>();
		for(int i = 0; i < list.Count; i++)
			ret.Add(GetString(list[i]));
		return ret;
	}

	public static void SetStringList(Dictionary<string, string> dict)
	{
		PrepareDictionaries();
		foreach(KeyValuePair<string, string> kvp in dict)
			strings[kvp.Key] = kvp.Value;
		DBSetStringList(dict);
	}

	public static void Print()
	{
	}

	/// <summary>
	/// Only triggers DataManager synchronization. With useCloud false nothing happens, and this
	/// method writes no local file.
	/// </summary>
	public static void Save(bool useCloud = true)
	{
		if(useCloud)
		{
			DataManager.Instance.SynchronizeData();
		}
	}

	/// <summary>
	/// Built once from Application.persistentDataPath; backupPath and tempPath append "bak" and
	/// "tmp" to this full path, giving gamedata.savbak and gamedata.savtmp beside it.
	/// </summary>
	private static string saveFilePath
	{
		get
		{
			if(_saveFilePath == null)
				_saveFilePath = Application.persistentDataPath + "/gamedata.sav";
			return _saveFilePath;
		}
	}
	
	private static string backupPath
	{
		get
		{
			if(_backupPath == null)
				_backupPath = saveFilePath + "bak";
			return _backupPath;
		}
	}

	
	private static string tempPath
	{
		get
		{
			if(_tempPath == null)
				_tempPath = saveFilePath + "tmp";
			return _tempPath;
		}
	}

	/// <summary>
	/// Loads the file save into the dictionaries and runs the version updaters on it; returns true
	/// only when the save or its backup parses.
	/// </summary>
	private static bool ReadFile()
	{	

		// This is the state SaveFile leaves if it stops between deleting the save and moving temp
		// into place. The backup is copied to temp and then moved, so the save path is filled only
		// by a move.
		if(!File.Exists(saveFilePath) && File.Exists(backupPath)) {
			IntegrationFlurry.Init();
			IntegrationFlurry.LogEvent("ErrorNoSaveFileThereforeRestoringBackup", false);
			SafeDeleteFile(tempPath);
			File.Copy(backupPath, tempPath);
			File.Move(tempPath, saveFilePath);
		}

		// When SDCardChecker.Check() fails or no file exists, start empty; returning false tells
		// ConvertSaveFileToDB there is nothing to import.
		if(!SDCardChecker.Check() || !File.Exists(saveFilePath)) {
			SetupEmptyDictionaries();
			return false;
		}

		// Reads the whole file at once; Decode then changes this buffer in place.
		FileStream file = new FileStream(saveFilePath, FileMode.Open);
		byte[] fileContents = new byte[file.Length];
		file.Read(fileContents, 0, (int)file.Length);
		file.Close();
		
		string dec = Decode(fileContents);
		
		ValterixPlayerPrefsFormatParser parser = new ValterixPlayerPrefsFormatParser();
		// On success the parser's three dictionaries become the live ones and UpdateSaveVersion
		// upgrades them; its SetInt calls also reach the plugin store.
		if(parser.Parse(dec)) {
			integers = parser.integers;
			floats = parser.floats;
			strings = parser.strings;
			UpdateSaveVersion();
			return true;
		}
		
		// corrupted save file, lets try to recover from backup
		if(File.Exists(backupPath)) {
			Debug.LogWarning("Error reading save, trying to read backup.");
			// The backup goes through the same read, decode and parse, reusing the same parser
			// instance.
			file = new FileStream(backupPath, FileMode.Open);
			fileContents = new byte[file.Length];
			file.Read(fileContents, 0, (int)file.Length);
			file.Close();
			dec = Decode(fileContents);
			
			if(parser.Parse(dec)) {
				integers = parser.integers;
				floats = parser.floats;
				strings = parser.strings;
				UpdateSaveVersion();
				Debug.LogWarning("Yay! File recovered from backup!");
				return true;
			}
			// Both copies are unreadable: start empty and report no import, which leaves the files
			// on disk.
			Debug.LogError("Catastrophic failure! Save and backup are corrupted.");
			SetupEmptyDictionaries();
			return false;
		}
				
		Debug.LogError("Catastrophic failure! Save is corrupted and backup not found.");
		SetupEmptyDictionaries();
		return false;
	}

	/// <summary>
	/// Serializes the three dictionaries as tagged sections of key:value pairs joined by '#', in
	/// dictionary enumeration order. Integers {a:1, b:2}, no floats and strings {n:x} give
	/// "&lt;int&gt;a:1#b:2&lt;/int&gt;&lt;float&gt;&lt;/float&gt;&lt;string&gt;n:x&lt;/string&gt;".
	/// </summary>
	public static string PlayerPrefsToString()
	{
		PrepareDictionaries();
		int idx;

		StringBuilder sb = new StringBuilder();
		//integers
		sb.Append("<int>");
		idx = 0;
		// idx counts the pairs written so far, so '#' goes only between pairs and never after the
		// last.
		foreach(var kvp in integers) {
			sb.Append(kvp.Key + ":" + kvp.Value.ToString());
			idx++;
			if(idx < integers.Count)
				sb.Append("#");
		}
		sb.Append("</int>");

		//floats
		sb.Append("<float>");
		idx = 0;
		foreach(var kvp in floats) {
			sb.Append(kvp.Key + ":" + kvp.Value.ToString());
			idx++;
			if(idx < floats.Count)
				sb.Append("#");
		}
		sb.Append("</float>");

		//strings
		sb.Append("<string>");
		idx = 0;
		foreach(var kvp in strings) {
			sb.Append(kvp.Key + ":" + kvp.Value);
			idx++;
			if(idx < strings.Count)
				sb.Append("#");
		}
		sb.Append("</string>");

		return sb.ToString();
	}

	/// <summary>
	/// Returns without writing when SDCardChecker.Check() fails. Otherwise it writes the encoded
	/// text to the backup first, copies backup to temp, deletes the save and moves temp onto the
	/// save path, so the backup holds a complete copy at every later step.
	/// </summary>
	private static void SaveFile() {
		if(!SDCardChecker.Check())
			return;

		string ss = PlayerPrefsToString();
		byte[] se = Encode(ss);

		try {
			FileStream file = new FileStream(backupPath, FileMode.Create, FileAccess.Write);
		    file.Write(se, 0, se.Length);
		    file.Close();
			SafeDeleteFile(tempPath);
			File.Copy(backupPath, tempPath);
            SafeDeleteFile(saveFilePath);
			File.Move(tempPath, saveFilePath);
		} catch (Exception e) {
			Debug.Log(e.StackTrace);
			IntegrationFlurry.Init();
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["message"] = e.Message;
			parameters["typeof"] = e.GetType().ToString();
			IntegrationFlurry.LogEventWithParameters("ErrorDuringSave", parameters, false);
		}
	}

	/// <summary>
	/// ASCII-encodes the text, so characters outside ASCII become '?', then XORs each byte with the
	/// repeating secret; XORing twice with the same byte restores it, which is how Decode reverses
	/// this.
	/// </summary>
	private static byte[] Encode(string text)
	{
		byte[] ret = System.Text.ASCIIEncoding.ASCII.GetBytes (text);
		
		for(int i = 0; i < ret.Length; i++)
			ret[i] ^= secret[i % secret.Length];
		
		return ret;
	}
	
	/// <summary>
	/// Returns empty for an empty array. Data starting with plain "&lt;int&gt;" is taken as
	/// unencoded text; anything else is XORed back in place, which alters the caller's array.
	/// </summary>
	private static string Decode(byte[] binario) 
	{
	    System.Text.Encoding enc = System.Text.Encoding.ASCII;
		if(binario.Length == 0)
			return string.Empty;
		
		//legacy save support(should not exist anymore)
		if(binario[0] == '<' && binario[1] == 'i' && binario[2] == 'n' && binario[3] == 't' && binario[4] == '>')
		{
			return enc.GetString(binario);
		}

		for(int i = 0; i < binario.Length; i++)
			binario[i] ^= secret[i % secret.Length];
				
		return enc.GetString(binario);	
	}

    /// <summary>
    /// Returns true only when a file existed and was deleted.
    /// </summary>
    private static bool SafeDeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
            return true;
        }
        return false;
    }

	/// <summary>
	/// Runs every updater from the stored version to the last. SaveVersion 1 runs UpdateSave1To2
	/// then UpdateSave2To3, a missing SaveVersion reads as 0 and runs all three, and 3 or more runs
	/// none. Each updater sets SaveVersion itself, while the loop keeps its own counter.
	/// </summary>
	private static void UpdateSaveVersion()
	{
		int saveVersion = GetInt("SaveVersion");

		for(int i = saveVersion; i < UpdateSave.Length; i++)
		{
			UpdateSave[i]();
		}
	}

	/// <summary>
	/// Upgrades to version 1. When StartCountdown is 0, the boss count becomes per-boss flags and
	/// the races won move to the next boss's counter: DefeatedBossCount 2 with RacesWon 7 sets
	/// DefeatedBossEscalade and DefeatedBossWraith to 1 and RacesWonForCobra to 7. Counts outside 0
	/// to 4 set no boss keys.
	/// </summary>
	private static void UpdateSave0To1()
	{
		//remove combo-related key
		DeleteKey("EscaladeShown");

		int startCountdown = GetInt("StartCountdown", 3);
		//means the player has raced at least once to be here
		if(startCountdown == 0)
		{
			int defeatedBossCount = GetInt("DefeatedBossCount", 0);
			int racesWon = GetInt("RacesWon", 0);

			switch(defeatedBossCount)
			{
				case 0:
					SetInt("RacesWonForEscalade", racesWon);
					break;
				case 1:
					SetInt("DefeatedBossEscalade", 1);
					SetInt("RacesWonForWraith", racesWon);
					break;
				case 2:
					SetInt("DefeatedBossEscalade", 1);
					SetInt("DefeatedBossWraith", 1);
					SetInt("RacesWonForCobra", racesWon);
					break;
				case 3:
					SetInt("DefeatedBossEscalade", 1);
					SetInt("DefeatedBossWraith", 1);
					SetInt("DefeatedBossCobra", 1);
					SetInt("RacesWonForTesla", racesWon);
					break;
				case 4:
					SetInt("DefeatedBossEscalade", 1);
					SetInt("DefeatedBossWraith", 1);
					SetInt("DefeatedBossCobra", 1);
					SetInt("DefeatedBossTesla", 1);
					SetInt("RacesWonForNone", racesWon);
					break;
			}

			//to make boss pass show up when player get back into the game
			//this will make the game assume there is something to show on boss pass
			SetInt("HasBossToShow", 1);
		}

		SetInt("SaveVersion", 1);
		// Save() with its default argument asks DataManager to synchronize after every upgrade
		// step.
		Save();
	}
	
	/// <summary>
	/// Upgrades to version 2. When mask index 3 of OwnedWeapons is set and index 4 is not, as read
	/// by CarOwnedData.getMaskIndex, ownership moves to 4, the two weapon levels swap and weapon 4
	/// becomes current. Other saves only get the version bump.
	/// </summary>
	private static void UpdateSave1To2()
	{
		//ShockChaos(4) was unlocked instead of TrojanMissile(3), so it is necessary a fix
		int ownedWeapons = GetInt("OwnedWeapons", 1);

		bool trojanOwned = CarOwnedData.getMaskIndex(ownedWeapons, 3);
		bool shocChaosOwned = CarOwnedData.getMaskIndex(ownedWeapons, 4);

		if(trojanOwned && ! shocChaosOwned)
		{
			CarOwnedData.setMaskIndex(ref ownedWeapons, 3, false);
			CarOwnedData.setMaskIndex(ref ownedWeapons, 4, true);
			SetInt("OwnedWeapons", ownedWeapons);
			int trojanLevel = GetInt("WeaponLevel3", 0);
			int shockLevel = GetInt("WeaponLevel4", 0);
			SetInt("WeaponLevel3", shockLevel);
			SetInt("WeaponLevel4", trojanLevel);
			SetInt("CurrentWeapon", 4);
		}

		SetInt("SaveVersion", 2);
		Save();
	}

	/// <summary>
	/// Upgrades to version 3. Per-car integer and color keys collapse into one string per field,
	/// and KEY_PREFIX is stripped from ranking keys. The counts come from stored keys, so a missing
	/// count reads as 0 and no per-car keys are read.
	/// </summary>
	private static void UpdateSave2To3()
	{
		int count = GetInt(Serialization.CAR_DATA_COUNT);
		IntArrayCarDataToString(count, Serialization.OLD_CAR_INDEX, Serialization.CAR_INDEX);
		IntArrayCarDataToString(count, Serialization.OLD_STRIP_INDEX, Serialization.STRIP_INDEX);
		IntArrayCarDataToString(count, Serialization.OLD_DECAL_INDEX, Serialization.DECAL_INDEX);
		IntArrayCarDataToString(count, Serialization.OLD_ACCESSORIES_MASK, Serialization.ACCESSORIES_MASK);
		IntArrayCarDataToString(count, Serialization.OLD_SPEED_UPGRADE_LEVEL, Serialization.SPEED_UPGRADE_LEVEL);
		IntArrayCarDataToString(count, Serialization.OLD_BOOST_UPGRADE_LEVEL, Serialization.BOOST_UPGRADE_LEVEL);
		IntArrayCarDataToString(count, Serialization.OLD_ARMOR_UPGRADE_LEVEL, Serialization.ARMOR_UPGRADE_LEVEL);
		IntArrayCarDataToString(count, Serialization.OLD_WHEEL_INDEX, Serialization.WHEEL_INDEX);
		IntArrayCarDataToString(count, Serialization.OLD_WEAPON_INDEX, Serialization.WEAPON_INDEX);
		IntArrayCarDataToString(count, Serialization.OLD_WEAPON_LEVEL, Serialization.WEAPON_LEVEL);
		IntArrayCarDataToString(count, Serialization.OLD_COLOR_INDEX, Serialization.COLOR_INDEX);

		ColorArrayCarDataToString(count);

		int ownedCount = GetInt(Serialization.CAR_OWNED_DATA_COUNT);
		IntArrayCarOwnedDataToString(ownedCount, Serialization.OLD_CAR_IS_OWNED, Serialization.CAR_IS_OWNED);
		IntArrayCarOwnedDataToString(ownedCount, Serialization.OLD_OWNED_DECALS_MASK, Serialization.OWNED_DECALS_MASK);
		IntArrayCarOwnedDataToString(ownedCount, Serialization.OLD_OWNED_STRIPS_MASK, Serialization.OWNED_STRIPS_MASK);
		IntArrayCarOwnedDataToString(ownedCount, Serialization.OLD_OWNED_ACCESSORIES_MASK, Serialization.OWNED_ACCESSORIES_MASK);

		//remove prefix from old keys
		RemovePrefixFromKey(ValterixPlayer.WIN_STREAK_KEY);
		RemovePrefixFromKey(ValterixPlayer.WIN_STREAK_COUNT_KEY);
		RemovePrefixFromKey(ValterixPlayer.RANK_IN_LEAGUE_KEY);
		RemovePrefixFromKey(ValterixPlayer.RANK_RELATIVE_KEY);
		RemovePrefixFromKey(ValterixPlayer.RANK_LAST_SEASON_KEY);
		RemovePrefixFromKey(ValterixPlayer.SEASON_ID_KEY);
		RemovePrefixFromKey(ValterixPlayer.LEAGUE_KEY);
		RemovePrefixFromKey(ValterixPlayer.LAST_LEAGUE_KEY);
		RemovePrefixFromKey(ValterixPlayer.BEST_RANK_IN_BEST_LEAGUE_KEY);
		RemovePrefixFromKey(ValterixPlayer.BEST_LEAGUE_KEY);
		RemovePrefixFromKey(ValterixPlayer.WINS_KEY);
		RemovePrefixFromKey(ValterixPlayer.KILLS_KEY);
		RemovePrefixFromKey(ValterixPlayer.TOP_50_KEY);
		RemovePrefixFromKey(ValterixPlayer.SCORE_KEY);
		RemovePrefixFromKey(ValterixPlayer.POINTS_TO_NEXT_LEAGUE);
		RemovePrefixFromKey(ValterixPlayer.RUNS_KEY);
		RemovePrefixFromKey(ValterixPlayer.PODIUM_RUNS_KEY);
		RemovePrefixFromKey(ValterixPlayer.BEST_TIME_KEY);
		RemovePrefixFromKey(ValterixPlayer.DAYS_LEFT_KEY);
		RemovePrefixFromKey(ValterixPlayer.RACE_COUNT_KEY);
		RemovePrefixFromKey(ValterixPlayer.PODIUM_COUNT_KEY);
		RemovePrefixFromKeyAndStringfy(ValterixPlayer.RECORD_IN_TRACK_KEY);
		RemovePrefixFromKeyAndStringfy(ValterixPlayer.SCORE_IN_TRACK_KEY);
		//save it
		SetInt("SaveVersion", 3);
		Save();
	}

	/// <summary>
	/// Parses comma-separated integers as written by the version 3 updaters; null or empty gives an
	/// empty array, and unparsable entries become 0, so "5,x,7" gives [5, 0, 7].
	/// </summary>
	public static int[] StringToIntArray(string data)
	{
		if(string.IsNullOrEmpty(data))
			return new int[0];

		string[] split = data.Split(new char[1]{','});
		int[] converted = new int[split.Length];

		for(int i = 0; i < split.Length; i++)
		{
			int temp = 0;
			int.TryParse(split[i], out temp); 
			converted[i] = temp;
		}

		return converted;
	}

	/// <summary>
	/// Joins the integers at CAR_DATA+index+oldKey for index 0 to count-1 into one comma string
	/// under key, reading absent keys as 0; count 3 with values 5, absent, 7 gives "5,0,7". The old
	/// keys are deleted only after the new string is stored.
	/// </summary>
	private static void IntArrayCarDataToString(int count, string oldKey, string key)
	{
		string v = string.Empty;

		for(int num = 0; num < count; num++)
		{
			string k = Serialization.CAR_DATA + num;
			int temp = GetInt(k + oldKey);
			string delimiter = (num == 0 ? string.Empty : ",");
			v += delimiter + temp;
		}

		SetString(key, v);

		for(int num = 0; num < count; num++)
		{
			string k = Serialization.CAR_DATA + num;
			DeleteIntKey(k + oldKey);
		}
	}

	/// <summary>
	/// Works like IntArrayCarDataToString for color strings, but joins them with ';' and reads
	/// through GetString, so an absent color becomes an empty segment, as in "a;;b".
	/// </summary>
	private static void ColorArrayCarDataToString(int count)
	{
		string v = string.Empty;
		
		for(int num = 0; num < count; num++)
		{
			string k = Serialization.CAR_DATA + num;
			string temp = GetString(k + Serialization.OLD_COLOR);
			string delimiter = (num == 0 ? string.Empty : ";");
			v += delimiter + temp;
		}
		
		SetString(Serialization.COLOR, v);
		
		for(int num = 0; num < count; num++)
		{
			string k = Serialization.CAR_DATA + num;
			DeleteStringKey(k + Serialization.OLD_COLOR);
		}
	}

	/// <summary>
	/// Same scheme as IntArrayCarDataToString, but keyed by CAR_OWNED_DATA and driven by the
	/// owned-data count.
	/// </summary>
	private static void IntArrayCarOwnedDataToString(int count, string oldKey, string key)
	{
		string v = string.Empty;
		
		for(int num = 0; num < count; num++)
		{
			string k = Serialization.CAR_OWNED_DATA + num;
			int temp = GetInt(k + oldKey);
			string delimiter = (num == 0 ? string.Empty : ",");
			v += delimiter + temp;
		}
		
		SetString(key, v);
		
		for(int num = 0; num < count; num++)
		{
			string k = Serialization.CAR_OWNED_DATA + num;
			DeleteIntKey(k + oldKey);
		}
	}

	/// <summary>
	/// Moves the integer at KEY_PREFIX+key to key and the one at KEY_PREFIX+key+RANDOM_KEY to
	/// key+RANDOM_KEY; absent old keys still write 0 under the new names.
	/// </summary>
	private static void RemovePrefixFromKey(string key)
	{
		string randomKey = key + ValterixPlayer.RANDOM_KEY;
		string oldKeyServer = ValterixPlayer.KEY_PREFIX + key;
		string oldKeyRandom = ValterixPlayer.KEY_PREFIX + randomKey;
		
		int temp = GetInt (oldKeyServer);
		int temp2 = GetInt (oldKeyRandom);
		
		SetInt (key, temp);
		SetInt (randomKey, temp2);
		
		DeleteIntKey (oldKeyServer);
		DeleteIntKey (oldKeyRandom);
	}
	
	/// <summary>
	/// For slots 0 to 12, reads the prefixed per-slot value and its RANDOM_KEY twin, then stores
	/// two comma strings of 13 values each under key and key+RANDOM_KEY, with absent slots as 0.
	/// The old per-slot keys are deleted after both strings are written.
	/// </summary>
	private static void RemovePrefixFromKeyAndStringfy(string key)
	{
		int count = 13;
		string keyValues = string.Empty;
		string randomKeyValues = string.Empty;
		
		for(int i = 0; i < count; i++)
		{
			string randomKey = key + i + ValterixPlayer.RANDOM_KEY;
			string oldKeyServer = ValterixPlayer.KEY_PREFIX + key + i;
			string oldKeyRandom = ValterixPlayer.KEY_PREFIX + randomKey;
			string d = (i == 0 ? string.Empty : ",");
			
			int temp = GetInt (oldKeyServer);
			int temp2 = GetInt (oldKeyRandom);
			
			keyValues += d + temp;
			randomKeyValues += d + temp2;
		}
		
		SetString (key, keyValues);
		SetString (key + ValterixPlayer.RANDOM_KEY, randomKeyValues);
		
		for(int i = 0; i < count; i++)
		{
			string randomKey = key + i + ValterixPlayer.RANDOM_KEY;
			string oldKeyServer = ValterixPlayer.KEY_PREFIX + key + i;
			string oldKeyRandom = ValterixPlayer.KEY_PREFIX + randomKey;
			
			DeleteIntKey (oldKeyServer);
			DeleteIntKey (oldKeyRandom);
		}
	}

	#region database

	/// <summary>
	/// Handle to the Java plugin class; null until DBInit, and every DBSet and DBDelete method
	/// returns without action while it is null.
	/// </summary>
	private static AndroidJavaClass dbPlugin = null;

	/// <summary>
	/// Creates the plugin class once and passes it the current Unity activity from
	/// UnityPlayer.currentActivity; later calls do nothing.
	/// </summary>
	public static void DBInit()
	{
	    if(dbPlugin == null)
		{
			dbPlugin = new AndroidJavaClass ("com.valterix.playerprefs.ValterixPlayerPrefs");
			AndroidJavaObject activity;
			AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			dbPlugin.CallStatic("Init", activity);
		}
	}

	/// <summary>
	/// Sends the keys as a JSON array and reads back a JSON array; each element is unboxed as
	/// double and truncated to int, so 3.0 becomes 3.
	/// </summary>
	public static List<int> DBGetIntList(List<string> list)
	{
		string json = Json.jsonEncode(new ArrayList(list));
		json = dbPlugin.CallStatic<string>("getIntList", json);

		List<object> ret = json.listFromJson();
		List<int> ans = new List<int>();
		foreach(double d in ret)
			ans.Add ((int)d);
		return ans;
	}

	/// <summary>
	/// Turns the store's JSON object into an integer dictionary; each value is cast to string and
	/// parsed, and unparsable values become 0. Returns null when the JSON does not yield a
	/// dictionary.
	/// </summary>
	public static Dictionary<string, int> DBGetIntegersDictionary()
	{
		string json = dbPlugin.CallStatic<string>("getIntegersDictionary");
		Dictionary<string, int> ans = new Dictionary<string, int>();
		Dictionary<string, object> ret = json.dictionaryFromJson();
		if (ret != null) {
			foreach(string s in ret.Keys)
			{
				int i = 0;
				int.TryParse((string)ret[s], out i);
				ans[s] = i;
			}
			return ans;
		}
		return null;
	}

	/// <summary>
	/// Parses with the invariant culture so "1.5" reads as 1.5 whatever the device locale;
	/// unparsable values become 0.
	/// </summary>
	public static Dictionary<string, float> DBGetFloatsDictionary()
	{
		string json = dbPlugin.CallStatic<string>("getFloatsDictionary");
		Dictionary<string, float> ans = new Dictionary<string, float>();
		Dictionary<string, object> ret = json.dictionaryFromJson();
		if (ret != null) {
			foreach(string s in ret.Keys)
			{
				float i = 0;
				float.TryParse((string)ret[s], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out i);
				ans[s] = i;
			}
			return ans;
		}
		return null;
	}

	/// <summary>
	/// Copies each value as a string; returns null when the JSON does not yield a dictionary.
	/// </summary>
	public static Dictionary<string, string> DBGetStringsDictionary()
	{
		string json = dbPlugin.CallStatic<string>("getStringsDictionary");
		Dictionary<string, string> ans = new Dictionary<string, string>();
		Dictionary<string, object> ret = json.dictionaryFromJson();
		if (ret != null) {
			foreach(string s in ret.Keys)
			{
				ans[s] = (string)ret[s];
			}
			return ans;
		}
		return null;
	}

	/// <summary>
	/// Skips silently when the plugin was never started; the memory write in SetInt has already
	/// happened.
	/// </summary>
	public static void DBSetInt(string key, int val)
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("setIntValue", key, val);
	}

	/// <summary>
	/// Copies the dictionary into a Hashtable so Prime31's toJson can serialize it as one JSON
	/// object for a single plugin call.
	/// </summary>
	public static void DBSetIntList(Dictionary<string, int> list)
	{
		if(dbPlugin == null)
			return;
		Hashtable ht = new Hashtable(list);
		dbPlugin.CallStatic("setIntList", ht.toJson());
	}
	
	public static void DBSetFloat(string key, float val)
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("setFloatValue", key, val);
	}
	
	public static void DBSetFloatList(Dictionary<string, float> list)
	{
		if(dbPlugin == null)
			return;
		Hashtable ht = new Hashtable(list);
		dbPlugin.CallStatic ("setFloatList", ht.toJson());
	}

	public static void DBSetString(string key, string val)
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("setStringValue", key, val);
	}
	
	public static void DBSetStringList(Dictionary<string, string> list)
	{
		if(dbPlugin == null)
			return;
		Hashtable ht = new Hashtable(list);
		dbPlugin.CallStatic ("setStringList", ht.toJson());
	}

	public static void DBDeleteAll()
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("deleteAll");
	}

	public static void DBDeleteKey(string key)
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("deleteKey", key);
	}
	
	public static void DBDeleteIntKey(string key)
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("deleteIntKey", key);
	}

	public static void DBDeleteFloatKey(string key)
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("deleteFloatKey", key);
	}

	public static void DBDeleteStringKey(string key)
	{
		if(dbPlugin == null)
			return;
		dbPlugin.CallStatic("deleteStringKey", key);
	}

	/// <summary>
	/// Upgrades data already in the store: the updaters read through GetInt, so the store must be
	/// loaded into the dictionaries first, and they write back through SetInt to both.
	/// </summary>
	public static void DBConvertVersion()
	{
		DBToDictionaries();
		//no dictionary from the store, or nothing in it (a new install): there is no old save to convert
		if (integers != null && floats != null && strings != null
		    && integers.Count + floats.Count + strings.Count > 0)
			UpdateSaveVersion();
	}
	
	/// <summary>
	/// Pushes each in-memory entry to the store one call at a time; store keys absent from memory
	/// are left in place.
	/// </summary>
	private static void UpdateAndroidSave()
	{
		foreach(var kvp in integers)
			DBSetInt(kvp.Key, kvp.Value);
		
		foreach(var kvp in floats)
			DBSetFloat(kvp.Key, kvp.Value);
		
		foreach(var kvp in strings)
			DBSetString(kvp.Key, kvp.Value);
	}
	#endregion

	/// <summary>
	/// Installs externally supplied dictionaries as the live data, upgrades them if their
	/// SaveVersion is older, and writes every entry to the plugin store. Save(false) then skips
	/// synchronization, although any updater that ran has already called Save() with
	/// synchronization.
	/// </summary>
	public static void UpdateData(Dictionary<string, int> integersDictionary, Dictionary<string, float> floatsDictionary,
	                              Dictionary<string, string> stringsDictionary)
	{
		ValteRixPlayerPrefs.SetDictionaries(integersDictionary, floatsDictionary, stringsDictionary);
		ValteRixPlayerPrefs.UpdateSaveVersion();
		ValteRixPlayerPrefs.UpdateAndroidSave();
		ValteRixPlayerPrefs.Save(false);
	}
}
