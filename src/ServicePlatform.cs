/*
 * Gives the game a static view of the Google Play connection. IsConnected, HasFailed and State
 * read GooglePlayConnection.State on every access, and Connect and Disconnect forward only when
 * the state calls for it. Initialize subscribes to four connection events and republishes each as
 * an E_ConnectionState through ConnectionStateChanged, which ServiceCloud listens to; Deinitialize
 * removes the same subscriptions.
 */
using UnityEngine;

/// <summary>
/// Platform specific services implementation
/// </summary>
public sealed class ServicePlatform
{
	#region Delegates

	/// <summary>
	/// Listeners should accept repeated values, since result, player and state events each raise it
	/// separately.
	/// </summary>
	public static System.Action<E_ConnectionState> ConnectionStateChanged;

	#endregion


	#region Properties


	public static bool IsConnected
	{
		get
		{
			return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
		}
	}


	/// <summary>
	/// True in every state except connecting and connected, so an unconfigured or never-attempted
	/// connection also counts: disconnected gives true, connecting gives false.
	/// </summary>
	public static bool HasFailed
	{
		get
		{
			return GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING && !IsConnected;
		}
	}

	public static E_ConnectionState State
	{
		get
		{
			return TransformState(GooglePlayConnection.State);
		}
	}


	#endregion


	#region Methods


	private ServicePlatform()
	{		
	}

	public static void Connect()
	{
		// While a connection is still in progress IsConnected is false, so Connect is called
		// again.
		if (!IsConnected)
		{
            GooglePlayConnection.Instance.Connect();
		}
	}

	public static void Disconnect()
	{
        // Does nothing unless currently connected.
        if (IsConnected && GooglePlayConnection.Instance != null)
		{
            GooglePlayConnection.Instance.Disconnect();
		}
	}

	/// <summary>
	/// Must be paired with Deinitialize; calling it twice subscribes every handler twice.
	/// </summary>
	public static void Initialize()
	{
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		GooglePlayConnection.ActionPlayerConnected += ActionPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += ActionPlayerDisconnected;
		GooglePlayConnection.ActionConnectionStateChanged += ActionConnectionStateChanged;
	}

	public static void Deinitialize()
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		GooglePlayConnection.ActionPlayerConnected -= ActionPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected -= ActionPlayerDisconnected;
		GooglePlayConnection.ActionConnectionStateChanged -= ActionConnectionStateChanged;
	}


	static private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
	{
		// A successful result reports connected; any failure reports disconnected.
		if (result.IsSuccess)
		{
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(E_ConnectionState.CONSTATE_CONNECTED);
            }
		}
		else
		{
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(E_ConnectionState.CONSTATE_DISCONNECTED);
            }
		}
	}

	static private void ActionPlayerConnected()
	{
        if (ConnectionStateChanged != null)
        {
            ConnectionStateChanged(E_ConnectionState.CONSTATE_CONNECTED);
        }
	}

	static private void ActionPlayerDisconnected()
	{
        if (ConnectionStateChanged != null)
        {
            ConnectionStateChanged(E_ConnectionState.CONSTATE_DISCONNECTED);
        }
	}

	static private void ActionConnectionStateChanged(GPConnectionState state)
	{
        // Nothing is mapped when no listener is attached.
        if (ConnectionStateChanged != null)
        {
            switch (state)
            {
                case GPConnectionState.STATE_UNCONFIGURED:
                    {
                        ConnectionStateChanged(E_ConnectionState.CONSTATE_UNCONFIGURED);
                        break;
                    }
                case GPConnectionState.STATE_DISCONNECTED:
                    {
                        ConnectionStateChanged(E_ConnectionState.CONSTATE_DISCONNECTED);
                        break;
                    }
                case GPConnectionState.STATE_CONNECTING:
                    {
                        ConnectionStateChanged(E_ConnectionState.CONSTATE_CONNECTING);
                        break;
                    }
                case GPConnectionState.STATE_CONNECTED:
                    {
                        ConnectionStateChanged(E_ConnectionState.CONSTATE_CONNECTED);
                        break;
                    }
                // Any state outside the four known ones is reported as disconnected.
                default:
                    {
                        ConnectionStateChanged(E_ConnectionState.CONSTATE_DISCONNECTED);
                        break;
                    }
            }
        }
    }


	/// <summary>
	/// Maps the four known states one to one; anything else becomes disconnected, as in
	/// ActionConnectionStateChanged.
	/// </summary>
	private static E_ConnectionState TransformState(GPConnectionState state)
	{
		switch (state)
		{
			case GPConnectionState.STATE_UNCONFIGURED:
				{
					return E_ConnectionState.CONSTATE_UNCONFIGURED;
				}
			case GPConnectionState.STATE_DISCONNECTED:
				{
					return E_ConnectionState.CONSTATE_DISCONNECTED;
				}
			case GPConnectionState.STATE_CONNECTING:
				{
					return E_ConnectionState.CONSTATE_CONNECTING;
				}
			case GPConnectionState.STATE_CONNECTED:
				{
					return E_ConnectionState.CONSTATE_CONNECTED;
				}
		}

		return E_ConnectionState.CONSTATE_DISCONNECTED;
	}

    #endregion


    /// <summary>
    /// Values follow the same order as the four mapped states.
    /// </summary>
    public enum E_ConnectionState
    {
        CONSTATE_UNCONFIGURED,
        CONSTATE_DISCONNECTED,
        CONSTATE_CONNECTING,
        CONSTATE_CONNECTED
    }
}
