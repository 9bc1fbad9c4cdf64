/*
 * Twenty connection stages for a Photon peer, from Uninitialized (0) through ConnectedToMaster
 * (19). The values are implicit, so the declaration order fixes each number.
 */
using ExitGames.Client.Photon;

public enum PeerState
{
	Uninitialized,
	PeerCreated,
	Connecting,
	Connected,
	Queued,
	Authenticated,
	JoinedLobby,
	DisconnectingFromMasterserver,
	ConnectingToGameserver,
	ConnectedToGameserver,
	Joining,
	Joined,
	Leaving,
	DisconnectingFromGameserver,
	ConnectingToMasterserver,
	ConnectedComingFromGameserver,
	QueuedComingFromGameserver,
	Disconnecting,
	Disconnected,
	ConnectedToMaster
}
