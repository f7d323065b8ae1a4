// Stand-in for Stan's Android Native GooglePlayResult: the outcome of a Google Play request.
/// <summary>
/// Outcome of a Google Play Games request.
/// </summary>
public class GooglePlayResult
{
	public string message { get; private set; }
	public bool IsSucceeded { get; private set; }

	/// <summary>
	/// Older name of <see cref="IsSucceeded"/>.
	/// </summary>
	public bool isSuccess
	{
		get { return IsSucceeded; }
	}

	internal GooglePlayResult(bool succeeded, string message)
	{
		IsSucceeded = succeeded;
		this.message = message;
	}
}
