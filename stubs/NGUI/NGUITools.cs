// Stand-in for NGUI's NGUITools: AddChild instantiates a prefab under a parent.
using UnityEngine;

/// <summary>
/// NGUI helper functions.
/// </summary>
public static class NGUITools
{
	/// <summary>
	/// Instantiates the prefab as a child of the parent, at the parent's origin with no rotation and unit scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = Object.Instantiate(prefab);
		child.transform.SetParent(parent.transform);
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		return child;
	}
}
