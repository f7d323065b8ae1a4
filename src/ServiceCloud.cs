/*
 * Saves and loads the game through Google Play saved games with a single slot. Initialize hooks
 * the manager's events and Deinitialize unhooks them. Load opens the saved-games screen, and
 * loaded snapshot bytes reach the game through OnCloudLoadData. Save and the manager's new-save
 * request both go through ProcessSaving, which runs SaveCoroutine on Game.Instance to capture a
 * screenshot, take bytes from OnCloudSaveData and create a snapshot. m_SaveInProgress keeps saves
 * from overlapping, and conflicts resolve to the newer snapshot.
 */
using UnityEngine;
using System.Collections;
using System;

public sealed class ServiceCloud
{
	#region Delegates

	/// <summary>
	/// Gets the snapshot bytes only when a load succeeds and a handler is set.
	/// </summary>
	public static Action<byte[]> OnCloudLoadData;
	public static Action<byte[], byte[]> OnCloudConflict;
	/// <summary>
	/// Supplies the bytes to save; leaving it unset or returning null cancels the save.
	/// </summary>
	public static Func<byte[]> OnCloudSaveData;

	#endregion


	#region Fields


	private static readonly int AVAILABLE_SLOTS = 1;
	private static ServicePlatform.E_ConnectionState m_LastState = ServicePlatform.E_ConnectionState.CONSTATE_DISCONNECTED;

	#endregion


	#region Properties


	/// <summary>
	/// False from FetchAvailableSavedGames until the manager reports back; it becomes true even
	/// when that load fails, so it marks completion, not success.
	/// </summary>
	public static bool AvailableSavedGamesFetched
	{
		get;
		private set;
	}


	private static bool m_SaveInProgress = false;


	#endregion


	#region Methods


	private ServiceCloud()
	{		
	}

	/// <summary>
	/// Pair each call with Deinitialize; a second Initialize alone adds every handler again, so
	/// each event would run twice.
	/// </summary>
	public static void Initialize()
	{		
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
		GooglePlaySavedGamesManager.ActionGameSaveRemoved += ActionGameSaveRemoved;
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		ServicePlatform.ConnectionStateChanged += OnConnectionStateChanged;
	}

	public static void Deinitialize()
	{
		GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;
		GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
		GooglePlaySavedGamesManager.ActionGameSaveRemoved -= ActionGameSaveRemoved;
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;
		ServicePlatform.ConnectionStateChanged -= OnConnectionStateChanged;
	}

	/// <summary>
    /// Loads the selected game.
    /// </summary>
	public static void Load()
	{
		if (!ServicePlatform.IsConnected)
		{
            Debug.LogWarning("ServiceCloud::Load() - connection to the google play service is required");
			return;
		}

		GooglePlaySavedGamesManager.Instance.ShowSavedGamesUI("My saved games", AVAILABLE_SLOTS, true, true);
	}

	/// <summary>
    /// Saves the game.
    /// </summary>
    public static void Save()
	{
		if (!ServicePlatform.IsConnected)
		{
            Debug.LogWarning("ServiceCloud::Save() - connection to the google play service is required");
			return;
		}

		ProcessSaving();
	}

    /// <summary>
    /// You can get game list to show in your own UI.
    /// </summary>
	public static void FetchAvailableSavedGames()
	{
		AvailableSavedGamesFetched = false;
		GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
	}

    /// <summary>
    /// Returns a list of all saved games.
    /// </summary>
    /// <returns>The saved games.</returns>
    public static System.Collections.Generic.List<GP_SnapshotMeta> AvailableSavedGames()
    {
        return GooglePlaySavedGamesManager.Instance.AvailableGameSaves;
    }

	public static void LoadSavedGameByName(string name)
	{
		GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(name);
	}

	private static void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
	{
		if (result.isSuccess)
		{
			if (OnCloudLoadData != null)
			{
				OnCloudLoadData(result.Snapshot.bytes);
			}
		}
		// The status bar is updated whether or not the load succeeded.
		SA_StatusBar.text = "Games Loaded: " + result.message;
	}

	private static void ActionGameSaveResult(GP_SpanshotLoadResult result)
	{
		
	}

	private static void ActionAvailableGameSavesLoaded(GooglePlayResult res)
	{
		if(!res.isSuccess) 
		{
			AndroidMessage.Create("Fail", "Available Game Saves Load failed");
		} 
		
		AvailableSavedGamesFetched = true;
	}

	private static void ActionConflict(GP_SnapshotConflict conflict)
	{
		GP_Snapshot local  = conflict.Snapshot;
		GP_Snapshot server = conflict.ConflictingSnapshot;
		GP_Snapshot result = local;
		
		// Keeps the local copy unless the server's timestamp is strictly later: local 100 against
		// server 200 picks server, equal values keep local.
		if(local.meta.LastModifiedTimestamp < server.meta.LastModifiedTimestamp) 
		{
			result = server;
		}
		
		conflict.Resolve(result);
	}

	private static void ActionGameSaveRemoved(GP_DeleteSnapshotResult result)
	{
		Debug.Log("ActionGameSaveRemoved: " + result.message);
	}

	private static void ActionNewGameSaveRequest() 
	{
        // Goes through the same guard as Save but skips its connection check.
        ProcessSaving();
	}

    /// <summary>
    /// To avoid concurrency issues and other anomaly delayedly saving
    /// </summary>
    private static void ProcessSaving()
    {
        // StartCoroutine runs the coroutine up to its first yield before returning, so the flag is
        // already true when a second request arrives; Game.Instance must exist to host it.
        if (m_SaveInProgress)
            return;

        Game.Instance.StartCoroutine(SaveCoroutine());
    }

    private static IEnumerator SaveCoroutine()
    {
        m_SaveInProgress = true;

        // ReadPixels copies the active render target, which holds the finished frame only at this
        // point.
        yield return new WaitForEndOfFrame();

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        Texture2D screenshot = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
        screenshot.Apply();

        byte[] dataToSave = (OnCloudSaveData != null ? OnCloudSaveData() : null);

        // With no data, the flag is cleared and the texture freed without creating a snapshot.
        if (dataToSave == null)
        {
            m_SaveInProgress = false;
            GameObject.Destroy(screenshot);
            yield break;
        }

        // Every save uses this same snapshot name.
        string currentSaveName = "LoF";
        string description = "Last modification: " + DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");

        DateTime firstRunDate = DateTime.UtcNow;
        string firstRun = SecuredStorage.GetString("Save_FirstRun", string.Empty);

        // With no stored first-run value, firstRunDate stays at now and the played time sent is 0;
        // a value two hours old gives 7,200,000.
        if (!string.IsNullOrEmpty(firstRun))
        {
            DateTime.TryParse(firstRun, out firstRunDate);
        }

        GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(currentSaveName, 
                                                               description, 
                                                               screenshot, 
                                                               dataToSave,
                                                               (long)(DateTime.UtcNow - firstRunDate).TotalMilliseconds);
        // The screenshot is destroyed on this path as on the no-data path.
        GameObject.Destroy(screenshot);

        m_SaveInProgress = false;
    }

	private static void OnConnectionStateChanged(ServicePlatform.E_ConnectionState connState)
	{
		if (connState == ServicePlatform.E_ConnectionState.CONSTATE_CONNECTED && m_LastState != connState)
		{
		}

		m_LastState = connState;
	}


	#endregion
}
