/*
 * Survival objective: it succeeds when the mission finishes with the player alive or when base
 * evaluation succeeds, and it fails when the mission finishes with the player killed.
 */
using UnityEngine;

/*
 * This class is for Survive Type
 * mission success when survived to mission end
 */
[System.Serializable]
public class MissionObjective_Survive : MissionObjectiveSurvive
{
	#region Properties
    protected override string Text { get { return "MissionObjective.Survive"; } }
    #endregion
    
    #region Overrides
    public override ObjectiveState Evaluate()
    {
        if (base.Evaluate() == ObjectiveState.Succeed)
        {
            return ObjectiveState.Succeed;
        }
        if (!m_PlayerKilled && MissionFinished)
            return ObjectiveState.Succeed;

        // Because && binds tighter than ||, a quit fails whether or not the player died.
        if (m_PlayerKilled && MissionFinished || MissionQuit)
            return ObjectiveState.Failed;

        return ObjectiveState.InProgess;
    }
    #endregion
}
