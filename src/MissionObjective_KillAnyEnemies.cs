/*
 * Objective that counts kills of Hostile-clan actors and is judged once the mission is finished or
 * quit.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionObjective_KillAnyEnemies : MissionObjective
{
    public int Count;
    private int m_CurrentValue;

    protected override string Text
    {
        get
        {
            return "MissionObjective.KillAnyEnemy";
        }
    }

    public override void ActorKilled(Actor actor)
    {
        base.ActorKilled(actor);
        // Kills of non-Hostile actors are ignored.
        if (actor.Clan != Actor.ActorClan.Hostile)
        {
            return;
        }
        ++m_CurrentValue;
    }

    public override ObjectiveState Evaluate()
    {
        if (base.Evaluate() == ObjectiveState.Succeed)
        {
            return ObjectiveState.Succeed;
        }

        if (m_CurrentValue >= Count)
        {
            if (MissionFinished || MissionQuit)
            {
                return ObjectiveState.Succeed;
            }
        }
        
        // This is reached only when the count falls short, because the branch above handles a met
        // Count; example: a Count of 10 with 8 kills at the finish fails.
        if (MissionFinished || MissionQuit)
        {
            return ObjectiveState.Failed;
        }
        return ObjectiveState.InProgess;
    }

    public override void Reset()
    {
        base.Reset();
        m_CurrentValue = 0;
    }

    public override string ToString()
    {
        string txt = base.ToString();
        // {0} is the kill count capped at Count and {1} is Count; with 12 kills and a Count of 10,
        // both numbers show as 10.
        return string.Format(txt, Mathf.Min(m_CurrentValue, Count), Count);        
    }
}
