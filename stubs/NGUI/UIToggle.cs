// Stand-in for NGUI's UIToggle: keeps its value; current is the toggle being handled.
using UnityEngine;

/// <summary>
/// A checkbox. A change sets <see cref="current"/> before the bound handler runs.
/// </summary>
public class UIToggle : MonoBehaviour
{
	/// <summary>
	/// The toggle whose change is being handled.
	/// </summary>
	public static UIToggle current;

	/// <summary>
	/// Whether it is checked.
	/// </summary>
	public bool value;
}
