// Stand-in for Photon Unity Networking (classic PUN): PhotonPlayer, the local player or another
// client's player in the room. Its ID is its actor number in the room, -1 outside a room.
public class PhotonPlayer
{
    private int actorId;

    /// <summary>The last view number this player's client gave out.</summary>
    internal int lastViewSubId;

    internal PhotonPlayer(int actorId, string name)
    {
        this.actorId = actorId;
        this.name = name;
    }

    public string name { get; set; }

    public int ID
    {
        get { return actorId; }
        internal set { actorId = value; }
    }

    public override string ToString()
    {
        return string.IsNullOrEmpty(name) ? string.Format("#{0:00}", ID) : string.Format("'{0}'", name);
    }
}
