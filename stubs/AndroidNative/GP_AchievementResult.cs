// Stand-in for Stan's Android Native GP_AchievementResult: the outcome of an achievement update.
/// <summary>
/// Outcome of an achievement update.
/// </summary>
public class GP_AchievementResult : GooglePlayResult
{
	internal GP_AchievementResult(bool succeeded, string message)
		: base(succeeded, message)
	{
	}
}
