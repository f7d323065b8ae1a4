using UnityEngine;

/*
 * This class is for Never Type
 * Success never happens
 */
[System.Serializable]
public class MissionObjective_Never : MissionObjective
{
	#region Properties
	protected override string Text {get {return  "MissionObjective.None";}}
	#endregion

	#region Constructor
	public MissionObjective_Never()
	{
	}
	#endregion
	
	#region Overrides
	/// <summary>
	/// Always Failed, so this objective can never succeed; ObjectiveManager fires its failure event
	/// once on the first Update if Awake saw a different state.
	/// </summary>
	public override ObjectiveState Evaluate()
	{
		return ObjectiveState.Failed;
	}
	#endregion
}
