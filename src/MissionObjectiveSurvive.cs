/// <summary>
/// Abstract base that records whether the player died during the run; kills of other actors are
/// ignored, and subclasses judge the result.
/// </summary>
public abstract class MissionObjectiveSurvive : MissionObjective
{
    protected bool m_PlayerKilled;

    public override void ActorKilled(Actor actor)
    {
        base.ActorKilled(actor);
        if (!(actor is Player))
        {
            return;
        }
        m_PlayerKilled = true;
    }

    public override void Reset()
    {
        base.Reset();
        m_PlayerKilled = false;
    }
}
