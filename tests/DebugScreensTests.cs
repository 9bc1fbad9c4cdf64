/*
 * Drives the game's debug and test scenes through simulated GUI input and frames, then checks what
 * each screen changed in global state, the log, the loaded scene or its own fields. Each test
 * starts from World.Fresh() and loads one scene through Scenes. It then acts with the GUI helpers
 * and advances HostLoop, so the scene's handlers run before anything is asserted. Tests whose
 * screens read GameManager.Instance first let the PreLoader reach the main menu.
 */
using UnityEngine;
using Xunit;

public class DebugScreensTests
{
    [Fact]
    public void TheOptionsToggleSwitchesOpponentNames()
    {
        World.Fresh();
        Scenes.DebugOptions();
        GUI.Click("Display opponent Names");
        // The flag is read only after a frame has run following the click.
        HostLoop.Frame();
        // After World.Fresh() the flag is on, so one click through the toggle leaves it false.
        Assert.False(GlobalVars.displayOpponentNames);
    }

    [Fact]
    public void TheMemoryScreenPrintsObjectsGoesToTheGarageAndEmptiesTheScene()
    {
        World.Fresh();
        Scenes.PreLoader();
        // RunUntil gives up after 600 frames and returns false, which fails the test instead of
        // hanging it.
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu, 600));
        DebugMemoryUse screen = Scenes.DebugMemoryUse();

        GUI.SetTextField("Component", "GameManager");
        GUI.Click("Print");
        // The print's result is written to standard output, so the frame is run inside
        // ConsoleLog.While to capture it.
        Assert.Contains("Found 1 GameManager(s) using 0B", ConsoleLog.While(HostLoop.Frame));

        GUI.Click("Back to Garage");
        // The garage must be fully loaded, not only entered, before textures are counted.
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.Garage && !GameManager.Instance.IsLoading, 600));
        GUI.SetTextField("Component", "Texture2D");
        GUI.Click("Print");
        // Any positive count passes, because the test does not fix how many textures the garage
        // holds.
        Assert.Matches(@"Found [1-9]\d* Texture2D\(s\)", ConsoleLog.While(HostLoop.Frame));

        GUI.Click("Go To Empty Scene");
        // Two frames let the scene change take effect before the level name is read.
        HostLoop.RunFrames(2);
        Assert.Equal("Empty", Application.loadedLevelName);
        Assert.Null(Object.FindObjectOfType<GameManager>());
        // A destroyed Unity object converts to false, so this shows the debug screen outlived the
        // change to the empty scene while the GameManager did not.
        Assert.True(screen);
    }

    [Fact]
    public void TheFpsCounterShowsTheFrameRateEveryHalfSecond()
    {
        World.Fresh();
        HUDFPS hud = Scenes.HUDFPS();
        // At 60 frames per second half a second is 30 frames, so 31 frames guarantee at least one
        // update of the text.
        HostLoop.RunFrames(31);
        Assert.StartsWith("60.00 FPS", hud.guiText.text);
        // The text closes with a memory figure in MB followed by a space.
        Assert.EndsWith("MB ", hud.guiText.text);
        // The colour depends on the measured rate; at the steady 60 it is green.
        Assert.Equal(Color.green, hud.guiText.material.color);
    }

    [Fact]
    public void TheMultiplayerTestStartsTheChosenTrackWithTheChosenSlots()
    {
        World.Fresh();
        Scenes.PreLoader();
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu, 600));
        // Taken before the test scene loads, so the later asserts show the same instance was
        // filled in by it.
        RaceSettings settings = RaceSettings.Instance; // the race settings the game keeps across scenes
        Scenes.MultiplayerTest();
        HostLoop.Frame();

        GUI.SetTextField("Player Name", "Tester");
        GUI.Click("LD_Desert2");
        // "4" sets four cars, and "Slot 2" puts the player at index 1 of settings.cars, as the
        // asserts below check.
        GUI.Click("4");
        GUI.Click("Missile Consumable");
        GUI.Click("Slot 2");
        HostLoop.Frame();

        Assert.Equal("LD_Desert2", Application.loadedLevelName);
        Assert.Equal(GlobalVars.GameMode.Multiplayer, GlobalVars.gameMode);
        Assert.Equal("Tester", GlobalVars.playerName);
        Assert.Equal(4, settings.cars.Length);
        Assert.Equal(ControllerType.LocalPlayer, settings.cars[1].type);
        Assert.True(settings.cars[1].hasMissilesConsumable);
        // The other slots are taken by remote players; slot index 3 is checked as one of them.
        Assert.Equal(ControllerType.RemotePlayer, settings.cars[3].type);
        // RaceControl fills its car list only after the track has loaded, so the test waits up to
        // 60 frames for it.
        Assert.True(HostLoop.RunUntil(() => RaceControl.instance != null && RaceControl.instance.cars != null, 60));
        Assert.Equal(4, RaceControl.instance.cars.Length);
        // The car reported as the player's is the one in the chosen slot, index 1.
        Assert.Same(RaceControl.instance.cars[1], RaceControl.instance.GetPlayerCar());
    }

    [Fact]
    public void TheCarTestSwitchesCarsAndPaintsTheHueSet()
    {
        World.Fresh();
        CarTest test = Scenes.CarTest();
        HostLoop.Frame();
        // ">" steps from the first car to the second, destroying the first car's clone.
        GUI.Click(">");
        HostLoop.Frame();
        Assert.Null(GameObject.Find("Car0(Clone)"));
        Transform car = GameObject.Find("Car1(Clone)").transform;
        // Compared to four decimal places because colours are floats.
        Assert.Equal(0.2f, test.instantiator.GetCar(1).initialColor.r, 4);

        // The rectangle is given in fractions of the screen so it matches the slider wherever the
        // screen size is set.
        GUI.SetSlider(new Rect(0.03f * Screen.width, 0.23f * Screen.height, 0.3f * Screen.width, 0.03f * Screen.height), 0.75f);
        HostLoop.Frame();
        Color front = car.FindChild("BodyGraphics").FindChild("Front").GetComponent<PackedSprite>().color;
        // The expected red channel is the slider value 0.75 less 0.44444445.
        Assert.Equal(0.75f - 0.44444445f, front.r, 4);
        // The paint is written back as the car's initialColor, so it stays with the car.
        Assert.Equal(front, test.instantiator.GetCar(1).initialColor);
    }

    [Fact]
    public void TheMatchmakingClientStartsAndStopsMatchmaking()
    {
        World.Fresh();
        ClientExample client = Scenes.MatchmakingClient();
        GUI.Click("START");
        // Matchmaking is joined asynchronously; up to 60 frames are allowed.
        Assert.True(HostLoop.RunUntil(() => client.manager.state == MatchmakingState.InMatchmakingRoom, 60));
        Assert.Equal(MatchmakingPublicState.Working, client.manager.GetPublicState());
        // No name was typed, so the network player name gets a default that begins with "Player".
        Assert.StartsWith("Player", PhotonNetwork.playerName);
        Assert.NotNull(Object.FindObjectOfType(typeof(MatchmakingPlayer)));

        GUI.Click("STOP");
        // Stopping is expected to settle within 10 frames.
        Assert.True(HostLoop.RunUntil(() => client.manager.GetPublicState() == MatchmakingPublicState.Disabled, 10));
    }

    [Fact]
    public void TheFlurryDebuggerFetchesOffersAndOpensTheCatalog()
    {
        World.Fresh();
        // The offer is queued on the plugin before the debugger scene loads, so GetOffers returns
        // it.
        FlurryPlugin.Offers.Add(new FlurryOffer { imageWidth = 2, imageHeight = 1, imageData = new byte[] { 1, 2, 3 } });
        FlurryDebugger debugger = Scenes.FlurryDebugger();
        GUI.Click("GetOffers");
        GUI.Click("Catalog");
        // The catalog reports itself on standard output, so the frame is captured to find that
        // line.
        Assert.Contains("[Flurry] offer catalog shown blank", ConsoleLog.While(HostLoop.Frame));
        // Assert.Single both checks there is exactly one offer and returns it.
        Assert.Equal(2, Assert.Single(debugger.offers).imageWidth);
        Assert.Equal(new byte[] { 1, 2, 3 }, debugger.offers[0].imageData);
    }

    [Fact]
    public void ThePauseCallerOpensThePauseScreen()
    {
        World.Fresh();
        // The pause screen prefab is handed to the scene, and the button's click instantiates a
        // clone of it.
        Scenes.PauseCaller(HostLoop.NewPrefab("PauseScreen"));
        GUI.Click("I am a button");
        HostLoop.Frame();
        Assert.NotNull(GameObject.Find("PauseScreen(Clone)"));
    }
}
