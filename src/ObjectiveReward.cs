using UnityEngine;

/*
 * Workaround class to support objective as reward
 * if assigned, send Objective SendReward to give objective reward
 */
[System.Serializable]
public class ObjectiveReward : Reward
{
    public int Score;
    public MissionObjective Objective;

    public bool IsRecieved()
    {
        // Delegates to the objective, so Objective must be assigned before this is called.
        return Objective.IsRecived();
    }
}
