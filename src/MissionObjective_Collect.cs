/*
 * Objective that counts pickups of one drop prefab and is decided when the mission ends or is
 * quit: enough pickups succeed, too few fail.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionObjective_Collect : MissionObjective
{
    public int Count;
    public Drop Drop;

    private int m_Collected;

    protected override string Text
    {
        get { return "MissionObjective.Collect"; }
    }

    public override void Reset()
    {
        base.Reset();
        m_Collected = 0;
    }

    public override ObjectiveState Evaluate()
    {
        if (base.Evaluate() == ObjectiveState.Succeed)
        {
            return ObjectiveState.Succeed;
        }

        // Until MissionFinished or MissionQuit is set, the result stays InProgress even after
        // Count is reached; quitting with enough pickups still succeeds.
        bool collected = m_Collected >= Count;

        if (collected)
        {
            if (MissionFinished || MissionQuit)
            {
                return ObjectiveState.Succeed;
            }
        }

        if (!collected)
        {
            if (MissionFinished || MissionQuit)
            {
                return ObjectiveState.Failed;
            }
        }
        return ObjectiveState.InProgess;
    }

    public override string ToString()
    {
        string txt = base.ToString();
        // The format arguments are {0} the drop name, {1} the pickups capped at Count and {2}
        // Count; with 7 pickups and a Count of 5, both numbers show as 5.
        return string.Format(txt, Drop.Name, Mathf.Min(m_Collected, Count), Count);
    }

    public override void DropCollected(Drop drop)
    {
        base.DropCollected(drop);

        if (Drop == null)
        {
            return;
        }
        // The clone suffix is removed so that instances match the prefab by name.
        string dropName = drop.name.EndsWith("(Clone)") ?
            drop.name.Substring(0, drop.name.Length - 7) : drop.name;

        if (dropName != Drop.name)
        {
            return;
        }
        m_Collected++;
    }
}
