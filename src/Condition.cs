/*
 * Serializable set of optional unlock and lock rules checked together by IsMet, which returns true
 * only when every filled-in rule holds.
 */
using UnityEngine;
using System;

[Serializable]
public class Condition
{

    [Tooltip("Mise ktera to odemkne")]
    public string UnlockMission;
    [Tooltip("Mise ktera to  zamkne")]
    public string LockMission;
    [Tooltip("Odemknuti od nejakeho konkretniho data (napr. zacatek Vánoc)"), DateTime]
    public string UnlockDate;
    [Tooltip("Zamknuti  od nejakeho konkretniho data (napr. konec Vánoc)"), DateTime]
    public string LockDate;
    [Tooltip("Po jake dobe od prvniho spusteni hry se odemkne"), TimeSpan]
    public string UnlockPlayTime;
    [Tooltip("Po jake dobe od prvniho spusteni hry se zamkne"), TimeSpan]
    public string LockPlayTime;

    public bool IsMet()
    {
        DateTime now = DateTime.UtcNow;

        // With no mission manager every condition fails, even one with all fields empty.
        if (Game.Missions == null)
            return false;

        if (!string.IsNullOrEmpty(UnlockMission))
        {
            // The unlock mission must be exactly Closed, and any other saved state blocks.
            if (Game.Missions.GetSavedMissionState(UnlockMission) != MissionManager.MissionState.Closed)
                return false;
        }

        if (!string.IsNullOrEmpty(LockMission))
        {
            if (Game.Missions.GetSavedMissionState(LockMission) == MissionManager.MissionState.Closed)
                return false;
        }

        DateTime date;
        // A date or time string that fails to parse is skipped, so that rule counts as met.
        if (!string.IsNullOrEmpty(UnlockDate))
        {
            if (DateTime.TryParse(UnlockDate, out date))
            {
                // Dates are compared as parsed against the UTC clock; the unlock moment is
                // inclusive, and the lock moment ends access.
                if (date > now)
                    return false;
            }
        }

        if (!string.IsNullOrEmpty(LockDate))
        {
            if (DateTime.TryParse(LockDate, out date))
            {
                if (date <= now)
                    return false;
            }
        }

        TimeSpan time;
        if (!string.IsNullOrEmpty(UnlockPlayTime))
        {
            if (TimeSpan.TryParse(UnlockPlayTime, out time))
            {
                // The time since first run must exceed the span, so with "1.00:00:00" the rule
                // holds only after more than one day.
                if (now-Game.Instance.FirstRunDate <= time)
                    return false;
            }
        }

        if (!string.IsNullOrEmpty(LockPlayTime))
        {
            if (TimeSpan.TryParse(LockPlayTime, out time))
            {
                if (now-Game.Instance.FirstRunDate > time)
                    return false;
            }
        }

        return true;
    }
}
