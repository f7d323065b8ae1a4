// Stand-in for NGUI's UIButtonColor: keeps whether it is enabled and its visual state.
using UnityEngine;

/// <summary>
/// Tints a widget by the button state. Keeps isEnabled and the last state set; nothing is tinted.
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
		Pressed,
		Disabled,
	}

	private bool m_IsEnabled = true;
	private State m_State = State.Normal;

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
		m_State = state;
	}
}
