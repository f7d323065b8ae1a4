/*
 * Base for spells driven through IMagicItem, with entry enabling renderers.
 */
using UnityEngine;

public abstract class Spell : Actor, IMagicItem
{
    protected float m_SpellPower;

	#region Input IMagicItem implementation

	void IMagicItem.Activate( float spellPower )
	{
		// Stored before OnEnter so subclasses can read the power while entering.
		m_SpellPower = spellPower;
		OnEnter();
	}

	void IMagicItem.Deactivate()
    {
        OnLeave();
    }
	
	#endregion

    #region Properties

    public Vector3 SetPosition
	{
		set { m_Transform.position = value; }
	}

    #endregion

    #region AActorImplementation

    public override void OnEnter()
    {
        base.OnEnter();

        HandleRenderers(true);
    }

    #endregion
}
