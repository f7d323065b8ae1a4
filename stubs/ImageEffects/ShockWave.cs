// Stand-in for the ShockWave camera image effect: a Behaviour that keeps enabled; draws nothing.
using UnityEngine;

/// <summary>
/// Camera image effect that adds a shock-wave distortion. Only its enabled state is kept.
/// </summary>
public class ShockWave : MonoBehaviour
{
}
