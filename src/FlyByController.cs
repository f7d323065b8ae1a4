using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends a squad of friendly agents along an arc around a pivot; each fires once when it drops to
/// the player's height.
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
    float                 m_PlayerYPos;
    float                 m_TimeStart;
    State                 m_State;
    Coroutine             m_FlyByRoutine;

    #endregion


    #region Implementation of IMagicItem

    void IMagicItem.Activate(float spellPower)
    {
        // The indicator shows during the delay before the fly-by begins.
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
            var a = go.GetComponent<Agent>();
            a.Transform.parent = transform;
            a.Clan = Actor.ActorClan.Friendly;
            m_AgentsInfo.Add(new AgentInfo(a));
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

        if (m_State == State.Start)
        {
            return;
        }

        int inactiveCount = 0;
        for (int i = m_AgentsInfo.Count - 1; i >= 0; --i)
        {
            var ai = m_AgentsInfo[i];
            if (ai.Agent.IsInactive)
            {
                ++inactiveCount;
                continue;
            }
            // Agents rotate around the pivot only while they are active.
            ai.Agent.Transform.RotateAround(Markers.FlybyPivotPoint, Vector3.back, AnglePerSecond * Time.deltaTime);
            if (ai.AllreadyFired)
            {
                continue;
            }
            // A small random offset of -0.2 to 0.2 staggers when each agent fires relative to the
            // recorded player height.
            if (ai.Agent.Transform.position.y > (m_PlayerYPos + (Random.Range(-2, 3) * 0.1f)))
            {
                continue;
            }

            ai.Agent.StartFiring(0);
            ai.AllreadyFired = true;
        }

        if (m_State == State.SpawnEnd)
        {
            int count = m_AgentsInfo.Count;
            // Ends only after spawning is done and every agent has left, fired or not.
            if (inactiveCount == count)
            {
                foreach (var ai in m_AgentsInfo)
                    ai.AllreadyFired = false;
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

        // With no player, float.MinValue means no agent ever drops below it, so none fires.
        m_PlayerYPos = FlightController.ActorManager.Player != null ? FlightController.ActorManager.Player.Transform.position.y : float.MinValue;

        // Spawns one agent per interval, in reverse list order.
        for (int i = m_AgentsInfo.Count - 1; i >= 0; --i)
        {
            var a = m_AgentsInfo[i].Agent;
            a.Transform.position = Markers.FlybyStartPoint;
            a.Transform.parent = FlightController.ActorContainer;
            a.OnEnter();
            var timeEndWait = Time.timeSinceLevelLoad + IntervalBetweenSpawns;
            while (Time.timeSinceLevelLoad < timeEndWait)
            {
                yield return null;
            }
        }

        m_State = State.SpawnEnd;
    }
    #endregion
}
