/*
 * Tests of the career flow from the garage. Each test starts from a reset world, writes saved
 * progress, enters the garage, taps interface objects by path and, where a race starts, runs the
 * host loop until the track has loaded. They check the stage list, the boss button and popups, the
 * race settings handed to the track, and that repeated loads keep the object count steady. The
 * host loop's error list is expected to stay empty.
 */
using System;
using UnityEngine;
using Xunit;

public class CareerTests
{
    /// <summary>
    /// Delegates to the garage tests' tap, so every test file presses buttons the same way.
    /// </summary>
    private static void Tap(string name)
    {
        GarageTests.Tap(name);
    }

    private static bool InRace()
    {
        // The state alone is not enough: the condition also waits for loading to clear, so
        // assertions about the loaded scene run only once the track is up.
        return GameManager.Instance.CurrentState == GameManager.State.Race && !GameManager.Instance.IsLoading;
    }

    // A player past the first three races, with the bosses and wins that `saved` writes.
    private static GarageGUI EnterCareer(Action saved = null)
    {
        // The countdown key is written before `saved` runs, so a test's own callback can still
        // overwrite it.
        return GarageTests.Enter(() =>
        {
            ValteRixPlayerPrefs.SetInt("StartCountdown", 0);
            if (saved != null)
            {
                saved();
            }
        });
    }

    [Fact]
    public void GoListsTheRandomRacesWithTheirRulesAndSchedulesTheBossReminder()
    {
        World.Fresh();
        GarageGUI garage = EnterCareer();

        Tap("BottomList/GoButton");

        Assert.Equal(GarageState.StageSelection, garage.garageState);
        UIScrollList list = GameObject.Find("StageList").GetComponent<UIScrollList>();
        // Five stages are offered; each is checked against the track at its level index.
        Assert.Equal(5, list.Count);
        GameProgression progression = UnityEngine.Object.FindObjectOfType<GameProgression>();
        int special = 0;
        for (int i = 0; i < list.Count; i++)
        {
            RaceDefinition race = list.GetItem(i).gameObject.GetComponent<StageButton>().raceDefinition;
            Assert.Equal(progression.tracks[race.levelIndex].name, race.name);
            special += race.specialRule != SpecialRule.None ? 1 : 0;
        }
        // The races are random, so only a range is asserted: at least one and at most two of the
        // five carry a special rule.
        Assert.InRange(special, 1, 2);
        // Exactly one notification is scheduled after Go.
        Assert.Single(Notifications.Scheduled);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void AStageButtonSetsTheRaceUpWithThePlayersCarAndGoesToItsTrack()
    {
        World.Fresh();
        EnterCareer();
        Tap("BottomList/GoButton");
        UIScrollList list = GameObject.Find("StageList").GetComponent<UIScrollList>();
        StageButton stage = list.GetItem(0).gameObject.GetComponent<StageButton>();
        RaceDefinition race = stage.raceDefinition;
        GameProgression progression = stage.gameProgression;

        // Tapping the list item starts the load; the wait allows up to 600 frames for the race to
        // be reached.
        stage.GetComponent<UIListItem>().Tap();
        Assert.True(HostLoop.RunUntil(InRace, 600));

        Assert.Equal(progression.tracks[race.levelIndex].sceneName, Application.loadedLevelName);
        Assert.Equal(progression.tracks[race.levelIndex].name, RaceSettings.Instance.levelName);
        // The grid holds every enemy plus the player, and the player sits last, at the index equal
        // to the enemy count.
        Assert.Equal(race.enemies.Length + 1, RaceSettings.Instance.cars.Length);
        Assert.Equal(ControllerType.LocalPlayer, RaceSettings.Instance.cars[race.enemies.Length].type);
        // No boss is marked defeated in a fresh save, so the first boss is the one carried into
        // the race.
        Assert.Equal("SubJacker1", RaceSettings.Instance.internalBossName);
        Assert.Equal(race.specialRule, RaceSettings.Instance.specialRule);
    }

    [Fact]
    public void TheBossButtonShowsTheCurrentBossAndOnceNoWinsAreLeftItsRaceGoesThroughThePopup()
    {
        // Rebuilds the world with the first boss beaten and the given number of wins against the
        // second, then opens the stage selection.
        Action<int> enter = won =>
        {
            World.Fresh();
            EnterCareer(() =>
            {
                ValteRixPlayerPrefs.SetInt("DefeatedBossSubJacker1", 1);
                ValteRixPlayerPrefs.SetInt("RacesWonForSubJacker2", won);
            });
            Tap("BottomList/GoButton");
        };
        enter(1);
        Assert.Equal(Localization.get(Messages.BossNameSubJacker2), GameObject.Find("BossButton/BossName").GetComponent<SpriteText>().Text);
        Assert.True(GameObject.Find("AllBoss/subJacker2").active);
        Assert.Null(GameObject.Find("AllBoss/subJacker1"));
        // With one win saved, two are left, so three wins are needed; the button itself stays
        // absent while any wins remain.
        Assert.Equal("2 WINS LEFT", GameObject.Find("BossButton/WinsLeft").GetComponent<SpriteText>().Text);
        Assert.Null(GameObject.Find("BossButton/Button"));

        // With three wins saved none are left, so the boss button appears and opens the popup
        // instead of starting the race.
        enter(3);
        Tap("BossButton/Button");
        BossPopupGUI popup = GameObject.Find("BossPopupSubJacker2(Clone)").GetComponent<BossPopupGUI>();
        Assert.Equal(Localization.get(Messages.BossNameSubJacker2), popup._bossName.Text);
        Assert.Equal(GameManager.State.Garage, GameManager.Instance.CurrentState);

        // Closing the popup is what starts the boss race.
        Tap("BossPopupSubJacker2(Clone)/CurrentGang/Close");
        Assert.True(HostLoop.RunUntil(InRace, 600));
        Assert.Equal(SpecialRule.BossRace, RaceSettings.Instance.specialRule);
        // For the second boss the settings carry rule index 1, car 12 in grid slot 2, and the
        // scene named after track 1.
        Assert.Equal(1, RaceSettings.Instance.specialRuleIndex);
        Assert.Equal(12, RaceSettings.Instance.cars[2].carData.carIndex);
        Assert.Equal(((Track)1).ToString(), Application.loadedLevelName);
    }

    [Fact]
    public void TheBossIntroShowsOnceWhenABossIsToShowAndTheFinalPopupOnceAllGangsAreBeaten()
    {
        World.Fresh();
        EnterCareer(() => ValteRixPlayerPrefs.SetInt("HasBossToShow", 1));
        BossPopupGUI intro = GameObject.Find("BossPopupSubJacker1(Clone)").GetComponent<BossPopupGUI>();
        Assert.Equal(string.Format(Localization.get(Messages.BossToShowStartSubJacker1), 3), intro._mainText.Text);
        // Reading the key back with a default of -1 shows that showing the intro removed it, so it
        // does not show twice.
        Assert.Equal(-1, ValteRixPlayerPrefs.GetInt("HasBossToShow", -1));

        World.Fresh();
        // A single defeated final boss is enough to bring up the all-gangs popup on entry.
        EnterCareer(() => ValteRixPlayerPrefs.SetInt("DefeatedBossTesla", 1));
        Assert.Equal(Localization.get(Messages.GangName5), GameObject.Find("BossPopupAllGangs(Clone)/DefeatedGang/GangName").GetComponent<SpriteText>().Text);
        Tap("BottomList/GoButton");
        Assert.NotNull(GameObject.Find("StagePanel"));
        Assert.Null(GameObject.Find("BossButton"));
        Assert.True(GameManager.Instance.HasPresentedFinalBossesDefeated());

        // Escape is held until the main menu has loaded, then released before returning to the
        // garage.
        Input.SetKey(KeyCode.Escape, true);
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        Input.SetKey(KeyCode.Escape, false);
        GameManager.Instance.GotoState(GameManager.State.Garage);
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.Garage && !GameManager.Instance.IsLoading, 600));
        // Two extra frames give the popup a chance to reappear; it must not, since it was already
        // presented.
        HostLoop.RunFrames(2);
        Assert.Null(GameObject.Find("BossPopupAllGangs(Clone)"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void RacesAndTheGarageLoadedAgainUseTheKeptPrefabs()
    {
        World.Fresh();
        RaceTests.StartRace(2, new DriverProfile());
        int[] counts = new int[2];
        for (int i = 0; i < counts.Length; i++)
        {
            GameManager.Instance.GotoState(GameManager.State.Garage);
            Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.Garage && !GameManager.Instance.IsLoading, 600));
            // Counts every loaded GameObject, assets included, each time the garage is reached;
            // equal counts over two rounds show the race and garage loads add nothing.
            counts[i] = Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length;
            GameManager.Instance.GotoRace(Scenes.TrackScene(2));
            Assert.True(HostLoop.RunUntil(InRace, 600));
        }
        Assert.Equal(counts[0], counts[1]);
        Assert.Empty(HostLoop.Errors);
    }
}
