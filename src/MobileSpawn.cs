/*
 * Spawns pooled enemy agents in bursts while active as a magic item. Awake creates eight agents at
 * the first spawn point and starts inactive. IMagicItem.Activate computes the spawn delay and
 * cooldown from spell power and switches Update on. Update then releases one agent per delay,
 * cycling through the spawn points, and after m_SpawnStack releases it waits out the cooldown
 * before the next burst.
 */
using System.Collections.Generic;
using UnityEngine;

public class MobileSpawn : MonoBehaviour, IMagicItem
{
    private const int INIT_SPAWN_CACHE_SIZE = 8;

	void IMagicItem.Activate(float spellPower)
	{
		m_FinalSpawnDelay = m_SpawnDelay.GetValue(spellPower);
		m_FinalCoolDown = m_CoolDown.GetValue(spellPower);
		m_Inactive = false;
	}

	void IMagicItem.Deactivate()
	{
		// Resets the timer and cooldown but keeps the burst count and spawn point index, so a
		// later activation resumes mid-burst.
		m_Inactive = true;
		m_InCoolDown = false;
		m_CurrTime = 0;
	}

    public Vector3 SetPosition
    {
        set { this.transform.position = value; }
    }

    [SerializeField] List<Transform> m_SpawPoints;
    [SerializeField] Enemy m_Agent;

    [SerializeField] int m_SpawnStack;
    [SerializeField] MagicStat m_SpawnDelay;
    [SerializeField] MagicStat m_CoolDown;

    float m_FinalSpawnDelay;
    float m_FinalCoolDown;

    bool m_InCoolDown;

    float m_CurrTime;
    int m_CurrentSpawnStack;

    int m_CurrentSpawnPointIndex;
	bool m_Inactive;

	Stack<Agent> m_SpawnCache;

	void Awake()
    {
		// Spawn points are required; without them the pool is not created.
		if (m_SpawPoints == null || m_SpawPoints.Count == 0)
		{
			Debug.LogError("MobileSpawn - no spawn points found");
			return;
		}

        m_SpawnCache = new Stack<Agent>(INIT_SPAWN_CACHE_SIZE);
        for (int i = 0; i < INIT_SPAWN_CACHE_SIZE; ++i)
        {
        GameObject agentGo = GameObject.Instantiate(
            m_Agent.gameObject,
            m_SpawPoints[m_CurrentSpawnPointIndex].position,
            Quaternion.identity);

        agentGo.transform.parent = FlightController.ActorContainer;

        m_SpawnCache.Push(agentGo.GetComponent<Agent>());
        }

        m_Inactive = true;
	}

	// Update is called once per frame
	void Update ()
    {
		if (m_Inactive) { return; }
		// One timer serves both the spawn and cooldown phases and is zeroed at each switch.
		m_CurrTime += Time.deltaTime;

        if (m_InCoolDown)
        {
            if (m_CurrTime > m_FinalCoolDown)
            {
                m_CurrTime = 0;
                m_InCoolDown = false;
            }
            return;
        }

        // With a stack of 3, delay 1 and cooldown 5, agents appear about 1, 2 and 3 seconds after
        // activation, followed by roughly 5 seconds with no spawns.
        if (m_CurrTime > m_FinalSpawnDelay)
        {
            m_CurrTime = 0;

            // The pool is not refilled here; once it is empty, each due spawn only logs, yet still
            // advances the spawn point and burst count.
            if (m_SpawnCache.Count == 0)
            {
                Debug.LogError("MobileSpawn - no agents in cache, try to add more, see INIT_SPAWN_CACHE_SIZE");
            }
            else
            {
                Agent agent = m_SpawnCache.Pop();
                agent.Transform.position = m_SpawPoints[m_CurrentSpawnPointIndex].position;
                agent.Transform.parent = FlightController.ActorContainer;

                agent.OnEnter();
            }

            m_CurrentSpawnPointIndex = (m_CurrentSpawnPointIndex < m_SpawPoints.Count - 1) ? m_CurrentSpawnPointIndex + 1 : 0;

            ++m_CurrentSpawnStack;
            // Equality is tested, so a stack size of zero or less never starts a cooldown.
            if (m_CurrentSpawnStack == m_SpawnStack)
            {
                m_InCoolDown = true;
                m_CurrentSpawnStack = 0;
            }
        }
	}
}
