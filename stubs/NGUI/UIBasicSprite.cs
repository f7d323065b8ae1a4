// Stand-in for NGUI's UIBasicSprite: a widget that keeps its fill amount.
/// <summary>
/// Base of the sprite widgets. Keeps the fill amount (0 to 1) that bars set.
/// </summary>
public abstract class UIBasicSprite : UIWidget
{
	/// <summary>
	/// Filled part of the sprite, from 0 to 1.
	/// </summary>
	public float fillAmount = 1f;
}
