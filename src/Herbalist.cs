/*
 * A worker whose free slots are limited by its rank and by queued tasks plus the elixir counts
 * held in the user's inventory.
 */
using UnityEngine;

public class Herbalist : Worker
{
    public override string WorkSavePath
    {
        get { return "Save_HerbalistWork"; }
    }

    public override string RankSavePath
    {
        get { return "Save_HerbalistRank"; }
    }

    public override WorkersData.WorkerData WorkerData
    {
        get { return Game.WorkerLevels.Herbalist; }
    }

    public int CraftedElixirCount()
    {
        int ret = 0;
        foreach (var elixir in Game.User.Inventory.Elixirs)
        {
            ret += elixir.Count;
        }
        return ret;
    }

    /// <summary>
    /// A slot is free while queued plus held elixirs number at most 2 from rank 5, at most 1 from
    /// rank 2 and none from rank 1; at rank 3 with one queued and one held, nothing is free.
    /// </summary>
    public override bool HasFreeSlot()
    {
        int elixirCount = m_WorkQueue.Count + CraftedElixirCount();
        if ((Rank >= 5) && (elixirCount <= 2))
            return true;
        if ((Rank >= 2) && (elixirCount <= 1))
            return true;
        if ((Rank >= 1) && (elixirCount <= 0))
            return true;
        return false;
    }
}
