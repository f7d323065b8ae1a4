// Stand-in for NGUI's UIWidget: keeps its colour, size and depth.
using UnityEngine;

/// <summary>
/// A drawn rectangle of the UI. Keeps the values the code sets; its alpha is the alpha of its colour.
/// </summary>
public class UIWidget : UIRect
{
	/// <summary>
	/// Tint of the widget.
	/// </summary>
	public Color color = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Size in pixels.
	/// </summary>
	public int width = 100;
	public int height = 100;

	/// <summary>
	/// Draw order within the panel.
	/// </summary>
	public int depth;

	/// <summary>
	/// Alpha of the colour, as in NGUI.
	/// </summary>
	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	/// <summary>
	/// Depth used to pick the widget under a touch: the widget's own depth.
	/// </summary>
	public int raycastDepth
	{
		get { return depth; }
	}

	/// <summary>
	/// Size in the widget's local space.
	/// </summary>
	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	/// <summary>
	/// Sets width and height at once.
	/// </summary>
	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}
