using SmartLocalization;
using UnityEngine;

/// <summary>
/// In-flight hints. A hint is shown as an announcement of the flight HUD, queued after the one on
/// screen.
/// </summary>
public static class GUIFlightMessage
{
	/// <summary>
	/// The message is a localization key; a text with no key is shown as it is.
	/// </summary>
	public static void ShowMessage(string message)
	{
		Object.FindObjectOfType<HUDGame>().Annauce(LanguageManager.Instance.GetTextValue(message));
	}
}
