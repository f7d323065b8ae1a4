// Stand-in for Stan's Android Native GP_Snapshot: a saved game's data and description.
/// <summary>
/// A saved game.
/// </summary>
public class GP_Snapshot
{
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
	public byte[] bytes;
}
