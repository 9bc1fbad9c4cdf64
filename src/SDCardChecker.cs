/*
 * Tells whether the save folder (Application.persistentDataPath, on the SD card on many phones)
 * can be written: it creates the folder if needed and writes and deletes a small probe file.
 * ValteRixPlayerPrefs skips reading and writing the save file when it cannot.
 */
using System;
using System.IO;
using UnityEngine;

public static class SDCardChecker
{
    private const string probeFileName = "/sdcheck.tmp";

    public static bool Check()
    {
        try
        {
            string folder = Application.persistentDataPath;
            Directory.CreateDirectory(folder);
            string probe = folder + probeFileName;
            File.WriteAllText(probe, "ok");
            File.Delete(probe);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Save folder is not writable: " + e.Message);
            return false;
        }
    }
}
