/// <summary>
/// Disconnect reasons with explicit fixed codes, so each value stays stable whatever the
/// declaration order.
/// </summary>
public enum DisconnectCause {
	ExceptionOnConnect = 1023,
	TimeoutDisconnect = 1040,
	InternalReceiveException = 1039,
	DisconnectByServer = 1041,
	DisconnectByServerLogic = 1043,
	DisconnectByServerUserLimit = 1042,
	Exception = 1026
}
