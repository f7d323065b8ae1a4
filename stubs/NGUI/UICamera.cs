// Stand-in for NGUI's UICamera: the selected object and the UI camera.
using UnityEngine;

/// <summary>
/// NGUI's event system. Keeps the selected object; the UI camera is the main camera.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>
	/// The object that has the keyboard/controller selection.
	/// </summary>
	public static GameObject selectedObject;

	/// <summary>
	/// The camera that draws the UI.
	/// </summary>
	public static Camera mainCamera
	{
		get { return Camera.main; }
	}
}
