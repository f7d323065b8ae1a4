/*
 * A ranked worker with nothing of its own beyond its rank save key and its level data.
 */
using UnityEngine;

public class CrystalVault : RankedWorker
{
    public override string RankSavePath
    {
        get { return "Save_CrystalVaultRank"; }
    }

    public override WorkersData.WorkerData WorkerData
    {
        get { return Game.WorkerLevels.CrystalVault; }
    }
}
