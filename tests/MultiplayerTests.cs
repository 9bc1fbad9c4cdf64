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
    private const string Version = "4.0";

    private static bool Until(Func<bool> done, int frames = 3000)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            HostLoop.Frame();
            Thread.Sleep(1);
        }
        return done();
    }

    private static void Tap(string button)
    {
        GameObject.Find(button).GetComponent<UIButton>().Tap();
    }

    private static bool Loaded(string level)
    {
        return Application.loadedLevelName == level && !GameManager.Instance.IsLoading;
    }

    private static int Register(string nick)
    {
        ValterixRankClientManager client = ValterixRankClientManager.Instance;
        client.StartCoroutine(client.SetMyIDUserPass(nick, SHA1Hash.Hash(nick), 0));
        Assert.True(Until(() => client.responseList.Count > 0));
        return client.getResponse(ValterixRankEnums.RankRequestType.SetMyIDUserPass).MyID;
    }

    // Ann, who has an account, taps the tournament panel's race or bet button in the garage.
    private static int ToMatchMaking(string button)
    {
        Scenes.PreLoader();
        Assert.True(Until(() => Loaded("MainMenu")));
        int ann = Register("Ann");
        CredentialManager.ResolveNewRankId(ann.ToString());
        Tap("TournamentButton");
        Assert.True(Until(() => Loaded("Garage") && !RankInfoConnection.IsConnecting && RankInfoConnection.IsServerOnline));
        Tap("GoButton");
        Tap(button);
        Assert.True(Until(() => Loaded("MatchMaking")));
        return ann;
    }

    // The lobby list's row of a player.
    private static Transform Row(string name)
    {
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(PlayerListItem)))
        {
            Transform row = ((PlayerListItem)o).transform;
            if (row.Find("Name").GetComponent<SpriteText>().Text == name)
            {
                return row;
            }
        }
        return null;
    }

    private static List<PhotonNetwork.SentRPC> Sent(string method)
    {
        return PhotonNetwork.sentRPCs.FindAll(r => r.method == method);
    }

    // Another player in a room, with his matchmaking player telling his data to all.
    private static PhotonPlayer Rival(string room, string name, int rating, string userData, out int view)
    {
        PhotonPlayer rival = PhotonNetwork.OtherClientJoins(Version, room, name);
        view = PhotonNetwork.OtherClientInstantiates(rival, "MatchmakingPlayer", Vector3.zero, Quaternion.identity, null);
        PhotonNetwork.OtherClientRPC(rival, view, PhotonTargets.AllBuffered, "InformPlayerData", rating, name, userData);
        return rival;
    }

    // The other players of the match in the game room: each one's car controller enters as the
    // player of his index.
    private static void EnterRace(string room, string[] names, Dictionary<string, PhotonPlayer> players)
    {
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i] != GlobalVars.playerName)
            {
                PhotonPlayer p = players[names[i]] = PhotonNetwork.OtherClientJoins(Version, room, names[i]);
                int view = PhotonNetwork.OtherClientInstantiates(p, "RemotePlayer", Vector3.zero, Quaternion.identity, null);
                PhotonNetwork.OtherClientRPC(p, view, PhotonTargets.OthersBuffered, "RPCEnterAsPlayer", i);
            }
        }
    }

    [Fact]
    public void TheHostFindsPlayersInvitesThemAndStartsTheRaceAsMaster()
    {
        World.Fresh();
        ToMatchMaking("Race");
        Assert.True(Until(() => PhotonNetwork.room != null && UnityEngine.Object.FindObjectOfType<MatchmakingPlayer>() != null));
        string room = PhotonNetwork.room.name;
        Assert.True(RoomName.IsMatchmakingRoom(room));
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
        Assert.NotNull(Row("Rival15").Find("Badge Wins 5(Clone)"));
        Assert.True(Until(() => Sent("AskToJoinMatch").Count == 7));
        Dictionary<string, PhotonPlayer> players = new Dictionary<string, PhotonPlayer>();
        foreach (PhotonNetwork.SentRPC ask in Sent("AskToJoinMatch"))
        {
            PhotonNetwork.OtherClientRPC(ask.target, ask.viewID, PhotonNetwork.player, "RespondJoinMatch", ask.target.name, true, userData);
        }
        Assert.True(Until(() => Sent("SetupMatch").Count == 7));
        object[] setup = Sent("SetupMatch")[0].parameters;
        string[] names = (string[])setup[2];
        Assert.Equal(GlobalVars.playerName, names[0]);
        Assert.Equal(8, names.Length);

        // The match data fills the race settings; the countdown leads to the track.
        Assert.True(Until(() => GameManager.Instance.CurrentState == GameManager.State.Race && !GameManager.Instance.IsLoading));
        Assert.Equal(ControllerType.LocalPlayer, RaceSettings.Instance.cars[0].type);
        Assert.Equal(ControllerType.RemotePlayer, RaceSettings.Instance.cars[7].type);
        Assert.Equal((string)setup[1], MatchmakingManager.roomToJoin);

        // Ann creates the game room; when the others have entered, the master sends the start time.
        Assert.True(Until(() => PhotonNetwork.room != null));
        EnterRace((string)setup[1], names, players);
        Assert.True(Until(() => RaceControl.instance.IsRunning()));
        NetworkingPeer.RaisedEvent start = PhotonNetwork.networkingPeer.raisedEvents.Find(e => e.eventCode == 110);
        Assert.True((double)start.content["Time"] <= PhotonNetwork.time);
        Assert.Empty(HostLoop.Errors);
    }
}
