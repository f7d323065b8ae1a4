/*
 * Implements a timed, health-limited shield item that takes the clan of its parent agent, absorbs
 * collision damage from hostile agents and can push them back along their paths. Activating it
 * again while active only refreshes its timer and health. Expiry, depletion and deactivation all
 * route through OnLeave.
 */
using UnityEngine;
using System.Collections;

public class Shield : Actor, IActorItem
{
	#region ActorMethods

	public override void OnEnter()
	{
		if( m_ShieldSound != null )
			Singleton< AudioManager >.Instance.PlayOneShot( m_ShieldSound );

		if( m_Active )
		{
			m_ActivationTime = Time.timeSinceLevelLoad;
			m_ActualHealth = m_Health;
			return;
		}

		base.OnEnter();
		HandleRenderers( true );

		ActiveEffect.SetActive( true );

		Agent agent = GetComponentInParent< Agent >();
		// GetComponentInParent also checks this object, and an Agent must be found for the clan to
		// be copied.
		Clan = agent.Clan;

		m_ActivationTime = Time.timeSinceLevelLoad;
		m_ActualHealth = m_Health;
		m_Active = true;
	}

	public override void OnLeave()
	{
		m_Active = false;

		if( ActiveEffect != null )
			ActiveEffect.SetActive( false );

		base.OnLeave();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if( !m_Active )
			return;

		// Expires m_ActiveTime seconds after the latest activation; activated at 10 with 5, it
		// turns off just after 15.
		if( Time.timeSinceLevelLoad - m_ActivationTime > m_ActiveTime )
			( ( IActorItem )this ).DeactivateItem();
	}

	protected override bool OnCollision( Actor other )
	{
		if( !IsHostile( other ) )
			return false;

		// Hostile actors that are not agents are reported as handled, without damage or push.
		if( other is Agent )
		{
			if( m_PushStats.Enabled )
				StartCoroutine( PushBack( other ) );

			Agent agent = other as Agent;
			TakeDamage( agent.m_InnerData.HostileAgentsCollisionDamage );
		}

		return true;
	}

	public override void TakeDamage( float damage )
	{
		base.TakeDamage( damage );

		// Base damage handling runs too, but only m_ActualHealth decides when the shield breaks.
		m_ActualHealth -= damage;

		if( m_ActualHealth <= 0 )
			Kill();
	}

	public override void Kill()
	{
		base.Kill();
		OnLeave();
	}

	#endregion

	#region HelpersMethods

	private IEnumerator PushBack( Actor other )
	{
		MovementController movementController = other.GetComponent< MovementController >();

		float pushBackTime = 0f;
        Vector3 startPosition = movementController.GetPathPosition();
		Vector3 pushDirection = ( startPosition - m_Transform.position ).normalized;
		// Pushes away from the shield centre: with push length 2 and time 0.5, after 0.25 seconds
		// the agent is 1 unit along, and the loop stops before the factor reaches one.
		Vector3 desiredPosition = startPosition + ( pushDirection * m_PushStats.EnemyPushLenght );

		while( pushBackTime < m_PushStats.EnemyPushTime )
		{
			if( other == null )
				yield break;

            Vector3 actualPosition = Vector3.Lerp( startPosition, desiredPosition, pushBackTime / m_PushStats.EnemyPushTime );
			movementController.MovePath( actualPosition.x, actualPosition.y );

			pushBackTime += Time.deltaTime;
			yield return null;
		}
	}

	#endregion

	#region NestedTypes

	[System.Serializable]
	private struct PushStats
	{
		public bool Enabled;
		public float EnemyPushLenght;
		public float EnemyPushTime;
	}

	#endregion
	
	#region InspectorPublicFields

	[SerializeField]
	[Range( 10f, 1000f )]
	private float m_Health = 150;

	[Range( 1f, 60f )]
	[SerializeField]
	private float m_ActiveTime = 5f;

	[SerializeField]
	private PushStats m_PushStats;

	[SerializeField]
	private AudioClip m_ShieldSound;

	GameObject ActiveEffect;

	#endregion

	#region PrivateFields

	private float m_ActualHealth;
	private float m_ActivationTime;
	private bool m_Active;

	#endregion

	#region IActorItem implementation

	void IActorItem.ActivateItem()
	{
		OnEnter();
	}

	void IActorItem.DeactivateItem()
	{
		OnLeave();
	}

	void IActorItem.EnableItem() { }

	void IActorItem.DisableItem() { }

	#endregion

    protected override void Awake()
	{
		base.Awake();

		// Child 0 is taken as the active effect and stays hidden until the shield enters.
		ActiveEffect = m_Transform.GetChild( 0 ).gameObject;
		ActiveEffect.SetActive( false );
	}
}
