/*
 * Hostile spell that moves by its MovementController and shows its Explosion child while active.
 * Hostile bullets touching it are retargeted to the dummy agent, and hostile agents take damage
 * from m_DamageToAgents scaled by spell power.
 */
using UnityEngine;

[RequireComponent( typeof( MovementController ) )]
[RequireComponent( typeof( CircleCollider2D ) )]
public sealed class VoidHole : Spell {

	[SerializeField]
	private Agent m_DummyAgent;

	[SerializeField]
	private MagicStat m_DamageToAgents;
	private float m_FinalDamageToAgents;
	
	private const float DESTROY_DISTANCE = 0.1f;

    private IActorComponent m_MovementController;

	GameObject m_Explosion;

	protected override void Awake()
	{
		base.Awake();

		Clan = ActorClan.Hostile;
		m_MovementController = GetComponent< MovementController >();

		// Needs a child named Explosion.
		m_Explosion = transform.FindChild( "Explosion" ).gameObject;
		m_Explosion.SetActive( false );
	}

	public override void OnEnter() 
	{
		base.OnEnter();

		// Computed once per entry from the power set by Activate, then used for every hit.
		m_FinalDamageToAgents = m_DamageToAgents.GetValue( m_SpellPower );

        m_MovementController.OnActivated();

		m_Explosion.SetActive( true );
	}

	public override void OnLeave() 
	{
        m_MovementController.OnDeactivated();

		m_Explosion.SetActive( false );
		base.OnLeave();
	}

	protected override bool OnCollision( Actor other )
	{
		if( !IsHostile( other ) )
			return false;

		if( other is Bullet )
		{
			Bullet bullet = other as Bullet;
			bullet.SetTarget( m_DummyAgent );
		}
		else
			if( other is Agent )
			{
				Agent agent = other as Agent;
				agent.TakeDamage( m_FinalDamageToAgents );
			}

		return true;
	}
}
