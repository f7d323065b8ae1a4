// Stand-in for Stan's Android Native GP_SpanshotLoadResult: the outcome of loading or writing a saved game.
/// <summary>
/// Outcome of loading or writing a saved game.
/// </summary>
public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot { get; private set; }

	internal GP_SpanshotLoadResult(bool succeeded, string message, GP_Snapshot snapshot)
		: base(succeeded, message)
	{
		Snapshot = snapshot;
	}
}
