/*
 * An objective that succeeds in every state, even before the mission ends and after a quit.
 */
using System;

[Serializable]
public class MissionObjective_Allways : MissionObjective
{
    protected override string Text
    {
        get
        {
            return "MissionObjective.Allways";
        }
    }

    public override ObjectiveState Evaluate() {
        return ObjectiveState.Succeed;
    }
}
