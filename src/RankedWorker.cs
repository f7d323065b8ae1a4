/*
 * Tracks a worker's rank and a timed upgrade to the next rank, and stores both as one JSON record
 * under RankSavePath in SecuredStorage. UpgradeWorker pays the current level's price and records a
 * start and end time. SlowUpdate, polled repeatedly, raises the rank once the end time has passed;
 * FinishUpgrade ends the upgrade early for sun stones, and CancelUpgrade ends it with a half
 * refund. Each of these reloads the stored record before changing it, then writes the whole record
 * back. Init must run first, since it loads or creates that record and fires both events so
 * listeners start in sync.
 */
using UnityEngine;
using System;
using LitJson;

public abstract class RankedWorker
{
	// Events

	public System.Action RankChanged;
	public System.Action UpgradeProgressChanged;

	// Variables

	private int m_Rank;
	private bool m_IsBuilding;

	// Properties

	public System.DateTime BuildingStart { get; private set; }
	public System.DateTime BuildingEnd { get; private set; }
	
	public bool IsBuilding
	{
		get { return m_IsBuilding; }
	}

	public int Rank 
	{
		get
		{
			return m_Rank;
		}
		private set
		{
			// Keeps the rank a valid index into Levels: with four levels, 7 becomes 3 and -1
			// becomes 0.
			m_Rank = Mathf.Clamp( value, 0, WorkerData.Levels.Count - 1 );
		}
	}

	public virtual System.DateTime WorkStartTime { get { return new System.DateTime(); } }
	public virtual System.DateTime WorkCompleteTime { get { return new System.DateTime(); } }
	public virtual bool IsWorking { get { return false; } }
	public bool TutorialShown { get; private set; }

	public float BuildingProgress
	{
		get
		{
			if( !m_IsBuilding )
				return 1.0f;
			
			// A worker that is not building reports 1; otherwise the value comes from the Progress
			// extension on the end time, given the start.
			return BuildingEnd.Progress(BuildingStart);
		}
	}

	public virtual WorkersData.WorkerData WorkerData
	{
		get
		{
			Debug.LogError(this + " does not have worker data defined.");
			return null;
		}
	}
	public virtual Sprite WorkImage
	{
		get
		{
			return null;
		}
	}

	public virtual string RankSavePath
	{
		get
		{
			Debug.LogError(this + " does not have path to save rank.");
			return null;
		}
	}

	// Methods

	public bool CanUpgrade( bool verifyLight = true )
	{
		//Prevent changing ranks when upgrade is still on way.
		if( m_IsBuilding )
			return false;

		// The last level has no next rank, so a worker at Levels.Count - 1 cannot upgrade.
		if( Rank >= WorkerData.Levels.Count - 1 )
			return false;

		// Passing verifyLight as false skips only the affordability check; the building, max-rank
		// and mission checks still apply.
		if( verifyLight && WorkerData.Levels[Rank].UpgradePrice > Game.User.Light )
			return false;

		// When the current level names an unlock mission, upgrading waits until that mission's
		// saved state is Closed.
		if( WorkerData.Levels != null && WorkerData.Levels.Count > Rank && WorkerData.Levels[Rank].UnlockMission != null &&
		    Game.Missions.GetSavedMissionState( WorkerData.Levels[Rank].UnlockMission.name ) != MissionManager.MissionState.Closed )
		{
			return false;
		}

		return true;
	}
	
	public int FinishUpgradeCost 
	{
		get
		{
			if (!IsBuilding)
				return 0;
			
			System.DateTime now = System.DateTime.UtcNow;
			// The cost is zero once the end time is reached, because SlowUpdate then grants the
			// rank on its next pass without payment.
			if (BuildingEnd <= now)
				return 0;
			
			float timeLeftInSeconds = (float)(BuildingEnd - now).TotalSeconds;
			return Game.User.GetSpeedUpCost(timeLeftInSeconds);
		}
	}

	public int UpgradeCost
	{
		get
		{
			// The price is read from the current level, so Levels[i] holds the cost of going from
			// rank i to i + 1.
			return WorkerData.Levels[Rank].UpgradePrice;
		}
	}

	public virtual void Init()
	{
		WorkerSave save = JsonMapper.ToObject<WorkerSave>( SecuredStorage.GetString(RankSavePath, string.Empty) );
		if( save != null )
		{
			// Assigning through Rank clamps a stored rank that no longer fits the level table.
			Rank = save.Rank;
			m_IsBuilding = save.IsBuilding;
			BuildingStart = save.Start;
			BuildingEnd = save.End;
			TutorialShown = save.Tut;
		}
		else
		{
			//Default rank is lowest rank, i.e. 0.
			Rank = (WorkerData != null && WorkerData.Levels.Count > 0 ) ? WorkerData.DefaultRank : 0;
			m_IsBuilding = false;
			// MinValue and MaxValue mark that no upgrade is in progress; with IsBuilding false,
			// BuildingProgress reports 1 regardless.
			BuildingStart = System.DateTime.MinValue;
			BuildingEnd = System.DateTime.MaxValue;
			TutorialShown = false;

			save = new WorkerSave();
			save.Rank = Rank;
			save.IsBuilding = m_IsBuilding;
			save.Start = BuildingStart;
			save.End = BuildingEnd;
			save.Tut = TutorialShown;

			// The defaults are written at once, so the later reloads in SlowUpdate, CancelUpgrade,
			// FinishUpgrade and SetTutorial find a record.
			SecuredStorage.SetString( RankSavePath, JsonMapper.ToJson(save) );
		}

		// Both events fire on every Init, whether the record was loaded or fresh, so listeners can
		// draw the starting state.
		if( UpgradeProgressChanged != null )
			UpgradeProgressChanged();

		CallRankChanged();
	}
	
	public void UpgradeWorker()
	{
		if( !CanUpgrade() )
			return;

		System.DateTime now = System.DateTime.UtcNow;

		Game.User.TakeLight(WorkerData.Levels[Rank].UpgradePrice);
		Game.User.Save();

		BuildingStart = now;
		// Price and duration both come from the current level: with UpgradeTime 3600 the upgrade
		// ends one hour from now. The rank itself does not change here.
		BuildingEnd = BuildingStart.AddSeconds( WorkerData.Levels[Rank].UpgradeTime );
		m_IsBuilding = true;

		WorkerSave save = new WorkerSave();
		save.Rank = Rank;
		save.Start = BuildingStart;
		save.End = BuildingEnd;
		save.IsBuilding = m_IsBuilding;
		save.Tut = TutorialShown;

		SecuredStorage.SetString( RankSavePath, JsonMapper.ToJson(save) );
		
		CallRankChanged();
	}

	public virtual void SlowUpdate()
	{
		if( !m_IsBuilding )
			return;

		System.DateTime now = System.DateTime.UtcNow;
		if( BuildingEnd > now )
		{
	        //Update upgrade visual progress. (progress bar etc.)
			if( UpgradeProgressChanged != null )
				UpgradeProgressChanged();
			
			return;
		}

		// The stored record is reread and its state checked again, so an upgrade already finished
		// or cancelled in storage is not completed twice.
		WorkerSave save = JsonMapper.ToObject<WorkerSave>( SecuredStorage.GetString(RankSavePath, string.Empty) );

		Rank = save.Rank;
		m_IsBuilding = save.IsBuilding;
		BuildingStart = save.Start;
		BuildingEnd = save.End;
		
		if( !m_IsBuilding )
			return;
		
		if( BuildingEnd > now )
			return;
		
		m_IsBuilding = false;
		
		// The clamp in the Rank setter stops this from passing the last level.
		Rank++;
		
		save.Rank = Rank;
		save.Start = BuildingStart;
		save.End = BuildingEnd;
		save.IsBuilding = m_IsBuilding;
		// TutorialShown is written from memory, since this method does not reload it.
		save.Tut = TutorialShown;
		
		SecuredStorage.SetString( RankSavePath, JsonMapper.ToJson(save) );
		CallRankChanged();
	}

	void CallRankChanged()
	{
		if( RankChanged == null )
			return;
		
		RankChanged();
	}

	internal void CancelUpgrade()
	{
		if( !m_IsBuilding )
			return;
		
		WorkerSave save = JsonMapper.ToObject<WorkerSave>( SecuredStorage.GetString(RankSavePath, string.Empty) );
		
		Rank = save.Rank;
		m_IsBuilding = save.IsBuilding;
		BuildingStart = save.Start;
		BuildingEnd = save.End;
		TutorialShown = save.Tut;
		
		if( !m_IsBuilding )
			return;
		
		m_IsBuilding = false;

		// Half the current level's price comes back, rounded down by integer division, so a price
		// of 75 refunds 37. The rank stays as it was.
		Game.User.GiveLight( WorkerData.Levels[Rank].UpgradePrice / 2 );

		save.Rank = Rank;
		save.Start = BuildingStart;
		save.End = BuildingEnd;
		save.IsBuilding = m_IsBuilding;
		save.Tut = TutorialShown;
		
		SecuredStorage.SetString( RankSavePath, JsonMapper.ToJson(save) );
		Game.User.Save();
		CallRankChanged();
	}

	internal void FinishUpgrade()
	{
		if( !m_IsBuilding )
			return;
		if( Game.User.SunStones < FinishUpgradeCost )
			return;

		WorkerSave save = JsonMapper.ToObject<WorkerSave>( SecuredStorage.GetString(RankSavePath, string.Empty) );
		
		Rank = save.Rank;
		m_IsBuilding = save.IsBuilding;
		BuildingStart = save.Start;
		BuildingEnd = save.End;
		TutorialShown = save.Tut;
		
		if( !m_IsBuilding )
			return;
		
		// This cost is recomputed from the reloaded end time and the current clock, not taken from
		// the check made before the reload.
		Game.User.TakeSunStones( FinishUpgradeCost );
		
		m_IsBuilding = false;
		
		Rank++;
		
		save.Rank = Rank;
		save.Start = BuildingStart;
		save.End = BuildingEnd;
		save.IsBuilding = m_IsBuilding;
		save.Tut = TutorialShown;
		
		SecuredStorage.SetString( RankSavePath, JsonMapper.ToJson(save) );
		CallRankChanged();
	}

	public void SetTutorial( bool shown )
	{
		TutorialShown = shown;

		// Reads the stored record and changes only Tut, leaving the rank and upgrade times as
		// stored.
		WorkerSave save = JsonMapper.ToObject<WorkerSave>( SecuredStorage.GetString(RankSavePath, string.Empty) );
		save.Tut = shown;

		SecuredStorage.SetString(RankSavePath, JsonMapper.ToJson(save) );
	}

	/// <summary>
	/// The JSON shape of the rank record; its field names are the keys written to storage.
	/// </summary>
	private class WorkerSave
	{
		public int Rank;
		public bool IsBuilding;
		public System.DateTime Start;
		public System.DateTime End;

		public bool Tut;
	}
}
