using UnityEngine;

/// <summary>
/// Mission map of one area (e.g. "Map01_BerylShire"); each map is addressed by the screen name set
/// on it.
/// </summary>
public class Map_Small : GUIScreen
{
	[SerializeField] private string m_ScreenName;

	/// <summary>
	/// Off while the tutorial limits input to other buttons. It stays on unless the tutorial turns
	/// it off, as a finished tutorial no longer reports.
	/// </summary>
	private static bool m_MissionsEnabled = true;

	public static bool MissionsEnabled
	{
		get { return m_MissionsEnabled; }
		set { m_MissionsEnabled = value; }
	}

	public override string GetScreenName()
	{
		return m_ScreenName;
	}
}
