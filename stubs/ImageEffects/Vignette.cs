// Stand-in for the Vignette camera image effect: a Behaviour that keeps enabled; draws nothing.
using UnityEngine;

/// <summary>
/// Camera image effect that adds a vignette. Only its enabled state is kept.
/// </summary>
public class Vignette : MonoBehaviour
{
}
