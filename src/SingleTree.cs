using UnityEngine;

/// <summary>
/// A background tree made by TreeCreator. It scrolls leftwards with the background and destroys
/// itself once lifeTime seconds of scrolling have passed, by then it is off screen.
/// </summary>
public sealed class SingleTree : MonoBehaviour
{
	public float speed = 3.0f;
	public float lifeTime = 10.0f;
	private float m_Time;

	void Update()
	{
		// The trees stand still while the background is paused.
		if (!BackgroundInfiniteMover.Active)
			return;

		transform.Translate(-speed * Time.deltaTime, 0f, 0f, Space.World);

		m_Time += Time.deltaTime;
		if (m_Time >= lifeTime)
			Destroy(gameObject);
	}
}
