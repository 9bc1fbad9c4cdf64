/*
 * Reads the text that ValteRixPlayerPrefs.PlayerPrefsToString writes (the save file) and that the
 * matchmaking config server sends:
 *     <int>key:value#key:value</int><float>key:value</float><string>key:value#key:value</string>
 * Each section may be empty. A key ends at the first ':'. Numbers are written with the
 * device's culture; the config server writes floats with a '.', so a float that the device's
 * culture cannot read is read in the invariant culture. String values are written as they are,
 * so a '#' inside one is kept: a piece of the string section without a ':' continues the value
 * before it. Anything else gives false, Parsed false and empty tables.
 */
using System.Collections.Generic;
using System.Globalization;

public class ValterixPlayerPrefsFormatParser
{
    public Dictionary<string, int> integers;
    public Dictionary<string, float> floats;
    public Dictionary<string, string> strings;

    private bool parsed;

    public bool Parsed
    {
        get { return parsed; }
    }

    public ValterixPlayerPrefsFormatParser()
    {
        Clear();
    }

    public bool Parse(string text)
    {
        Clear();
        if (text == null)
        {
            return false;
        }

        text = text.Trim();
        int position = 0;
        string intSection = ReadSection(text, "int", ref position);
        string floatSection = ReadSection(text, "float", ref position);
        string stringSection = ReadLastSection(text, "string", position);
        if (intSection == null || floatSection == null || stringSection == null)
        {
            return false;
        }

        if (!ReadIntegers(intSection) || !ReadFloats(floatSection) || !ReadStrings(stringSection))
        {
            Clear();
            return false;
        }

        parsed = true;
        return true;
    }

    private void Clear()
    {
        integers = new Dictionary<string, int>();
        floats = new Dictionary<string, float>();
        strings = new Dictionary<string, string>();
        parsed = false;
    }

    // Returns what lies between <tag> at position and the next </tag>, and moves position past it;
    // null when the text does not go on with that section.
    private static string ReadSection(string text, string tag, ref int position)
    {
        string open = "<" + tag + ">";
        string close = "</" + tag + ">";
        if (string.CompareOrdinal(text, position, open, 0, open.Length) != 0)
        {
            return null;
        }
        int start = position + open.Length;
        int end = text.IndexOf(close, start, System.StringComparison.Ordinal);
        if (end < 0)
        {
            return null;
        }
        position = end + close.Length;
        return text.Substring(start, end - start);
    }

    // The last section runs to the end of the text, so a string value may hold any character.
    private static string ReadLastSection(string text, string tag, int position)
    {
        string open = "<" + tag + ">";
        string close = "</" + tag + ">";
        if (string.CompareOrdinal(text, position, open, 0, open.Length) != 0
            || !text.EndsWith(close, System.StringComparison.Ordinal)
            || text.Length - close.Length < position + open.Length)
        {
            return null;
        }
        int start = position + open.Length;
        return text.Substring(start, text.Length - close.Length - start);
    }

    private bool ReadIntegers(string section)
    {
        if (section.Length == 0)
        {
            return true;
        }
        foreach (string entry in section.Split('#'))
        {
            string key;
            string value;
            int number;
            if (!SplitEntry(entry, out key, out value)
                || !int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out number))
            {
                return false;
            }
            integers[key] = number;
        }
        return true;
    }

    private bool ReadFloats(string section)
    {
        if (section.Length == 0)
        {
            return true;
        }
        foreach (string entry in section.Split('#'))
        {
            string key;
            string value;
            float number;
            if (!SplitEntry(entry, out key, out value))
            {
                return false;
            }
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
                && !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }
            floats[key] = number;
        }
        return true;
    }

    private bool ReadStrings(string section)
    {
        if (section.Length == 0)
        {
            return true;
        }
        string lastKey = null;
        foreach (string entry in section.Split('#'))
        {
            string key;
            string value;
            if (SplitEntry(entry, out key, out value))
            {
                strings[key] = value;
                lastKey = key;
            }
            else if (lastKey != null && entry.IndexOf(':') < 0)
            {
                strings[lastKey] += "#" + entry;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    private static bool SplitEntry(string entry, out string key, out string value)
    {
        int colon = entry.IndexOf(':');
        if (colon <= 0)
        {
            key = null;
            value = null;
            return false;
        }
        key = entry.Substring(0, colon);
        value = entry.Substring(colon + 1);
        return true;
    }
}
