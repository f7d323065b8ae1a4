/// <summary>
/// Static wrapper around the Google Play achievements API. Its static constructor subscribes to the
/// load and update results once, before first use of the class, and showing, loading and unlocking
/// do nothing unless the platform is connected. Achievement state can be queried only after a load
/// has succeeded, which the load callback records.
/// </summary>
public sealed class ServiceAchievements
{
	private static bool m_AchievementsLoaded = false;
	
	private ServiceAchievements()
	{}
	
	static ServiceAchievements()
	{
		GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
		GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
	}

	public static void ShowUI()
	{
		if (!ServicePlatform.IsConnected)
		{
			return;
		}
		SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
	}
	
	public static void Load()
	{
		if (!ServicePlatform.IsConnected)
		{
			return;
		}
		SA_Singleton<GooglePlayManager>.Instance.LoadAchievements();
	}
	
	public static void Unlock(string id)
	{
		if (!ServicePlatform.IsConnected)
		{
			return;
		}
		SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById(id);
	}
	
	public static bool IsUnlocked(string id)
	{
		// Returns false both before a successful load and for an unknown id, so false does not
		// prove the achievement is locked.
		if (!m_AchievementsLoaded)
		{
			return false;
		}
		GPAchievement achievement = SA_Singleton<GooglePlayManager>.Instance.Achievements.Find(entry => entry.id == id);
		if (achievement == null)
		{
			return false;
		}
		return achievement.State == GPAchievementState.STATE_UNLOCKED;
	}
	
	static private void OnAchievementsLoaded(GooglePlayResult result)
	{
		// A failed load clears the flag, so IsUnlocked returns false until a later load succeeds.
		m_AchievementsLoaded = result.IsSucceeded;
		if (!result.IsSucceeded)
		{
			UnityEngine.Debug.Log("ServiceAchievements::OnAchievementsLoaded() something went wrong during fetching achievement states from google play: " + result.message);
			return;
		}
	}
	
	static private void OnAchievementUpdated(GP_AchievementResult result)
	{
		// Only failures are logged; a successful update needs no action here.
		if (!result.IsSucceeded)
		{
			UnityEngine.Debug.Log("ServiceAchievements::OnAchievementUpdated() something went wrong during updating achievement´s state: " + result.message);
			return;
		}
	}
}
