using System;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Single-button message popup; ExitGame closes it while it is shown.
/// </summary>
public class Popup_OK : View
{	
    private const string TEXT = "Text";
    
	[SerializeField]
	private UILabel m_Text;
	[SerializeField]
	private UIButton m_ConfirmButton;
	[SerializeField]
	private GameObject m_Fade;
	private Action m_Closed;
	
    private static Popup_OK Screen;
	
	protected override void OnConfirm()
	{
		Close();
	}

	private void Awake ()
	{
		Screen = this;
		gameObject.SetActive (false);
	}	
	
    public static void Show (string text, Action ClosedAction = null, bool interruptable = true, bool inAnimation = true)
    {
		Screen.m_Text.text = text;
			if (ClosedAction != null)
				Screen.m_Closed += ClosedAction;
			Screen.m_ConfirmButton.SetActiveSafe (interruptable);
			Screen.m_Fade.SetActiveSafe(inAnimation);
			Screen.gameObject.SetActive (true);
			// Subscribed again on each Show, as the confirm is, so one Close or Hide removes it.
			Game.Instance.ExitGame -= OnExitGame;
			Game.Instance.ExitGame += OnExitGame;
		}

		public static void Hide ()
		{
			Game.Instance.ExitGame -= OnExitGame;
			Screen.gameObject.SetActive (false);
		}

		public static bool IsActive ()
		{
			return Screen != null && Screen.gameObject.activeSelf;
		}

		public void Close ()
		{
			Game.Instance.ExitGame -= OnExitGame;
			gameObject.SetActive (false);

		}
		private static void OnExitGame()
		{
			Screen.Close ();
		}
	
	/// <summary>
	/// Any close runs the callbacks once and clears them.
	/// </summary>
	public void OnDisable ()
	{
		// Cleared before the calls, so a callback that shows the popup again keeps the one it gives.
		Action closed = m_Closed;
		m_Closed = null;
		if (closed != null)
			closed ();
	}
}
