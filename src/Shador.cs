/*
 * Runs a three-phase boss that can only be hurt through its tentacles until all of them are gone.
 * Damage to any tentacle is forwarded into the boss's Health, and tentacle deaths drive the phase
 * changes. Below three tentacles, the rest speed up and a mouth cycle starts spawning NPCs while
 * the mouth is open. With none left, the eyes weapon is mounted and fires, direct damage applies,
 * and each opening also spawns void holes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class Shador : NPC {

	[SerializeField]
	[Header( "------First phase--------" )]
	private GameObject EyesGraphicRepresentation;
	
	[SerializeField]
	private List< Tentacle > Tentacles;

	[Header( "------Second phase--------" )]
	[SerializeField]
	private SpawnData NPCSpawnData;

	[SerializeField]
	private float SpeedCoeficent;
	
	[SerializeField]
	private MouthSettings m_MouthSettings;

	[Header( "-------Third phase---------" )]
	[SerializeField]
	private SpawnData VoidHolesSpawnData;

	[SerializeField]
	private Weapon EyesWeapon;

	private Status m_Status;
	private Weapon m_EyesWeapon;
	private bool m_IsMouthOpen;

	const string RENDERER_NAME = "shador";

	protected override void Awake()
	{
		base.Awake();

		IsBoss = true;
		Clan = ActorClan.Hostile;

		foreach( Tentacle tentacle in Tentacles )
		{
			tentacle.Agent.Clan = ActorClan.Hostile;
			tentacle.Agent.OnTakeDamage += TentacleDamaged;
			tentacle.Agent.OnKilled += TentacleKilled;
		}

		m_EyesWeapon = Instantiate( EyesWeapon );
		m_EyesWeapon.Owner = this;

		// If the inherited main renderer is not the one named shador, the matching child skinned
		// mesh renderer replaces it; with no match it becomes null.
		if( m_MainRenderer.name != RENDERER_NAME )
		{
			SkinnedMeshRenderer[] renderers = GetComponentsInChildren< SkinnedMeshRenderer >();
			m_MainRenderer = System.Array.Find( renderers, delegate( SkinnedMeshRenderer meshRenderer )
			{
				return meshRenderer.name == RENDERER_NAME;

			} );
		}
	}

	public override void OnEnter()
	{
		base.OnEnter();

		foreach( Tentacle tentacle in Tentacles )
			tentacle.Agent.OnEnter();
	}

	public override void OnLeave()
	{
		foreach( Tentacle tentacle in Tentacles )
			tentacle.Agent.OnLeave();

		if( m_EyesWeapon != null )
			m_EyesWeapon.OnLeave();

		base.OnLeave();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if( m_MovementController.IsInactive )
			return;

		// Once the boss has flown left past the boss marker its movement is switched off, holding
		// it there.
		if( m_Transform.position.x < Markers.BossPosition.x )
			( ( IActorComponent )m_MovementController ).OnDeactivated();
	}

	public override void TakeDamage( float damage )
	{
		// Direct hits are ignored until every tentacle is gone; before that Health falls only
		// through TentacleDamaged.
		if( m_Status != Status.NoTentacles )
			return;

		base.TakeDamage( damage );
	}

	public override void Kill()
	{
		m_Animator.SetTrigger( "Death" );
		// Stopping by name works because the coroutine was started by name; OnMouthClose then
		// clears the open flag, so running spawn loops end after their current wait.
		StopCoroutine( "HandleMouthOpening" );
		OnMouthClose();

		if( m_EyesWeapon != null )
			m_EyesWeapon.StopFiring();

		EyesGraphicRepresentation.SetActive( false );
		Burnout( 3, 1f );

		base.Kill();
	}

	private void TentacleDamaged( float damage )
	{
		Health -= damage;
	}

	private void TentacleKilled( Agent.DeathType type, Agent agent )
	{
		if( IsDead )
			return;

		// Takes the first dead tentacle in the list rather than the agent passed in, and removes
		// it so the next death finds the next one.
		Tentacle tentacle = GetDeathTentacle();

		if( tentacle == null )
			return;

		tentacle.GraphicRepresentation.SetActive( false );

		tentacle.Agent.OnTakeDamage -= TentacleDamaged;
		tentacle.Agent.OnKilled -= TentacleKilled;
		tentacle.Agent.HandleColliders( false );

		Tentacles.Remove( tentacle );

		if( m_Status == Status.AllTentacles )
		{
			// For example, starting with four tentacles, the second death leaves two and starts
			// the second phase.
			if( Tentacles.Count < 3 )
			{
				m_Status = Status.TwoTentacles;

				foreach( Tentacle remainingTentacle in Tentacles )
				{
					if( remainingTentacle.Agent.IsDead )
						continue;

					remainingTentacle.Agent.AdjustSpeed( SpeedCoeficent );
				}

				// Started by name so Kill can stop it with StopCoroutine of the same name.
				StartCoroutine( "HandleMouthOpening" );
			}
		}
		else
			if( m_Status == Status.TwoTentacles
				&& Tentacles.Count == 0 )
			{
				// The eyes weapon made in Awake is parented to the eyes body position and reset to
				// its local origin before it enters and starts firing.
				m_Status = Status.NoTentacles;

				m_EyesWeapon.Clan = ActorClan.Hostile;
				m_EyesWeapon.Transform.SetParent( m_BodyPositions.Eyes );
				m_EyesWeapon.Transform.localPosition = Vector3.zero;
				m_EyesWeapon.Transform.localRotation = Quaternion.identity;
				m_EyesWeapon.OnEnter();
				m_EyesWeapon.StartFiring();
			}
	}

	private Tentacle GetDeathTentacle()
	{
		foreach( Tentacle tentacle in Tentacles )
		{
			if( tentacle.Agent.IsDead )
				return tentacle;
		}

		return null;
	}

	private void OnMouthOpen()
	{
		m_IsMouthOpen = true;
		m_Animator.SetTrigger( "Open" );

		// Each opening starts fresh spawn loops, which end on their own once the mouth has closed.
		StartCoroutine( Spawn( NPCSpawnData ) );

		if( m_Status == Status.NoTentacles )
			StartCoroutine( Spawn( VoidHolesSpawnData ) );
	}

	private void OnMouthClose()
	{
		m_IsMouthOpen = false;
		m_Animator.SetTrigger( "Close" );
	}

	private IEnumerator Spawn( SpawnData spawnData )
	{
		while( true )
		{
			if( IsDead )
				yield break;

			// Waits a full interval before each spawn and stops if the mouth shut meanwhile, so
			// OpeningTime 5 and interval 2 give spawns near 2 and 4 seconds after opening.
			float nextSpawnTime = Time.timeSinceLevelLoad + spawnData.SpawnInterval;
			while( nextSpawnTime > Time.timeSinceLevelLoad )
				yield return null;

			if( !m_IsMouthOpen )
				yield break;
			
			int randomAgentIndex = Random.Range( 0, spawnData.Actors.Count );
			Actor actor = Instantiate( spawnData.Actors[ randomAgentIndex ], spawnData.SpawnStartPoint.position, Quaternion.identity );
			actor.Transform.parent = FlightController.ActorContainer.transform;

			int randomPathIndex = Random.Range( 0, spawnData.Paths.Count );
            // Each spawn gets its own copy of a randomly chosen path prefab.
            GameObject path = Instantiate(spawnData.Paths[randomPathIndex]);
			
			int randomStartPositionIndex = Random.Range( 0, spawnData.StartPoints.Count );
			Vector3 starPos = spawnData.StartPoints[ randomStartPositionIndex ].position;

			StartCoroutine( Introduce( actor, starPos, path, spawnData.LookAtPlayer ) );
		}
	}

	private IEnumerator Introduce( Actor actor, Vector3 startPosition, GameObject path, bool lookAtPlayer )
	{
		MovementController movementController = null;

		if( actor is Agent )
		{
			movementController = ( actor as Agent ).MovementController;
            if(movementController != null)
            {
                movementController.PathPrefab = path.transform;
            }
		}

		// The actor is tweened from the spawn point to its start position over 0.4 seconds and
		// only enters once it is within 0.1 units of it.
		iTween.MoveTo( actor.gameObject, startPosition, 0.4f );
		while( Vector3.Distance( actor.Transform.position, startPosition ) > 0.1f )
			yield return null;

		actor.OnEnter();

		if( lookAtPlayer )
		{
			Player player = FlightController.ActorManager.Player;
			if( player == null || player.IsDead )
				yield break;
            if ( movementController != null )
			    movementController.Aim( player.Transform.position );
		}
	}

	private IEnumerator HandleMouthOpening()
	{
		while( true )
		{
			if( IsDead )
				yield break;

			OnMouthOpen();

			float mouthCloseTime = Time.timeSinceLevelLoad + m_MouthSettings.OpeningTime;
			while( mouthCloseTime > Time.timeSinceLevelLoad )
				yield return null;

			OnMouthClose();

			float mouthOpenTime = Time.timeSinceLevelLoad + m_MouthSettings.ClosingTime;
			while( mouthOpenTime > Time.timeSinceLevelLoad )
				yield return null;
		}
	}
    #region Nested

    [System.Serializable]
	private class Tentacle
	{
		public SimpleAgent Agent;
		public GameObject GraphicRepresentation;
	}

	[System.Serializable]
	private struct MouthSettings
	{
		public float OpeningTime;
		public float ClosingTime;
	}

	[System.Serializable]
	private struct SpawnData
	{
		public List< Actor > Actors;
		public List< GameObject > Paths;
		public Transform SpawnStartPoint;
		public List< Transform > StartPoints;
		public float SpawnInterval;
		public bool LookAtPlayer;
	}

	private enum Status
	{
		AllTentacles,
		TwoTentacles,
		NoTentacles
	}

	#endregion
}
