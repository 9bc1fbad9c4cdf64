/// <summary>
/// Five connection states; Disconnected is 0 and therefore the default.
/// </summary>
public enum ConnectionState {
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}
