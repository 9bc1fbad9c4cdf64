/*
 * Starts the game from the preloader and checks what the first start leaves saved. It covers the
 * version and the intro flag, a sound volume read back under a comma-decimal culture, and a unique
 * id that differs on each new install. World.Restart keeps the saved data between starts, while
 * World.Fresh gives a new data folder, so the next start is a first start again.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class StartTests
{
    private static void Start()
    {
        Scenes.PreLoader();
        // The main menu alone is not enough: loading must also have finished before the saved keys
        // are read.
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
    }

    [Fact]
    public void TheGameStartsIntoTheMainMenuAndFindsItsSavedKeysOnTheNextStart()
    {
        World.Fresh();
        Start();
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal("1.4.6", ValteRixPlayerPrefs.GetString("Version"));
        Assert.Equal(1, ValteRixPlayerPrefs.GetInt("PlayedIntroFromYoutube"));

        World.Restart();
        // This is read before the second start, so the value comes from the saved data and not
        // from code run again.
        Assert.Equal(1, ValteRixPlayerPrefs.GetInt("PlayedIntroFromYoutube"));
        Start();
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void TheSavedSoundVolumeIsReadBackOnAPhoneWithACommaDecimalSeparator()
    {
        World.Fresh();
        Start();
        // The volume is saved under the default culture and read back under de-DE, where 0.3 would
        // be written 0,3.
        ValteRixPlayerPrefs.SetFloat("SFXVolume", 0.3f);
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            World.Restart();
            Start();
            Assert.Equal(0.3f, AudioListener.volume);
        }
        finally
        {
            // Restored in finally so a failed assertion doesn't leave later tests running under
            // de-DE.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void EachFirstStartSavesItsOwnUniqueId()
    {
        World.Fresh();
        Start();
        string first = ValteRixPlayerPrefs.GetString("UniqueId");
        World.Fresh();
        Start();
        // The id must be 32 characters long, and the second fresh install must not reuse the first
        // install's id.
        Assert.Equal(32, first.Length);
        Assert.NotEqual(first, ValteRixPlayerPrefs.GetString("UniqueId"));
    }
}
