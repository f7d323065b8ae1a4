using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the menu screens. Screens are addressed by name (GetScreenName); one is shown at a
/// time, switched with a fade (StartTransition) or at once (SwitchTo).
/// </summary>
public abstract class GUIScreen : View
{
	public delegate void OnFadeDelegate();

	/// <summary>
	/// Screens by name. A screen registers when it wakes; screens that never woke are found by
	/// searching the scene on the first lookup that misses.
	/// </summary>
	private static Dictionary<string, GUIScreen> m_Screens = new Dictionary<string, GUIScreen>();

	/// <summary>
	/// Name of the screen shown, or being faded to. It is set when a switch starts, so the
	/// OnFadeInStart listeners already see the new screen. It outlives the menu scene, so the menu
	/// opens again on the screen that was left (the map a mission was started from).
	/// </summary>
	public static string ActiveScreenName { get; private set; }

	/// <summary>
	/// Name of the screen that was active before the last switch.
	/// </summary>
	public static string PreviousScreenName { get; private set; }

	static GUIScreen()
	{
		ActiveScreenName = string.Empty;
		PreviousScreenName = string.Empty;
	}

	/// <summary>
	/// True for the screen named by ActiveScreenName.
	/// </summary>
	public bool Active
	{
		get { return GetScreenName() == ActiveScreenName; }
	}

	public abstract string GetScreenName();

	#region Unity

	/// <summary>
	/// Registers the screen. Like the popups, a screen that is not the active one hides itself on
	/// waking, so every screen can be awake from the scene's start.
	/// </summary>
	protected virtual void Awake()
	{
		m_Screens[GetScreenName()] = this;
		if (!Active)
		{
			gameObject.SetActive(false);
		}
	}

	protected virtual void OnDestroy()
	{
		GUIScreen registered;
		if (m_Screens.TryGetValue(GetScreenName(), out registered) && registered == this)
		{
			m_Screens.Remove(GetScreenName());
		}
	}

	#endregion Unity

	/// <summary>
	/// Fades to the named screen: the fader covers the view, the screens are swapped, and it
	/// uncovers. A call during a fade redirects it to the new screen.
	/// </summary>
	public static void StartTransition(string screenName)
	{
		PreviousScreenName = ActiveScreenName;
		ActiveScreenName = screenName;
		FadingScreen.FadeInOut();
	}

	/// <summary>
	/// Shows the named screen at once, raising the same fade events as a transition, and returns it.
	/// </summary>
	public static GUIScreen SwitchTo(string screenName)
	{
		PreviousScreenName = ActiveScreenName;
		ActiveScreenName = screenName;
		if (FadingScreen.FadeDelegate.OnFadeInStart != null)
		{
			FadingScreen.FadeDelegate.OnFadeInStart();
		}
		return ShowActiveScreen();
	}

	public static GUIScreen FindScreen(string screenName)
	{
		GUIScreen screen;
		if (!m_Screens.TryGetValue(screenName, out screen) || screen == null)
		{
			RegisterSceneScreens();
			m_Screens.TryGetValue(screenName, out screen);
		}
		return screen;
	}

	/// <summary>
	/// The screen a widget belongs to: the nearest GUIScreen on the widget or above it.
	/// </summary>
	public static GUIScreen GetScreenFotChild(Transform child)
	{
		for (Transform t = child; t != null; t = t.parent)
		{
			GUIScreen screen = t.GetComponent<GUIScreen>();
			if (screen != null)
			{
				return screen;
			}
		}
		return null;
	}

	/// <summary>
	/// Hides every other screen, shows the active one and raises OnFadeInEnd. The fader calls it
	/// when the view is fully covered.
	/// </summary>
	internal static GUIScreen ShowActiveScreen()
	{
		GUIScreen active = FindScreen(ActiveScreenName);
		foreach (GUIScreen screen in new List<GUIScreen>(m_Screens.Values))
		{
			if (screen != null && screen != active)
			{
				screen.gameObject.SetActive(false);
			}
		}
		// Listeners run after the screen's OnEnable, which would otherwise reset what they set up.
		active.SetActiveSafe(true);
		// A screen that asks for another one as it shows leaves OnFadeInEnd to that one's showing.
		if (active.GetScreenName() != ActiveScreenName)
		{
			return active;
		}
		if (FadingScreen.FadeDelegate.OnFadeInEnd != null)
		{
			FadingScreen.FadeDelegate.OnFadeInEnd();
		}
		return active;
	}

	/// <summary>
	/// Registers the screens under the scene's active roots, inactive ones included.
	/// </summary>
	private static void RegisterSceneScreens()
	{
		foreach (Transform root in FindObjectsOfType(typeof(Transform)))
		{
			if (root.parent != null)
			{
				continue;
			}
			foreach (GUIScreen screen in root.GetComponentsInChildren<GUIScreen>(true))
			{
				m_Screens[screen.GetScreenName()] = screen;
			}
		}
	}
}
