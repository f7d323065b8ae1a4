/// <summary>
/// Keeps one object per achievement and unlocks them through ServiceAchievements. Mission
/// achievements compare the mission name passed to TryUnlock with fixed missions and saved mission
/// states. Incremental ones add to a counter kept in SecuredStorage under their Id and unlock once
/// it reaches RequiredCount. Once ServiceAchievements reports an Id as unlocked, both kinds return
/// early and do no further work.
/// </summary>
public class Achievements
{
	private System.Collections.Generic.List<Achievements.Achievement> m_Achievements;
	
	
	public Achievements()
	{
		
		string[] names = System.Enum.GetNames(typeof(E_Achievement));
		// Capacity comes from the E_Achievement name count, and the Adds below fix each index, so
		// 0 is Spark and 6 is BlueMagic; reordering them changes what each key reaches.
		m_Achievements = new System.Collections.Generic.List<Achievements.Achievement>(names.Length);
		m_Achievements.Add(new AchievementSpark());
		m_Achievements.Add(new AchievementAnnelore());
		m_Achievements.Add(new AchievementSefarina());
		m_Achievements.Add(new AchievementLiberatorBeryl());
		m_Achievements.Add(new AchievementLiberatorIndigo());
		m_Achievements.Add(new AchievementGreenMagic());
		m_Achievements.Add(new AchievementBlueMagic());
	}
	
	/// <summary>
	/// The key is a list position, not an Id, and List throws ArgumentOutOfRangeException outside 0
	/// to Count-1.
	/// </summary>
	public Achievement this[int key]
	{
		get
		{
			return m_Achievements[key];
		}
		set
		{
			m_Achievements[key] = value;
		}
	}
	
	
	public abstract class Achievement
	{
		protected Achievement()
		{
		}
		
		/// <summary>
		/// Subclasses override this with a constant that is the ServiceAchievements key, and for
		/// incremental achievements also the SecuredStorage key.
		/// </summary>
		public virtual string Id
		{
			get
			{
				return string.Empty;
			}
		}
	}
	
	public abstract class AchievementMission : Achievement
	{
		protected AchievementMission()
		{
		}
		
		public void TryUnlock(string missionName)
		{
			if (string.IsNullOrEmpty(missionName) == true)
				return;
			
			// The ShouldBeUnlocked overrides read saved missions through Game.Missions, so nothing
			// is checked before it exists.
			if (Game.Missions == null)
				return;
			
			if (ServiceAchievements.IsUnlocked(this.Id) == true)
				return;
			
			if (this.ShouldBeUnlocked(missionName) == true)
				ServiceAchievements.Unlock(this.Id);
		}
		
		public abstract bool ShouldBeUnlocked(string currentMission);
	}
	
	public abstract class AchievementIncremental : Achievement
	{
		private int m_Counter;

		public AchievementIncremental()
		{
			// This runs in the base constructor, but the virtual Id already resolves to the
			// subclass override, which returns a constant, so the saved count loads under the
			// right key.
			m_Counter = SecuredStorage.GetInt(this.Id, 0);
		}
		
		public void Increment(int value)
		{
			// Zero is accepted and only re-saves the count; negative values are ignored, so the
			// count never goes down here.
			if (value < 0)
				return;
			
			if (ServiceAchievements.IsUnlocked(this.Id))
				return;
			
			m_Counter += value;
			
			// A saved 95 plus 10 gives 105, which unlocks; the counter is saved afterwards, and
			// the next call returns at the unlocked check.
			if (m_Counter >= this.RequiredCount)
				ServiceAchievements.Unlock(this.Id);

			SecuredStorage.SetInt(this.Id, m_Counter);
		}
		
		public abstract int RequiredCount
		{
			get;
		}
	}
	
	
	public sealed class AchievementSpark : AchievementIncremental
	{
		public AchievementSpark()
		{
		}
		
		public override int RequiredCount
		{
			get
			{
				return 100;
			}
		}
		
		public override string Id
		{
			get
			{
				return "ACHIEVEMENT_ID_SPARK";
			}
		}
	}
	
	public sealed class AchievementAnnelore : AchievementMission
	{
		public AchievementAnnelore()
		{
		}
		
		public override bool ShouldBeUnlocked(string currentMission)
		{
			return
				string.Equals(currentMission,"BS_Story07");
		}
		
		public override string Id
		{
			get
			{
				return "ACHIEVEMENT_ID_ANNELORE";
			}
		}
	}
	
	public sealed class AchievementSefarina : AchievementMission
	{
		public AchievementSefarina()
		{
		}
		
		public override bool ShouldBeUnlocked(string currentMission)
		{
			return
				string.Equals(currentMission,"IM_Story11");
		}
		
		public override string Id
		{
			get
			{
				return "ACHIEVEMENT_ID_SEFARINA";
			}
		}
	}
	
	public sealed class AchievementLiberatorBeryl : AchievementMission
	{
		public AchievementLiberatorBeryl()
		{
		}
		
		public override bool ShouldBeUnlocked(string currentMission)
		{
			// Only a call for either paired mission triggers the check, and both saved states must
			// be Closed or Finished, so the pair can be completed in any order; a call for
			// BS_Story23 while both are Closed unlocks it.
			bool isPairMission =
				string.Equals(currentMission,"BS_Story18") ||
				string.Equals(currentMission,"BS_Story23");
			
			if (isPairMission == false)
				return false;
			
			MissionManager.SavedMission firstMission = Game.Missions.GetSavedMission("BS_Story18");
			MissionManager.SavedMission secondMission = Game.Missions.GetSavedMission("BS_Story23");
			
			// A null saved mission for either of the pair keeps the achievement locked.
			if ((firstMission == null) || (secondMission == null))
				return false;
			
			return
				(firstMission.St == MissionManager.MissionState.Closed || firstMission.St == MissionManager.MissionState.Finished) &&
				(secondMission.St == MissionManager.MissionState.Closed || secondMission.St == MissionManager.MissionState.Finished);
		}
		
		public override string Id
		{
			get
			{
				return "ACHIEVEMENT_ID_LIBERATOR_BERYL";
			}
		}
	}
	
	public sealed class AchievementLiberatorIndigo : AchievementMission
	{
		public AchievementLiberatorIndigo()
		{
		}
		
		public override bool ShouldBeUnlocked(string currentMission)
		{
			// Same pair rule as LiberatorBeryl, for IM_Story21 and IM_Story26.
			bool isPairMission =
				string.Equals(currentMission,"IM_Story21") ||
				string.Equals(currentMission,"IM_Story26");
			
			if (isPairMission == false)
				return false;
			
			MissionManager.SavedMission firstMission = Game.Missions.GetSavedMission("IM_Story21");
			MissionManager.SavedMission secondMission = Game.Missions.GetSavedMission("IM_Story26");
			
			if ((firstMission == null) || (secondMission == null))
				return false;
			
			return
				(firstMission.St == MissionManager.MissionState.Closed || firstMission.St == MissionManager.MissionState.Finished) &&
				(secondMission.St == MissionManager.MissionState.Closed || secondMission.St == MissionManager.MissionState.Finished);
		}
		
		public override string Id
		{
			get
			{
				return "ACHIEVEMENT_ID_LIBERATOR_INDIGO";
			}
		}
	}
	
	public sealed class AchievementGreenMagic : AchievementIncremental
	{
		public AchievementGreenMagic()
		{
		}
		
		public override int RequiredCount
		{
			get
			{
				return 100;
			}
		}
		
		public override string Id
		{
			get
			{
				return "ACHIEVEMENT_ID_GREEN_MAGIC";
			}
		}
	}
	
	public sealed class AchievementBlueMagic : AchievementIncremental
	{
		public AchievementBlueMagic()
		{
		}
		
		public override int RequiredCount
		{
			get
			{
				return 100;
			}
		}
		
		public override string Id
		{
			get
			{
				return "ACHIEVEMENT_ID_BLUE_MAGIC";
			}
		}
	}
}
