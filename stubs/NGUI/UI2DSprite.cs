// Stand-in for NGUI's UI2DSprite: a sprite widget that keeps its Unity sprite.
using UnityEngine;

/// <summary>
/// Shows a Unity 2D sprite. Keeps the sprite the code sets.
/// </summary>
public class UI2DSprite : UIBasicSprite
{
	/// <summary>
	/// The sprite shown.
	/// </summary>
	public Sprite sprite2D;
}
