/*
 * Plays every other client of the multiplayer game from inside the tests: rivals join rooms,
 * instantiate views, send RPCs and raise events through PhotonNetwork's test hooks. The tests then
 * read PhotonNetwork.sentRPCs and networkingPeer.raisedEvents to see what the local client sent.
 * The helpers build on one another. TournamentPanel takes a registered player from the preloader
 * to the garage's tournament panel, and ToMatchMaking enters the lobby. Rival fills a room, and
 * GuestRace or EnterRace carry a match on into a running race. Each test begins with World.Fresh,
 * and every wait goes through Until, which advances HostLoop frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

// The other players are other clients of the Photon stand-in, which the tests play: they join the
// rooms, instantiate their objects, send their RPCs and events, and read what this client sent.
public class MultiplayerTests
{
    /// <summary>
    /// Game version string every simulated client joins with, in both Rival and EnterRace.
    /// </summary>
    private const string Version = "4.0";

    /// <summary>
    /// Runs one host frame at a time, letting at least 1 ms of real time pass after each, until
    /// done holds or the frame budget is spent. With the default budget, a condition that never
    /// holds costs 3000 frames before false comes back.
    /// </summary>
    private static bool Until(Func<bool> done, int frames = 3000)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            HostLoop.Frame();
            Thread.Sleep(1);
        }
        // Checked once more after the loop, so a condition first met by the last frame still
        // passes.
        return done();
    }

    private static void Tap(string button)
    {
        // A missing object or component makes this throw instead of failing quietly, so a wrong
        // button name shows up at once.
        GameObject.Find(button).GetComponent<UIButton>().Tap();
    }

    private static bool Loaded(string level)
    {
        // The level's name alone is not enough: a level still being loaded by the game manager
        // does not count.
        return Application.loadedLevelName == level && !GameManager.Instance.IsLoading;
    }

    /// <summary>
    /// Starts the rank client's coroutine with the nick and the nick's SHA1 hash, waits until any
    /// response is queued, and returns the ID from the SetMyIDUserPass response.
    /// </summary>
    private static int Register(string nick)
    {
        ValterixRankClientManager client = ValterixRankClientManager.Instance;
        client.StartCoroutine(client.SetMyIDUserPass(nick, SHA1Hash.Hash(nick), 0));
        Assert.True(Until(() => client.responseList.Count > 0));
        return client.getResponse(ValterixRankEnums.RankRequestType.SetMyIDUserPass).MyID;
    }

    // Ann, who has an account, at the garage's tournament panel.
    private static int TournamentPanel()
    {
        Scenes.PreLoader();
        Assert.True(Until(() => Loaded("MainMenu")));
        int ann = Register("Ann");
        // The new ID goes to the credential manager as a string before the garage is entered.
        CredentialManager.ResolveNewRankId(ann.ToString());
        Tap("TournamentButton");
        // GoButton is tapped only once the rank info connection has finished connecting and
        // reports the server online.
        Assert.True(Until(() => Loaded("Garage") && !RankInfoConnection.IsConnecting && RankInfoConnection.IsServerOnline));
        Tap("GoButton");
        return ann;
    }

    // Ann taps the tournament panel's race or bet button.
    private static void ToMatchMaking(string button)
    {
        Tap(button);
        Assert.True(Until(() => Loaded("MatchMaking")));
    }

    // The lobby list's row of a player.
    private static Transform Row(string name)
    {
        // Returns the first lobby row whose Name label matches, or null while there is none;
        // callers wrap this in Until to wait for a row to appear.
        foreach (PlayerListItem item in UnityEngine.Object.FindObjectsOfType(typeof(PlayerListItem)))
        {
            Transform row = item.transform;
            if (row.Find("Name").GetComponent<SpriteText>().Text == name)
            {
                return row;
            }
        }
        return null;
    }

    private static List<PhotonNetwork.SentRPC> Sent(string method)
    {
        // Keeps the order in which this client sent the RPCs, which callers rely on when they
        // index the result.
        return PhotonNetwork.sentRPCs.FindAll(r => r.method == method);
    }

    // Another player in a room, with his matchmaking player telling his data to all.
    private static PhotonPlayer Rival(string room, string name, int rating, string userData, out int view)
    {
        PhotonPlayer rival = PhotonNetwork.OtherClientJoins(Version, room, name, 100);
        // The instantiated view ID is handed back through the out parameter so later RPCs can be
        // sent from the rival's view.
        view = PhotonNetwork.OtherClientInstantiates(rival, "MatchmakingPlayer", Vector3.zero, Quaternion.identity, null);
        // Buffered, so a client that enters the room after the rival, as the local player does,
        // still receives the data.
        PhotonNetwork.OtherClientRPC(rival, view, PhotonTargets.AllBuffered, "InformPlayerData", rating, name, userData);
        return rival;
    }

    // The other players of the match in the game room: each one's car controller enters as the
    // player of his index.
    private static Dictionary<string, int> EnterRace(string room, string[] names)
    {
        // Skips the local player's name; every other name joins the game room, instantiates a
        // RemotePlayer and enters as the index of that name. The order therefore matches the names
        // array given to SetupMatch. For names {"Bob", local, "Rival1", ...}, Bob enters as 0,
        // Rival1 as 2, and index 1 is left to the local client.
        Dictionary<string, int> views = new Dictionary<string, int>();
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i] != GlobalVars.playerName)
            {
                PhotonPlayer p = PhotonNetwork.OtherClientJoins(Version, room, names[i]);
                int view = views[names[i]] = PhotonNetwork.OtherClientInstantiates(p, "RemotePlayer", Vector3.zero, Quaternion.identity, null);
                PhotonNetwork.OtherClientRPC(p, view, PhotonTargets.OthersBuffered, "RPCEnterAsPlayer", i);
            }
        }
        return views;
    }

    // Bob's matchmaking room, with six others, is there when Ann comes. Bob asks her to his match
    // and sets it up; the others enter the game room, and when Ann is in, Bob, its master, sends
    // the start time.
    private static Dictionary<string, int> GuestRace(string button, out PhotonPlayer bob)
    {
        // Serialized car and badges built from a default car and the saved career player; the six
        // ordinary rivals all share this data.
        string data = new CarAndBadges(new CarData(), ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague)).GetSerializedString();
        int bobView, view;
        CarAndBadges winner = new CarAndBadges(data);
        // A copy with 100 wins, used as the host rival's user data.
        winner.badges.wins = 100;
        bob = Rival("mm_bob", "Bob", 900, winner.GetSerializedString(), out bobView);
        // The seven rivals are already in mm_bob before the local player enters, and the assertion
        // that follows checks that matchmaking put her in that room.
        for (int i = 1; i <= 6; i++)
        {
            Rival("mm_bob", "Rival" + i, 1000 + i, data, out view);
        }
        ToMatchMaking(button);
        Assert.True(Until(() => Row("Bob") != null));
        Assert.Equal("mm_bob", PhotonNetwork.room.name);

        string master = new RaceParameters(RaceParameters.RaceType.MultiplayerCareer, 4, SpecialRule.None, 0).GetSerializedString();
        // The invitation targets only the local player.
        PhotonNetwork.OtherClientRPC(bob, bobView, PhotonNetwork.player, "AskToJoinMatch", "game_bob", "Bob", master);
        // The answer is read right after the call, with no frame run, so the local client must
        // respond while the incoming RPC is handled.
        PhotonNetwork.SentRPC answer = Sent("RespondJoinMatch")[0];
        Assert.Same(bob, answer.target);
        // Parameter 1 is the acceptance flag; parameter 2, the guest's own user data, is reused as
        // her entry in the match's userData.
        Assert.Equal(true, answer.parameters[1]);
        string[] names = { "Bob", GlobalVars.playerName, "Rival1", "Rival2", "Rival3", "Rival4", "Rival5", "Rival6" };
        string[] userData = { winner.GetSerializedString(), (string)answer.parameters[2], data, data, data, data, data, data };
        // The start time is two seconds ahead. The ratings array runs parallel to names, with 0
        // for the local player at index 1.
        PhotonNetwork.OtherClientRPC(bob, bobView, PhotonNetwork.player, "SetupMatch", PhotonNetwork.time + 2, "game_bob", names, new int[] { 900, 0, 1001, 1002, 1003, 1004, 1005, 1006 }, userData, master);
        Dictionary<string, int> views = EnterRace("game_bob", names);
        // Waits until the race scene's controller exists, a room is joined and no players are left
        // to wait for.
        Assert.True(Until(() => RaceControl.instance != null && PhotonNetwork.room != null && RaceControl.instance.WaitingForPlayersCount == 0));
        Assert.Equal("game_bob", PhotonNetwork.room.name);
        // The rival rejoined as a new PhotonPlayer in EnterRace, so the out value is replaced by
        // the owner of his game-room view.
        bob = PhotonView.Find(views["Bob"]).owner;
        Hashtable start = new Hashtable();
        start["Time"] = PhotonNetwork.time + 2;
        // Cached globally in the room, so the event carrying Time is kept for anyone who joins
        // later.
        PhotonNetwork.OtherClientRaisesEvent(bob, 110, start, ExitGames.Client.Photon.Lite.EventCaching.AddToRoomCacheGlobal);
        Assert.True(Until(() => RaceControl.instance.IsRunning()));
        return views;
    }

    // Bob, in the matchmaking client's room, asks it to his match and sets it up to start later.
    private static void BobsMatch(PhotonPlayer bob, int bobView, string game, double delay)
    {
        // The master string here is an opaque argument passed unchanged to both RPCs.
        PhotonNetwork.OtherClientRPC(bob, bobView, PhotonNetwork.player, "AskToJoinMatch", game, "Bob", "12");
        string[] names = { "Bob", PhotonNetwork.playerName };
        // The delay is added to the network time, so the match starts that many seconds after
        // setup.
        PhotonNetwork.OtherClientRPC(bob, bobView, PhotonNetwork.player, "SetupMatch", PhotonNetwork.time + delay, game, names, new int[] { 900, 1 }, new string[] { "", "" }, "12");
    }

    [Fact]
    public void AGuestWhoseInviteTimedOutStaysAndGetsTheDataOfEachLaterMatch()
    {
        World.Fresh();
        int bobView;
        ClientExample client = Scenes.MatchmakingClient();
        PhotonPlayer bob = Rival("mm_bob", "Bob", 900, "", out bobView);
        GUI.Click("START");
        // The rival must already be in the room before START, so the client finds his room.
        Assert.True(Until(() => client.manager.state == MatchmakingState.InMatchmakingRoom));
        // Bob's first match starts after the guest's invite has timed out: the guest stays.
        BobsMatch(bob, bobView, "game_1", 30);
        // After 1860 frames, well past the match's start, the client must still be working in
        // matchmaking and not in a game.
        HostLoop.RunFrames(31 * 60);
        Assert.Equal(MatchmakingPublicState.Working, client.manager.GetPublicState());
        // Two matches follow, the client going back to matchmaking after each: it gets the data of both.
        for (int i = 2; i <= 3; i++)
        {
            Assert.True(Until(() => client.manager.state == MatchmakingState.InMatchmakingRoom));
            BobsMatch(bob, bobView, "game_" + i, 2);
            // The log is captured while the client waits up to 200 frames for InGame and then runs
            // one more frame. Until's result is ignored here; the Contains on the log is the
            // actual check.
            Assert.Contains("ClientExample.OnReceivedMatchData()", ConsoleLog.While(() => { Until(() => client.manager.GetPublicState() == MatchmakingPublicState.InGame, 200); HostLoop.Frame(); }));
            // Returning to matchmaking is what lets the next pass of the loop wait for
            // InMatchmakingRoom again.
            client.manager.GoBackToMatchmaking();
        }
    }

    [Fact]
    public void TheBackButtonStopsMatchmakingAndReturnsToTheTournamentPanelWhoseRaceWorksAgain()
    {
        World.Fresh();
        TournamentPanel();
        ToMatchMaking("Race");
        Assert.True(Until(() => PhotonNetwork.room != null));
        Tap("Back");
        Assert.True(Until(() => Loaded("Garage")));
        // Leaving matchmaking must also disconnect from the network.
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
        Assert.Equal(GarageState.TournamentSelection, GameObject.Find("Garage").GetComponent<GarageGUI>().garageState);
        // Exactly one of the bet labels may be active on the panel after the return.
        Assert.Single(GameObject.Find("Bet").GetComponent<BetCost>().betLabels, label => label.active);
        ToMatchMaking("Race");
        Assert.Equal(GameManager.State.MatchMaking, GameManager.Instance.CurrentState);
    }

    [Fact]
    public void WhenTooFewAcceptTheHostCancelsTheMatchWithThoseWhoDid()
    {
        World.Fresh();
        TournamentPanel();
        ToMatchMaking("Race");
        Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MatchmakingPlayer>() != null));
        // Rivals reuse the local player's own user data, so their data is valid for the match.
        string userData = UnityEngine.Object.FindObjectOfType<MatchmakingPlayer>().playerData.userData;
        for (int i = 1; i <= 15; i++)
        {
            int view;
            Rival(PhotonNetwork.room.name, "Rival" + i, 1000 + i, userData, out view);
        }
        // Two accept the first round's invitations; all the others invited in the three rounds decline.
        int answered = 0;
        // Each pass answers only the asks that arrived since the last pass, in sent order. The
        // counter survives between passes, so no ask is answered twice. Only answers 0 and 1
        // accept. The wait ends once any CancelMatch has been sent.
        Assert.True(Until(() =>
        {
            List<PhotonNetwork.SentRPC> asks = Sent("AskToJoinMatch");
            for (; answered < asks.Count; answered++)
            {
                PhotonNetwork.OtherClientRPC(asks[answered].target, asks[answered].viewID, PhotonNetwork.player, "RespondJoinMatch", asks[answered].target.name, answered < 2, userData);
            }
            return Sent("CancelMatch").Count > 0;
        }));
        // Fifteen answers in all, across every round of invitations.
        Assert.Equal(15, answered);
        // The cancel goes exactly to the two who accepted, in the order they were asked.
        Assert.Equal(new PhotonPlayer[] { Sent("AskToJoinMatch")[0].target, Sent("AskToJoinMatch")[1].target }, Sent("CancelMatch").ConvertAll(r => r.target).ToArray());
        Assert.Empty(Sent("SetupMatch"));
    }

    [Fact]
    public void AGuestAnswersTheHostPaysTheBetAndStartsAtTheTimeTheMasterSends()
    {
        World.Fresh();
        TournamentPanel();
        // Money read before the race, with 2000 as the default when none is saved.
        int money = ValteRixPlayerPrefs.GetInt("Money", 2000);
        PhotonPlayer bob;
        GuestRace("Bet", out bob);
        int bet = RewardAmounts.GetBetAmountForLeague(GlobalVars.myLeague);
        // The bet is taken once from the player's money, and the pot holds one bet from each of
        // the eight players.
        Assert.Equal(money - bet, ValteRixPlayerPrefs.GetInt("Money", 2000));
        Assert.Equal(8 * bet, RaceSettings.Instance.bettingPot);
        // Track 4 is the level given in the host's race parameters.
        Assert.Equal(Scenes.TrackScene(4), Application.loadedLevelName);
        // The local player is index 1 in the host's names, so car 1 is driven locally.
        Assert.Equal(ControllerType.LocalPlayer, RaceSettings.Instance.cars[1].type);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheHostFindsPlayersInvitesThemAndStartsTheRaceAsMaster()
    {
        World.Fresh();
        TournamentPanel();
        ToMatchMaking("Race");
        Assert.True(Until(() => PhotonNetwork.room != null && UnityEngine.Object.FindObjectOfType<MatchmakingPlayer>() != null));
        string room = PhotonNetwork.room.name;
        // Hosting happens in a matchmaking room, not in a game room.
        Assert.True(RoomName.IsMatchmakingRoom(room));
        MatchmakingManager manager = UnityEngine.Object.FindObjectOfType<MatchmakingManager>();
        Assert.Equal(MatchmakingPublicState.Working, manager.GetPublicState());
        string userData = UnityEngine.Object.FindObjectOfType<MatchmakingPlayer>().playerData.userData;
        Assert.True(Until(() => Row(GlobalVars.playerName) != null));

        // Fifteen others come, who have won races; the lobby list shows them with their badges. The
        // room is full enough and Ann, its master, promotes a match.
        CarAndBadges winner = new CarAndBadges(userData);
        winner.badges.wins = 100;
        for (int i = 1; i <= 15; i++)
        {
            int view;
            Rival(room, "Rival" + i, 1000 + i, winner.GetSerializedString(), out view);
        }
        Assert.True(Until(() => Row("Rival15") != null));
        // A rival with 100 wins shows the level-5 wins badge in his lobby row.
        Assert.NotNull(Row("Rival15").Find("Badge Wins 5(Clone)"));
        // Seven invitations, one for each seat besides the host's in an eight-player match.
        Assert.True(Until(() => Sent("AskToJoinMatch").Count == 7));
        foreach (PhotonNetwork.SentRPC ask in Sent("AskToJoinMatch"))
        {
            PhotonNetwork.OtherClientRPC(ask.target, ask.viewID, PhotonNetwork.player, "RespondJoinMatch", ask.target.name, true, userData);
        }
        // Once all seven accept, each of them gets a SetupMatch.
        Assert.True(Until(() => Sent("SetupMatch").Count == 7));
        object[] setup = Sent("SetupMatch")[0].parameters;
        string[] names = (string[])setup[2];
        // The host lists herself first, so she is index 0 of the match.
        Assert.Equal(GlobalVars.playerName, names[0]);
        Assert.Equal(8, names.Length);

        // The match data fills the race settings and shows the stage; the countdown leads to the track.
        Assert.True(Until(() => manager.GetPublicState() == MatchmakingPublicState.InGame));
        Assert.True(Until(() => GameObject.Find("StageName").GetComponent<SpriteText>().Text != ""));
        // The stage label shows the race settings' level name in upper case.
        Assert.Equal(RaceSettings.Instance.levelName.ToUpper(), GameObject.Find("StageName").GetComponent<SpriteText>().Text);
        Assert.True(Until(() => GameManager.Instance.CurrentState == GameManager.State.Race && !GameManager.Instance.IsLoading));
        Assert.Equal(ControllerType.LocalPlayer, RaceSettings.Instance.cars[0].type);
        // The last of the eight cars belongs to a remote rival.
        Assert.Equal(ControllerType.RemotePlayer, RaceSettings.Instance.cars[7].type);
        // The game room named in the setup is the one the manager will join.
        Assert.Equal((string)setup[1], MatchmakingManager.roomToJoin);

        // Ann creates the game room; when the others have entered, the master sends the start time.
        SpriteText waiting = GameObject.Find("WaitingForOtherPlayers").GetComponent<SpriteText>();
        // The waiting label's localized text, with [x] replaced by 7, shows until the rivals enter
        // the game room.
        Assert.True(Until(() => waiting.Text.StartsWith(Localization.get(Messages.WaitingForXPlayers).Replace("[x]", "7"))));
        EnterRace((string)setup[1], names);
        Assert.True(Until(() => RaceControl.instance.IsRunning()));
        Assert.Null(GameObject.Find("WaitingForOtherPlayers"));
        // Car 7's in-game label shows the name at index 7.
        Assert.Equal(names[7], RaceControl.instance.cars[7].GetComponentInChildren<PlayerLabelIngame>().GetComponent<SpriteText>().Text);
        // As master, the local client raised the start event itself; its Time must already have
        // passed once the race runs.
        NetworkingPeer.RaisedEvent start = PhotonNetwork.networkingPeer.raisedEvents.Find(e => e.eventCode == 110);
        Assert.True((double)start.content["Time"] <= PhotonNetwork.time);
        Assert.Empty(HostLoop.Errors);
    }

    /// <summary>
    /// Returns the first live component of type T that the predicate accepts, or null when none
    /// does, so it can be polled with Until.
    /// </summary>
    private static T Item<T>(Func<T, bool> which) where T : Component
    {
        foreach (T item in UnityEngine.Object.FindObjectsOfType(typeof(T)))
        {
            if (which(item))
            {
                return item;
            }
        }
        return null;
    }

    [Fact]
    public void TheResultsShowThePlacesAndTheLeagueTablesSendTheScoreAndPayFromThePot()
    {
        World.Fresh();
        int ann = TournamentPanel();
        PhotonPlayer bob;
        Dictionary<string, int> views = GuestRace("Bet", out bob);
        int money = ValteRixPlayerPrefs.GetInt("Money", 2000);
        // The host rival reports his finish before the local player's car crosses, so she places
        // second.
        PhotonNetwork.OtherClientRPC(bob, views["Bob"], PhotonTargets.OthersBuffered, "SendFinished", 0.5f);
        RaceTests.CrossFinish(RaceControl.instance.GetPlayerCar());
        Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MultiplayerResult>() != null));

        // Ann came second: her share of the pot, her record and the places.
        ResultInfo info = UnityEngine.Object.FindObjectOfType<ResultInfo>();
        Assert.Equal(2, info.racePosition);
        // Index 1 stands for second place, which the test checks against racePosition 2.
        RaceRewards rewards = RewardAmounts.GetRewardsForMultiplayerBetRace(GlobalVars.myLeague, 1, RaceSettings.Instance.bettingPot);
        Assert.Equal(rewards.cash, info.rewardsPosition.cash);
        // The money rises by exactly the TotalCash figure shown on the results screen.
        Assert.Equal(money + int.Parse(GameObject.Find("TotalCash").GetComponent<SpriteText>().Text), ValteRixPlayerPrefs.GetInt("Money", 2000));
        // The race time is stored as the best time for level 4, the match's track.
        Assert.Equal(info.raceTime, ValteRixPlayerPrefs.GetInt("LevelBestTime4"));
        Assert.True(Until(() => Item<ResultListItem>(i => i.playerName.Text == "Bob" && i.position.Text == "1") != null));
        Assert.NotNull(Item<ResultListItem>(i => i.playerName.Text == "Bob").transform.Find("Bob Badge - Wins, level 4"));
        Assert.Equal("2", Item<ResultListItem>(i => i.playerName.Text == GlobalVars.playerName).position.Text);
        // Rivals who never finished show "-" in place of a position.
        Assert.Equal("-", Item<ResultListItem>(i => i.playerName.Text == "Rival1").position.Text);

        // The league table before the race, then after it, with the points sent to the rank server;
        // her season stats go to the best players' server.
        Assert.True(Until(() => Item<LeagueListItem>(i => i.name == "My old item" && i.playerName.Text == "Ann") != null));
        // The old league row shows 0 points, the value before this race.
        Assert.Equal("0", Item<LeagueListItem>(i => i.name == "My old item").points.Text);
        Assert.True(Until(() => Item<LeagueListItem>(i => i.name == "My new item" && i.playerName.Text == "Ann" && i.points.Text == rewards.points.ToString()) != null));
        // The season stats of the registered ID in the career league count one race and one
        // podium.
        Dictionary<string, string> stats = SeasonStatsServer.StatsOf(ann, (int)GlobalVars.LeagueMode.CareerLeague);
        Assert.Equal("1", stats["inforacecount"]);
        Assert.Equal("1", stats["infopodiumcount"]);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void ALostConnectionInTheRaceGoesBackToTheGarageWithItsMessage()
    {
        World.Fresh();
        TournamentPanel();
        PhotonPlayer bob;
        GuestRace("Race", out bob);
        // The connection drops in the middle of the running race.
        PhotonNetwork.LoseConnection();
        Assert.True(Until(() => Loaded("Garage")));
        RoadWarriorDialog dialog = null;
        Assert.True(Until(() => (dialog = UnityEngine.Object.FindObjectOfType<RoadWarriorDialog>()) != null));
        // The dialog's title and text come from the localized connection-failure messages.
        Assert.Equal(Localization.get(Messages.ConnectionFailure), dialog.title.Text);
        Assert.Equal(Localization.get(Messages.Disconnection), dialog.text.Text);
        Assert.Equal(GarageState.TournamentSelection, GameObject.Find("Garage").GetComponent<GarageGUI>().garageState);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheSceneCanAskForTheOfflineMatchmakingWhichMakesUpAMatch()
    {
        World.Fresh();
        TournamentPanel();
        // Replaces the MatchMaking scene builder so that the offline matchmaking scene is loaded.
        HostLoop.SceneBuilders["MatchMaking"] = () => Scenes.MatchMaking(true);
        ToMatchMaking("Race");
        Assert.True(Until(() => Row(GlobalVars.playerName) != null));
        // Offline matchmaking never connects, yet it still leads to a race.
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
        Assert.True(Until(() => GameManager.Instance.CurrentState == GameManager.State.Race));
        // The made-up match fills every seat, with the local player in car 0.
        Assert.Equal(Policies.PLAYERS_IN_MATCH, RaceSettings.Instance.cars.Length);
        Assert.Equal(GlobalVars.playerName, RaceSettings.Instance.cars[0].name);
    }
}
