// Stand-in for NGUI's UITweener: a tween that does not play.
using UnityEngine;

/// <summary>
/// Base of NGUI tweens. Nothing is animated.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// Rewinds the tween to its start.
	/// </summary>
	public void ResetToBeginning()
	{
	}
}
