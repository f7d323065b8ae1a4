// Stand-in for the BloomEffect camera image effect: a Behaviour that keeps enabled; draws nothing.
using UnityEngine;

/// <summary>
/// Camera image effect that adds a bloom. Only its enabled state is kept.
/// </summary>
public class BloomEffect : MonoBehaviour
{
}
