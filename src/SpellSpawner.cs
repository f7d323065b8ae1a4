/*
 * Spell that, every SpawningInterval seconds while updating, places the next of sixteen spells
 * created in Awake at its own position and activates it with this spawner's power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public sealed class SpellSpawner : Spell {

		[SerializeField]
		private float SpawningInterval;

		[SerializeField]
		private Spell SpellToSpawn;
		
		private float m_NextSpawn;

		const int INIT_SPELL_CACHE_SIZE = 16;

		private Stack< IMagicItem > m_PreCachedSpells;

		public override void OnEnter() 
		{
			base.OnEnter();

			m_NextSpawn = Time.timeSinceLevelLoad + SpawningInterval;
		}

		public override void OnUpdate() 
		{
			base.OnUpdate();

			if( m_NextSpawn < Time.timeSinceLevelLoad )
			{
				// Spells are never pushed back here, so after sixteen spawns each interval only
				// logs and reschedules.
				if( m_PreCachedSpells.Count == 0 )
				{
					Debug.Log("SpellSpawner - cache is empty, try to add more spells, see INIT_SPELL_CACHE_SIZE");
					m_NextSpawn = Time.timeSinceLevelLoad + SpawningInterval;
					return;
				}

				IMagicItem spell = m_PreCachedSpells.Pop();
				spell.SetPosition = m_Transform.position;
				spell.Activate( m_SpellPower );

				m_NextSpawn = Time.timeSinceLevelLoad + SpawningInterval;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			m_PreCachedSpells = new Stack< IMagicItem >( INIT_SPELL_CACHE_SIZE );
			// The pool is filled once in Awake, so its size is fixed per spawner.
			for( int i = 0; i < INIT_SPELL_CACHE_SIZE; i++ )
				m_PreCachedSpells.Push( Instantiate( SpellToSpawn, m_Transform.position, Quaternion.identity ) );
		}
	}
