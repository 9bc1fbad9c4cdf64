/*
 * Looks up localized strings by key in a table that is loaded lazily on first use. The table comes
 * from a resource named after the system language, with English as the fallback. On each lookup,
 * the two-character sequence backslash-n in the stored text is turned into a real newline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class Localization {

    /// <summary>
    /// Null until the first successful load. It stays null if neither language loads, so the next
    /// lookup tries loading again.
    /// </summary>
    private static SortedDictionary<string, string> dict;

    /// <summary>
    /// Uses the enum member's name as the key, so enum names must match the table's keys.
    /// </summary>
    public static string get(Messages key) {
        return get(key.ToString());
    }

    public static string get(String key) {
        if (dict == null) {
            initializeDictionary();
        }
        if (dict == null) {
            Debug.LogError("U r doin't wrong dude!");
        }
        // A key absent from the table makes the indexer throw KeyNotFoundException.
        return dict[key].Replace("\\n", "\n");
    }

    private static void initializeDictionary() {
		// When changing this code, make sure it still works both in the editor and on Android.
        string path = "Assets" + Path.DirectorySeparatorChar + "Localization"
            + Path.DirectorySeparatorChar + "Resources"
            + Path.DirectorySeparatorChar + "Loc" 
            + Application.systemLanguage  + ".asset";

        // Only the file name part of the path is used, so on a French system the resource loaded
        // is LocFrench.
        LocalizationContainer localizationObject = (LocalizationContainer) Resources.Load(Path.GetFileNameWithoutExtension(path), typeof(LocalizationContainer));
        

        if (localizationObject == null) {
            Debug.LogError("Language Not Supported Yet. Using English instead.");
            path = "Assets" + Path.DirectorySeparatorChar + "Localization"
                + Path.DirectorySeparatorChar + "Resources"
                + Path.DirectorySeparatorChar + "Loc"
                + SystemLanguage.English + ".asset";
            localizationObject = (LocalizationContainer)Resources.Load(Path.GetFileNameWithoutExtension(path), typeof(LocalizationContainer));

            if (localizationObject == null) {
                Debug.LogError("Error loading language English");
                return;
            }
            else {
                dict = localizationObject.getDictionary();
                Debug.LogError("English language found.");
            }
        }
        else {
            dict = localizationObject.getDictionary();
        }
    }

}
