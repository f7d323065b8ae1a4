// Stand-in for Stan's Android Native GooglePlaySavedGamesManager: saved games kept as files in Engine.CloudPath.
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Google Play Games saved games. Each saved game is the file "title.sav" in
/// <see cref="UnityEngine.Engine.CloudPath"/>; the picker UI does nothing.
/// </summary>
public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager>
{
	private const string EXTENSION = ".sav";

	public static Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
	public static Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };
	public static Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate { };
	public static Action<GP_SnapshotConflict> ActionConflict = delegate { };
	public static Action<GP_DeleteSnapshotResult> ActionGameSaveRemoved = delegate { };
	public static Action ActionNewGameSaveRequest = delegate { };

	private List<GP_SnapshotMeta> m_AvailableGameSaves = new List<GP_SnapshotMeta>();

	/// <summary>
	/// The saved games found by the last LoadAvailableSavedGames.
	/// </summary>
	public List<GP_SnapshotMeta> AvailableGameSaves
	{
		get { return m_AvailableGameSaves; }
	}

	/// <summary>
	/// Opens the saved-games picker; there is none here.
	/// </summary>
	public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete)
	{
	}

	/// <summary>
	/// Lists the saved games of the folder, newest first.
	/// </summary>
	public void LoadAvailableSavedGames()
	{
		m_AvailableGameSaves = new List<GP_SnapshotMeta>();
		if (Directory.Exists(UnityEngine.Engine.CloudPath))
		{
			foreach (string file in Directory.GetFiles(UnityEngine.Engine.CloudPath, "*" + EXTENSION))
				m_AvailableGameSaves.Add(ReadMeta(file));
		}
		m_AvailableGameSaves.Sort((a, b) => b.LastModifiedTimestamp.CompareTo(a.LastModifiedTimestamp));
		ActionAvailableGameSavesLoaded(new GooglePlayResult(true, "Success"));
	}

	/// <summary>
	/// Reads the saved game with this title; fails when there is none.
	/// </summary>
	public void LoadSpanshotByName(string snapshotName)
	{
		string file = FilePath(snapshotName);
		if (!File.Exists(file))
		{
			ActionGameSaveLoaded(new GP_SpanshotLoadResult(false, "Snapshot not found", null));
			return;
		}

		ActionGameSaveLoaded(new GP_SpanshotLoadResult(true, "Success", ReadSnapshot(file)));
	}

	/// <summary>
	/// Writes the saved game with this title; the cover image, description and played time are not kept.
	/// </summary>
	public void CreateNewSnapshot(string name, string description, UnityEngine.Texture2D coverImage, byte[] spanshotData, long PlayedTime)
	{
		GP_Snapshot snapshot = WriteSnapshot(name, spanshotData);
		ActionGameSaveResult(new GP_SpanshotLoadResult(true, "Success", snapshot));
	}

	/// <summary>
	/// Writes the data as the saved game with this title.
	/// </summary>
	internal GP_Snapshot WriteSnapshot(string title, byte[] data)
	{
		Directory.CreateDirectory(UnityEngine.Engine.CloudPath);
		string file = FilePath(title);
		File.WriteAllBytes(file, data);
		return ReadSnapshot(file);
	}

	/// <summary>
	/// The saved game in the file: its data and description.
	/// </summary>
	private static GP_Snapshot ReadSnapshot(string file)
	{
		GP_Snapshot snapshot = new GP_Snapshot();
		snapshot.meta = ReadMeta(file);
		snapshot.bytes = File.ReadAllBytes(file);
		return snapshot;
	}

	private static string FilePath(string title)
	{
		return Path.Combine(UnityEngine.Engine.CloudPath, title + EXTENSION);
	}

	private static GP_SnapshotMeta ReadMeta(string file)
	{
		GP_SnapshotMeta meta = new GP_SnapshotMeta();
		meta.Title = Path.GetFileNameWithoutExtension(file);
		meta.LastModifiedTimestamp = new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeMilliseconds();
		return meta;
	}
}
