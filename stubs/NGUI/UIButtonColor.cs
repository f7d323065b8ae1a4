// Stand-in for NGUI's UIButtonColor: keeps whether it is enabled; nothing is tinted.
using UnityEngine;

/// <summary>
/// Tints a widget by the button state. Keeps isEnabled; nothing is tinted.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
	/// <summary>
	/// Visual states of a button.
	/// </summary>
	public enum State
	{
		Normal,
		Hover,
	}

	private bool m_IsEnabled = true;

	/// <summary>
	/// Whether the button can be clicked.
	/// </summary>
	public virtual bool isEnabled
	{
		get { return m_IsEnabled; }
		set { m_IsEnabled = value; }
	}

	/// <summary>
	/// Sets the visual state; immediate skips the colour tween in NGUI.
	/// </summary>
	public virtual void SetState(State state, bool immediate)
	{
	}
}
