// Stand-in for NGUI's UIButton: the clicked button (current) and its normal/disabled sprites.
using UnityEngine;

/// <summary>
/// A clickable button. A click sets <see cref="current"/> before the bound handler runs.
/// </summary>
public class UIButton : UIButtonColor
{
	/// <summary>
	/// The button whose click is being handled.
	/// </summary>
	public static UIButton current;

	/// <summary>
	/// Sprites shown when enabled and when disabled.
	/// </summary>
	public Sprite normalSprite2D;
	public Sprite disabledSprite2D;
}
