// Stand-in for Photon Unity Networking (classic PUN): PhotonPlayer, the local player. Its ID is
// its actor number in the room, -1 outside a room.
public class PhotonPlayer
{
    private int actorId;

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
