/*
 * Drives the race's pause menu through the back key and its controls. Each test first starts a
 * race with RaceTests.StartRace.
 */
using UnityEngine;
using Xunit;

public class PauseTests
{
    // The phone's back key during the race opens the pause menu.
    private static PauseGUI Pause()
    {
        // Holds Escape for one frame and releases it on the next. The second Escape press closes
        // the menu, so the result is null then.
        Input.SetKey(KeyCode.Escape, true);
        HostLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
        HostLoop.Frame();
        return Object.FindObjectOfType<PauseGUI>();
    }

    private static void Tap(PauseGUI pause, string control)
    {
        // The control is looked up by path under the pause menu.
        pause.transform.Find(control).GetComponent<AutoSpriteControlBase>().Tap();
    }

    [Fact]
    public void ThePauseStopsTheRaceSetsTheControlsAndTheSoundAndResumes()
    {
        World.Fresh();
        RaceTests.StartRace(2, new DriverProfile());
        AudioSource engine = GameObject.Find("engine").audio;
        Assert.True(engine.isPlaying);

        PauseGUI pause = Pause();
        Assert.True(PauseGUI.isPaused);
        Assert.Equal(0f, Time.timeScale);
        // The pause also silences the engine sound.
        Assert.False(engine.isPlaying);
        HostLoop.Frame();
        // The ShowNames control is checked as absent after a frame of the menu.
        Assert.Null(pause.transform.Find("ShowNames"));

        pause.transform.Find("SoundEffectsPanel/Slider").GetComponent<UISlider>().SlideTo(0.3f);
        // The sound effects slider sets the listener volume directly.
        Assert.Equal(0.3f, AudioListener.volume);
        // Choosing the accelerometer scheme stores InputConfig 2 and swaps InputConfig1's object
        // for InputConfig2's.
        Tap(pause, "AccelerometerPanel/AccelerometerSlider");
        Assert.Equal(2, ValteRixPlayerPrefs.GetInt("InputConfig"));
        Assert.NotNull(Object.FindObjectOfType(typeof(InputConfig2)));
        Assert.Null(Object.FindObjectOfType(typeof(InputConfig1)));

        Tap(pause, "Resume");
        HostLoop.Frame();
        Assert.False(PauseGUI.isPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(engine.isPlaying);
        // The volume chosen during the pause has been saved once the race resumes.
        Assert.Equal(0.3f, ValteRixPlayerPrefs.GetFloat("SFXVolume"));
        Assert.Null(Object.FindObjectOfType(typeof(PauseGUI)));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheBackKeyClosesThePauseAndGivesBackMultiTouch()
    {
        World.Fresh();
        RaceTests.StartRace(2, new DriverProfile());
        Pause();
        // Multi-touch is off while the menu is open and comes back on when the back key closes it.
        Assert.False(Input.multiTouchEnabled);
        Assert.Null(Pause());
        Assert.False(PauseGUI.isPaused);
        Assert.True(Input.multiTouchEnabled);
    }

    [Fact]
    public void RestartRunsTheRaceAgainAndExitGoesBackToTheGarage()
    {
        World.Fresh();
        RaceControl race = RaceTests.StartRace(2, new DriverProfile());

        Tap(Pause(), "Restart");
        // Restart must bring up a new RaceControl, not the old one, that is running again with the
        // time scale back to 1.
        Assert.True(HostLoop.RunUntil(() => RaceControl.instance != null && RaceControl.instance != race && RaceControl.instance.IsRunning(), 3000));
        Assert.Equal(1f, Time.timeScale);

        Tap(Pause(), "Exit");
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.Garage && Application.loadedLevelName == "Garage", 600));
        Assert.Empty(HostLoop.Errors);
    }
}
