/*
 * Objective that succeeds only if the player finishes the mission with no damage event.
 */
using System;

[Serializable]
public class MissionObjective_DontTakeDamage : MissionObjective
{
    private bool m_PlayerDamaged;

    protected override string Text
    {
        get
        {
            return "MissionObjective.DontTakeDamage";
        }
    }

    public override void Reset()
    {
        base.Reset();
        m_PlayerDamaged = false;
    }

    public override void ActorDamaged(Actor actor, float damage)
    {
        base.ActorDamaged(actor, damage);

        if (!(actor is Player))
        {
            return;
        }
        // Any damage report counts, whatever the amount, and the flag stays set until Reset.
        m_PlayerDamaged = true;
    }

    public override ObjectiveState Evaluate()
    {
        if (base.Evaluate() == ObjectiveState.Succeed)
        {
            return ObjectiveState.Succeed;
        }

        if (!m_PlayerDamaged && MissionFinished)
        {
            return ObjectiveState.Succeed;
        }

        // Quitting fails the objective even when no damage was taken, and a finished run with
        // damage also fails.
        if ((m_PlayerDamaged && MissionFinished) || MissionQuit)
        {
            return ObjectiveState.Failed;
        }
        return ObjectiveState.InProgess;
    }
}
