/*
 * Runs the tutorial over a chosen track and checks that each of the three taps ends one page and
 * moves the camera to the next. After the last page, the tutorial is counted as watched and the
 * game goes to the race on that track with no logged errors.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void EachTapShowsTheNextPageAndTheLastCountsTheTutorialAndGoesToTheRace()
    {
        World.Fresh();
        Scenes.PreLoader();
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        // What the way into the tutorial would set: nothing in this version does.
        GlobalVars.sceneToLoad = Scenes.TrackScene(3);
        GameManager.Instance.GotoState(GameManager.State.Tutorial);
        Assert.True(HostLoop.RunUntil(() => Application.loadedLevelName == "Tutorial" && !GameManager.Instance.IsLoading, 600));
        TutorialGUI tutorial = Object.FindObjectOfType<TutorialGUI>();

        for (int page = 0; page < 3; page++)
        {
            Assert.True(tutorial.tutorialAnimations[page].isPlaying);
            // Pages sit 30 units apart on x: page 0 at 0, page 1 at 30, page 2 at 60.
            Assert.Equal(30f * page, Camera.main.transform.position.x);
            // A tap is the button held for one frame, then released, with two frames to let the
            // page change.
            Input.SetMouseButton(0, true);
            HostLoop.Frame();
            Input.SetMouseButton(0, false);
            HostLoop.RunFrames(2);
            Assert.False(tutorial.tutorialAnimations[page].isPlaying);
        }
        // Only the third tap ends the tutorial, so the flag and the race state are checked after
        // the loop.
        Assert.Equal(1, ValteRixPlayerPrefs.GetInt("WatchedTutorial"));
        Assert.Equal(GameManager.State.Race, GameManager.Instance.CurrentState);
        Assert.Equal(Scenes.TrackScene(3), GameManager.Instance.CurrentTrack);
        Assert.Empty(HostLoop.Errors);
    }
}
