// What a track scene would hold: the race control at the finish line with its fireworks, the track
// data the director moves the computer cars along, the car instantiator with the cars and weapons,
// the cameras, the HUD, the music, and the prefabs their fields name (the controllers with the
// touch and tilt controls, the result screen). Every track level loads such a scene.
using System;
using UnityEngine;

public static partial class Scenes
{
    public const float FinishX = 300f;

    // The scene that track level i (GameProgression.tracks[i], RaceDefinition.levelIndex) loads.
    public static string TrackScene(int levelIndex)
    {
        return ((Track)levelIndex).ToString();
    }

    public static void RegisterTracks()
    {
        for (int i = 0; i < (int)Track.Number; i++)
        {
            HostLoop.SceneBuilders[TrackScene(i)] = RaceTrack;
        }
    }

    public static void RaceTrack()
    {
        // Awake first: the HUD's scripts ask for RaceControl.instance when they wake.
        GameObject race = new GameObject("RaceControl");
        race.transform.position = new Vector3(FinishX, 0f, 0f);
        BoxCollider line = race.AddComponent<BoxCollider>();
        line.isTrigger = true;
        line.size = new Vector3(2f, 200f, 20f);
        race.AddComponent<RaceTime>();
        RaceControl control = race.AddComponent<RaceControl>();
        control.carInstantiator = Cars(Inactive("CarInstantiator"));
        control.director = Inactive("Director").AddComponent<Director>();
        control.director.trackData = TrackData();
        control.finish = new Finish[] { Fireworks(FinishX - 5f), Fireworks(FinishX + 5f) };
        control.localPlayerController = LocalPlayerController();
        control.aiPlayerController = HostLoop.NewPrefab("AIController");
        control.aiPlayerController.AddComponent<CarControllerAIDriver>();
        control.resultsPrefab = Results(control.carInstantiator);

        GameObject mainCamera = Inactive("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CameraControl>().finish = control.finish[0].transform;

        GameObject music = Inactive("BGM Control");
        BGMControl bgm = music.AddComponent<BGMControl>();
        bgm.music = Clip("race music", 120f);
        bgm.racingEnd = Clip("race end", 5f);

        GameObject hud = Hud();
        control.messages = hud.transform.Find("Messages").GetComponent<MessageDisplay>();
        foreach (GameObject go in new GameObject[] { control.carInstantiator.gameObject, control.director.gameObject, control.director.trackData.gameObject, control.finish[0].gameObject, control.finish[1].gameObject, mainCamera, music, hud })
        {
            go.SetActiveRecursively(true);
        }
    }

    // One recorded line from behind the start to past the finish, as fast cars drove it.
    private static TrackData TrackData()
    {
        GameObject go = Inactive("TrackData");
        TrackSlice slice = Child(go, "Slice0").AddComponent<TrackSlice>();
        slice.points = new TrackPoint[(int)(FinishX / 5f) + 10];
        for (int i = 0; i < slice.points.Length; i++)
        {
            slice.points[i] = new TrackPoint { position = new Vector2(-15f + 5f * i, 1f), velocity = new Vector2(10f, 0f) };
        }
        go.AddComponent<TrackData>().slices = new TrackSlice[] { slice };
        return go.GetComponent<TrackData>();
    }

    private static Finish Fireworks(float x)
    {
        GameObject go = Inactive("Fireworks");
        go.transform.position = new Vector3(x, 10f, 0f);
        go.AddComponent<ParticleEmitter>().emit = false;
        return go.AddComponent<Finish>();
    }

    // The car instantiator: the sixteen cars (the boss cars 8, 9, 10, 12 and 15), the three money
    // cars, the wheels and the weapons.
    public static CarInstantiator Cars(GameObject go)
    {
        CarInstantiator cars = go.AddComponent<CarInstantiator>();
        GameObject emptyCar = CarPrefab("EmptyCar", false);
        cars.cars = new CarInstantiatorData[16];
        for (int i = 0; i < cars.cars.Length; i++)
        {
            bool boss = i == 8 || i == 9 || i == 10 || i == 12 || i == 15;
            cars.cars[i] = CarData("Car " + i, emptyCar, CarPrefab("Car" + i, true), 20 + 10 * i, boss ? CarType.BOSS : CarType.REGULAR);
        }
        cars.moneyCars = new CarInstantiatorData[3];
        for (int i = 0; i < cars.moneyCars.Length; i++)
        {
            GameObject moneyCar = CarPrefab("MoneyCar" + i, true);
            moneyCar.GetComponent<Destructible>().type = DestructibleType.MoneyCarSmall + i;
            cars.moneyCars[i] = CarData("Money car " + i, null, moneyCar, 20 + 20 * i, CarType.REGULAR);
        }
        cars.wheels = new Transform[3];
        for (int i = 0; i < cars.wheels.Length; i++)
        {
            GameObject wheel = HostLoop.NewPrefab("Wheels" + i);
            Child(wheel, "Wheel").tag = "Rotate";
            cars.wheels[i] = wheel.transform;
        }
        cars.weapons = Weapons();
        cars.specialWeapon = Weapon("Missile", Bullet<InstantBullet>("Missile bullet"), true);
        cars.playerSoundPrefab = HostLoop.NewPrefab("PlayerSound").AddComponent<PlayerSoundController>();
        cars.playerSoundPrefab.engineStartSound = Clip("engine start", 1f);
        GameObject shadow = HostLoop.NewPrefab("Shadow");
        shadow.AddComponent<MeshRenderer>();
        shadow.AddComponent<PackedSprite>();
        shadow.AddComponent<CarShadow>();
        cars.shadowPrefab = shadow.transform;
        return cars;
    }

    private static CarInstantiatorData CarData(string description, GameObject emptyCar, GameObject fullCar, int performance, CarType type)
    {
        CarInstantiatorData car = new CarInstantiatorData();
        car.description = description;
        car.emptyCar = emptyCar;
        car.fullCar = fullCar;
        car.initialColor = Color.red;
        car.basePerformanceIndex = performance;
        car.type = type;
        car.cashPriceAndroid = 1000 * performance;
        car.upgradeCashPriceAndroid = 50 * performance;
        car.speedUpgradeTable = new SpeedUpgradeEntry[4];
        car.boostUpgradeTable = new BoostUpgradeEntry[4];
        car.armorUpgradeTable = new HealthUpgradeEntry[4];
        for (int i = 0; i < 4; i++)
        {
            car.speedUpgradeTable[i] = new SpeedUpgradeEntry { topSpeed = 20f + 2f * i, topSpeedFullTorque = 5f, acceleration = 30f + 5f * i };
            car.boostUpgradeTable[i] = new BoostUpgradeEntry { boostDuration = 1f + 0.25f * i, boostForce = 20f + 5f * i };
            car.armorUpgradeTable[i] = new HealthUpgradeEntry { health = 100 + 25 * i };
        }
        return car;
    }

    // A car: the body CarInstantiator fills with the parts of a full car (graphics, accessories,
    // decals, strips, wheels), or a full car with them.
    private static GameObject CarPrefab(string name, bool full)
    {
        GameObject car = HostLoop.NewPrefab(name);
        car.layer = 8;
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>().size = new Vector3(4f, 1.5f, 2f);
        car.AddComponent<CarInput>();
        car.AddComponent<Destructible>().maxLife = 100;
        car.AddComponent<AudioSource>();
        GameObject body = Child(car, "BodyGraphics");
        GameObject accessories = Child(car, "Accessories");
        GameObject decals = Child(car, "Decals");
        GameObject strips = Child(car, "Strips");
        GameObject wheels = Child(car, "Wheels");
        Child(Child(car, "Weapon"), "Missile");
        GameObject particles = Child(car, "Particles");
        CarSetupNoTorque setup = car.AddComponent<CarSetupNoTorque>();
        setup.centerOfMass = Child(car, "CenterOfMass").transform;
        setup.wheels = new SetupWheel[] { new SetupWheel(), new SetupWheel() };
        for (int i = 0; i < setup.wheels.Length; i++)
        {
            setup.wheels[i].driveWheel = true;
            setup.wheels[i].brakeTorque = 100f;
            setup.wheels[i].suspensionSpring = 5000f;
            setup.wheels[i].suspensionLenght = 0.3f;
            if (full)
            {
                Transform wheel = Child(wheels, "Wheel" + i).transform;
                wheel.localPosition = new Vector3(i == 0 ? 1.5f : -1.5f, -0.8f, 0f);
                setup.wheels[i].wheelGraphic = wheel;
            }
        }
        if (full)
        {
            Child(body, "Back").AddComponent<PackedSprite>();
            Child(body, "Front").AddComponent<PackedSprite>();
            accessories.AddComponent<CarUseMask>().options = new Transform[] { Child(accessories, "Spikes").transform };
            decals.AddComponent<CarUseOne>().options = new Transform[] { Child(decals, "Skull").transform };
            strips.AddComponent<CarUseOne>().options = new Transform[] { Child(strips, "Flames").transform };
        }
        CarControlNoTorque control = car.AddComponent<CarControlNoTorque>();
        control.boostParticleSystem = Emitter(particles, "Boost");
        control.boostParticleSystem2 = Emitter(particles, "Boost2");
        control.smokeParticleSystem = Emitter(particles, "Smoke");
        return car;
    }

    private static ParticleEmitter Emitter(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<ParticleAnimator>();
        return go.AddComponent<ParticleEmitter>();
    }

    // The six weapons the garage sells.
    private static WeaponData[] Weapons()
    {
        WeaponData[] weapons = new WeaponData[6];
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i] = new WeaponData { description = "Weapon " + i, basePerformanceIndex = 10 * i, baseAmmo = 20, baseDamage = 10 + 5 * i, purchaseCost = 2000 * i, upgradeCost = 500, maxAmmoPerLevel = new int[0] };
            weapons[i].weapon = Weapon(weapons[i].description, Bullet<InstantBullet>("Bullet " + i), false);
        }
        return weapons;
    }

    private static WeaponFire Weapon(string name, Projectile bullet, bool special)
    {
        GameObject go = HostLoop.NewPrefab(name);
        go.AddComponent<AudioSource>();
        go.AddComponent<AutoAim>();
        FireSpread spread = go.AddComponent<FireSpread>();
        spread.bullet = bullet;
        spread.weaponTip = Child(go, "Tip").transform;
        spread.weaponTip.localPosition = new Vector3(2.5f, 0f, 0f);
        WeaponFire fire = go.AddComponent<WeaponFire>();
        fire.specialWeapon = special;
        fire.cooldown = 0.25f;
        fire.shootingClip = Clip(name + " shot", 0.2f);
        fire.noAmmoClip = Clip(name + " empty", 0.2f);
        return fire;
    }

    private static T Bullet<T>(string name) where T : Projectile
    {
        return HostLoop.NewPrefab(name).AddComponent<T>();
    }

    // The local player's controller with its control schemes: the keyboard (on a computer), the
    // touch buttons and the tilt with touch buttons.
    private static GameObject LocalPlayerController()
    {
        GameObject go = HostLoop.NewPrefab("LocalPlayerController");
        CarControllerLocalPlayer controller = go.AddComponent<CarControllerLocalPlayer>();
        controller.KeyboardInputConfig = HostLoop.NewPrefab("KeyboardInput");
        controller.KeyboardInputConfig.AddComponent<KeyboardInput>();
        controller.PlayerInputConfig1 = InputConfig<InputConfig1>("InputConfig1", "BreakButton", "ShootButton", "CCWArrow", "CWArrow");
        controller.PlayerInputConfig2 = InputConfig<InputConfig2>("InputConfig2", "BreakButton", "ShootButton");
        return go;
    }

    // The buttons lie in the HUD camera's view, side by side along its bottom.
    private static GameObject InputConfig<T>(string name, params string[] buttonNames) where T : InputConfigBase
    {
        GameObject go = HostLoop.NewPrefab(name);
        T config = go.AddComponent<T>();
        config.buttons = new SpriteRoot[buttonNames.Length];
        for (int i = 0; i < buttonNames.Length; i++)
        {
            GameObject button = Child(go, buttonNames[i]);
            button.transform.localPosition = new Vector3(-6f + 4f * i, HudY - 3f, 0f);
            button.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
            config.buttons[i] = button.AddComponent<PackedSprite>();
        }
        return go;
    }

    public const float HudY = 500f;

    // The HUD, with its own camera: life, ammo, progress, the players' bar, the messages.
    private static GameObject Hud()
    {
        GameObject hud = Inactive("HUD");
        hud.transform.position = new Vector3(0f, HudY, 0f);
        GameObject hudCamera = Child(hud, "HUDCamera");
        hudCamera.transform.localPosition = new Vector3(0f, 0f, -5f);
        hudCamera.AddComponent<Camera>();
        Text(hud, "Life").gameObject.AddComponent<LifeGUI>();
        Text(hud, "Ammo").gameObject.AddComponent<AmmoGUI>();
        Text(hud, "Money").gameObject.AddComponent<MoneyTextGUI>();
        GameObject progress = Child(hud, "ProgressBar");
        progress.AddComponent<UIProgressBar>();
        progress.AddComponent<ProgressBar>();
        GameObject bar = Child(hud, "PlayersBar");
        Text(bar, "Place");
        Child(bar, "BolaAzul");
        PlayersBarPosition players = bar.AddComponent<PlayersBarPosition>();
        players.BolaAmarela = HostLoop.NewPrefab("BolaAmarela");
        players.BolaVermelha = HostLoop.NewPrefab("BolaVermelha");
        players.StartBar = Child(bar, "StartBar").transform;
        players.EndBar = Child(bar, "EndBar").transform;
        players.EndBar.localPosition = new Vector3(10f, 0f, 0f);
        MessageDisplay messages = Child(hud, "Messages").AddComponent<MessageDisplay>();
        messages.countdown = HostLoop.NewPrefab("Countdown");
        messages.placePrefabs = Prefabs("Place", 8);
        messages.flipPrefabs = Prefabs("Flip", 4);
        messages.deathPrefabs = Prefabs("Death", 2);
        messages.badLandPrefabs = Prefabs("BadLand", 2);
        messages.killPrefabs = Prefabs("Kill", 3);
        messages.multikillPrefab = HostLoop.NewPrefab("Multikill");
        messages.finishWin = Clip("finish win", 2f);
        messages.finishNormal = Clip("finish", 2f);
        return hud;
    }

    private static GameObject[] Prefabs(string name, int count)
    {
        GameObject[] prefabs = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            prefabs[i] = HostLoop.NewPrefab(name + (i + 1));
        }
        return prefabs;
    }

    // The result screen: the time, the rewards table and the leaderboards; the suggested purchase
    // and the button back to the garage.
    private static GameObject Results(CarInstantiator cars)
    {
        GameObject go = HostLoop.NewPrefab("Results");
        ResultScreen screen = go.AddComponent<ResultScreen>();
        screen.trackName = Text(go, "TrackName");
        GameObject time = Child(go, "Time");
        Child(time, "HiddenRateButton").AddComponent<UIButton>();
        Text(time, "YourTime");
        Text(time, "TrackRecord");
        GameObject rewards = Child(go, "Rewards");
        Text(rewards, "TotalCash");
        Text(rewards, "TotalMP");
        screen.rewardsFirstLine = Child(go, "RewardsFirstLine").transform;
        screen.rewardsLastLine = Child(go, "RewardsLastLine").transform;
        screen.rewardsLastLine.localPosition = new Vector3(5f, -4f, 0f);
        screen.prefabRewardMoney = HostLoop.NewPrefab("RewardMoney");
        screen.prefabRewardMoney.AddComponent<SpriteText>();
        screen.prefabRewardDescription = HostLoop.NewPrefab("RewardDescription");
        screen.prefabRewardDescription.AddComponent<SpriteText>();
        screen.singleplayerResult = SingleplayerResults();

        ResultSugestionManager suggestions = go.AddComponent<ResultSugestionManager>();
        suggestions.carInstantiator = cars;
        suggestions.suggestionTransform = Child(go, "Suggestion").transform;
        suggestions.buttonCars = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < cars.cars.Length; i++)
        {
            suggestions.buttonCars.Add(SuggestionButton("SuggestCar" + i));
        }
        suggestions.buttonUpgradeCars = new System.Collections.Generic.List<GameObject>();
        foreach (string upgrade in new string[] { "Weapon", "Speed", "Boost", "Armor" })
        {
            suggestions.buttonUpgradeCars.Add(SuggestionButton("Suggest" + upgrade));
        }
        suggestions.buttonWeapon = new System.Collections.Generic.List<GameObject>();
        for (int i = 1; i < cars.weapons.Length; i++)
        {
            suggestions.buttonWeapon.Add(SuggestionButton("SuggestWeapon" + i));
        }

        GameObject garage = Child(go, "GarageButton");
        UIButton button = garage.AddComponent<UIButton>();
        button.scriptWithMethodToInvoke = garage.AddComponent<GarageButton>();
        button.methodToInvoke = "GoBackToGarageScene";
        return go;
    }

    private static GameObject SuggestionButton(string name)
    {
        GameObject go = HostLoop.NewPrefab(name);
        Child(go, "BotFundoRelease");
        go.AddComponent<UIButton>();
        go.AddComponent<ResultSugestion>();
        return go;
    }

    private static GameObject SingleplayerResults()
    {
        GameObject go = HostLoop.NewPrefab("SingleplayerResult");
        SingleplayerResult result = go.AddComponent<SingleplayerResult>();
        result.ScoreTop = Child(go, "ScoreTop");
        result.ScoreBot = Child(go, "ScoreBot");
        result.leagueListItem = HostLoop.NewPrefab("LeagueListItem");
        LeagueListItem item = result.leagueListItem.AddComponent<LeagueListItem>();
        item.position = Text(result.leagueListItem, "Position");
        item.playerName = Text(result.leagueListItem, "Name");
        item.points = Text(result.leagueListItem, "Points");
        result.bossDefeated = Child(go, "BossDefeated");
        result.bossDefeatedPrefab = HostLoop.NewPrefab("BossDefeatedAnimation");
        result.PositionLabel = Child(go, "PositionLabel");
        result.NameLabel = Child(go, "NameLabel");
        result.TimeLabel = Child(go, "TimeLabel");
        result.FriendsLabel = Child(go, "FriendsLabel");
        result.AllPlayersLabel = Child(go, "AllPlayersLabel");
        result.LoadingImage = Child(go, "LoadingImage");
        result.LoadingText = Text(go, "LoadingText").gameObject;
        return go;
    }

    private static SpriteText Text(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<SpriteText>();
    }

    private static AudioClip Clip(string name, float length)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }
}
