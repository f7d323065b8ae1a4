/*
 * Holds a designer-set pool of mission configs and picks one at random; an empty pool yields null.
 */
using System;
using UnityEngine;

public class GenericMissionsData : ScriptableObject
{
    public MissionConfig[] GenericMissions;

    public GenericMissionsData()
    {
    }

    public MissionConfig GetRandomMission()
    {
        if (GenericMissions.Length == 0)
        {
            return null;
        }
        // Unity's integer Range excludes the maximum, so the index falls in 0..Length-1.
        var index = UnityEngine.Random.Range(0, GenericMissions.Length);
        return GenericMissions[index];
    }
}
