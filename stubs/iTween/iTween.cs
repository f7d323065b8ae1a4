// Stand-in for iTween: PutOnPath places an object on a Catmull-Rom path; MoveTo moves it linearly over a time.
using UnityEngine;

/// <summary>
/// Tweening helpers. As a component, it is a running MoveTo tween that removes itself when done.
/// </summary>
public class iTween : MonoBehaviour
{
	private Vector3 m_StartPosition;
	private Vector3 m_EndPosition;
	private float m_Duration;
	private float m_Elapsed;

	/// <summary>
	/// Places the target on the smooth path through the nodes' positions, at a fraction from 0 (first node)
	/// to 1 (last node).
	/// </summary>
	public static void PutOnPath(GameObject target, Transform[] path, float percent)
	{
		target.transform.position = PointOnPath(path, percent);
	}

	/// <summary>
	/// Moves the target in a straight line to the position (world space) over the time in seconds.
	/// </summary>
	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_StartPosition = target.transform.position;
		tween.m_EndPosition = position;
		tween.m_Duration = time;
	}

	private void Update()
	{
		m_Elapsed += Time.deltaTime;
		float t = m_Duration > 0f ? Mathf.Min(m_Elapsed / m_Duration, 1f) : 1f;
		transform.position = m_StartPosition + (m_EndPosition - m_StartPosition) * t;
		if (t >= 1f)
			Destroy(this);
	}

	/// <summary>
	/// Catmull-Rom spline through the nodes, with an extra control point mirrored beyond each end.
	/// </summary>
	private static Vector3 PointOnPath(Transform[] path, float percent)
	{
		int count = path.Length;
		if (count == 1)
			return path[0].position;

		Vector3[] points = new Vector3[count + 2];
		for (int i = 0; i < count; i++)
			points[i + 1] = path[i].position;
		points[0] = points[1] + (points[1] - points[2]);
		points[count + 1] = points[count] + (points[count] - points[count - 1]);

		int sections = count - 1;
		int section = (int)System.Math.Floor(percent * sections);
		if (section > sections - 1)
			section = sections - 1;
		if (section < 0)
			section = 0;
		float u = percent * sections - section;

		Vector3 a = points[section];
		Vector3 b = points[section + 1];
		Vector3 c = points[section + 2];
		Vector3 d = points[section + 3];
		return ((a * -1f + b * 3f - c * 3f + d) * (u * u * u)
			+ (a * 2f - b * 5f + c * 4f - d) * (u * u)
			+ (c - a) * u
			+ b * 2f) * 0.5f;
	}
}
