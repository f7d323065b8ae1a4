/*
 * A friendly NPC that follows a leader. Setting Leader stores the Player, copies the leader's clan
 * to the follower and its weapon, and starts path movement. Each update then moves along the path
 * around Anchor and, once per interval, gives the leader mana of m_Tribe. Anchor has to be set
 * before a non-null Leader, because Move reads Anchor.position on every update while moving.
 * OnLeave clears the leader, the anchor and the moving flag.
 */
using UnityEngine;

public class Follower : NPC
{
    [SerializeField]
    private E_FireFlyClan m_Tribe;

    public Transform Anchor
    {
        get; set;
    }

    private Player m_Leader;

    public Agent Leader
    {
        set
        {
            SetLeader(value);
        }
    }

    private bool m_IsMoving;

    [Range(1, 10)]
    [SerializeField]
    private float m_ManaRegenerationInterval = 3f;

    [Range(1, 25)]
    [SerializeField]
    private float m_ManaRegenerationValue = 3f;

    /// <summary>
    /// Level time of the last mana grant; it is reset on entry so the first grant comes one
    /// interval later.
    /// </summary>
    private float m_LastManaRegenerationTime;

    protected override void Awake()
    {
        base.Awake();
        Clan = ActorClan.Friendly;
        IsFollower = true;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        Move();
        GenerateMana();
    }

    public override void OnEnter()
    {
        base.OnEnter();

        m_LastManaRegenerationTime = Time.timeSinceLevelLoad;
    }

    public override void OnLeave()
    {
        m_Leader = null;
        m_IsMoving = false;
        Anchor = null;
        base.OnLeave();
    }

    private void GenerateMana()
    {
        // With an interval of 3, mana is granted once more than 3 s have passed. The timer resets
        // even without a leader, so missed grants do not pile up.
        if (Time.timeSinceLevelLoad - m_LastManaRegenerationTime > m_ManaRegenerationInterval)
        {
            if (m_Leader != null)
            {
                m_Leader.SetMana(m_Tribe, m_ManaRegenerationValue);
            }
            m_LastManaRegenerationTime = Time.timeSinceLevelLoad;
        }
    }

    private void StartFire()
    {
        StartFiring(m_WeaponSettings._StartFiringDelayInSeconds);
    }

    private void StartMove()
    {
        ((IActorComponent)m_MovementController).OnActivated();
        m_IsMoving = true;
        m_MovementController.RandomizeHorizontalSpeed(0.2f);
        // Each follower starts at a random point on the path, and the path speed is randomized
        // between 10 and 40 percent per second.
        m_MovementController._CurrentPercentageOnPath = UnityEngine.Random.Range(0f, 100f);
        m_MovementController._PercentageOfPathPerSecond = UnityEngine.Random.Range(10f, 40f);
    }

    private void Move()
    {
        if (m_IsMoving == false)
        {
            return;
        }

        m_MovementController.MovePath(Anchor.position.x, Anchor.position.y);
    }

    private void SetLeader(Agent agent)
    {
        m_Leader = agent as Player;

        // Setting a null leader stops movement, but leaves the movement controller activated.
        if (agent == null)
        {
            m_IsMoving = false; return;
        }

        // The follower, and its weapon if it has one, take the leader's clan so they fight on the
        // leader's side.
        Clan = m_Leader.Clan;

        if (m_Weapon != null)
        {
            m_Weapon.Clan = Clan;
        }
        StartMove();
    }
}
