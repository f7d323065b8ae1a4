/*
 * Holds ad settings as a Unity asset: a mission gate, a random gap in missions between ads, and
 * light rewards by rank. Callers reset the gap, decrement it per mission and query CanShowAd,
 * which also needs the ad service initialized, supported and ready.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class AdData : ScriptableObject
{
    [System.Serializable]
    public class Rank
    {
        public string UnlockMission;
        public int    RecievedLight;
    }

    public string AdUnlockMission;
    public int    MinMissionsToShowAd;
    public int    MaxMissionsToShowAd;

    public Rank[] AdRewards;

    /// <summary>
    /// Not serialized, so it is 0 after each load, and ads pass the counter check until
    /// ResetAdCounter runs.
    /// </summary>
    [System.NonSerialized]
    private int MissionsToNextAd;

    public Boolean IsUnlocked()
    {
        if (string.IsNullOrEmpty(AdUnlockMission))
            return true;
        
        return Game.Missions.GetSavedMissionState(this.AdUnlockMission) == MissionManager.MissionState.Closed;
    }
    
    public Boolean CanShowAd()
    {
        if (Advertisement.isInitialized == false)
            return false;

        if (Advertisement.isSupported == false)
            return false;

        if (Advertisement.IsReady() == false)
            return false;

        if (MissionsToNextAd > 0)
            return false;

        return true;
    }

    public void DecreaseMissionCounter()
    {
        MissionsToNextAd--;
    }

    public void ResetAdCounter()
    {
        // Integer Random.Range excludes its max, hence the +1: Min 2 and Max 4 yield 2, 3 or 4.
        MissionsToNextAd = UnityEngine.Random.Range(this.MinMissionsToShowAd, this.MaxMissionsToShowAd + 1);
    }

    public int GetAdRewardLight()
    {
        int recievedLight = 0;

        foreach (var rank in AdRewards)
        {
            // A rank without a mission sets the value outright, while a closed rank only raises
            // it; for example, (none, 5) followed by closed (A, 10) gives 10.
            if (string.IsNullOrEmpty(rank.UnlockMission))
            {
                recievedLight = rank.RecievedLight;
            }
            else
            {
                var missionState = Game.Missions.GetSavedMissionState(rank.UnlockMission);

                if (missionState == MissionManager.MissionState.Closed)
                {
                    if (rank.RecievedLight > recievedLight)
                        recievedLight = rank.RecievedLight;
                }
            }
        }

        return recievedLight;
    }
}
