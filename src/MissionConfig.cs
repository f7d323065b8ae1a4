/*
 * Designer asset for one mission: its type, texts, energy cost, wave setup, music, unlock rules,
 * spell clans and three objective rewards. GetCurrentState returns the saved state from the
 * mission manager if there is one, and otherwise works one out from the unlock requirements.
 * GetDistinctDrops gathers every valid drop the waves and their actor prefabs can produce, listing
 * each once in order of first appearance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionConfig : ScriptableObject
{
	[Serializable]
	public class Requirements
	{
		public string[] Missions; //previous missions that need to be closed to unlock this mission
		public int Light;
	}

    public Constants.MissionType Type;
	public string Caption;
	public string Description;
    
    public int EnergyCost = 0;
	public WaveConfig Wave;
	public string Background;

	public Music.MusicTheme Music;

	public Requirements UnlockRequirements;

	public E_FireFlyClan FirstSpellClan;
	public E_FireFlyClan SecondSpellClan;

	public ObjectiveReward PrimaryObjective;
	public ObjectiveReward SecondaryObjective1;
	public ObjectiveReward SecondaryObjective2;

    /// <summary>
    /// These runtime-only fields are marked NonSerialized, so they are not stored in the asset.
    /// </summary>
    [NonSerialized]
	[HideInInspector]
    public List<Item> SelectedElixirs = new List<Item>();

	[NonSerialized]
	[HideInInspector]
	public string MapScreenName;

    public MissionManager.MissionState GetCurrentState()
    {
		// The asset name is the key under which this mission's progress is saved.
		MissionManager.SavedMission m = Game.Missions.GetSavedMission(base.name);
		if (m != null)
		{
			return m.St;
		}

        bool unlocked = true;
        if (UnlockRequirements.Missions != null)
        {
            // There is no early exit: any prerequisite not saved as Closed, including one never
            // saved, keeps the mission Locked. Example: prerequisite A Closed and prerequisite B
            // Finished give Locked.
            for (int i = UnlockRequirements.Missions.Length - 1; i >= 0; i--)
            {
                if (Game.Missions.GetSavedMissionState(UnlockRequirements.Missions[i]) !=
                    MissionManager.MissionState.Closed)
                {
                    unlocked = false;
                }
            }
        }

        if (unlocked)
        {
            // Only the presence of a light requirement is checked here; the amount is not compared
            // with anything.
            if (UnlockRequirements.Light > 0)
            {
                return MissionManager.MissionState.LightRequired;
            }
            return MissionManager.MissionState.Available;
        }
        return MissionManager.MissionState.Locked;
    }

    public List<Drop> GetDistinctDrops()
    {
        List<Drop> possibleDrops = new List<Drop>();

        WaveConfig wave = Wave;
        // A mission that leaves its waves to the flight scene's WaveController lists no drops.
        if (wave == null)
            return possibleDrops;
        AddDrops(possibleDrops, wave.DefaultWaveLoot);
        foreach (WaveConfig.WaveData wd in wave._Waves)
        {
            AddDrops(possibleDrops, wd.LootOverride);
            AddActorsDrops(possibleDrops, wd._ActorPrefab);
        }
        return possibleDrops;
    }

    private void AddActorsDrops(List<Drop> possibleDrops, GameObject actorPrefab)
    {
        // A prefab with no Actor component, or with an Actor that is neither Agent nor Drop, adds
        // nothing.
        Actor actor = actorPrefab.GetComponent<Actor>();
        if (actor is Agent)
        {
            Agent agent = actor as Agent;

            AddDrops(possibleDrops, agent.m_InnerData.DropInfo);

            // Guaranteed drops go through the same validity and duplicate checks as random loot.
            foreach (Drop d in agent.m_InnerData.GuaranteeDrops)
            {
                AddDropIfRelevant(possibleDrops, d);
            }
        }
        else if (actor is Drop)
        {
            AddDropIfRelevant(possibleDrops, actor as Drop);
        }
    }

    private void AddDrops(List<Drop> possibleDrops, List<DropData> dropsData)
    {
        foreach (DropData d in dropsData)
        {
            foreach (Drop di in d.LootItems)
            {
                AddDropIfRelevant(possibleDrops, di);
            }
        }
    }

    private void AddDropIfRelevant(List<Drop> possibleDrops, Drop drop)
    {
        // Null and invalid drops are skipped, and the Contains check keeps each drop object at
        // most once, in order of first appearance.
        if (drop == null || !drop.IsValid())
            return;
        if (possibleDrops.Contains(drop))
            return;
        possibleDrops.Add(drop);
    }
}
