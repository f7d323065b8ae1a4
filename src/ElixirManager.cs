/*
 * A player component that gets elixir instances ready for the current mission and then uses them
 * up by slot index. The index is the elixir's position in SelectedElixirs. OnInitialize makes one
 * ElixirEffect object for each remaining count of each selected elixir and pushes it onto that
 * slot's stack. ConsumeElixir checks the slot's cooldown and remaining count, then pops one
 * instance. It lowers the mission count, starts the slot's cooldown, activates the instance for
 * the player and passes the elixir's flight colour to the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class ElixirManager : MonoBehaviour, IActorComponent
{
    #region PublicEvents
        public Action<ElixirEffect> OnElixirConsumed;
    #endregion

    #region Serialized Fields
        [SerializeField] float              m_ConsumeCooldown;
    #endregion

    #region Properties
        /// <summary>
        /// Holds the absolute level time at which each slot's cooldown ends, not the time
        /// remaining.
        /// </summary>
        Dictionary<int, float>              m_Cooldowns;
        Player                              m_Player;
        /// <summary>
        /// Holds a stack of ready elixir instances for each slot index; a slot with no count gets
        /// no entry.
        /// </summary>
        Dictionary<int, Stack<ElixirEffect>> m_Instances;
    #endregion

    void IActorComponent.OnInitialize(IActor actor)
    {
        m_Player        = actor as Player;
        m_Cooldowns     = new Dictionary<int, float>(2);
        m_Instances     = new Dictionary<int, Stack<ElixirEffect>>(2);

        if (Game.CurrentMission == null)
        {
            Debug.LogError("Game.CurrentMission is not set");
            return;
        }
            
        // The loop index is used as the dictionary key, so ConsumeElixir can look up the same
        // elixir in SelectedElixirs.
        int count = Game.CurrentMission.SelectedElixirs.Count, index = 0;

        for (; index < count; index++)
        {
            var elixirItem = Game.CurrentMission.SelectedElixirs[index];
            if (elixirItem == null || elixirItem.Count == 0)
                continue;

            for (int i = 0; i < elixirItem.Count; i++)
            {
                GameObject instance     = Instantiate(elixirItem.Prefab);
                instance.transform.parent = FlightController.ActorContainer;

                var effect              = instance.GetComponent<ElixirEffect>();
                if (effect != null)
                    effect.EffectValues = elixirItem.CurrentRank.Bonus;

                if (!m_Instances.ContainsKey(index))
                {
                    var stack = new Stack<ElixirEffect>(elixirItem.Count);
                    stack.Push(effect);
                    m_Instances.Add(index, stack);
                }
                else
                {
                    m_Instances[index].Push(effect);
                }
            }
        }
    }

    void IActorComponent.OnDeinitialize()
    {
        m_Player        = null;
        m_Cooldowns.Clear();
        m_Instances.Clear();
    }

    void IActorComponent.OnActivated()
    {
        return;
    }

    void IActorComponent.OnDeactivated()
    {
        return;
    }

    void IActorComponent.OnUpdate()
    {
        return;
    }

    /// <summary>
    /// Returns the time left: with an end time of 15, it gives 3 at 12 s and 0 at 16 s. A slot
    /// never used also returns 0.
    /// </summary>
    public float GetCooldown(int index)
    {
        float time = 0;
        if (m_Cooldowns.TryGetValue(index, out time))
            time = Mathf.Max(0, time - Time.timeSinceLevelLoad);

        return time;
    }

    /// <summary>
    /// Each failed check returns silently, before any count or cooldown is spent.
    /// </summary>
    public void ConsumeElixir(int index)
    {
        if (!m_Instances.ContainsKey(index))
            return;

        if (GetCooldown(index) > 0)
            return;

        if (m_Instances[index].Count == 0)
            return;

        var item = Game.CurrentMission.SelectedElixirs[index];
        if (item == null || item.Count == 0)
            return;

        item.Count--;
        // Consumed at 20 s with a cooldown of 5, the slot stays blocked until 25 s.
        m_Cooldowns[index]  = Time.timeSinceLevelLoad + m_ConsumeCooldown;
        
        var elixirInstance  = m_Instances[index].Pop();
        elixirInstance.Player = m_Player;
        ((IActorItem)elixirInstance).ActivateItem();
        
        m_Player.ElixirConsumed(Game.CurrentMission.SelectedElixirs[index].FlightColor);
    }
}
