// Stand-in for NGUI's UIKeyNavigation: marks an object that keys or a d-pad can select.
using UnityEngine;

/// <summary>
/// Marks an object reachable by key navigation. Receives OnKey and does nothing with it: no other
/// object is drawn to move the selection to.
/// </summary>
public class UIKeyNavigation : MonoBehaviour
{
	/// <summary>
	/// A key or d-pad press sent to the selected object.
	/// </summary>
	private void OnKey(KeyCode key)
	{
	}
}
