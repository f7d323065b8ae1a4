/*
 * Binds a ranked worker to the Fenrenex level table and its own rank save key.
 */
using UnityEngine;

public class FenreNex : RankedWorker
{
	public override string RankSavePath
	{
		get
		{
			return "Save_FenreNexRank";
		}
	}
	
	public override WorkersData.WorkerData WorkerData
	{
		get
		{
			return Game.WorkerLevels.Fenrenex;
		}
	}
}
