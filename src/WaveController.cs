/*
 * Runs a mission's enemy waves and reports when they are over. Awake gathers spawn points, asks
 * the wave config to prepare its waves, sets up the loot controller and creates one SpawnTrack per
 * wave. Update advances play time, lets each track spawn when due and picks a new random spawn
 * point after each spawn. It raises WaveFinished once total time has passed and no enemies or
 * drops remain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WaveController : MonoBehaviour
{
    /// <summary>
    /// Tracks one wave's timing; a fixed SpawnPoint overrides the shared point passed to Update.
    /// </summary>
    private class SpawnTrack
    {
        WaveConfig.WaveData Data;
        int CurrentStack;
        float NextSpawnTime;
        GameObject SpawnPoint;

        public SpawnTrack(WaveConfig.WaveData data)
        {
            Data = data;
            CurrentStack = 0;
            NextSpawnTime = Data._StartTime;
            SpawnPoint = null;
        }

        public SpawnTrack(WaveConfig.WaveData data, GameObject spawnPoint)
        {
            Data = data;
            CurrentStack = 0;
            NextSpawnTime = Data._StartTime;
            SpawnPoint = spawnPoint;
        }

        public void Update(GameObject spawnPoint, float elapsedPlayTime, out bool spawned, out bool done)
        {
            done = false;
            spawned = false;

            // Spawning starts at _StartTime and repeats every _TimeBetweenSpawns: with 5 and 2,
            // attempts come at 5, 7 and 9 seconds until Spawn reports done.
            if (elapsedPlayTime >= NextSpawnTime)
            {
                if (spawnPoint != null)
                {
                    spawned = WaveConfig.Spawn(
                        Data,
                        SpawnPoint != null
                            ? SpawnPoint.transform.position
                            : spawnPoint.transform.position,
                        ref CurrentStack, out done);
                }
                else if (SpawnPoint != null)
                { spawned = WaveConfig.Spawn(Data, SpawnPoint.transform.position, ref CurrentStack, out done); }

                // The next time advances even when nothing spawned, for example when neither point
                // is available.
                if (!done)
                { NextSpawnTime += Data._TimeBetweenSpawns; }
            }
        }
    }

    public static Action WaveFinished;
    public WaveConfig _WaveConfig;
    public GameObject[] SpawnPoints;

    List<SpawnTrack> _Tracks = new List<SpawnTrack>();
    List<GameObject> _SpawnPoints = new List<GameObject>();
    LootController m_LootController;
	
    float _CurrentTime;
    int _CurrentSpawnIndex;
    bool m_WaveFinished;
    Transform m_AgentCache;

    void Awake()
    {
        // Parent object handed to the wave config when it prepares the waves.
        m_AgentCache = new GameObject("AgentCache").transform;

        // The current mission's wave config replaces the one set in the inspector.
        if (Game.CurrentMission != null && Game.CurrentMission.Wave != null)
        { _WaveConfig = Game.CurrentMission.Wave; }

        _CurrentTime = 0;

        var childSpawnPoints = transform.Find("spawn_points");
        if (childSpawnPoints != null)
        {
            for (int count = childSpawnPoints.childCount, j = 0; j < count; j++)
            { _SpawnPoints.Add(childSpawnPoints.GetChild(j).gameObject); }
        }

        // A default point is created so that Update always has a point to index.
        if (_SpawnPoints.Count == 0)
        {
            Debug.LogWarning("No spawn points found. Creating default spawn point.");
            var go = new GameObject("default_sp");
            if (go != null)
            {
                go.transform.parent = childSpawnPoints != null ? childSpawnPoints.transform : transform;
                _SpawnPoints.Add(go);
            }
        }

        if (_SpawnPoints.Count > 0 && _WaveConfig != null)
        {
            List<WaveConfig.WaveData> totalWaves;
            _WaveConfig.PrepareAndGetWaves(m_AgentCache, out totalWaves);
            m_LootController = FlightController.LootController;
            // Loot must be initialized with the wave count before any wave loot is registered.
            m_LootController.Init(totalWaves.Count, _WaveConfig.DefaultWaveLoot);
            // With a guarantee every 5 fireflies, the percentage is 20.
            m_LootController.SetGuaranteePercentage(100f / _WaveConfig.GuaranteeDropEveryXFireflies);

            for (int i = 0, count = totalWaves.Count; i < count; i++)
            {
                WaveConfig.WaveData data = totalWaves[i];
                // SetWaveLoot uses this index to pick the wave's loot slot.
                data.Index = i;
                m_LootController.SetWaveLoot(data);

                // -1 means no fixed point; otherwise the index refers to the inspector SpawnPoints
                // array, not the gathered children.
                if (data.SpawnPoint == -1)
                { _Tracks.Add(new SpawnTrack(data)); }
                else
                { _Tracks.Add(new SpawnTrack(data, SpawnPoints[data.SpawnPoint])); }
            }
        }
    }

    void Update()
    {
        // Without a wave config there are no waves to run or finish.
        if (m_WaveFinished || _WaveConfig == null)
        { return; }

        _CurrentTime += Time.deltaTime;


        // All of these conditions must hold, so the event fires at most once, and only after
        // leftover enemies and drops are gone.
        if (!m_WaveFinished
            && _CurrentTime > _WaveConfig._TotalTime
            && FlightController.ActorManager.EnemyCount == 0
            && FlightController.ActorManager.DropCount == 0)
        {
            m_WaveFinished = true;
            if (WaveFinished != null) { WaveFinished(); }
        }

        // Iterating backwards lets finished tracks be removed without skipping the next one.
        for (int i = _Tracks.Count - 1; i >= 0; i--)
        {
            bool spawned, done;
			_Tracks[i].Update(_SpawnPoints[_CurrentSpawnIndex], _CurrentTime, out spawned, out done);

            // The next track processed uses the random point chosen here.
            if (spawned)
            { _CurrentSpawnIndex = UnityEngine.Random.Range(0, _SpawnPoints.Count); }

            if (done)
            { _Tracks.RemoveAt(i); }
        }
    }
}
