// Stand-in for Photon Unity Networking (classic PUN): RoomInfo, as the lobby lists a room, and
// Room, the room the stand-in server keeps.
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

    internal Room(string name, int maxPlayers, bool open, bool visible, string version)
        : base(name, 0, maxPlayers, open, visible)
    {
        this.version = version;
    }
}
