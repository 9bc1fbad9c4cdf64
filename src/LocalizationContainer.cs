/*
 * The string table of one language, an asset named Loc<Language> in Resources. Each entry pairs
 * a key (a Messages name) with its text; Localization reads the table through getDictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationContainer : ScriptableObject
{
    [System.Serializable]
    public class Entry
    {
        public string key;
        public string value;
    }

    public Entry[] entries;

    public SortedDictionary<string, string> getDictionary()
    {
        SortedDictionary<string, string> dictionary = new SortedDictionary<string, string>();
        foreach (Entry entry in entries)
        {
            dictionary[entry.key] = entry.value;
        }
        return dictionary;
    }
}
