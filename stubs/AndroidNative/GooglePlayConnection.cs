// Stand-in for Stan's Android Native GooglePlayConnection: a sign-in that connects at once, with no account.
using System;

/// <summary>
/// The Google Play Games sign-in. Connect succeeds at once; there is no account and no network.
/// </summary>
public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
	public static Action ActionPlayerConnected = delegate { };
	public static Action ActionPlayerDisconnected = delegate { };
	public static Action<GPConnectionState> ActionConnectionStateChanged = delegate { };

	private static GPConnectionState m_State = GPConnectionState.STATE_DISCONNECTED;

	public static GPConnectionState State
	{
		get { return m_State; }
	}

	/// <summary>
	/// Connects at once and raises the state, player and result events.
	/// </summary>
	public void Connect()
	{
		m_State = GPConnectionState.STATE_CONNECTED;
		ActionConnectionStateChanged(m_State);
		ActionPlayerConnected();
		ActionConnectionResultReceived(new GooglePlayConnectionResult(true));
	}

	public void Disconnect()
	{
		m_State = GPConnectionState.STATE_DISCONNECTED;
		ActionConnectionStateChanged(m_State);
		ActionPlayerDisconnected();
	}
}
