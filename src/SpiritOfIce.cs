/*
 * Frost spell: when fired, it slows every active hostile Agent by a speed coefficient for a
 * duration, both read from MagicStat values at the cast's spell power.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class SpiritOfIce : ManualSpell
{
    [SerializeField] MagicStat SpeedCoeficient;
    [SerializeField] MagicStat Duration;
    float m_SpeedCoef;
    float m_Druation;

	protected override void SpellLevelSet(float value)
	{
        m_Druation = Duration.GetValue(value);
        m_SpeedCoef = SpeedCoeficient.GetValue(value);
    }

	protected override void Activate(Vector3 position)
	{
        List<IActor> actors = FlightController.ActorManager.ActiveActors;
		for (int i = 0, count = actors.Count; i < count; i++)
        {
			var agent = actors[i] as Agent;
			if (agent == null) { continue; }
			// Friendly and other non-hostile agents are left untouched.
			if (agent.Clan != Actor.ActorClan.Hostile) { continue; }
			agent.AdjustSpeed(m_SpeedCoef, m_Druation);
        }
	}
}
