using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A magic item that, after a delay, sends a squad of pre-cloned friendly agents around a pivot
/// point; each agent fires once when it comes down to about the player's height. Activate shows an
/// indicator and starts PerformFlyBy. PerformFlyBy waits DelayToStart, records the player's y, and
/// enters the agents one at a time at the fly-by start point, IntervalBetweenSpawns apart. While
/// the run is in progress, Update turns each active agent and triggers its single shot. Once
/// spawning has ended and all agents are inactive, Update resets the agents and deactivates the
/// item, which sets m_State back to Start.
/// </summary>
public sealed class FlyByController : MonoBehaviour, IMagicItem
{
    enum State
    {
        Start,
        InProgress,
        SpawnEnd
    }

    class AgentInfo
    {
        public AgentInfo(Agent agent)
        {
            Agent = agent;
        }

        AgentInfo() { }

        public Agent Agent { get; private set; }

        /// <summary>
        /// Makes sure each agent calls StartFiring at most once per run.
        /// </summary>
        public bool AllreadyFired { get; set; }
    }
    

    #region Serialized Fields

    [SerializeField] float              DelayToStart;
    [SerializeField] GameObject         Indicator;
    [SerializeField] List<SimpleAgent>  Agents;
    [SerializeField] float              AnglePerSecond;
    [SerializeField] float              IntervalBetweenSpawns;

    #endregion


    #region Private Properties

    bool                  m_IsInactive;
    List<AgentInfo>       m_AgentsInfo;
    /// <summary>
    /// The player's y is taken once, when spawning begins. With no player it is float.MinValue, so
    /// the height check below is never met and no agent fires.
    /// </summary>
    float                 m_PlayerYPos;
    float                 m_TimeStart;
    State                 m_State;
    Coroutine             m_FlyByRoutine;

    #endregion


    #region Implementation of IMagicItem

    void IMagicItem.Activate(float spellPower)
    {
        // This is an absolute time: activated at 5 s with a delay of 2, spawning begins at 7 s.
        m_TimeStart = Time.timeSinceLevelLoad + DelayToStart;
        transform.localPosition = Vector3.zero;
        Indicator.SetActive(true);
        m_FlyByRoutine = StartCoroutine(PerformFlyBy());
        m_IsInactive = false;
    }

    void IMagicItem.Deactivate()
    {
        m_IsInactive = true;
        if (m_FlyByRoutine != null)
        {
            StopCoroutine(m_FlyByRoutine);
            m_FlyByRoutine = null;
        }
        m_State = State.Start;
        Indicator.SetActive(false);
    }

    public Vector3 SetPosition
    {
        set
        {
            transform.position = value;
        }
    }

    #endregion


    #region Unity Scripting API Functions

    void Awake()
    {
        m_AgentsInfo = new List<AgentInfo>(Agents.Count);
        for (int i = 0, count = Agents.Count; i < count; ++i)
        {
            // Agents are cloned once in Awake; Update makes them ready to fire again once the run
            // ends, so a later activation flies them again.
            var go = Instantiate(Agents[i].gameObject);
            var agent = go.GetComponent<Agent>();
            // Each clone stays under this item until PerformFlyBy moves it into the actor
            // container.
            agent.Transform.parent = transform;
            agent.Clan = Actor.ActorClan.Friendly;
            m_AgentsInfo.Add(new AgentInfo(agent));
        }

        m_IsInactive = true;
    }

    void Start()
    {
        Indicator.SetActive(false);
    }

    void Update()
    {
        if (m_IsInactive)
        {
            return;
        }

        // During the start delay the agents are neither moved nor checked.
        if (m_State == State.Start)
        {
            return;
        }

        int inactiveCount = 0;
        for (int i = m_AgentsInfo.Count - 1; i >= 0; --i)
        {
            var info = m_AgentsInfo[i];
            if (info.Agent.IsInactive)
            {
                ++inactiveCount;
                continue;
            }
            // Turning about Vector3.back is a rotation in the z plane: at 45 degrees per second
            // with a 0.02 s frame, an agent moves 0.9 degrees.
            info.Agent.Transform.RotateAround(Markers.FlybyPivotPoint, Vector3.back, AnglePerSecond * Time.deltaTime);
            if (info.AllreadyFired)
            {
                continue;
            }
            // Random.Range with ints gives -2 to 2, so the threshold moves by up to 0.2 around the
            // player's y and is rolled again each frame; an agent fires once it is at or below it.
            if (info.Agent.Transform.position.y > (m_PlayerYPos + (Random.Range(-2, 3) * 0.1f)))
            {
                continue;
            }

            info.Agent.StartFiring(0);
            info.AllreadyFired = true;
        }

        if (m_State == State.SpawnEnd)
        {
            int count = m_AgentsInfo.Count;
            // Ends only after spawning is done and every agent has left, fired or not.
            if (inactiveCount == count)
            {
                foreach (var info in m_AgentsInfo)
                    info.AllreadyFired = false;
                ((IMagicItem)this).Deactivate();
            }
        }
    }

    IEnumerator PerformFlyBy()
    {
        while (Time.timeSinceLevelLoad < m_TimeStart)
        {
            yield return null;
        }

        Indicator.SetActive(false);
        m_State = State.InProgress;

        m_PlayerYPos = FlightController.ActorManager.Player != null ? FlightController.ActorManager.Player.Transform.position.y : float.MinValue;

        // Agents enter from the last in the list to the first, and each spawn is followed by a
        // wait.
        for (int i = m_AgentsInfo.Count - 1; i >= 0; --i)
        {
            var agent = m_AgentsInfo[i].Agent;
            agent.Transform.position = Markers.FlybyStartPoint;
            agent.Transform.parent = FlightController.ActorContainer;
            agent.OnEnter();
            var timeEndWait = Time.timeSinceLevelLoad + IntervalBetweenSpawns;
            while (Time.timeSinceLevelLoad < timeEndWait)
            {
                yield return null;
            }
        }

        // SpawnEnd is set only after the last wait, so Update cannot end the run while agents are
        // still to be spawned.
        m_State = State.SpawnEnd;
    }
    #endregion
}
