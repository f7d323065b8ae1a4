/*
 * Kill-count objective that settles only when the mission finishes or is quit. It succeeds if base
 * evaluation already succeeds or if the kill counter has reached Count, and otherwise it fails at
 * that point.
 */
using UnityEngine;

/*
 * This class is for KillSpecific Type
 * Kill certain number of certain enemies
 */
[System.Serializable]
public class MissionObjective_KillSpecific : MissionObjectiveActorsKilled
{
    protected override string Text { get { return "MissionObjective.KillSpecific"; } }

	#region Overrides
	public override ObjectiveState Evaluate()
    {
        if(base.Evaluate() == ObjectiveState.Succeed)
        {
            return ObjectiveState.Succeed;
        }
        bool enoughKilled = m_CurrentValue >= Count;
        // Example: with Count 5 and 3 kills at finish, Evaluate returns Failed; before the finish
        // it stays in progress.
        if (enoughKilled && (MissionFinished || MissionQuit))
            return ObjectiveState.Succeed;
        if (!enoughKilled && (MissionFinished || MissionQuit))
            return ObjectiveState.Failed;
        return ObjectiveState.InProgess;
    }

    public override string ToString()
    {
        // Kill {0}({1}/{2})
        string text = base.ToString();
        // Shown kills are capped at Count, so 7 kills out of 5 display as 5/5.
        return string.Format(text, ActorPrefab.Name, Mathf.Min(m_CurrentValue, Count), Count);
    }
    #endregion
}
