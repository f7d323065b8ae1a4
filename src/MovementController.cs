/*
 * Moves its owner along a waypoint path. Each update the path object itself slides along the
 * owner's facing, tilted by Angle, while the owner is placed at a percentage along the path's
 * child waypoints via iTween. OnInitialize instantiates the path prefab under a shared holder,
 * OnActivated moves it to the owner and resets speeds, and OnUpdate only acts after activation.
 */
using UnityEngine;

/// <summary>
/// Creates paths for enemies movements, calculates their approx position on the path
/// If Actor is not on the path or Dummy is true path would be used only for height calculations
/// If dummy is true path is follow Actor by X coordinate
/// </summary>
public sealed class MovementController : MonoBehaviour, IActorComponent
{
	private const string PATH_HOLDER_NAME = "PathCache";

	public GameObject _PathPrefab;
	public float Angle;
	public float _CurrentPercentageOnPath;
	public float _PercentageOfPathPerSecond = 10;
	[SerializeField] private float _HorizontalSpeed = 1;
	[SerializeField] private float _VerticalSpeed = 1;

	private float m_CurrentHorizontalSpeed;
	private float m_CurrentVerticalSpeed;

	private Transform m_Path;
	private Transform[] m_WayPoints;
	private Actor m_Owner;
	private bool m_SpeedAdjusted;

	/// <summary>
	/// Shared by all instances and created lazily by whichever instance initializes first.
	/// </summary>
	private static Transform m_PathHolder;

	void IActorComponent.OnInitialize(IActor actor)
	{
		m_Owner = actor as Actor;
		if (m_PathHolder == null)
		{ m_PathHolder = new GameObject(PATH_HOLDER_NAME).transform; }

		if (_PathPrefab != null)
			PathPrefab = Instantiate(_PathPrefab).transform;
		m_IsInactive = true;
	}

	void IActorComponent.OnDeinitialize()
	{
		if (m_Path != null)
			Destroy(m_Path.gameObject);
		m_Path = null;
		// Only the static reference is dropped; the next OnInitialize creates a new holder object.
		m_PathHolder = null;
	}

	void IActorComponent.OnActivated()
	{
		// Requires a path to have been set beforehand, either from the prefab or through
		// PathPrefab.
		m_Path.position = m_Owner.Transform.position;
		m_Path.SetParent(FlightController.PathsContainer);
		Reset();
		m_IsInactive = false;
	}

	void IActorComponent.OnDeactivated()
	{
		m_IsInactive = true;
	}

	void IActorComponent.OnUpdate()
	{
		if (m_IsInactive)
			return;

		Vector3 direction;
		if (!Dummy)
		{
			direction = Quaternion.Euler(0f, 0f, Angle) * m_Owner.Transform.right;
			// Progress scales with vertical speed: at 10 percent per second and speed 1, the owner
			// loops the path every 10 seconds.
			_CurrentPercentageOnPath += _PercentageOfPathPerSecond * Time.deltaTime * m_CurrentVerticalSpeed;
		}
		else { direction = m_Owner.Transform.right; }

		// Subtracting moves the path opposite the rotated right vector.
		m_Path.position -= direction * (Time.deltaTime * m_CurrentHorizontalSpeed);

		// Reaching 100 resets progress to exactly 0, discarding any overshoot.
		if (_CurrentPercentageOnPath >= 100)
		{ _CurrentPercentageOnPath -= _CurrentPercentageOnPath; }

		iTween.PutOnPath(gameObject, m_WayPoints, _CurrentPercentageOnPath * 0.01f);
	}

	public Transform PathPrefab
	{
		set { SetPath(value); }
	}

	private bool m_IsInactive;
	public bool IsInactive
	{
		get { return m_IsInactive; }
	}

	public bool Dummy
	{
		private get;
		set;
	}

	public void MovePath(float x, float y)
	{
		Vector3 pos = m_Path.position;
		pos.x = x;
		pos.y = y;
		m_Path.position = pos;
	}

	public void Aim(Vector3 position)
	{
		// Vector3.Angle is unsigned, so the sign comes from height: a friendly at (0,0) aiming at
		// (1,-1) gets 45, and aiming at (1,1) gets -45.
		var dir = position - transform.position;
		var neutralDir = m_Owner.Clan == Actor.ActorClan.Friendly ? Vector3.right : -Vector3.right;
		float angle = Vector3.Angle(neutralDir, dir);
		Angle = transform.position.y > position.y ? angle : -angle;
	}

	public Vector3 GetPathPosition()
	{
		return m_Path.position;
	}

	public void Reset()
	{
		m_CurrentVerticalSpeed = _VerticalSpeed;
		m_CurrentHorizontalSpeed = _HorizontalSpeed;
		m_SpeedAdjusted = false;
		Dummy = false;
	}

	/// <summary>
	/// Scales both current speeds from the base values and marks them as adjusted, which
	/// SetHorizontalSpeed respects unless forced.
	/// </summary>
	public void AdjustSpeed(float speedCoeficient)
	{
		m_CurrentVerticalSpeed = _VerticalSpeed * speedCoeficient;
		m_CurrentHorizontalSpeed = _HorizontalSpeed * speedCoeficient;
		m_SpeedAdjusted = true;
	}

	public void SetHorizontalSpeed(float value, bool force = false)
	{
		// The base speed is always stored; the current speed changes only when no adjustment is
		// active or force is true.
		_HorizontalSpeed = value;
		if (m_SpeedAdjusted && !force)
			return;

		m_CurrentHorizontalSpeed = value;
		m_SpeedAdjusted = false;
	}

	public void RandomizeHorizontalSpeed(float randomInterval)
	{
		// Changes only the base speed, which takes effect at the next Reset or adjustment; base 2
		// with interval 1 yields a value from 1.5 to 2.5.
		float half = randomInterval * 0.5f;
		_HorizontalSpeed = UnityEngine.Random.Range(_HorizontalSpeed - half, _HorizontalSpeed + half);
	}

	private void SetPath(Transform t)
	{
		m_Path = t;
		m_Path.SetParent(m_PathHolder);
		// Waypoints are the path's direct children, in hierarchy order.
		m_WayPoints = new Transform[m_Path.transform.childCount];

		for (int i = 0; i < m_WayPoints.Length; ++i)
		{
			m_WayPoints[i] = m_Path.GetChild(i);
		}
    }
}
