using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Actor with health, a weapon and magic items: the player, its followers, enemies and bosses.
/// Health is kept within 0..StartHitPoints and the agent dies when it reaches 0; a dead agent
/// burns out and leaves.
/// </summary>
public abstract class Agent : Actor
{
    #region Nested Types

    public enum DeathType
    {
        Killed
    }

    [Serializable]
    public class InnerData
    {
        public float StartHitPoints;
        /// <summary>
        /// Damage a shield takes when it rams this agent.
        /// </summary>
        public float HostileAgentsCollisionDamage;
        /// <summary>
        /// Spell power the agent's magic items are activated with.
        /// </summary>
        public float SpellPower;
        public bool ImmuneAgainstSlowDown;
        public int KillScore;
        public List<Drop> GuaranteeDrops = new List<Drop>();
        public List<DropData> DropInfo = new List<DropData>();
    }

    /// <summary>
    /// The weapon the agent creates in Awake and the owner bonuses the weapon adds to its stats.
    /// </summary>
    [Serializable]
    public class WeaponSettings
    {
        public GameObject WeaponPrefab;
        public float Damage;
        public float RangeDamage;
        public float CriticalChance;
        public float RateOfFire;
        /// <summary>
        /// Delay before enemies and followers start firing once they enter.
        /// </summary>
        public float _StartFiringDelayInSeconds;
    }

    [Serializable]
    public class BodyPositions
    {
        public Transform Eyes;
    }

    #endregion

    #region Events

    public new Action<DeathType, Agent> OnKilled;
    public new Action<float> OnTakeDamage;
    public static Action<Agent, E_FireFlyClan> OnCastSpell;

    #endregion

    #region Serialized Fields

    public InnerData m_InnerData = new InnerData();
    public WeaponSettings m_WeaponSettings = new WeaponSettings();
    public BodyPositions m_BodyPositions = new BodyPositions();

    #endregion

    /// <summary>
    /// A duration that keeps a speed change until Resume.
    /// </summary>
    public const float PERMANENT = -1f;
    private const float DEATH_BURNOUT_TIME = 1f;

    protected AnimController m_AnimController = new AnimController();
    protected Animator m_Animator;
    protected MovementController m_MovementController;
    protected WeaponBase m_Weapon;

    private float m_Health;
    private Coroutine m_StartFiring;
    private Coroutine m_Resume;

    #region Properties

    public MovementController MovementController
    {
        get { return m_MovementController; }
    }

    public WeaponBase Weapon
    {
        get { return m_Weapon; }
    }

    /// <summary>
    /// Kept within 0..StartHitPoints; reaching 0 kills the agent.
    /// </summary>
    public float Health
    {
        get { return m_Health; }
        set
        {
            m_Health = Mathf.Clamp(value, 0f, m_InnerData.StartHitPoints);
            if (m_Health <= 0f && !IsDead)
            {
                Kill();
            }
        }
    }

    public bool IsDead { get; private set; }
    public bool IsEnemy { get; protected set; }
    public bool IsBoss { get; protected set; }
    public bool IsPlayer { get; protected set; }
    public bool IsFollower { get; protected set; }

    /// <summary>
    /// Index of the wave that spawned the agent, or -1 for none.
    /// </summary>
    public int WaveIndex { get; set; }

    #endregion

    #region Actor Callbacks

    protected override void Awake()
    {
        base.Awake();

        WaveIndex = -1;
        m_Health = m_InnerData.StartHitPoints;
        m_MovementController = GetComponent<MovementController>();
        m_Animator = GetComponentInChildren<Animator>();

        if (m_WeaponSettings.WeaponPrefab != null)
        {
            GameObject weapon = Instantiate(m_WeaponSettings.WeaponPrefab, m_Transform.position, Quaternion.identity);
            weapon.transform.parent = m_Transform;
            m_Weapon = weapon.GetComponent<WeaponBase>();
            m_Weapon.Owner = this;
        }
    }

    public override void TakeDamage(float damage)
    {
        if (IsDead)
        {
            return;
        }

        base.TakeDamage(damage);

        if (OnTakeDamage != null)
        {
            OnTakeDamage(damage);
        }

        Health -= damage;
    }

    public override void Kill()
    {
        IsDead = true;
        StopFiring();
        HandleMagicItems(false);
        HandleColliders(false);

        if (OnKilled != null)
        {
            OnKilled(DeathType.Killed, this);
        }
        base.Kill();

        Burnout(DEATH_BURNOUT_TIME, 0f, true);
    }

    #endregion

    #region Pooling

    public override void OnEnter()
    {
        base.OnEnter();

        HandleRenderers(true);

        // Magic items first: a magic weapon gets its stats in Activate, before it enters.
        HandleMagicItems(true);

        if (m_Weapon != null)
        {
            m_Weapon.Clan = Clan;
            m_Weapon.OnEnter();
        }

        // Enemies and followers fire by themselves; the player and fly-by agents are started by
        // their callers.
        if (IsEnemy || IsFollower)
        {
            StartFiring(m_WeaponSettings._StartFiringDelayInSeconds);
        }
    }

    public override void OnLeave()
    {
        StopFiring();
        HandleMagicItems(false);

        if (m_Weapon != null)
        {
            m_Weapon.OnLeave();
        }

        base.OnLeave();
    }

    #endregion

    #region Agent Methods

    public void StartFiring(float delay)
    {
        if (m_Weapon == null)
        {
            return;
        }

        if (delay <= 0f)
        {
            m_Weapon.StartFiring();
        }
        else if (m_StartFiring == null)
        {
            m_StartFiring = StartCoroutine(StartFiringAfter(delay));
        }
    }

    public void StopFiring()
    {
        if (m_StartFiring != null)
        {
            StopCoroutine(m_StartFiring);
            m_StartFiring = null;
        }

        if (m_Weapon != null)
        {
            m_Weapon.StopFiring();
        }
    }

    /// <summary>
    /// Scales the agent's pace (the weapon's fire rate here, movement in NPC) by coefficient, and
    /// resumes after duration unless it is PERMANENT.
    /// </summary>
    public virtual void AdjustSpeed(float coefficient, float duration = PERMANENT)
    {
        if (m_Weapon != null)
        {
            m_Weapon.Speed = coefficient;
        }

        if (m_Resume != null)
        {
            StopCoroutine(m_Resume);
            m_Resume = null;
        }

        if (duration != PERMANENT)
        {
            m_Resume = StartCoroutine(ResumeAfter(duration));
        }
    }

    /// <summary>
    /// Ends a freeze or a speed change.
    /// </summary>
    public virtual void Resume()
    {
        if (m_Resume != null)
        {
            StopCoroutine(m_Resume);
            m_Resume = null;
        }

        if (m_Weapon != null)
        {
            m_Weapon.Speed = 1f;
        }
    }

    /// <summary>
    /// Stops moving and firing for time seconds.
    /// </summary>
    public void FreezeAgent(float time)
    {
        AdjustSpeed(0f, time);
    }

    #endregion

    #region Private Methods

    private IEnumerator StartFiringAfter(float delay)
    {
        yield return new WaitForSeconds(delay);

        m_StartFiring = null;
        m_Weapon.StartFiring();
    }

    private IEnumerator ResumeAfter(float duration)
    {
        yield return new WaitForSeconds(duration);

        m_Resume = null;
        Resume();
    }

    /// <summary>
    /// Activates or deactivates the magic items under this agent; items under a nested agent (a
    /// tentacle, a follower) belong to that agent.
    /// </summary>
    private void HandleMagicItems(bool activate)
    {
        foreach (IMagicItem item in GetComponentsInChildren<IMagicItem>())
        {
            if (((Component)item).GetComponentInParent<Agent>() != this)
            {
                continue;
            }

            if (activate)
            {
                item.Activate(m_InnerData.SpellPower);
            }
            else
            {
                item.Deactivate();
            }
        }
    }

    #endregion
}
