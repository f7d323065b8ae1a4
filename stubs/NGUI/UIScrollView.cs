// Stand-in for NGUI's UIScrollView: inert; nothing scrolls.
using UnityEngine;

/// <summary>
/// A scrollable area. Nothing is drawn, so there is nothing to scroll: every call does nothing.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// Whether the content is larger than the view; never, here.
	/// </summary>
	public bool canMoveVertically
	{
		get { return false; }
	}

	public bool canMoveHorizontally
	{
		get { return false; }
	}

	/// <summary>
	/// Moves the content back to its start.
	/// </summary>
	public void ResetPosition()
	{
	}

	/// <summary>
	/// Scrolls to a relative position (0 to 1 on each axis).
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
	}

	/// <summary>
	/// Moves the content by an offset.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
	}

	/// <summary>
	/// Pulls the content back inside the view; answers whether it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		return false;
	}
}
