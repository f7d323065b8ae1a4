using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decorative fireflies drifting over the star meadow. One controller sits in the menu scene and holds
/// the firefly prefab; the meadow screen spawns the fireflies when shown and despawns them when hidden.
/// </summary>
public sealed class MeadowFirefliesSpawnController : MonoBehaviour
{
	#region Private Attributes

	[SerializeField]
	private GameObject m_FireflyPrefab;

	private static MeadowFirefliesSpawnController m_Instance;
	private static readonly List<Transform> m_Fireflies = new List<Transform>();
	private static readonly List<Vector3> m_Directions = new List<Vector3>();
	private static float m_Radius;
	private static float m_Speed;

	#endregion

	/// <summary>
	/// Drifts each firefly along its direction and turns it back towards the parent's origin once it leaves the radius.
	/// </summary>
	void Update()
	{
		for (int i = 0; i < m_Fireflies.Count; i++)
		{
			Transform firefly = m_Fireflies[i];
			if (firefly == null)
				continue;

			if (firefly.localPosition.magnitude > m_Radius)
				m_Directions[i] = -firefly.localPosition.normalized;

			firefly.localPosition += m_Directions[i] * m_Speed * Time.deltaTime;
		}
	}

	/// <summary>
	/// Spawns between minCount and maxCount fireflies (both inclusive) of the given scale at random points
	/// within radius of the parent's origin (the controller when parent is null); they drift at speed units per second.
	/// </summary>
	public static void SpawnFireflies(int minCount, int maxCount, float scale, float radius, float speed, Transform parent)
	{
		DespawnFireflies();

		// Looked up on use, so the screen may be enabled before the controller wakes.
		if (m_Instance == null)
			m_Instance = FindObjectOfType<MeadowFirefliesSpawnController>();

		if (parent == null)
			parent = m_Instance.transform;

		m_Radius = radius;
		m_Speed = speed;

		int count = Random.Range(minCount, maxCount + 1);
		for (int i = 0; i < count; i++)
		{
			GameObject firefly = Instantiate(m_Instance.m_FireflyPrefab);
			Transform t = firefly.transform;
			t.parent = parent;
			t.localScale = Vector3.one * scale;
			t.localPosition = (Vector3)Random.insideUnitCircle * radius;
			m_Fireflies.Add(t);
			m_Directions.Add(((Vector3)Random.insideUnitCircle).normalized);
		}
	}

	/// <summary>
	/// Destroys the spawned fireflies.
	/// </summary>
	public static void DespawnFireflies()
	{
		foreach (Transform firefly in m_Fireflies)
		{
			if (firefly != null)
				Destroy(firefly.gameObject);
		}
		m_Fireflies.Clear();
		m_Directions.Clear();
	}
}
