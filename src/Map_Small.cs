using SmartLocalization;
using UnityEngine;

/// <summary>
/// Map of one area (e.g. "Map01_BerylShire"); each map is addressed by the screen name set on it.
/// A region map leads to its mission maps through buttons named after them. A mission map lists
/// its missions with their state and stars (objectives O1-O3) and opens the mission start popup
/// for the one chosen.
/// </summary>
public class Map_Small : GUIScreen
{
	private const string STATE_LABEL = "State";
	private const string STARS = "Star";

	[SerializeField] private string m_ScreenName;
	/// <summary>
	/// Missions of this map; a region map has none.
	/// </summary>
	[SerializeField] private MissionConfig[] m_Missions;
	[SerializeField] private UIGrid m_MissionsGrid;
	/// <summary>
	/// Inactive row copied once per mission: a UIButton and UILabel, a "State" label and the stars
	/// "Star1".."Star3".
	/// </summary>
	[SerializeField] private GameObject m_MissionTemplate;

	/// <summary>
	/// Off while the tutorial limits input to other buttons. It stays on unless the tutorial turns
	/// it off, as a finished tutorial no longer reports.
	/// </summary>
	private static bool m_MissionsEnabled = true;

	private MissionConfig m_LightMission;
	private bool m_Changed;

	public static bool MissionsEnabled
	{
		get { return m_MissionsEnabled; }
		set { m_MissionsEnabled = value; }
	}

	public override string GetScreenName()
	{
		return m_ScreenName;
	}

	#region Unity

	protected override void Awake()
	{
		foreach (MissionConfig mission in m_Missions)
		{
			GameObject row = NGUITools.AddChild(m_MissionsGrid.gameObject, m_MissionTemplate);
			row.name = mission.name;
			row.GetComponent<UILabel>().text = LanguageManager.Instance.GetTextValue(mission.Caption);
			row.SetActive(true);
			m_MissionsGrid.Reposition();
		}
		Game.Missions.StateChanged += OnMissionStateChanged;
		base.Awake();
	}

	protected override void OnDestroy()
	{
		if (Singleton<Game>.Instance != null && Game.Missions != null)
		{
			Game.Missions.StateChanged -= OnMissionStateChanged;
		}
		base.OnDestroy();
	}

	private void OnEnable()
	{
		m_Changed = false;
		Refresh();
	}

	#endregion Unity

	/// <summary>
	/// A Finished mission is shown once, then closed, which unlocks the missions and story events
	/// that wait for it.
	/// </summary>
	private void Refresh()
	{
		foreach (MissionConfig mission in m_Missions)
		{
			if (mission.GetCurrentState() == MissionManager.MissionState.Finished)
			{
				Game.Missions.SetSavedMissionState(mission.name, MissionManager.MissionState.Closed);
			}
		}
		foreach (MissionConfig mission in m_Missions)
		{
			Transform row = m_MissionsGrid.transform.Find(mission.name);
			MissionManager.MissionState state = mission.GetCurrentState();
			row.Find(STATE_LABEL).GetComponent<UILabel>().text = state.ToString();
			row.GetComponent<UIButton>().isEnabled = state != MissionManager.MissionState.Locked;
			bool[] stars = new bool[3];
			Game.Missions.GetSavedMissionObjectives(mission.name, out stars[0], out stars[1], out stars[2]);
			for (int i = 0; i < stars.Length; i++)
			{
				row.Find(STARS + (i + 1)).gameObject.SetActive(stars[i]);
			}
		}
	}

	/// <summary>
	/// Refreshed on the next frame, once the reward popup has saved the objectives as well.
	/// </summary>
	private void OnMissionStateChanged(string missionName, MissionManager.MissionState state)
	{
		m_Changed = true;
	}

	protected override void OnUpdate()
	{
		if (m_Changed)
		{
			m_Changed = false;
			Refresh();
		}
	}

	#region Events

	/// <summary>
	/// Region map: the clicked button is named after the map it leads to.
	/// </summary>
	public void OnMapClicked()
	{
		StartTransition(UIButton.current.name);
	}

	/// <summary>
	/// An available or played mission opens the start popup; one that needs light asks to pay it
	/// first, which makes it Available.
	/// </summary>
	public void OnMissionClicked()
	{
		if (!MissionsEnabled)
		{
			return;
		}
		MissionConfig mission = System.Array.Find(m_Missions, m => m.name == UIButton.current.name);
		switch (mission.GetCurrentState())
		{
			case MissionManager.MissionState.Locked:
				return;
			case MissionManager.MissionState.LightRequired:
				m_LightMission = mission;
				Popup_Confirm.Show(string.Format(LanguageManager.Instance.GetTextValue("Menu.UnlockForLight"), mission.UnlockRequirements.Light), OnUnlockForLightClosed);
				return;
		}
		Game.CurrentMission = mission;
		Popup_MissionStart.Screen.gameObject.SetActive(true);
	}

	private void OnUnlockForLightClosed(bool unlock)
	{
		if (!unlock)
		{
			return;
		}
		if (Game.User.Light < m_LightMission.UnlockRequirements.Light)
		{
			Popup_OK.Show(LanguageManager.Instance.GetTextValue("Menu.NoLight"));
			return;
		}
		Game.User.TakeLight(m_LightMission.UnlockRequirements.Light);
		Game.Missions.SetSavedMissionState(m_LightMission.name, MissionManager.MissionState.Available);
	}

	#endregion Events
}
