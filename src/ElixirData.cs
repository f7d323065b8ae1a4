/*
 * ScriptableObject asset listing elixir IDs, each with an integer herbalist level requirement.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElixirData : ScriptableObject
{

    [SerializeField]
    public List<ElixirDropConfig> ElixirDropConfiguration;
    
    [System.Serializable]
    public class ElixirDropConfig
    {
        public string ElixirID;
        public int HerbalistLevelRequired;
    }
}
