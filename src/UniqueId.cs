/*
 * Gives the device a 32-character random identifier. It is created on first use, saved in player
 * prefs and cached in memory for later reads.
 */
using System;

public static class UniqueId
{
    private const string AvailableChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

    private static string id = null;
    public static string Id
    { 
        get
        {
            if (id == null)
            {
                string stored = ValteRixPlayerPrefs.GetString("UniqueId");
                // A stored value of any other length is replaced with a newly generated one.
                if (stored.Length == 32)
                {
                    id = stored;
                }
                else
                {
                    id = GenerateString(32);
                    ValteRixPlayerPrefs.SetString("UniqueId", id);
                    ValteRixPlayerPrefs.Save(true);
                }
            }
            return id;
        }
    }

    public static string GenerateString(int len)
    {
        string result = string.Empty;
        for (int i = 0; i < len; i++)
        {
            // Random.Range with integer arguments excludes the upper bound, so the index spans all
            // 62 characters.
            result += AvailableChars[UnityEngine.Random.Range(0, AvailableChars.Length)];
        }
        return result;
    }
}
