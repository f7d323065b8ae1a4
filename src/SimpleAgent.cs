/*
 * Agent whose clan and animator use come from Inspector fields, applied after base Awake; the clan
 * defaults to Neutral.
 */
using UnityEngine;

public class SimpleAgent : Agent
{
	#region ActorMethods

	protected override void Awake()
	{
		base.Awake();

		m_AnimController.DoNotUse = m_DoNotUseAnimator;
		Clan = m_Side;
	}

	#endregion

	#region InspectorFields

	[SerializeField]
	private bool m_DoNotUseAnimator;

	[SerializeField]
	private ActorClan m_Side = ActorClan.Neutral;

	#endregion
}
