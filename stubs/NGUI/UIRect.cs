// Stand-in for NGUI's UIRect: the base of widgets and panels; keeps its alpha.
using UnityEngine;

/// <summary>
/// Base of everything NGUI draws. Keeps the alpha the code sets; nothing is drawn.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	private float m_Alpha = 1f;

	/// <summary>
	/// Opacity from 0 to 1.
	/// </summary>
	public virtual float alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = value; }
	}
}
