// What a track scene would hold: the race control at the finish line with its fireworks, the track
// data the director moves the computer cars along, the car instantiator with the cars and weapons,
// the cameras, the HUD, the music, and the prefabs their fields name (the controllers with the
// touch and tilt controls, the result screen). Every track level loads such a scene.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The finish line's x. The fireworks stand 5 either side (295 and 305), and the recorded track
    /// line runs from -15 to 330, past this point.
    /// </summary>
    public const float FinishX = 300f;

    // The scene that track level i (GameProgression.tracks[i], RaceDefinition.levelIndex) loads.
    public static string TrackScene(int levelIndex)
    {
        // The level index is cast to the Track enum and its member name becomes the scene name; an
        // index with no named member would yield its digits instead.
        return ((Track)levelIndex).ToString();
    }

    // The same thirteen track scenes under the level names the multiplayer test tool loads, in
    // the same order.
    private static readonly string[] LevelNames = { "LD_City1", "LD_City2", "LD_City3", "LD_Canyon1", "LD_Canyon2", "LD_Canyon3", "LD_Desert1", "LD_Desert2", "LD_Desert3", "LD_Snow1", "LD_Snow2", "LD_Snow3", "LD_Snow4" };

    /// <summary>
    /// Each index from 0 to Track.Number - 1 is registered under two names, so Track.Number must
    /// not exceed the thirteen entries of LevelNames.
    /// </summary>
    public static void RegisterRaceScenes()
    {
        for (int i = 0; i < (int)Track.Number; i++)
        {
            HostLoop.SceneBuilders[TrackScene(i)] = RaceTrack;
            HostLoop.SceneBuilders[LevelNames[i]] = RaceTrack;
        }
        HostLoop.SceneBuilders["Tutorial"] = Tutorial;
    }

    public static void RaceTrack()
    {
        // The HUD starts before the race control, which hands it the player's car; it wakes after
        // it, as its scripts ask for RaceControl.instance.
        GameObject hud = Hud();
        // Unlike the other scene roots, the race object is created active, so its components wake
        // as they are added, before the fields below are filled in.
        GameObject race = new GameObject("RaceControl");
        // The trigger box is 2 wide, 200 tall and 20 deep at x 300, spanning y from -100 to 100
        // across the track.
        race.transform.position = new Vector3(FinishX, 0f, 0f);
        BoxCollider line = race.AddComponent<BoxCollider>();
        line.isTrigger = true;
        line.size = new Vector3(2f, 200f, 20f);
        race.AddComponent<RaceTime>();
        RaceControl control = race.AddComponent<RaceControl>();
        control.carInstantiator = CarInstantiatorPrefab();
        // The director and its track data stay off until the final activation loop.
        control.director = Inactive("Director").AddComponent<Director>();
        control.director.trackData = TrackData();
        // Fireworks at 295 and 305; the first is the one the camera follows.
        control.finish = new Finish[] { Fireworks(FinishX - 5f), Fireworks(FinishX + 5f) };
        control.localPlayerController = Kept("LocalPlayerController", LocalPlayerController);
        control.aiPlayerController = KeptPrefab("AIController", typeof(CarControllerAIDriver));
        control.resultsPrefab = Kept("Results", () => Results(control.carInstantiator));
        control.labelPrefab = KeptPrefab("PlayerLabel", typeof(SpriteText), typeof(PlayerLabelIngame));
        // The bridges root is switched on right after its list is filled, not in the final loop.
        GameObject bridges = Inactive("Bridges");
        control.bridgeList = bridges.AddComponent<BridgeList>();
        control.bridgeList.bridges = new Bridge[] { TrackBridge(200f) };
        bridges.SetActiveRecursively(true);
        // Positions along x: item box 60, spikes 80, barrel 120, checkpoint 150, bridge 200, then
        // TrackParts from 220 to 260, all before the finish at 300.
        TrackBarrel(120f);
        TrackCheckPoint(150f);
        TrackSpikes(80f);
        TrackItemBox(60f);
        TrackParts();

        GameObject mainCamera = Inactive("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        // The camera targets finish[0], the firework at x 295.
        mainCamera.AddComponent<CameraControl>().finish = control.finish[0].transform;

        GameObject music = Inactive("BGM Control");
        BGMControl bgm = music.AddComponent<BGMControl>();
        bgm.music = Clip("race music", 120f);
        bgm.racingEnd = Clip("race end", 5f);

        // Find takes the child name made in Hud, so the two names must stay equal or GetComponent
        // is called on null.
        control.messages = hud.transform.Find("Messages").GetComponent<MessageDisplay>();
        // The HUD comes last in this list, after the race control and the other parts. The race
        // object itself is not in the list.
        foreach (GameObject go in new GameObject[] { control.director.gameObject, control.director.trackData.gameObject, control.finish[0].gameObject, control.finish[1].gameObject, mainCamera, music, hud })
        {
            go.SetActiveRecursively(true);
        }
    }

    // The things along the track: a bridge and a barrel that break, a checkpoint area, spikes that
    // slow a car, an item box.
    private static Bridge TrackBridge(float x)
    {
        GameObject go = Inactive("Bridge");
        // Same layer as the barrel.
        go.layer = 17;
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>();
        // The bridge takes 20 life, twice the barrel's 10.
        go.AddComponent<Destructible>().maxLife = 20;
        Bridge bridge = go.AddComponent<Bridge>();
        bridge.explosion = Kept("BridgeExplosion", () => Effect("BridgeExplosion", 1f));
        foreach (string side in new string[] { "LeftBridge", "RightBridge" })
        {
            GameObject part = Child(go, side);
            // The right half sits 2 higher than the left: (-10, 0, 0) versus (10, 2, 0).
            part.transform.localPosition = side == "LeftBridge" ? new Vector3(-10f, 0f, 0f) : new Vector3(10f, 2f, 0f);
            BridgePart bridgePart = part.AddComponent<BridgePart>();
            // Four looks per half, Look0 to Look3, stored in that order; only Look2 and Look3
            // start visible (i >= 2).
            bridgePart.options = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                MeshRenderer look = Child(part, "Look" + i).AddComponent<MeshRenderer>();
                look.enabled = i >= 2;
                bridgePart.options[i] = look.transform;
            }
        }
        go.SetActiveRecursively(true);
        return bridge;
    }

    private static void TrackBarrel(float x)
    {
        GameObject go = Inactive("Barrel");
        go.layer = 17;
        go.transform.position = new Vector3(x, 1f, 0f);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Destructible>().maxLife = 10;
        go.AddComponent<Barrel>();
        foreach (string piece in new string[] { "whole", "top", "bottom" })
        {
            GameObject part = Child(go, piece);
            // Only the whole barrel is drawn at first; top and bottom are hidden and get
            // gravity-free rigidbodies.
            part.AddComponent<MeshRenderer>().enabled = piece == "whole";
            if (piece != "whole")
            {
                part.AddComponent<Rigidbody>().useGravity = false;
            }
        }
        go.SetActiveRecursively(true);
    }

    private static void TrackCheckPoint(float x)
    {
        // The respawn point lies 10 behind and 5 above the checkpoint: for x 150 it is (140, 5,
        // 0).
        TrackTrigger("CheckPoint", x, 1f, 20).AddComponent<CheckPointArea>().respawnPosition = new Vector3(x - 10f, 5f, 0f);
    }

    private static void TrackSpikes(float x)
    {
        // Created active, with a solid box for the cars to hit and a trigger sphere for the speed
        // reducer.
        GameObject go = new GameObject("Spikes");
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<SpeedReducer>().appliedForce = 3000f;
    }

    private static void TrackItemBox(float x)
    {
        // The box floats 2 above the track as a trigger; each outcome gets its own clip.
        GameObject go = Inactive("ItemBox");
        go.transform.position = new Vector3(x, 2f, 0f);
        go.AddComponent<BoxCollider>().isTrigger = true;
        ItemBox box = go.AddComponent<ItemBox>();
        box.randomizingSound = Clip("item spin", 2f);
        box.moneySound = Clip("item money", 1f);
        box.repairSound = Clip("item repair", 1f);
        box.specialWeaponSound = Clip("item missile", 1f);
        box.ammoSound = Clip("item ammo", 1f);
        go.SetActiveRecursively(true);
    }

    // The parts that act on a car reaching them: a path point where the computer drivers brake, an
    // invisible boost, the crows that a passing player scares up, a door that breaks, and under the
    // ground the tunnel avoidance, which catches a car that falls through it.
    private static void TrackParts()
    {
        // The computer drivers brake at x 220 aiming at speed 10 with a gap of 2; the boost at 230
        // gives 20 to cars above speed 15.
        PathPoint point = TrackTrigger("PathPoint", 220f, 1f, 19).AddComponent<PathPoint>();
        point.action = PathPointAction.Brake;
        point.goodSpeed = 10f;
        point.speedGap = 2f;
        InvisibleBoost boost = TrackTrigger("InvisibleBoost", 230f, 1f, 21).AddComponent<InvisibleBoost>();
        boost.boostPower = 20f;
        boost.minSpeed = 15f;
        GameObject crows = TrackTrigger("Crows", 240f, 1f, 0);
        // The emitter sits on the Corvos child, which CrowCollision is given, while the trigger is
        // on the parent.
        GameObject flock = Child(crows, "Corvos");
        flock.AddComponent<ParticleEmitter>();
        crows.AddComponent<CrowCollision>().Corvos = flock;
        // The door is solid, not a trigger, so cars collide with it.
        GameObject door = new GameObject("Door");
        door.transform.position = new Vector3(250f, 1f, 0f);
        door.AddComponent<MeshRenderer>();
        door.AddComponent<BoxCollider>();
        door.AddComponent<DoorCollision>().explosion = Kept("DoorExplosion", () => Effect("DoorExplosion", 1f));
        // Placed at y -5, below the track's surface at about y 1.
        TrackTrigger("TunnelAvoidance", 260f, -5f, 10).AddComponent<TunnelAvoidance>();
    }

    /// <summary>
    /// Each trigger is created active, at z 0, with a default-sized box.
    /// </summary>
    private static GameObject TrackTrigger(string name, float x, float y, int layer)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        go.transform.position = new Vector3(x, y, 0f);
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go;
    }

    // One recorded line from behind the start to past the finish, as fast cars drove it.
    private static TrackData TrackData()
    {
        GameObject go = Inactive("TrackData");
        TrackSlice slice = Child(go, "Slice0").AddComponent<TrackSlice>();
        // 300 / 5 + 10 = 70 points, 5 apart from x -15 (i = 0) to x 330 (i = 69), all at height 1
        // with velocity (10, 0).
        slice.points = new TrackPoint[(int)(FinishX / 5f) + 10];
        for (int i = 0; i < slice.points.Length; i++)
        {
            slice.points[i] = new TrackPoint { position = new Vector2(-15f + 5f * i, 1f), velocity = new Vector2(10f, 0f) };
        }
        // GetComponent returns the TrackData just added, which the director is handed.
        go.AddComponent<TrackData>().slices = new TrackSlice[] { slice };
        return go.GetComponent<TrackData>();
    }

    private static Finish Fireworks(float x)
    {
        GameObject go = Inactive("Fireworks");
        go.transform.position = new Vector3(x, 10f, 0f);
        // The emitter starts with emit off, so nothing shows until something turns it on.
        go.AddComponent<ParticleEmitter>().emit = false;
        return go.AddComponent<Finish>();
    }

    /// <summary>
    /// Each emitter gets its own child with an animator beside it; the emitter is returned.
    /// </summary>
    private static ParticleEmitter Emitter(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<ParticleAnimator>();
        return go.AddComponent<ParticleEmitter>();
    }

    // An effect that ends by itself.
    private static GameObject Effect(string name, float duration)
    {
        GameObject go = HostLoop.NewPrefab(name);
        // ExplosionPart carries the duration after which the effect ends.
        go.AddComponent<ExplosionPart>().duration = duration;
        return go;
    }

    // The six weapons the garage sells: machine gun, flamethrower, harpoon, homing missiles, EMP
    // and cannon.
    private static WeaponData[] Weapons()
    {
        // Order sets index i in the table. For i from 0 to 5: performance 10i, damage 10 + 5i,
        // purchase 3000i, upgrade 1000 + 500i; e.g. the machine gun costs 0 with damage 10, the
        // cannon 15000 with damage 35. Every weapon gets 20 ammo and no per-level ammo.
        WeaponFire[] kinds = new WeaponFire[] { Gun("Machine gun", 0.25f), Flamethrower(), Harpoon(), Weapon("Homing missiles", Missile<HomingMissile>("Homing missile"), false, 1f), Emp(), Gun("Cannon", 1f) };
        WeaponData[] weapons = new WeaponData[kinds.Length];
        for (int i = 0; i < weapons.Length; i++)
        {
            // The description is the weapon object's name, so the EMP's reads "EMP".
            weapons[i] = new WeaponData { description = kinds[i].name, weapon = kinds[i], basePerformanceIndex = 10 * i, baseAmmo = 20, baseDamage = 10 + 5 * i, purchaseCost = 3000 * i, upgradeCost = 1000 + 500 * i, maxAmmoPerLevel = new int[0] };
        }
        return weapons;
    }

    private static WeaponFire Gun(string name, float cooldown)
    {
        // Each gun gets its own bullet prefab, e.g. "Machine gun bullet", and its own hit effect
        // and clips; the machine gun fires every 0.25 s, the cannon every 1 s.
        InstantBullet bullet = Bullet<InstantBullet>(name + " bullet");
        bullet.explosionPrefab = Effect("Hit", 0.3f);
        bullet.carSound1 = Clip("hit 1", 0.2f);
        bullet.carSound2 = Clip("hit 2", 0.2f);
        return Weapon(name, bullet, false, cooldown);
    }

    private static T Missile<T>(string name) where T : Missile2
    {
        T missile = Bullet<T>(name);
        missile.launchSpeed = new Vector3(20f, 0f, 0f);
        missile.explosionPrefab = Effect("Explosion", 1f);
        missile.particles = Emitter(missile.gameObject, "Trail");
        // Only HomingMissile gets the homing settings: 10 speed until 0.3 s after launch, then 25,
        // turning at most 3 radians per second.
        HomingMissile homing = missile as HomingMissile;
        if (homing != null)
        {
            homing.maxRadiansPerSecond = 3f;
            homing.timeToActivate = 0.3f;
            homing.speedBeforeActivation = 10f;
            homing.speedAfterActivation = 25f;
        }
        return missile;
    }

    // The flame: a box in front of the weapon that burns what is inside while it is on.
    private static WeaponFire Flamethrower()
    {
        FlameBullet bullet = Bullet<FlameBullet>("Flame");
        bullet.duration = 1f;
        bullet.doInstantDamage = true;
        bullet.damageProportion = 10f;
        WeaponFire weapon = Weapon("Flamethrower", bullet, false, 1f);
        GameObject flame = Child(weapon.gameObject, "FlameBox");
        BoxCollider box = flame.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // Centre -5 and width 8 put the box from x -9 to -1, on the tip's side of the mirrored
        // weapon.
        box.center = new Vector3(-5f, 0f, 0f);
        box.size = new Vector3(8f, 2f, 2f);
        FlameHelper helper = flame.AddComponent<FlameHelper>();
        helper.AcidSource = flame.AddComponent<AudioSource>();
        helper.AcidLoop = Clip("flame loop", 1f);
        helper.particles = Emitter(flame, "Fire");
        return weapon;
    }

    // The harpoon: its chain pulls the hooked car in; the saw turns while it is out.
    private static WeaponFire Harpoon()
    {
        HarpoonBullet bullet = Bullet<HarpoonBullet>("Harpoon");
        // The harpoon line is its own prefab, held by the bullet rather than the weapon.
        HarpoonHelper helper = HostLoop.NewPrefab("HarpoonLine").AddComponent<HarpoonHelper>();
        helper.chain = Child(helper.gameObject, "Chain").transform;
        helper.chain.localPosition = new Vector3(-1f, 0f, 0f);
        helper.chain.gameObject.AddComponent<MeshRenderer>();
        helper.straightChainMaterial = new Material((Shader)null);
        helper.harpoonFull = Child(helper.gameObject, "HarpoonFull").AddComponent<MeshRenderer>();
        helper.harpoonPart = Child(helper.gameObject, "HarpoonPart").AddComponent<MeshRenderer>();
        bullet.harpoonHelperPrefab = helper;
        WeaponFire weapon = Weapon("Harpoon", bullet, false, 1f);
        HarpoonEffects effects = weapon.gameObject.AddComponent<HarpoonEffects>();
        effects.bumper = Child(weapon.gameObject, "Bumper").AddComponent<Animation>();
        effects.bumper.clip = Anim("Bump", 0.5f);
        effects.saw = Child(weapon.gameObject, "Saw").AddComponent<Animation>();
        effects.saw.clip = Anim("SerraLoop", 1f);
        return weapon;
    }

    // The EMP: after a charge a blast around the car hits what is inside; then the weapon is ready.
    private static WeaponFire Emp()
    {
        GameObject go = HostLoop.NewPrefab("EMP");
        // The bullet sits on the Charge child and the blast on its sibling Blast; this weapon uses
        // the prefab overload, so the EMP root is the weapon itself.
        EmpBullet bullet = Child(go, "Charge").AddComponent<EmpBullet>();
        bullet.duration = 0.5f;
        bullet.damageProportion = 10f;
        bullet.doInstantDamage = true;
        bullet.animationDelayDmg = 0.2f;
        GameObject blast = Child(go, "Blast");
        EmpExplosionHelper helper = blast.AddComponent<EmpExplosionHelper>();
        helper.ligando = blast.AddComponent<AudioSource>();
        helper.ready = Clip("emp ready", 0.5f);
        helper.expAnim = Child(blast, "Wave").AddComponent<Animation>();
        helper.expAnim.clip = Anim("EMP", 0.5f);
        helper.explosionSizeController = Child(blast, "Size");
        helper.particles = blast.AddComponent<ParticleSystem>();
        // A 10 s cooldown, the longest of the six.
        return Weapon(go, bullet, false, 10f);
    }

    private static WeaponFire Weapon(string name, Projectile bullet, bool special, float cooldown)
    {
        // Makes a new prefab under the weapon's name and builds it like any other.
        return Weapon(HostLoop.NewPrefab(name), bullet, special, cooldown);
    }

    // The weapon is mounted mirrored (CarInstantiator scales it by -1 in x): its tip lies at -x. The
    // special missile and the bosses' guns keep its damage; CarInstantiator sets the weapon table's.
    private static WeaponFire Weapon(GameObject go, Projectile bullet, bool special, float cooldown)
    {
        go.AddComponent<AudioSource>();
        go.AddComponent<AutoAim>();
        FireSpread spread = go.AddComponent<FireSpread>();
        spread.bullet = bullet;
        // Every weapon built here gets damage 30 and special false.
        spread.damage = 30;
        spread.weaponTip = Child(go, "Tip").transform;
        spread.weaponTip.localPosition = new Vector3(-2.5f, 0f, 0f);
        WeaponFire fire = go.AddComponent<WeaponFire>();
        fire.specialWeapon = special;
        fire.cooldown = cooldown;
        // Clip names follow the object name, e.g. "Flamethrower shot" and "Flamethrower empty".
        fire.shootingClip = Clip(go.name + " shot", 0.2f);
        fire.noAmmoClip = Clip(go.name + " empty", 0.2f);
        return fire;
    }

    private static T Bullet<T>(string name) where T : Projectile
    {
        // Each call makes a new prefab named after the projectile with T on it.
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
        // One pause menu is shared by both touch schemes.
        GameObject pause = PauseMenu();
        controller.PlayerInputConfig1 = InputConfig<InputConfig1>("InputConfig1", pause, "BreakButton", "ShootButton", "CCWArrow", "CWArrow");
        controller.PlayerInputConfig2 = InputConfig<InputConfig2>("InputConfig2", pause, "BreakButton", "ShootButton");
        // This loads the prefab that NetworkPrefabs registers under RemotePlayer, so that
        // registration has to come first for the field to be set.
        controller.remotePlayerPrefab = (GameObject)Resources.Load("RemotePlayer");
        return go;
    }

    // The pause menu the back key opens: resume, restart, exit, the control (tilt) and names
    // toggles, the sound slider.
    private static GameObject PauseMenu()
    {
        GameObject go = HostLoop.NewPrefab("PauseMenu");
        // Placed at the HUD's height, in the HUD camera's view.
        go.transform.position = new Vector3(0f, HudY, 0f);
        PauseGUI pause = go.AddComponent<PauseGUI>();
        pause.selectSound = Clip("select", 0.3f);
        pause.sampleSound = Clip("sample", 0.3f);
        foreach (string name in new string[] { "Resume", "Exit", "Restart" })
        {
            GameObject button = Child(go, name);
            button.AddComponent<UIButton>();
            Child(button, "BotFundo");
        }
        // Only the sound slider gets a method to call; the others are left unwired here.
        Child(Child(go, "AccelerometerPanel"), "AccelerometerSlider").AddComponent<UISlider>();
        Child(Child(go, "ShowNames"), "Slider").AddComponent<UISlider>();
        UISlider sound = Child(Child(go, "SoundEffectsPanel"), "Slider").AddComponent<UISlider>();
        sound.scriptWithMethodToInvoke = pause;
        sound.methodToInvoke = "OnSoundChanged";
        Child(Child(go, "OffsetPanel"), "Slider").AddComponent<UISlider>();
        return go;
    }

    // The buttons lie in the HUD camera's view, side by side along its bottom.
    private static GameObject InputConfig<T>(string name, GameObject pause, params string[] buttonNames) where T : InputConfigBase
    {
        GameObject go = HostLoop.NewPrefab(name);
        T config = go.AddComponent<T>();
        config.PauseMenu = pause;
        config.buttons = new SpriteRoot[buttonNames.Length];
        for (int i = 0; i < buttonNames.Length; i++)
        {
            GameObject button = Child(go, buttonNames[i]);
            // Buttons are 4 apart from x -6 at y 497: four buttons sit at -6, -2, 2 and 6, two at
            // -6 and -2. The order of buttons follows the names passed.
            button.transform.localPosition = new Vector3(-6f + 4f * i, HudY - 3f, 0f);
            button.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
            config.buttons[i] = button.AddComponent<PackedSprite>();
        }
        return go;
    }

    /// <summary>
    /// Puts the HUD, pause menu and touch buttons 500 above the track, which lies near y 0 to 10.
    /// </summary>
    public const float HudY = 500f;

    // The HUD, with its own camera: life, ammo, progress, the players' bar, the messages.
    private static GameObject Hud()
    {
        GameObject hud = Inactive("HUD");
        hud.transform.position = new Vector3(0f, HudY, 0f);
        GameObject hudCamera = Child(hud, "HUDCamera");
        // The HUD camera sits 5 in front of the HUD, at (0, 500, -5) in the world.
        hudCamera.transform.localPosition = new Vector3(0f, 0f, -5f);
        hudCamera.AddComponent<Camera>();
        Text(hud, "Life").gameObject.AddComponent<LifeGUI>();
        Text(hud, "Ammo").gameObject.AddComponent<AmmoGUI>();
        Text(hud, "Money").gameObject.AddComponent<MoneyTextGUI>();
        GameObject progress = Child(hud, "ProgressBar");
        progress.AddComponent<UIProgressBar>();
        progress.AddComponent<ProgressBar>();
        GameObject bar = Part(hud, "PlayersBar");
        Text(bar, "Place");
        Child(bar, "BolaAzul");
        PlayersBarPosition players = bar.AddComponent<PlayersBarPosition>();
        players.BolaAmarela = KeptPrefab("BolaAmarela");
        players.BolaVermelha = KeptPrefab("BolaVermelha");
        players.StartBar = Child(bar, "StartBar").transform;
        players.EndBar = Child(bar, "EndBar").transform;
        // The players' bar runs 10 units from StartBar to EndBar.
        players.EndBar.localPosition = new Vector3(10f, 0f, 0f);
        GameObject itemBox = Child(hud, "item_box_HUD");
        // The HUD item box starts hidden and still.
        itemBox.AddComponent<MeshRenderer>().enabled = false;
        itemBox.AddComponent<ConstantRotation>().isRotating = false;
        WaitingForOtherPlayers waiting = Text(hud, "WaitingForOtherPlayers").gameObject.AddComponent<WaitingForOtherPlayers>();
        // The bar's Track renderer is hidden while other players are awaited.
        waiting.renderersToHide = new Renderer[] { Child(bar, "Track").AddComponent<MeshRenderer>() };
        MessageDisplay messages = Child(hud, "Messages").AddComponent<MessageDisplay>();
        messages.countdown = KeptPrefab("Countdown");
        // Place1 to Place8, Flip1 to Flip4, Death1 and Death2, BadLand1 and BadLand2, Kill1 to
        // Kill3.
        messages.placePrefabs = Prefabs("Place", 8);
        messages.flipPrefabs = Prefabs("Flip", 4);
        messages.deathPrefabs = Prefabs("Death", 2);
        messages.badLandPrefabs = Prefabs("BadLand", 2);
        messages.killPrefabs = Prefabs("Kill", 3);
        messages.multikillPrefab = KeptPrefab("Multikill");
        messages.finishWin = Clip("finish win", 2f);
        messages.finishNormal = Clip("finish", 2f);
        return hud;
    }

    // The kept prefabs named name1 to nameN (e.g. Place1 to Place8).
    private static GameObject[] Prefabs(string name, int count)
    {
        GameObject[] prefabs = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // The suffix is i + 1, so names start at 1.
            prefabs[i] = KeptPrefab(name + (i + 1));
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
        screen.multiplayerResult = MultiplayerResults(cars);
        ScoreShareButtons(go, screen);

        ResultSugestionManager suggestions = go.AddComponent<ResultSugestionManager>();
        suggestions.carInstantiator = cars;
        suggestions.suggestionTransform = Child(go, "Suggestion").transform;
        suggestions.buttonCars = new System.Collections.Generic.List<GameObject>();
        // One car button per car in the instantiator, so the list length follows cars.cars.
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
        // The loop starts at 1, so weapon index 0 gets no button; six weapons would give
        // SuggestWeapon1 to SuggestWeapon5.
        for (int i = 1; i < cars.weapons.Length; i++)
        {
            suggestions.buttonWeapon.Add(SuggestionButton("SuggestWeapon" + i));
        }

        GameObject garage = Child(go, "GarageButton");
        UIButton button = garage.AddComponent<UIButton>();
        // The garage button calls GoBackToGarageScene on a GarageButton on its own object.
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
        go.AddComponent<Rating>();
        result.ScoreTop = Child(go, "ScoreTop");
        result.ScoreBot = Child(go, "ScoreBot");
        // A separate LeagueListItem prefab from the multiplayer one, with no UIPanel or highlight
        // parts.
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

    // The multiplayer results: the players' places, times and points with their cars and badges,
    // the league table before and after the race, and the track records.
    private static GameObject MultiplayerResults(CarInstantiator cars)
    {
        GameObject go = HostLoop.NewPrefab("MultiplayerResult");
        MultiplayerResult result = go.AddComponent<MultiplayerResult>();
        result.carInstantiator = cars;
        result.badgeInstantiator = RankBadges(go);
        result.itemsTransform = Child(go, "Items").transform;
        result.itemsTransform.gameObject.AddComponent<UIPanel>();
        result.gamecenterItemsTransform = Child(go, "GamecenterItems").transform;
        result.resultsItemsTransform = Child(go, "ResultsItems").transform;
        result.title = Text(go, "Title");
        result.leagueTitles = Child(go, "LeagueTitles");
        result.resultTitles = Child(go, "ResultTitles");

        result.resultListItem = HostLoop.NewPrefab("ResultListItem");
        ResultListItem resultItem = result.resultListItem.AddComponent<ResultListItem>();
        resultItem.position = Text(result.resultListItem, "Position");
        resultItem.playerName = Text(result.resultListItem, "Name");
        resultItem.points = Text(result.resultListItem, "Points");
        resultItem.time = Text(result.resultListItem, "Time");
        resultItem.carIconPosition = Child(result.resultListItem, "CarIcon").transform;
        resultItem.regularBack = Child(result.resultListItem, "RegularBack");
        resultItem.regularBack.AddComponent<MeshRenderer>();
        resultItem.highlightedBack = Child(result.resultListItem, "HighlightedBack");

        result.leagueListItem = HostLoop.NewPrefab("LeagueListItem");
        result.leagueListItem.AddComponent<UIPanel>();
        LeagueListItem leagueItem = result.leagueListItem.AddComponent<LeagueListItem>();
        leagueItem.position = Text(result.leagueListItem, "Position");
        leagueItem.playerName = Text(result.leagueListItem, "Name");
        leagueItem.points = Text(result.leagueListItem, "Points");
        leagueItem.highlightedBack = Child(result.leagueListItem, "HighlightedBack");
        foreach (string part in new string[] { "RegularBack", "ArrowUp", "ArrowDown" })
        {
            // RegularBack starts visible, the arrows hidden.
            Child(result.leagueListItem, part).AddComponent<MeshRenderer>().enabled = part == "RegularBack";
        }
        // The Child results were not kept, so the parts are found again by the same names.
        leagueItem.regularBack = result.leagueListItem.transform.Find("RegularBack").gameObject;
        leagueItem.arrowUp = result.leagueListItem.transform.Find("ArrowUp").gameObject;
        leagueItem.arrowDown = result.leagueListItem.transform.Find("ArrowDown").gameObject;
        return go;
    }

    // The tutorial: a camera and the animations that it shows one after the other.
    public static void Tutorial()
    {
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        GameObject go = Inactive("Tutorial");
        TutorialGUI tutorial = go.AddComponent<TutorialGUI>();
        // Three pages, Page0 to Page2, each a 2 s clip of the same name.
        tutorial.tutorialAnimations = new Animation[3];
        for (int i = 0; i < tutorial.tutorialAnimations.Length; i++)
        {
            tutorial.tutorialAnimations[i] = Child(go, "Page" + i).AddComponent<Animation>();
            tutorial.tutorialAnimations[i].clip = Anim("Page" + i, 2f);
        }
        go.SetActiveRecursively(true);
    }

    private static AnimationClip Anim(string name, float length)
    {
        // Bare clips that carry only a name and a length.
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    private static AudioClip Clip(string name, float length)
    {
        // Like Anim: a clip carrying only a name and a length.
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }
}
