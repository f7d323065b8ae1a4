/*
 * Protection objective that fails on any quit or when the kill counter has reached Count by the
 * finish. It succeeds at the finish otherwise, or earlier if base evaluation succeeds.
 */
using UnityEngine;

/*
 * This class is for Protect Specific Type
 * Not Kill all number of actors until mission end
 */
[System.Serializable]
public class MissionObjective_ProtectSpecific : MissionObjectiveActorsKilled
{
    protected override string Text { get { return "MissionObjective.ProtectSpecific"; } }
    #region Overrides
    public override ObjectiveState Evaluate()
    {
        if (base.Evaluate() == ObjectiveState.Succeed)
        {
            return ObjectiveState.Succeed;
        }
        bool fewEnoughKilled = m_CurrentValue < Count;
        if (fewEnoughKilled && MissionFinished)
            return ObjectiveState.Succeed;

        // Example: with Count 3 at finish, 2 kills gives Succeed and 3 gives Failed.
        if ((!fewEnoughKilled && MissionFinished) || MissionQuit)
            return ObjectiveState.Failed;

        return ObjectiveState.InProgess;
    }

    public override string ToString()
    {
        string text = base.ToString();
        return string.Format(text, ActorPrefab.Name, m_CurrentValue, Count);
    }
    #endregion
}
