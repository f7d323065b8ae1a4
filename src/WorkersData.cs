/*
 * Asset holding each worker's level table, from which RankedWorker reads prices, durations and
 * unlock missions by rank.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorkersData : ScriptableObject
{
	public float CompleteRatio;

	public Sprite[] ConstructionLevels;
	public Sprite[] ConstructionSelectionLevels;

	[System.Serializable]
	public class WorkerData
	{
		public string Name;
		public int DefaultRank;
		public string InfoText;
		/// <summary>
		/// Indexed by rank; each entry's price and time pay for the step to the next rank.
		/// </summary>
		public List<WorkerLevel> Levels;
	}

	[System.Serializable]
	public class WorkerLevel
	{
		public MissionConfig UnlockMission;
		public int UpgradePrice;
		public int UpgradeTime; //In seconds
		public Sprite BuildingImage;
		public Sprite SelectionImage;
	}

	public WorkerData ClanHall;
	public WorkerData Lightweaver;
	public WorkerData Herbalist;
	public WorkerData CrystalVault;
	public WorkerData Sage;
	public WorkerData Fenrenex;
}
