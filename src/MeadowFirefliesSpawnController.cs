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

	private static MeadowFirefliesSpawnController s_Instance;
	private static readonly List<Transform> s_Fireflies = new List<Transform>();
	private static readonly List<Vector3> s_Directions = new List<Vector3>();
	private static float s_Radius;
	private static float s_Speed;

	#endregion

	/// <summary>
	/// Drifts each firefly along its direction and turns it back towards the parent's origin once it leaves the radius.
	/// </summary>
	void Update()
	{
		for (int i = 0; i < s_Fireflies.Count; i++)
		{
			Transform firefly = s_Fireflies[i];
			if (firefly == null)
				continue;

			if (firefly.localPosition.magnitude > s_Radius)
				s_Directions[i] = -firefly.localPosition.normalized;

			firefly.localPosition += s_Directions[i] * s_Speed * Time.deltaTime;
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
		if (s_Instance == null)
			s_Instance = FindObjectOfType<MeadowFirefliesSpawnController>();

		if (parent == null)
			parent = s_Instance.transform;

		s_Radius = radius;
		s_Speed = speed;

		int count = Random.Range(minCount, maxCount + 1);
		for (int i = 0; i < count; i++)
		{
			GameObject firefly = Instantiate(s_Instance.m_FireflyPrefab);
			Transform t = firefly.transform;
			t.parent = parent;
			t.localScale = Vector3.one * scale;
			t.localPosition = (Vector3)Random.insideUnitCircle * radius;
			s_Fireflies.Add(t);
			s_Directions.Add(((Vector3)Random.insideUnitCircle).normalized);
		}
	}

	/// <summary>
	/// Destroys the spawned fireflies.
	/// </summary>
	public static void DespawnFireflies()
	{
		foreach (Transform firefly in s_Fireflies)
		{
			if (firefly != null)
				Destroy(firefly.gameObject);
		}
		s_Fireflies.Clear();
		s_Directions.Clear();
	}
}
