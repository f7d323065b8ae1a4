// Stand-in for NGUI's UIDragScrollView: keeps the scroll view that dragging this object scrolls.
using UnityEngine;

/// <summary>
/// Makes dragging this object scroll a scroll view.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	/// <summary>
	/// The scroll view dragged.
	/// </summary>
	public UIScrollView scrollView;
}
