// Stand-in for NGUI's UIPanel: keeps its alpha; its view is the screen.
using UnityEngine;

/// <summary>
/// A group of widgets drawn together.
/// </summary>
public class UIPanel : UIRect
{
	/// <summary>
	/// Size of the panel's view: the screen's size.
	/// </summary>
	public Vector2 GetViewSize()
	{
		return new Vector2(Screen.width, Screen.height);
	}
}
