/*
 * Pools loot objects ahead of time and, whenever an agent is killed, decides which of them to
 * spawn at its position. Init sets up one counter per wave and subscribes to Actor.OnKilled.
 * SetWaveLoot then instantiates a cached copy for every drop entry that a wave's agent types or
 * the wave itself can yield, keyed by prefab name. On each kill, the wave reward, the accumulating
 * guarantee roll and the agent's own drop table are gathered into one list. Invalid entries are
 * removed, and the rest are popped from the cache and placed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Drop stands for Loot item not for the loot chance.
/// </summary>
public sealed class LootController : MonoBehaviour
{
    private const string LOOT_HOLDER_NAME = "LootCache";

	/// <summary>
	/// Per-wave state: ActorsLeft counts the kills still needed before the wave reward rolls, and a
	/// non-empty LootOverride replaces the default wave loot.
	/// </summary>
	private sealed class LootInfo
	{
		public int ActorsLeft;
		public List<DropData> LootOverride;
	}
	private List<LootInfo> m_WaveLoots;
	private List<DropData> m_DefaultWaveLoot;

	/// <summary>
	/// Running chance in percent. It grows by m_GuaranteePercentage on each kill and drops by 100
	/// when a guarantee drop fires, so misses carry over to later kills.
	/// </summary>
	private float m_CurrentGuaranteeChance;
	private float m_GuaranteePercentage;

	private Transform m_LootHolder;
	private List<Drop> m_LegitDrops;
	/// <summary>
	/// Pre-instantiated loot keyed by the source prefab's name; DropItems pops from the stack
	/// matching each drop's name.
	/// </summary>
	private Dictionary<string, Stack<Actor>> m_LootCache;

	void OnDestroy()
	{
		Actor.OnKilled -= ActorKilled;
	}

	public void Init(int wavesCount, List<DropData> defaultWaveLoot)
	{
		m_DefaultWaveLoot = defaultWaveLoot;
		m_WaveLoots = new List<LootInfo>(wavesCount);
        m_LootHolder = new GameObject(LOOT_HOLDER_NAME).transform;

		for (int i = 0; i < wavesCount; i++)
		{ m_WaveLoots.Add(new LootInfo()); }

		m_LegitDrops = new List<Drop>(8);
		// Subscribed here and removed in OnDestroy, so kills are only handled after Init.
		Actor.OnKilled += ActorKilled;
		m_LootCache = new Dictionary<string, Stack<Actor>>(8);
	}

	public void SetWaveLoot(WaveConfig.WaveData data)
	{
		if (data.Index > m_WaveLoots.Count)
		{
			Debug.LogError("Wave index is greater than loot container size");
			return;
		}

		// Each wave prefab that has an Agent adds one pooled instance per item listed in its
		// guarantee and regular tables.
		for (int i = data._ActorPrefabs.Length - 1; i >= 0 ; i--)
		{
			var agent = data._ActorPrefabs[i].GetComponent<Agent>();
			if (agent == null) { continue; }
			PrepareLootData(agent.m_InnerData.GuaranteeDrops);
			PrepareLootData(agent.m_InnerData.DropInfo);
		}

		var lootInfo = m_WaveLoots[data.Index];
		// Counting down from the wave's stack size means only the kill that reaches zero earns the
		// wave reward.
		lootInfo.ActorsLeft = data._StackSize;
		lootInfo.LootOverride = data.LootOverride;
		// The wave's last kill rolls the default loot when the override is empty (SolveWaveLoot).
		PrepareLootData(lootInfo.LootOverride.Count > 0 ? lootInfo.LootOverride : m_DefaultWaveLoot);
	}

	public void SetGuaranteePercentage(float guranteePercantage)
	{
		m_CurrentGuaranteeChance = guranteePercantage;
		m_GuaranteePercentage = guranteePercantage;
	}

	private void ActorKilled(Actor actor)
	{
		var agent = actor as Agent;

		if (agent == null)
			return;
		
		// The shared list is cleared first so that drops from the previous kill are not spawned
		// again.
		m_LegitDrops.Clear();
		SolveWaveLoot(agent, ref m_LegitDrops);
		SolveGuaranteeDrop(agent, ref m_LegitDrops);
		SolveRegularDrop(agent, ref m_LegitDrops);
		// Entries whose IsValid returns false are discarded before anything is popped from the
		// cache.
		m_LegitDrops.RemoveAll(drop => { return !drop.IsValid(); });
		DropItems(agent, ref m_LegitDrops);
	}

	
	private void SolveGuaranteeDrop(Agent actor, ref List<Drop> legitDrops)
	{
		// With a percentage of 20 the chance starts at 20 and becomes 40 on the first kill; a roll
		// of 35 passes and leaves -60, so several more kills are needed to climb back.
		m_CurrentGuaranteeChance += m_GuaranteePercentage;
		var rand = UnityEngine.Random.Range(0f, 100f);
		
		if (rand > m_CurrentGuaranteeChance)
		{ return; }

		// Without inner data the chance keeps its increase, because the 100 is only subtracted
		// after this check.
		if (actor.m_InnerData == null) { return; }

		m_CurrentGuaranteeChance -= 100;
		legitDrops.AddRange(actor.m_InnerData.GuaranteeDrops);
	}

	private void SolveWaveLoot(Agent actor, ref List<Drop> legitDrops)
	{
		// Agents with a negative wave index are skipped and never count toward a wave.
		if (actor.WaveIndex < 0) { return; }

		if (actor.WaveIndex > m_WaveLoots.Count)
		{
			Debug.LogError("Wave index is greater than loot container size");
			return;
		}

		LootInfo data = m_WaveLoots[actor.WaveIndex];
		--data.ActorsLeft;
		// Only the kill that brings the count exactly to zero rolls the reward; later kills go
		// below zero and roll nothing.
		if (data.ActorsLeft != 0) { return; }

		if (data.LootOverride.Count > 0)
			CalculateLegitDrop(data.LootOverride, ref legitDrops);
		else
			CalculateLegitDrop(m_DefaultWaveLoot, ref legitDrops);
	}

	private void SolveRegularDrop(Agent actor, ref List<Drop> legitDrops)
	{
		if (actor.m_InnerData == null) { return; }
		CalculateLegitDrop(actor.m_InnerData.DropInfo, ref legitDrops);
	}

	private static void CalculateLegitDrop(List<DropData> drops, ref List<Drop> legitDrops)
	{
		for (int i = 0, count = drops.Count; i < count; i++)
		{
			var drop = drops[i];
			// Chance is read as a percentage: with 25, a roll of 30 skips the entry and a roll of
			// 10 adds every item in it.
			if (UnityEngine.Random.Range(0f, 100f) > drop.Chance)
				continue;
			legitDrops.AddRange(drop.LootItems);
		}
	}

	private void DropItems(Agent agent, ref List<Drop> drops)
	{
		bool isPersonal = false;
		for (int i = 0, count = drops.Count; i < count; i++)
		{
			var drop = drops[i];
			// Fireflies land exactly on the agent; other items get a random XY offset of up to one
			// unit.
			Vector3 offset = drop is DropFireFly ? Vector3.zero : (Vector3)UnityEngine.Random.insideUnitCircle;
			Vector3 pos = agent.Transform.position + offset;
			// The name must have been prepared by PrepareLootData; an unknown name or an emptied
			// stack throws.
			Actor loot = m_LootCache[drop.name].Pop();
			loot.Transform.parent = FlightController.DropContainer;
			loot.Transform.position = pos;
			loot.OnActorLeave += OnDropLeft;
			loot.OnEnter();

			// If any dropped item has DestroyDropper set, the agent leaves once, after all items
			// are placed.
			isPersonal |= drop.DestroyDropper;
		}

		if (isPersonal)
			agent.OnLeave();
	}


	private void PrepareLootData(List<DropData> data)
	{
		for (int i = data.Count - 1; i >= 0; i--)
		{ PrepareLootData(data[i].LootItems); }
	}

	/// <summary>
	/// Creates one instance per list entry, so a prefab listed twice gets two pooled copies; new
	/// instances sit under the holder until popped.
	/// </summary>
	private void PrepareLootData(List<Drop> data)
	{
		string prefabName = string.Empty;
		for (int i = data.Count - 1; i >= 0; i--)
		{
			prefabName = data[i].name;
			if (!m_LootCache.ContainsKey(prefabName))
				m_LootCache.Add(prefabName, new Stack<Actor>(8));
			var instance = GameObject.Instantiate(data[i]);
			instance.Transform.parent = m_LootHolder;
			m_LootCache[prefabName].Push(instance);
		}
	}

	private void OnDropLeft(Actor actor)
	{
		// Loot that leaves is parented back under the drop container.
		actor.Transform.parent = FlightController.DropContainer;
	}
}
