using System;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Yes/no dialog; the callback gets true for OK and false for Cancel or back.
/// </summary>
public class Popup_Confirm : View
{
	private const string TEXT = "Text";
	private UILabel m_Text;
	private Action<bool> m_Closed;
	private bool m_Answer;

	private static Popup_Confirm Screen;

	protected override void OnConfirm ()
	{
		OK ();
	}

	protected override void OnBack ()
	{
		Cancel ();
	}

	private void Awake ()
	{
		Screen = this;
		gameObject.SetActive (false);

		// Includes inactive children because the popup has just been deactivated.
		foreach (Transform tf in GetComponentsInChildren<Transform>(true)) {
			switch (tf.name) {
			case TEXT:
				m_Text = tf.GetComponent<UILabel> ();
				break;
			}
		}

		Game.Instance.ExitGame += OnExitGame;
	}

	public void OnDestroy ()
	{
		if (Game.Instance != null)
			Game.Instance.ExitGame -= OnExitGame; 
	}

	public static void Show (string text, Action<bool> ClosedAction = null)
	{
		Screen.m_Text.text = text;
		if (ClosedAction != null)
			Screen.m_Closed += ClosedAction;
		Screen.gameObject.SetActive (true);
		// Subscribed again on each Show, so popups shown before it answer the exit first and see it open.
		Game.Instance.ExitGame -= Screen.OnExitGame;
		Game.Instance.ExitGame += Screen.OnExitGame;
	}

	public void OK ()
	{
		m_Answer = true;
		gameObject.SetActive (false);
	}

	public void Cancel ()
	{
		m_Answer = false;
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Any deactivation, including Cancel on exit, drops the callbacks and calls them once.
	/// </summary>
	public void OnDisable ()
	{
		// Cleared before the calls, so a callback that shows the popup again keeps the one it gives.
		Action<bool> closed = m_Closed;
		m_Closed = null;
		if (closed != null)
			closed (m_Answer);
	}

	public static bool IsActive ()
	{
		return Screen != null && Screen.gameObject.activeSelf;
	}

	/// <summary>
	/// On exit, an open OK or reward popup takes priority; an open confirm is cancelled; only the
	/// star meadow screen asks whether to quit.
	/// </summary>
	private void OnExitGame ()
	{
		if (Popup_OK.IsActive ())
			return;
		if (Popup_Reward.IsActive ())
			return;
		if (Screen.gameObject.activeSelf) {
			Cancel ();
			return;
		}
		if (GUIScreen.ActiveScreenName != "Screen_StarMeadow")
			return;

		Show (LanguageManager.Instance.GetTextValue ("Menu.ExitGame"), confirmed => {
			if (confirmed)
				Application.Quit ();
		});
	}
}
