/*
 * Holds the shared state of weapons. Awake makes a private FireConfig copy and the data object,
 * and setting Owner initializes that copy for the owner. Each fresh OnEnter rebuilds WeaponData
 * from the subclass stats, then the owner's settings, then, for a player owner, the user's
 * bonuses. SpawnBullet hands that data, the clan and the targets picked by TargetType to the fire
 * config and raises OnFire, while the copy's first-fire event is relayed as OnFirstFire.
 */
using UnityEngine;
using System.Collections.Generic;

	public abstract class WeaponBase : Actor {
	    /// <summary>
	    /// None yields no target list; the single modes ask for one nearest agent, the plural ones
	    /// for up to MAX_TARGETS.
	    /// </summary>
	    private enum TargetType
	    {
	        None,
            Player,
            NearestFriendlyFirefly,
            NearestHostileFirefly,
            NearestFriendlyFireflies,
            NearestHostileFireflies
	    }

		[System.Serializable]
		public class WeaponData
		{
            [System.NonSerialized]
            public Agent Owner;
			public float Damage;
			public float RangeDamage;
			public float SpellPower;
			public float CriticalChance;
            public float RateOfFire;
		}

	    private const int MAX_TARGETS = 4;

	    [SerializeField] private TargetType m_TargetType = TargetType.None;

		/// <summary>
		/// Replaced by a new object on every fresh entry; only Owner carries over.
		/// </summary>
		internal WeaponData m_WeaponData;


		public System.Action OnFire;
		public System.Action OnFirstFire;
	    public abstract float RechargeTime { get; }
        protected abstract float _FireInterval { get; }

        protected float _CurrentTime;

		protected abstract float BulletSpellPower { get; }
		protected abstract float GetDamage();
		public GameObject _BulletPrefab;
		public FireConfig _FireConfig;

		[Range( 0, 100 )]
		public float CriticalChance;

		public AudioClip _ShootSound;

		private FireConfig m_FireConfInstance;

	    /// <summary>
	    /// Cleared and reused by GetTargets, so a returned list is only valid until the next call.
	    /// </summary>
	    private List<Agent> m_Targets;

	    private bool m_Active;

		// Could be a player, could be a ai.
		public Agent Owner
		{
			// Owner lives in the data object, so Awake must have run before it is read or set.
			get  { return m_WeaponData.Owner; }
			set
			{
                SetOwner(value);
            }
		}

		#region Input

		public float Speed { get; set; }

        public virtual void StartFiring()
        {
        }

	    public virtual void StopFiring()
	    {
	    }

	    public virtual bool IsFiring()
	    {
	        return false;
	    }

        #endregion

		protected override void Awake()
		{
			base.Awake();

		    m_WeaponData = new WeaponData();
            Speed = 1f;

            if (_FireConfig == null)
            {
                Debug.LogError("Weapon has not any FireConfig assigned.");
            }
            else
            {
                // A separate instance keeps this weapon's owner setup and first-fire subscription
                // off the shared asset.
                m_FireConfInstance = ScriptableObject.CreateInstance<FireConfig>();
                m_FireConfInstance._BulletConfigurations = _FireConfig._BulletConfigurations;

                m_FireConfInstance.OnFirstFire += FirstFire;
            }

            m_Targets = new List<Agent>(MAX_TARGETS);
		}

	    protected override void Start()
	    {
	        base.Start();
		    if ( Owner == null )
		        Debug.LogWarning( "Weapon " + name + " has no owner. You must assign the one" );
	    }

	    protected override void OnDestroy()
	    {
            if (m_FireConfInstance != null)
            {
                m_FireConfInstance.OnFirstFire -= FirstFire;
                // ScriptableObjects made at runtime are not destroyed with the GameObject, so this
                // one is destroyed here after unsubscribing.
                Destroy(m_FireConfInstance);
                m_FireConfInstance = null;
            }

	        base.OnDestroy();
	    }

	    public override void OnEnter()
	    {
	        // A repeat entry while active is ignored, so stats are not rebuilt mid-use.
	        if (m_Active)
	            return;

	        base.OnEnter();

            HandleRenderers(true);
		    // Stats are added onto fresh data, so a pooled weapon that enters again does not add them twice.
		    m_WeaponData = new WeaponData { Owner = Owner };
		    ApplyStats();

	        m_Active = true;
	    }

	    public override void OnLeave()
	    {
	        m_Active = false;
	        base.OnLeave();
	    }

        private List<Agent> GetTargets(TargetType targetType)
        {
            m_Targets.Clear();
            switch (targetType)
            {
                case TargetType.Player:
                    m_Targets.Add(FlightController.ActorManager.Player);
                    return m_Targets;
                case TargetType.NearestFriendlyFirefly:
                    m_Targets = FlightController.ActorManager.GetNearestForwardAgents(Owner, false, ref m_Targets, 1);
                    return m_Targets;
                case TargetType.NearestHostileFirefly:
                    m_Targets = FlightController.ActorManager.GetNearestForwardAgents(Owner, true, ref m_Targets, 1);
                    return m_Targets;
                case TargetType.NearestFriendlyFireflies:
                    m_Targets = FlightController.ActorManager.GetNearestForwardAgents(Owner, false, ref m_Targets, MAX_TARGETS);
                    return m_Targets;
                case TargetType.NearestHostileFireflies:
                    m_Targets = FlightController.ActorManager.GetNearestForwardAgents(Owner, true, ref m_Targets, MAX_TARGETS);
                    return m_Targets;
                default:
                    return null;
            }
        }

        protected bool SpawnBullet()
		{
            // Targets are resolved on every shot, and the fire config's spawn result is returned
            // after the shoot sound and OnFire.
            var result = m_FireConfInstance.SpawnBullets(m_Transform.position, Clan, m_WeaponData, GetTargets(m_TargetType));
            if (_ShootSound != null)
                Singleton<AudioManager>.Instance.PlayOneShot(_ShootSound);

            if (OnFire != null)
                OnFire();

			return result;
		}

        private void ApplyStats()
        {
            ApplyWeaponStats();

            if (Owner == null)
                return;
            
            // Flat owner values are added before item bonuses, so percent bonuses also scale them:
            // base 10 plus owner 5 is 15, plus flat 2 and 3 gives 20, and 10 percent makes 22.
            ApplyOwnersModificators();

			if ( Owner is Player )
		       	ApplyItemsModificators();
        }

		private void ApplyItemsModificators()
		{
			BonusValues bonuses = Game.User.GetUserStats();

			m_WeaponData.Damage += bonuses.Damage.All + bonuses.Damage.Normal;
			m_WeaponData.Damage += m_WeaponData.Damage * ( bonuses.DamagePercent.All + bonuses.DamagePercent.Normal ) * 0.01f;

			// Range damage uses the All and Explosive bonuses, where damage uses All and Normal.
			m_WeaponData.RangeDamage += bonuses.Damage.All + bonuses.Damage.Explosive;
			m_WeaponData.RangeDamage += m_WeaponData.RangeDamage * ( bonuses.DamagePercent.All + bonuses.DamagePercent.Explosive ) * 0.01f;

			// Critical chance takes only the flat bonus.
			m_WeaponData.CriticalChance += bonuses.BaseVals.CriticalChance;
		}

		private void ApplyOwnersModificators()
		{
			m_WeaponData.Damage += Owner.m_WeaponSettings.Damage;
			m_WeaponData.RangeDamage += Owner.m_WeaponSettings.RangeDamage;
			m_WeaponData.CriticalChance += Owner.m_WeaponSettings.CriticalChance;
			m_WeaponData.SpellPower += Owner.m_InnerData.SpellPower;
			m_WeaponData.RateOfFire += Owner.m_WeaponSettings.RateOfFire;
		}

		private void FirstFire()
		{
			if( OnFirstFire != null )
				OnFirstFire.Invoke();
		}

		private void ApplyWeaponStats()
		{
			m_WeaponData.Damage += GetDamage();
			// Range damage starts from the same base as direct damage.
			m_WeaponData.RangeDamage += GetDamage();
			m_WeaponData.SpellPower += BulletSpellPower;
			m_WeaponData.CriticalChance += CriticalChance;
			// The fire interval is turned into a rate (shots per second), as owner bonuses add a rate.
			m_WeaponData.RateOfFire += 1f / _FireInterval;
		}

		private void SetOwner(Agent owner)
		{
            m_WeaponData.Owner = owner;
            // The fire config is set up with the prefab and whether the new owner is a player;
            // this needs m_FireConfInstance, which Awake leaves null when no FireConfig is
            // assigned.
            m_FireConfInstance.InitFireConfig(_BulletPrefab, Owner is Player);
		}
	}
