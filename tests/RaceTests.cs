/*
 * Sets up and drives single-player races. StartRace and CrossFinish also serve the multiplayer and
 * pause tests. StartRace builds the race the way the career does and waits until it runs. Ground,
 * Finger and CrossFinish then stand in for the physics engine and the touch screen by setting
 * wheel contact, making touches at HUD buttons and sending trigger messages. The tests cover the
 * start, the controls, flips, the computer drivers, the track parts, the results, the rating
 * prompt and the dummy leaderboards.
 */
using System;
using UnityEngine;
using Xunit;

public class RaceTests
{
    // The career sets the race up with the player's car, as a stage button does, and goes to the
    // track; the race runs once the camera has shown the grid and the countdown is over.
    public static RaceControl StartRace(int level, DriverProfile ai, SpecialRule rule = SpecialRule.None, int ruleIndex = -1, Action bought = null)
    {
        Scenes.PreLoader();
        // Waits up to 600 frames for the main menu to finish loading.
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        if (bought != null)
        {
            // Runs before the player's car data is read from the inventory, so anything bought
            // here is already part of the car.
            bought();
        }
        CarInstantiator cars = Scenes.CarInstantiatorPrefab();
        // Three enemies share the given driver profile. Together with the player that makes four
        // cars, and the player ends up last, as car 3.
        RaceDefinition race = new RaceDefinition { levelIndex = level, difficultyLevel = 1, specialRule = rule, specialRuleIndex = ruleIndex, enemies = new EnemyCarConfig[3] };
        for (int i = 0; i < race.enemies.Length; i++)
        {
            race.enemies[i] = new EnemyCarConfig { name = "Enemy " + i, startingAIProfile = ai };
        }
        CarDefinition player = new CarDefinition { name = "Player" };
        player.carData = Inventory.GetInstance(cars).GetCarDataForRace(new RaceParameters(RaceParameters.RaceType.Singleplayer, level, rule, ruleIndex));
        RaceSettings.Instance.SetRaceDefinition(player, race, cars);
        // The level name is the level number cast to the Track enum.
        RaceSettings.Instance.levelName = ((Track)level).ToString();
        RaceSettings.Instance.internalBossName = "Boss0";
        GameManager.Instance.GotoRace(Scenes.TrackScene(level));
        // The race gets up to 3000 frames to start running, then two more frames before the
        // controller is returned.
        Assert.True(HostLoop.RunUntil(() => RaceControl.instance != null && RaceControl.instance.IsRunning(), 3000));
        HostLoop.RunFrames(2);
        return RaceControl.instance;
    }

    // What the physics engine does when a car drives through the finish line.
    public static void CrossFinish(GameObject car)
    {
        // Places the car at the finish line's x, 1 unit high, then delivers the trigger message
        // the physics engine would send for its box collider.
        car.transform.position = new Vector3(Scenes.FinishX, 1f, 0f);
        RaceControl.instance.SendMessage("OnTriggerEnter", car.GetComponent<BoxCollider>());
    }

    private static void Ground(GameObject car, bool grounded)
    {
        foreach (WheelCollider wheel in car.GetComponentsInChildren<WheelCollider>())
        {
            // Sets the contact flag on every wheel collider the car has, so the car counts as on
            // the ground or in the air.
            wheel.isGrounded = grounded;
        }
    }

    public static Touch Finger(string button)
    {
        Camera hud = GameObject.Find("HUD").GetComponentInChildren<Camera>();
        // Turns the button's world position into a screen point with the HUD camera, so the touch
        // lands on that button.
        return new Touch { position = hud.WorldToScreenPoint(GameObject.Find(button).transform.position), phase = TouchPhase.Began };
    }

    [Fact]
    public void TheRaceStartsWithTheCarsTheirControllersTheCameraAndTheHud()
    {
        World.Fresh();
        RaceControl race = StartRace(2, new DriverProfile());

        Assert.Equal(4, race.cars.Length);
        GameObject player = race.GetPlayerCar();
        // The player is the last of the four cars and starts in fourth place.
        Assert.Same(race.cars[3], player);
        // The player's car accelerates without any input.
        Assert.Equal(1f, player.GetComponent<CarInput>().accelerate);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(CarControllerAIDriver)).Length);
        Assert.Same(player.transform, Camera.main.GetComponent<CameraControl>().target);
        Assert.Equal("100%", GameObject.Find("Life").GetComponent<SpriteText>().Text);
        Assert.Equal("20", GameObject.Find("Ammo").GetComponent<SpriteText>().Text);
        Assert.Equal("4", GameObject.Find("Place").GetComponent<SpriteText>().Text);
        Assert.NotNull(GameObject.Find("Countdown(Clone)"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheTouchButtonsAndTheTiltDriveTheCar()
    {
        World.Fresh();
        RaceControl race = StartRace(2, new DriverProfile());
        GameObject player = race.GetPlayerCar();
        CarInput input = player.GetComponent<CarInput>();

        Ground(player, true);
        Input.SetTouches(Finger("BreakButton"));
        HostLoop.RunFrames(3);
        Assert.Equal(-1f, input.accelerate);
        // The brake button gives full reverse input and a wheel brake torque of 100.
        Assert.Equal(100f, player.GetComponentInChildren<WheelCollider>().brakeTorque);
        Input.SetTouches();
        HostLoop.RunFrames(30);
        // With no touch, after 30 frames the input is back to full throttle and the car moves
        // forward.
        Assert.Equal(1f, input.accelerate);
        Assert.True(player.rigidbody.velocity.x > 1f);

        // In the air the arrows turn the car; the tilt scheme reads the phone's tilt instead.
        Ground(player, false);
        Input.SetTouches(Finger("CCWArrow"));
        HostLoop.RunFrames(3);
        Assert.Equal(1f, input.rotate);
        Assert.True(player.rigidbody.angularVelocity.z > 0f);
        Input.SetTouches();
        // The released arrow fades below full opacity.
        Assert.True(GameObject.Find("CCWArrow").GetComponent<PackedSprite>().color.a < 1f);
        ValteRixPlayerPrefs.SetFloat("InputOffset", 0.5f);
        CarControllerLocalPlayer.instance.PlayerInputConfig = 2;
        // With an input offset of 0.5, scheme 2 puts the brake button at HudY minus 2.5, to three
        // decimals.
        Assert.Equal(Scenes.HudY - 2.5f, GameObject.Find("BreakButton").transform.position.y, 3);
        Input.SetAcceleration(new Vector3(0.5f, -0.5f, 0f));
        HostLoop.RunFrames(3);
        // In scheme 2, a tilt of (0.5, -0.5) turns the car the other way, giving rotate -1.
        Assert.Equal(-1f, input.rotate);
        Input.SetTouches(Finger("BreakButton"));
        HostLoop.RunFrames(2);
        Assert.Equal(-1f, input.accelerate);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void AFlipInTheAirGivesNitroOnLanding()
    {
        World.Fresh();
        RaceControl race = StartRace(2, new DriverProfile());
        GameObject player = race.GetPlayerCar();
        CarControlNoTorque car = player.GetComponent<CarControlNoTorque>();

        Ground(player, false);
        // 40 steps of 10 degrees make 400 degrees, one full turn and a bit more, which gives
        // exactly one flip.
        for (int i = 0; i < 40; i++)
        {
            player.transform.Rotate(0f, 0f, 10f);
            HostLoop.Frame();
        }
        Ground(player, true);
        // The nitro and the flip message come only after the car lands.
        HostLoop.RunFrames(2);

        Assert.Equal(1, player.GetComponent<CarStatsInRace>().flipCount);
        Assert.True(car.currentBoostTime > 0f);
        Assert.Contains(race.messages.flipPrefabs[0], race.messages.messagesQueue);
    }

    [Fact]
    public void TheComputerDriversRaceAndTheDirectorSwitchesThemBetweenSimulatedAndTrack()
    {
        World.Fresh();
        // The profile's targetPlayerOnly flag is set, so the player is a computer driver's only
        // target.
        RaceControl race = StartRace(2, new DriverProfile { targetPlayerOnly = true });
        GameObject player = race.GetPlayerCar();
        CarControllerAIDriver[] drivers = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(CarControllerAIDriver)), o => (CarControllerAIDriver)o);
        CarControllerAIDriver onTrack = Array.Find(drivers, d => d.index == 0);
        CarControllerAIDriver simulated = Array.Find(drivers, d => d.index == 1);

        // The two hindmost computer cars drive; the first one is moved along the recorded track.
        Assert.Equal(1f, race.cars[1].GetComponent<CarInput>().accelerate);
        Assert.Same(player.GetComponent<PathPrediction>(), simulated.targetEnemy);
        Assert.False(race.cars[0].GetComponent<CarControlNoTorque>().isSimulating);
        // Car 0 is moved along the recorded track rather than driven, and its x must still grow
        // over 300 frames.
        float x = race.cars[0].transform.position.x;
        HostLoop.RunFrames(300);
        Assert.True(race.cars[0].transform.position.x > x);

        // Beyond the detection radius (above it, so that the car stays simulated) the player is no target.
        player.transform.position = race.cars[1].transform.position + new Vector3(0f, 60f, 0f);
        HostLoop.RunFrames(5);
        Assert.Null(simulated.targetEnemy);

        // Far ahead, the two cars behind stop being simulated; back near the first one, it is.
        player.transform.position = new Vector3(150f, 1f, 0f);
        HostLoop.RunFrames(2);
        Assert.False(race.cars[1].GetComponent<CarControlNoTorque>().isSimulating);
        // A car that stops being simulated is also left kinematic.
        Assert.True(race.cars[1].rigidbody.isKinematic);
        player.transform.position = race.cars[0].transform.position - new Vector3(10f, 0f, 0f);
        HostLoop.RunFrames(2);
        Assert.True(race.cars[0].GetComponent<CarControlNoTorque>().isSimulating);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheTrackPartsActOnTheCarsThatReachThem()
    {
        World.Fresh();
        // Drivers whose pathing ability stays above every roll, however the director scales it.
        RaceControl race = StartRace(2, new DriverProfile { pathingAbility = 2f });
        GameObject player = race.GetPlayerCar(), enemy = race.cars[0];
        Collider body = player.GetComponent<BoxCollider>();

        // A computer car on the path point brakes while it is too fast; the invisible boost pushes a slow car.
        player.transform.position = new Vector3(215f, 1f, 0f);
        // The enemy is placed on the path point, and two frames pass before its speed is set.
        enemy.transform.position = GameObject.Find("PathPoint").transform.position;
        HostLoop.RunFrames(2);
        enemy.rigidbody.velocity = new Vector3(20f, 0f, 0f);
        player.rigidbody.velocity = Vector3.zero;
        // The boost trigger is sent directly while the player's car is at rest.
        player.SendMessage("OnTriggerStay", GameObject.Find("InvisibleBoost").collider);
        HostLoop.Frame();
        // Too fast on the path point, the enemy drops its throttle to 0.
        Assert.Equal(0f, enemy.GetComponent<CarInput>().accelerate);
        Assert.True(player.rigidbody.velocity.x > 0f);

        // The player scares the crows up; a car breaks the door.
        Assert.False(GameObject.Find("Crows/Corvos").particleEmitter.enabled);
        GameObject.Find("Crows").SendMessage("OnTriggerEnter", body);
        Assert.True(GameObject.Find("Crows/Corvos").particleEmitter.enabled);
        GameObject door = GameObject.Find("Door");
        door.SendMessage("OnCollisionEnter", new Collision(body));
        HostLoop.Frame();
        // Breaking the door removes its box collider and spawns an explosion.
        Assert.Null(door.GetComponent<BoxCollider>());
        Assert.NotNull(GameObject.Find("DoorExplosion(Clone)"));

        // A landing on the roof is a bad landing; a car that falls through the ground is put back on the track.
        player.transform.Find("Roof").SendMessage("OnTriggerEnter", GameObject.Find("TunnelAvoidance").collider);
        // Any one of the bad-landing messages in the queue counts.
        Assert.Contains(race.messages.messagesQueue, m => Array.IndexOf(race.messages.badLandPrefabs, m) >= 0);
        HostLoop.Frame();
        player.transform.position = new Vector3(260f, -4f, 0f);
        GameObject.Find("TunnelAvoidance").SendMessage("OnTriggerEnter", body);
        // The fallen car is put back 1 unit high at the same x.
        Assert.Equal(new Vector3(260f, 1f, 0f), player.transform.position);
        Assert.Empty(HostLoop.Errors);
    }

    private static ResultInfo Finish(RaceControl race)
    {
        CrossFinish(race.GetPlayerCar());
        Assert.True(HostLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(SingleplayerResult)) != null, 600));
        // 300 extra frames let the result screen finish its work before the ResultInfo is read.
        HostLoop.RunFrames(300);
        return UnityEngine.Object.FindObjectOfType<ResultInfo>();
    }

    [Fact]
    public void AtTheFinishTheResultsPayTheRewardsKeepTheRecordAndPostTheTime()
    {
        World.Fresh();
        // The leaderboard account setting is set for this test only; the finally block clears it
        // so later tests don't see it.
        Environment.SetEnvironmentVariable(LeaderboardService.AccountSetting, "g1;Racer");
        try
        {
            RaceControl race = StartRace(2, new DriverProfile());
            HostLoop.RunFrames(60);
            // An enemy crosses first, so the player finishes second.
            CrossFinish(race.cars[1]);
            HostLoop.RunFrames(60);
            ResultInfo info = Finish(race);

            Assert.Equal(2, info.racePosition);
            Assert.Equal(1500, info.rewardsPosition.cash);
            Assert.Equal(info.raceTime, ValteRixPlayerPrefs.GetInt("LevelBestTime2"));
            // 2000 starting money plus 1500 for second place plus 200, the same 1700 that the
            // TotalCash label shows.
            Assert.Equal(2000 + 1500 + 200, ValteRixPlayerPrefs.GetInt("Money"));
            Assert.Equal(10, ValteRixPlayerPrefs.GetInt("MPMoney"));
            Assert.Equal("1700", GameObject.Find("TotalCash").GetComponent<SpriteText>().Text);
            Assert.Equal(2, ValteRixPlayerPrefs.GetInt("StartCountdown"));
            LeagueListItem best = GameObject.Find("ScoreTop").GetComponentInChildren<LeagueListItem>();
            Assert.Equal("Racer", best.playerName.Text);
            Assert.Equal(ResultScreen.FormatTime(info.raceTime), best.points.Text);
            Assert.Equal((int)RecordBadge.CurrentAllTimeRecord, ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague).hasRecordInLevel[2]);
            Assert.NotEqual("", GlobalVars.suggestion);
            Assert.Empty(HostLoop.Errors);
        }
        finally
        {
            Environment.SetEnvironmentVariable(LeaderboardService.AccountSetting, null);
        }
    }

    [Fact]
    public void AWinWithoutARecordPaysDoubleWithTheCounterfeitMachineAndCountsForTheBoss()
    {
        World.Fresh();
        RaceControl race = StartRace(2, new DriverProfile());
        // The best time is set to 100 after the race has started, and it stays 100 after the win,
        // so the win sets no record.
        ValteRixPlayerPrefs.SetInt("LevelBestTime2", 100);
        ValteRixPlayerPrefs.SetInt("CounterfeitMachine", 1);
        ValteRixPlayerPrefs.SetInt("StartCountdown", 0);
        HostLoop.RunFrames(120);
        ResultInfo info = Finish(race);

        Assert.Equal(1, info.racePosition);
        Assert.Equal(100, ValteRixPlayerPrefs.GetInt("LevelBestTime2"));
        // The 2000 for first place is paid twice with the machine owned, on top of the starting
        // 2000.
        Assert.Equal(2000 + 2 * 2000, ValteRixPlayerPrefs.GetInt("Money"));
        Assert.Equal(1, ValteRixPlayerPrefs.GetInt("RacesWonForBoss0"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheSixthResultScreenWithAWinAsksForARatingAndYeahOpensTheStore()
    {
        World.Fresh();
        RaceControl race = StartRace(2, new DriverProfile());
        // Five screens already shown, so this one is the sixth.
        ValteRixPlayerPrefs.SetInt("ResultScreenShown", 5);
        HostLoop.RunFrames(120);
        Finish(race);

        Assert.Equal(Localization.get(Messages.RatingDialogTitle), AlertDialog.Current.title);
        // Answer 0 is the first button of the rating dialog, and it opens the store page.
        Assert.Contains("OpenURL: market://details?id=", ConsoleLog.While(() => AlertDialog.Answer(0)));
        Assert.Equal(1, ValteRixPlayerPrefs.GetInt("HasRated"));
    }

    [Fact]
    public void TheComputerLeaderboardsShowMadeUpScores()
    {
        // With true, the dummy scores begin with the aliases Friend 0 and Friend 1.
        Assert.Equal(new[] { "Friend 0", "Friend 1" }, SingleplayerResult.CreateDummyScores(true).GetRange(0, 2).ConvertAll(s => s.alias));
    }
}
