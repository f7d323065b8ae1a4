// Stand-in for Stan's Android Native GooglePlayManager: achievements kept in memory; the UI does nothing.
using System;
using System.Collections.Generic;

/// <summary>
/// Google Play Games achievements. Unlocked achievements are kept for the run of the program.
/// </summary>
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
	public static Action<GP_AchievementResult> ActionAchievementUpdated = delegate { };

	private readonly List<GPAchievement> m_Achievements = new List<GPAchievement>();

	/// <summary>
	/// The achievements known: the unlocked ones.
	/// </summary>
	public List<GPAchievement> Achievements
	{
		get { return m_Achievements; }
	}

	/// <summary>
	/// Shows the achievements screen; there is none here.
	/// </summary>
	public void ShowAchievementsUI()
	{
	}

	public void LoadAchievements()
	{
		ActionAchievementsLoaded(new GooglePlayResult(true, "Success"));
	}

	public void UnlockAchievementById(string achievementId)
	{
		if (!m_Achievements.Exists(a => a.id == achievementId))
			m_Achievements.Add(new GPAchievement(achievementId, GPAchievementState.STATE_UNLOCKED));
		ActionAchievementUpdated(new GP_AchievementResult(true, "Success"));
	}
}
