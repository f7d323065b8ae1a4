// Stand-in for NGUI's UIProgressBar: keeps its value; current is the bar being handled.
using UnityEngine;

/// <summary>
/// A bar from 0 to 1. A change sets <see cref="current"/> before the bound handler runs.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
	/// <summary>
	/// The bar whose change is being handled.
	/// </summary>
	public static UIProgressBar current;

	/// <summary>
	/// Position of the bar, from 0 to 1.
	/// </summary>
	public float value;
}
