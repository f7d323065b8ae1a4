using UnityEngine;

/// <summary>
/// Spell slot of the clan hall: the spell's icon, a lock while it is locked, and backgrounds in the
/// clan's colours.
/// </summary>
public class GUISpell : GUISelectable
{
	[SerializeField] private UI2DSprite m_Icon;
	[SerializeField] private GameObject m_Locked;
	[SerializeField] private UI2DSprite m_Background;

	/// <summary>
	/// Null empties the slot.
	/// </summary>
	public SpellData.Spell Spell
	{
		set
		{
			m_Icon.sprite2D = value != null ? value.GUIImage : null;
			m_Locked.SetActiveSafe(value != null && value.IsLocked);
		}
	}

	/// <summary>
	/// The normal background takes the first colour, the selected background the second.
	/// </summary>
	public void SetBackgroundColors(Color normal, Color selected)
	{
		m_Background.color = normal;
		m_BgrSelected.GetComponent<UI2DSprite>().color = selected;
	}
}
