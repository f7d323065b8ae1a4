/*
 * Holds the debug switches for player invincibility and a weapon override, as static fields and as
 * fields set in the inspector.
 */
using UnityEngine;

public sealed class FlightDebugController : MonoBehaviour
{
    public static bool PlayerInvencible = false;
    public static GameObject LuciaWeaponOverride;

    public bool DebugEnabled;
    public bool m_PlayerInvencible = false;
    public GameObject m_LuciaWeaponOverride;
}
