using UnityEngine;

/// <summary>
/// Reference points of the flight scene. Each is set in Awake from the position of a child Transform.
/// </summary>
public sealed class Markers : MonoBehaviour
{
    [SerializeField] private Transform m_PlayerStart;
    [SerializeField] private Transform m_Boss;
    [SerializeField] private Transform m_FlybyPivot;
    [SerializeField] private Transform m_FlybyStart;

    /// <summary>
    /// Where the player ends the fly-in and stands at the start of a mission.
    /// </summary>
    public static Vector3 PlayerStartPos;

    /// <summary>
    /// Where the boss stops on its way in.
    /// </summary>
    public static Vector3 BossPosition;

    /// <summary>
    /// The point that fly-by agents circle around.
    /// </summary>
    public static Vector3 FlybyPivotPoint;

    /// <summary>
    /// Where fly-by agents enter.
    /// </summary>
    public static Vector3 FlybyStartPoint;

    void Awake()
    {
        PlayerStartPos = m_PlayerStart.position;
        BossPosition = m_Boss.position;
        FlybyPivotPoint = m_FlybyPivot.position;
        FlybyStartPoint = m_FlybyStart.position;
    }
}
