// Stand-in for Stan's Android Native GP_DeleteSnapshotResult: the outcome of deleting a saved game.
/// <summary>
/// Outcome of deleting a saved game. The stand-in never deletes one.
/// </summary>
public class GP_DeleteSnapshotResult : GooglePlayResult
{
	internal GP_DeleteSnapshotResult(bool succeeded, string message)
		: base(succeeded, message)
	{
	}
}
