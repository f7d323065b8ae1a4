// Stand-in for Stan's Android Native GP_SnapshotMeta: the title and time of a saved game.
/// <summary>
/// Description of a saved game.
/// </summary>
public class GP_SnapshotMeta
{
	public string Title;

	/// <summary>
	/// Time of the last change, in milliseconds since 1970 (UTC).
	/// </summary>
	public long LastModifiedTimestamp;
}
