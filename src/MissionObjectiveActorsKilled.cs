/// <summary>
/// Abstract base that counts kills of instances of one prefab into m_CurrentValue; subclasses
/// decide success from that count and Count.
/// </summary>
public abstract class MissionObjectiveActorsKilled : MissionObjective
{
    public int Count;
    public Actor ActorPrefab;

    protected int m_CurrentValue;

    public override void Reset()
    {
        base.Reset();
        m_CurrentValue = 0;
    }

    public override void ActorKilled(Actor actor)
    {
        if (ActorPrefab == null)
        {
            return;
        }
        // Instantiated objects carry a seven-character (Clone) suffix, and removing it lets an
        // instance match its prefab name; for example, Bat(Clone) matches the prefab Bat.
        string actorName = actor.name.EndsWith("(Clone)") ? 
            actor.name.Substring(0, actor.name.Length - 7) : actor.name;
        if (actorName == ActorPrefab.name)
        {
            m_CurrentValue++;
        }
    }
}
