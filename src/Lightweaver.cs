/*
 * A worker that takes one task at a time, with its own work and rank save keys and level data.
 */
using UnityEngine;

public class Lightweaver : Worker
{
    public override string WorkSavePath
    {
        get { return "Save_LightweaverWork"; }
    }

    public override string RankSavePath
    {
        get { return "Save_LightweaverRank"; }
    }

    public override WorkersData.WorkerData WorkerData
    {
        get { return Game.WorkerLevels.Lightweaver; }
    }

    public override bool HasFreeSlot()
    {
        return (m_WorkQueue.Count == 0);
    }
}
