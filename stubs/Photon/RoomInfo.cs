// Stand-in for Photon Unity Networking (classic PUN): RoomInfo, as the lobby lists a room, and
// Room, the room the stand-in server keeps: its players and what it caches for players who join
// later (instantiations, buffered RPCs, cached events), each kept as its delivery to this client.
using System.Collections.Generic;

public class RoomInfo
{
    internal bool open;
    internal bool visible;

    internal RoomInfo(string name, int playerCount, int maxPlayers, bool open, bool visible)
    {
        this.name = name;
        this.playerCount = playerCount;
        this.maxPlayers = maxPlayers;
        this.open = open;
        this.visible = visible;
    }

    public string name { get; private set; }

    public int playerCount { get; internal set; }

    /// <summary>0 means no limit.</summary>
    public int maxPlayers { get; private set; }
}

public class Room : RoomInfo
{
    internal string version;
    internal int lastActorNumber;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<System.Action> cache = new List<System.Action>();

    /// <summary>The player with the lowest actor number.</summary>
    internal PhotonPlayer Master
    {
        get
        {
            PhotonPlayer master = null;
            foreach (PhotonPlayer p in players)
            {
                if (master == null || p.ID < master.ID)
                {
                    master = p;
                }
            }
            return master;
        }
    }

    internal void Add(PhotonPlayer player)
    {
        players.Add(player);
        playerCount = players.Count;
    }

    internal void Remove(PhotonPlayer player)
    {
        players.Remove(player);
        playerCount = players.Count;
    }

    internal Room(string name, int maxPlayers, bool open, bool visible, string version)
        : base(name, 0, maxPlayers, open, visible)
    {
        this.version = version;
    }
}
