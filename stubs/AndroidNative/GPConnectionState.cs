// Stand-in for Stan's Android Native GPConnectionState: states of the Google Play connection.
/// <summary>
/// States of the Google Play Games connection.
/// </summary>
public enum GPConnectionState
{
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED,
}
