using System.Collections;
using Story;
using UnityEngine;

/// <summary>
/// Full-view fader of the menu scene. GUIScreen transitions fade it in, swap the screens while the
/// view is covered and fade it out. It also opens the first screen and plays the story's scene
/// changes.
/// </summary>
public class FadingScreen : MonoBehaviour
{
	/// <summary>
	/// Fade events. OnFadeInStart is raised when a fade begins (ActiveScreenName already names the
	/// new screen); OnFadeInEnd when the view is covered and the new screen is shown.
	/// </summary>
	public static class FadeDelegate
	{
		public static GUIScreen.OnFadeDelegate OnFadeInStart;
		public static GUIScreen.OnFadeDelegate OnFadeInEnd;
	}

	[SerializeField] private UIWidget m_Fade;
	[SerializeField] private float m_FadeTime = 0.25f;
	/// <summary>
	/// Screen shown when the menu opens before any screen was active.
	/// </summary>
	[SerializeField] private string m_FirstScreen;

	private bool m_Fading;
	/// <summary>
	/// Set by each transition request and cleared when the screens are swapped; a request after the
	/// swap fades again.
	/// </summary>
	private bool m_ScreenPending;
	private GUIScreen.OnFadeDelegate m_ChangeSceneFinished;

	private static FadingScreen m_Instance;

	#region Unity

	private void Awake()
	{
		m_Instance = this;
		MissionManager.DoChangeScene += OnDoChangeScene;
	}

	/// <summary>
	/// Runs after every screen of the scene has woken.
	/// </summary>
	private void Start()
	{
		GUIScreen.StartTransition(string.IsNullOrEmpty(GUIScreen.ActiveScreenName) ? m_FirstScreen : GUIScreen.ActiveScreenName);
	}

	private void OnDestroy()
	{
		MissionManager.DoChangeScene -= OnDoChangeScene;
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	#endregion Unity

	/// <summary>
	/// Fades to GUIScreen.ActiveScreenName, or redirects the fade that is running.
	/// </summary>
	public static void FadeInOut()
	{
		m_Instance.m_ScreenPending = true;
		if (!m_Instance.m_Fading)
		{
			m_Instance.StartCoroutine(m_Instance.Fade());
		}
	}

	/// <summary>
	/// OnFadeInStart is raised once per fade, after m_Fading is set, so a transition requested by
	/// a listener joins this fade instead of raising it again.
	/// </summary>
	private IEnumerator Fade()
	{
		m_Fading = true;
		while (m_ScreenPending)
		{
			if (FadeDelegate.OnFadeInStart != null)
			{
				FadeDelegate.OnFadeInStart();
			}

			while (m_Fade.alpha < 1f)
			{
				m_Fade.alpha = Mathf.Clamp01(m_Fade.alpha + Time.deltaTime / m_FadeTime);
				yield return null;
			}

			m_ScreenPending = false;
			GUIScreen.ShowActiveScreen();

			while (!m_ScreenPending && m_Fade.alpha > 0f)
			{
				m_Fade.alpha = Mathf.Clamp01(m_Fade.alpha - Time.deltaTime / m_FadeTime);
				yield return null;
			}
		}
		m_Fading = false;

		// Cleared before the call, since finishing a story event can start the next one.
		GUIScreen.OnFadeDelegate finished = m_ChangeSceneFinished;
		m_ChangeSceneFinished = null;
		if (finished != null)
		{
			finished();
		}
	}

	/// <summary>
	/// A story scene change fades to the named screen; the event is finished when the fade ends.
	/// </summary>
	private void OnDoChangeScene(ChangeSceneEvent changeSceneEvent, GUIScreen.OnFadeDelegate eventFinished)
	{
		m_ChangeSceneFinished += eventFinished;
		GUIScreen.StartTransition(changeSceneEvent.SceneName);
	}
}
