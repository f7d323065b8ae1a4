/*
 * A ScriptableObject that describes enemy waves: for each wave, the actor prefab, how many actors,
 * and when and how far apart they spawn, plus an optional path and loot. PrepareAndGetWaves
 * pre-creates the actors of every wave under a holder and returns the waves that pass validation.
 * Spawn then hands out those pre-made instances one at a time by moving, entering and reparenting
 * them, and advances a stack counter kept by the caller. Spawn relies on PreCachePrefabs having
 * filled _ActorPrefabs first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaveConfig : ScriptableObject
{
    [Serializable]
    public class WaveData
    {
        /// <summary>
        /// Not serialized; Spawn copies it onto each spawned Agent's WaveIndex.
        /// </summary>
        [NonSerialized] public int			    Index;

        public float 						    _StartTime;						    //czas od którego tworzony jest przeciwnik
        public GameObject 				     	_ActorPrefab;					    //prefab który zostanie załadowany
        public GameObject 					    _PathPrefab;					    //prefab ścieżki dla przeciwnika
        public int 						        _StackSize = 1; 					    //liczba przeciwników
        public float 						    _TimeBetweenSpawns = 3;			    //czas pomiędzy tworzeniem kolejnych przeciwników z tej samej paczki
        [Range(-1, 16)]        public int       SpawnPoint = -1;

        public List<DropData> LootOverride;
        
        [NonSerialized]
        public GameObject [] _ActorPrefabs;
        
        //tworzy prefaby na podstawie paczki
        public void PreCachePrefabs(Transform holder)
        {
            // Both early returns leave _ActorPrefabs as it was.
            if (_StackSize <= 0)
            {
                Debug.LogError("Failed to prepare actor prefabs for wave - stack size less or equal than zero.");
                return;
            }

            if (_ActorPrefab == null)
            {
                Debug.LogError("Failed to prepare actor prefabs for wave - _ActorPrefab is not set.");
                return;
            }

            _ActorPrefabs = new GameObject [_StackSize];

            for (int i = 0; i < _StackSize; i++)
            {
                // Instances wait far from the play area until Spawn moves them into place.
                _ActorPrefabs[i] = Instantiate(_ActorPrefab, new Vector3(-5000, -5000, -5000), Quaternion.identity);
                _ActorPrefabs[i].transform.parent = holder;

                if (_PathPrefab == null)
                    continue;

                // Every actor with a MovementController gets its own copy of the path.
                var controller = _ActorPrefabs[i].GetComponent<MovementController>();
                if (controller != null)
                    controller.PathPrefab = Instantiate(_PathPrefab).transform;
            }
        }
    }

    public List<DropData> DefaultWaveLoot;

    public WaveData [] _Waves;                //tablica fal
    public float _TotalTime = 30;         //czas trwania poziomu

    public int GuaranteeDropEveryXFireflies = 3;

    public void PrepareAndGetWaves(Transform holder, out List<WaveData> waves)
    {
        waves = new List<WaveData>();

        for (int i = 0; i < _Waves.Length; i++)
        {
            var wave = _Waves[i];
            wave.PreCachePrefabs(holder);

            // Waves that fail this check are still pre-cached but are not returned; for example, a
            // wave with a start time of -1 is left out.
            if (wave._StartTime >= 0 && wave._StackSize > 0 && wave._TimeBetweenSpawns >= 0 && wave._ActorPrefab != null)
                waves.Add(wave);
        }
    }
    
    /// <summary>
    /// Spawns the next pre-cached actor of the specified wave in a given position.
    /// </summary>
    /// <returns><c>true</c>, if wave was spawned, <c>false</c> otherwise.</returns>
    public static bool Spawn(WaveData current, Vector3 position, ref int currentStack, out bool done)
    {
        // With a stack size of 2, the first two calls return true with done set to false, and a
        // third call returns false with done set to true.
        done = true;

        if (currentStack < current._StackSize)
        {
            GameObject instance     = current._ActorPrefabs[currentStack];
            Transform  t        = instance.transform;
            
            t.position   = position;
            // The slot is cleared so the same instance is never handed out twice.
            current._ActorPrefabs[currentStack] = null;

            var actor = instance.GetComponent<Actor>();
            if (actor != null)
            {
                actor.OnEnter();
                var agent = actor as Agent;
                if (agent != null) 
                    agent.WaveIndex = current.Index;
            }

            // The actor moves from the pre-cache holder into the shared actor container.
            t.parent     = FlightController.ActorContainer;

            currentStack++;
            done = false;
            return true;
        }

        return false;
    }

}
