// Stand-in for Stan's Android Native GPAchievement: an achievement and its state.
/// <summary>
/// An achievement of the player.
/// </summary>
public class GPAchievement
{
	public string id { get; private set; }
	public GPAchievementState State { get; private set; }

	internal GPAchievement(string id, GPAchievementState state)
	{
		this.id = id;
		State = state;
	}
}
