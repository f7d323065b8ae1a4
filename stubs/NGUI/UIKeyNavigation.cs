// Stand-in for NGUI's UIKeyNavigation: marks an object that keys or a d-pad can select.
using UnityEngine;

/// <summary>
/// Marks an object reachable by key navigation. It has no OnKey receiver: no other object is drawn
/// to move the selection to, and a message without a receiver is dropped.
/// </summary>
public class UIKeyNavigation : MonoBehaviour
{
}
