/*
 * Timed survival objective: Reset loads the countdown from TimePeriod, and each Update subtracts
 * the frame time. Evaluate succeeds as soon as the countdown reaches zero with the player alive,
 * even before the mission finishes.
 */
using UnityEngine;

/*
 * This class is for SurviveForTime Type
 * mission success when count down ends and player survived
 */
[System.Serializable]
public class MissionObjective_SurviveForTimePeriod : MissionObjectiveSurvive
{
	#region Variables
	public float TimePeriod; // Seconds to survive
	private float m_TimeToEnd;
	#endregion
	
	#region Properties
    protected override string Text { get { return "MissionObjective.SurviveForTime"; } }
    #endregion
    
    #region Overrides
    public override ObjectiveState Evaluate()
    {
        if (base.Evaluate() == ObjectiveState.Succeed)
        {
            return ObjectiveState.Succeed;
        }
        if (m_TimeToEnd <= 0 && !m_PlayerKilled)
            return ObjectiveState.Succeed;

        if ((m_PlayerKilled && MissionFinished) || MissionQuit)
            return ObjectiveState.Failed;

        return ObjectiveState.InProgess;
    }

    public override void Reset()
    {
        base.Reset();
        // Reset must run before timing starts; otherwise the countdown begins at zero and the
        // first Evaluate succeeds.
        m_TimeToEnd = TimePeriod;
    }

    public override void Update()
    {
        base.Update();
        m_TimeToEnd -= Time.deltaTime;
    }

    public override string ToString()
    {
        // Survive the wild! {0} left!
        string text = base.ToString();
        // The remaining time is truncated to whole seconds and floored at zero: 4.7 shows 4 and
        // -1.5 shows 0.
        return string.Format(text, Mathf.Max((int)m_TimeToEnd, 0));
    }
    #endregion
}
