/// <summary>
/// Recipient sets for a Photon call, including buffered variants of All and Others.
/// </summary>
public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered
}
