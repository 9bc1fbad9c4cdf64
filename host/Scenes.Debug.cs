// The debug screens. No scene of the released game holds them: each is an object with its script,
// added to a scene while testing, and the tool scenes hold what their script drives (the car test
// its cars, the matchmaking client its manager).
using UnityEngine;

public static partial class Scenes
{
    public static DebugOptionsGUI DebugOptions()
    {
        return new GameObject("DebugOptions").AddComponent<DebugOptionsGUI>();
    }

    public static DebugMemoryUse DebugMemoryUse()
    {
        return new GameObject("DebugMemoryUse").AddComponent<DebugMemoryUse>();
    }

    // The frames-per-second counter writes into its GUIText.
    public static HUDFPS HUDFPS()
    {
        GameObject fps = Inactive("HUDFPS");
        fps.AddComponent<GUIText>();
        HUDFPS hud = fps.AddComponent<HUDFPS>();
        fps.SetActiveRecursively(true);
        return hud;
    }

    public static MultiplayerTestGUI MultiplayerTest()
    {
        return new GameObject("MultiplayerTestGUI").AddComponent<MultiplayerTestGUI>();
    }

    public static FlurryDebugger FlurryDebugger()
    {
        return new GameObject("FlurryDebugger").AddComponent<FlurryDebugger>();
    }

    // The button that opens the given pause screen prefab.
    public static pauseCallerScript PauseCaller(GameObject pauseScreen)
    {
        GameObject caller = Inactive("PauseCaller");
        caller.AddComponent<pauseCallerScript>().PauseScreen = pauseScreen;
        caller.SetActiveRecursively(true);
        return caller.GetComponent<pauseCallerScript>();
    }

    // The matchmaking test client with the manager it drives, which instantiates the matchmaking
    // player prefab from Resources in the matchmaking room.
    public static ClientExample MatchmakingClient()
    {
        NetworkPrefabs();
        GameObject client = Inactive("ClientExample");
        ClientExample example = client.AddComponent<ClientExample>();
        example.manager = Child(client, "MatchmakingManager").AddComponent<MatchmakingManager>();
        example.manager.matchmakingPlayerPrefab = ((GameObject)Resources.Load("MatchmakingPlayer")).GetComponent<MatchmakingPlayer>();
        client.SetActiveRecursively(true);
        return example;
    }

    // The car test scene: a car instantiator with the eight cars the tool cycles through.
    public static CarTest CarTest()
    {
        GameObject test = Inactive("CarTest");
        CarInstantiator instantiator = Child(test, "CarInstantiator").AddComponent<CarInstantiator>();
        instantiator.cars = new CarInstantiatorData[8];
        for (int i = 0; i < instantiator.cars.Length; i++)
        {
            CarInstantiatorData car = new CarInstantiatorData();
            car.description = "Car " + i;
            car.fullCar = TestCar("Car" + i);
            car.initialColor = new Color(0.1f * (i + 1), 0.5f, 0.5f, 1f);
            instantiator.cars[i] = car;
        }
        test.AddComponent<CarTest>().instantiator = instantiator;
        test.SetActiveRecursively(true);
        return test.GetComponent<CarTest>();
    }

    // A car prefab with the parts the garage view sets: body front, accessories, decals and strips.
    private static GameObject TestCar(string name)
    {
        GameObject car = HostLoop.NewPrefab(name);
        car.AddComponent<Rigidbody>();
        Child(Child(car, "BodyGraphics"), "Front").AddComponent<PackedSprite>();
        Child(car, "Accessories").AddComponent<CarUseMask>().options = new Transform[0];
        Child(car, "Decals").AddComponent<CarUseOne>().options = new Transform[0];
        Child(car, "Strips").AddComponent<CarUseOne>().options = new Transform[0];
        return car;
    }
}
