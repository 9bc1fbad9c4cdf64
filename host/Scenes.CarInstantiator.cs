// The car instantiator prefab that every scene holds (the main menu, the garage, the matchmaking, each
// track): the 16 cars in the car index order the code uses (car 0 is owned from the start, 13 is
// unlocked by a "like", 8, 9, 10, 12 and 15 are the bosses' cars, whole with their built-in weapon),
// the three money cars, the wheels, the weapons and the special missile, the player's engine sound and
// the shadow, with the prices of the parts.
using UnityEngine;

public static partial class Scenes
{
    // The cars: name, type, cash and MP price.
    private static readonly object[][] carTable = new object[][]
    {
        new object[] { "Car 1", CarType.REGULAR, 0, 0 },
        new object[] { "Car 2", CarType.REGULAR, 4000, 0 },
        new object[] { "Car 3", CarType.REGULAR, 9000, 0 },
        new object[] { "Car 4", CarType.REGULAR, 16000, 5 },
        new object[] { "Car 5", CarType.REGULAR, 25000, 10 },
        new object[] { "Car 6", CarType.REGULAR, 36000, 20 },
        new object[] { "Car 7", CarType.REGULAR, 50000, 40 },
        new object[] { "Car 8", CarType.REGULAR, 70000, 60 },
        new object[] { "Escalade", CarType.BOSS, 0, 0 },
        new object[] { "Wraith", CarType.BOSS, 0, 0 },
        new object[] { "Vindicator", CarType.BOSS, 0, 0 },
        new object[] { "Car 10", CarType.REGULAR, 0, 250 },
        new object[] { "Jacker", CarType.BOSS, 0, 0 },
        new object[] { "Car Like", CarType.LIKE, 0, 0 },
        new object[] { "Car 9", CarType.REGULAR, 90000, 100 },
        new object[] { "Tesla", CarType.BOSS, 0, 0 },
    };

    public static CarInstantiator CarInstantiatorPrefab()
    {
        return Kept("CarInstantiator", NewCarInstantiatorPrefab);
    }

    private static CarInstantiator NewCarInstantiatorPrefab()
    {
        CarInstantiator cars = HostLoop.NewPrefab("CarInstantiator").AddComponent<CarInstantiator>();
        // Flat garage prices for the cosmetic parts, the same for every car: an accessory costs
        // 1500, a decal or a strip 1000, wheels 2000 and paint 500.
        cars.accessoryCost = 1500;
        cars.decalCost = 1000;
        cars.stripCost = 1000;
        cars.wheelCost = 2000;
        cars.colorCost = 500;
        // The explosion, wreck and shield prefabs go into the static fields before any CarPrefab
        // call, because CarPrefab hands all three to each car's CarControlNoTorque; building a car
        // before this point would give it null references.
        CarExplosion = Effect("CarExplosion", 1.5f).transform;
        CarExplosion.gameObject.AddComponent<AudioSource>();
        // The explosion object carries an AudioSource and a RandomSound with two clips, boom and
        // bang.
        CarExplosion.gameObject.AddComponent<RandomSound>().clips = new AudioClip[] { Clip("boom", 1f), Clip("bang", 1f) };
        Wreck = HostLoop.NewPrefab("Wreck");
        Wreck.AddComponent<Rigidbody>();
        Shield = HostLoop.NewPrefab("Shield");
        Shield.AddComponent<CarShieldCheck>();
        // One body without parts, shared as emptyCar by every regular and like car; a boss's entry
        // gets null instead.
        GameObject emptyCar = CarPrefab("EmptyCar", false, false);
        cars.cars = new CarInstantiatorData[carTable.Length];
        for (int i = 0; i < cars.cars.Length; i++)
        {
            string name = (string)carTable[i][0];
            CarType type = (CarType)carTable[i][1];
            // Each table row becomes a full car, and a boss's full car is built with its gun and
            // no part options. Base performance rises by 20 per index: car 0 gets 100, car 15 gets
            // 400.
            CarInstantiatorData car = CarData(name, type == CarType.BOSS ? null : emptyCar, CarPrefab(name, true, type == CarType.BOSS), 100 + 20 * i);
            car.type = type;
            // The table's cash and MP prices go into the Android price fields; rows with 0 for
            // both, car 0 and the boss and like cars, cost nothing here.
            car.cashPriceAndroid = (int)carTable[i][2];
            car.mpPriceAndroid = (int)carTable[i][3];
            // Upgrade cost also follows the index: car 4 gets 1000 + 250 × 4 = 2000.
            car.upgradeCashPriceAndroid = 1000 + 250 * i;
            // Red follows the index's last digit, so cars 2 and 12 both start at (0.2, 0.4, 0.2).
            car.initialColor = new Color(0.1f * (i % 10), 0.4f, 0.2f);
            // bestCarOrder is set to the table index itself.
            car.bestCarOrder = i;
            cars.cars[i] = car;
        }
        // Three money cars, full but not boss; each Destructible type counts up from MoneyCarSmall
        // by the index, and their performance is 20, 40 and 60.
        cars.moneyCars = new CarInstantiatorData[3];
        for (int i = 0; i < cars.moneyCars.Length; i++)
        {
            GameObject moneyCar = CarPrefab("MoneyCar" + i, true, false);
            moneyCar.GetComponent<Destructible>().type = DestructibleType.MoneyCarSmall + i;
            cars.moneyCars[i] = CarData("Money car " + i, null, moneyCar, 20 + 20 * i);
        }
        cars.wheels = new Transform[10];
        for (int i = 0; i < cars.wheels.Length; i++)
        {
            // Ten wheel prefabs, Wheels0 to Wheels9, each with a child named Wheel tagged Rotate.
            GameObject wheel = HostLoop.NewPrefab("Wheels" + i);
            Child(wheel, "Wheel").tag = "Rotate";
            cars.wheels[i] = wheel.transform;
        }
        cars.weapons = Weapons();
        // The special weapon is built from a Missile2 missile; the regular weapon list comes from
        // Weapons.
        cars.specialWeapon = Weapon("Missile", Missile<Missile2>("Missile"), true, 0.5f);
        cars.playerSoundPrefab = HostLoop.NewPrefab("PlayerSound").AddComponent<PlayerSoundController>();
        cars.playerSoundPrefab.engineStartSound = Clip("engine start", 1f);
        GameObject shadow = HostLoop.NewPrefab("Shadow");
        shadow.AddComponent<MeshRenderer>();
        shadow.AddComponent<PackedSprite>();
        shadow.AddComponent<CarShadow>();
        cars.shadowPrefab = shadow.transform;
        return cars;
    }

    /// <summary>
    /// Every car, money cars included, gets the same six-level upgrade tables, so cars differ only
    /// in description, bodies and base performance. Level 5 holds top speed 30, acceleration 55,
    /// boost duration 2.25 at force 45 and health 225.
    /// </summary>
    private static CarInstantiatorData CarData(string description, GameObject emptyCar, GameObject fullCar, int performance)
    {
        CarInstantiatorData car = new CarInstantiatorData();
        car.description = description;
        car.emptyCar = emptyCar;
        car.fullCar = fullCar;
        car.basePerformanceIndex = performance;
        car.speedUpgradeTable = new SpeedUpgradeEntry[6];
        car.boostUpgradeTable = new BoostUpgradeEntry[6];
        car.armorUpgradeTable = new HealthUpgradeEntry[6];
        for (int i = 0; i < 6; i++)
        {
            car.speedUpgradeTable[i] = new SpeedUpgradeEntry { topSpeed = 20f + 2f * i, topSpeedFullTorque = 5f, acceleration = 30f + 5f * i };
            car.boostUpgradeTable[i] = new BoostUpgradeEntry { boostDuration = 1f + 0.25f * i, boostForce = 20f + 5f * i };
            car.armorUpgradeTable[i] = new HealthUpgradeEntry { health = 100 + 25 * i };
        }
        return car;
    }

    // A car: the body CarInstantiator fills with the parts of a full car, or a full car with them as
    // the garage shows them (graphics, three accessories, decals and strips, wheels); a boss's car
    // has no parts to choose but a built-in weapon. The roof tells a bad landing on the ground.
    private static GameObject CarPrefab(string name, bool full, bool boss)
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
        GameObject weapon = Child(car, "Weapon");
        // Only a boss's car gets a gun under Weapon, named after the car; every car still gets an
        // empty Missile child under Weapon.
        if (boss)
        {
            Gun(name + " gun", 0.5f).transform.parent = weapon.transform;
        }
        Child(weapon, "Missile");
        GameObject particles = Child(car, "Particles");
        // The roof sits 0.75 above the centre, the top of the 1.5-high body box, and its own
        // collider carries DestroyOnTouch.
        GameObject roof = Child(car, "Roof");
        roof.transform.localPosition = new Vector3(0f, 0.75f, 0f);
        roof.AddComponent<BoxCollider>().size = new Vector3(3f, 0.5f, 2f);
        roof.AddComponent<DestroyOnTouch>();
        CarSetupNoTorque setup = car.AddComponent<CarSetupNoTorque>();
        setup.centerOfMass = Child(car, "CenterOfMass").transform;
        // Two wheels, both driven, with the same brake, spring and suspension values.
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
                GarageSprite(wheel.gameObject, "Wheel");
                // On a full car, wheel 0 sits at x = 1.5 and wheel 1 at x = −1.5, both 0.8 below
                // the centre, and each graphic becomes that wheel's wheelGraphic; on the empty
                // body wheelGraphic stays unset.
                wheel.localPosition = new Vector3(i == 0 ? 1.5f : -1.5f, -0.8f, 0f);
                setup.wheels[i].wheelGraphic = wheel;
            }
        }
        if (full)
        {
            GarageSprite(body, "Back");
            GarageSprite(body, "Front");
            // A boss's car gets zero-length option arrays, so there is no accessory, decal or
            // strip to choose; other full cars get three of each. Accessories go on a CarUseMask,
            // decals and strips on a CarUseOne with canUseNone set.
            int parts = boss ? 0 : 3;
            accessories.AddComponent<CarUseMask>().options = CarOptions(accessories, "Accessory", parts);
            CarUseOne decal = decals.AddComponent<CarUseOne>();
            decal.canUseNone = true;
            decal.options = CarOptions(decals, "Decal", parts);
            CarUseOne strip = strips.AddComponent<CarUseOne>();
            strip.canUseNone = true;
            strip.options = CarOptions(strips, "Strip", parts);
        }
        CarControlNoTorque control = car.AddComponent<CarControlNoTorque>();
        // The runtime wheel list starts empty; the three emitters are taken from the Particles
        // child.
        control.wheels = new RuntimeWheel[0];
        control.boostParticleSystem = Emitter(particles, "Boost");
        control.boostParticleSystem2 = Emitter(particles, "Boost2");
        control.smokeParticleSystem = Emitter(particles, "Smoke");
        control.explosionPrefab = CarExplosion;
        control.explodedPrefab = Wreck;
        control.shieldPrefab = Shield;
        return car;
    }

    /// <summary>
    /// Options are named by index, e.g. Decal0, Decal1 and Decal2 for a count of 3; a count of 0
    /// returns an empty array.
    /// </summary>
    private static Transform[] CarOptions(GameObject parent, string name, int count)
    {
        Transform[] options = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            options[i] = GarageSprite(parent, name + i).transform;
        }
        return options;
    }

    private static Transform CarExplosion;
    private static GameObject Wreck;
    private static GameObject Shield;
}
