// Stand-in for Stan's Android Native GP_SnapshotConflict: two versions of a saved game to choose from.
/// <summary>
/// Two versions of one saved game. With one machine and one folder the stand-in never raises it.
/// </summary>
public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot { get; private set; }
	public GP_Snapshot ConflictingSnapshot { get; private set; }

	internal GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
	{
		Snapshot = snapshot;
		ConflictingSnapshot = conflictingSnapshot;
	}

	/// <summary>
	/// Keeps the chosen version as the saved game.
	/// </summary>
	public void Resolve(GP_Snapshot snapshot)
	{
		GooglePlaySavedGamesManager.Instance.WriteSnapshot(snapshot.meta.Title, snapshot.bytes);
	}
}
