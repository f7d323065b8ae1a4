// Stand-in for Stan's Android Native GooglePlayConnectionResult: the outcome of a sign-in.
/// <summary>
/// Outcome of a connection attempt.
/// </summary>
public class GooglePlayConnectionResult
{
	public bool IsSuccess { get; private set; }

	internal GooglePlayConnectionResult(bool isSuccess)
	{
		IsSuccess = isSuccess;
	}
}
