// The MatchMaking scene, which the game enters from the garage's tournament panel: the scene's
// manager with the matchmaking manager (and the offline one the scene can ask for instead), the
// lobby list of the players found with their cars and badges, the stage picture that shows the
// race's track and rule, the status line and the back button.
using UnityEngine;

public static partial class Scenes
{
    public static void MatchMaking()
    {
        MatchMaking(false);
    }

    public static void MatchMaking(bool useDummy)
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        CarInstantiator cars = CarInstantiatorPrefab();
        GameProgression progression = GarageGameProgression(cars);

        GameObject scene = Inactive("MatchMaking");
        MatchmakingSceneManager manager = scene.AddComponent<MatchmakingSceneManager>();
        manager.startAutomatically = true;
        manager.useDummy = useDummy;
        manager.carInstantiator = cars;
        manager.gameProgression = progression;
        manager.badgeInstantiator = RankBadges(scene);
        manager.matchmakingManager = Child(scene, "MatchmakingManager").AddComponent<MatchmakingManager>();
        manager.matchmakingManager.matchmakingPlayerPrefab = ((GameObject)Resources.Load("MatchmakingPlayer")).GetComponent<MatchmakingPlayer>();
        manager.dummyMatchmakingManager = Child(scene, "DummyMatchmakingManager").AddComponent<DummyMatchmakingManager>();
        manager.statusText = Text(scene, "Status");
        manager.playerList = LobbyList(scene, cars);
        StagePicture(Child(scene, "LeaguePicture"), progression);
        Button(scene, "Back", manager, "Close");
        scene.SetActiveRecursively(true);
    }

    // The prefabs that PhotonNetwork.Instantiate loads from a Resources folder, the same for every
    // client: each client's player in the matchmaking room, and each player's car controller in
    // the race.
    public static void NetworkPrefabs()
    {
        GameObject player = HostLoop.NewPrefab("MatchmakingPlayer");
        player.AddComponent<PhotonView>();
        player.AddComponent<MatchmakingPlayer>();
        Resources.Add(player.name, player);
        GameObject remote = HostLoop.NewPrefab("RemotePlayer");
        remote.AddComponent<PhotonView>();
        remote.AddComponent<CarControllerRemotePlayer>();
        Resources.Add(remote.name, remote);
    }

    // The eight rows: a player's name, points, car (or the dice in the random league) and badges,
    // or an empty row.
    private static PlayersList LobbyList(GameObject parent, CarInstantiator cars)
    {
        GameObject list = Child(parent, "PlayerList");
        list.AddComponent<UIScrollList>();
        PlayersList players = list.AddComponent<PlayersList>();
        players.carInstantiator = cars;
        players.playerListItem = Kept("PlayerListItem", PlayerListItemPrefab);
        players.emptyPlayerListItem = KeptPrefab("EmptyPlayerListItem", typeof(UIListItem));
        players.diceIcon = KeptPrefab("DiceIcon");
        return players;
    }

    private static GameObject PlayerListItemPrefab()
    {
        GameObject item = HostLoop.NewPrefab("PlayerListItem");
        item.AddComponent<UIListItem>();
        Text(item, "Name");
        Text(item, "Points");
        item.AddComponent<PlayerListItem>().badgeInstantiator = RankBadges(item);
        return item;
    }
}
