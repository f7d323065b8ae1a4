// Stand-in for Stan's Android Native GPAchievementState: states of an achievement.
/// <summary>
/// States of an achievement.
/// </summary>
public enum GPAchievementState
{
	STATE_UNLOCKED,
}
