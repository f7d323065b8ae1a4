using UnityEngine;

/// <summary>
/// Widget with a selected state, shown by a background object (m_BgrSelected).
/// </summary>
public class GUISelectable : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_BgrSelected;

	private bool m_Selected;

	/// <summary>
	/// Shows or hides the selected background. It can be set before the widget wakes; Awake then
	/// applies it.
	/// </summary>
	public bool Selected
	{
		get { return m_Selected; }
		set
		{
			m_Selected = value;
			m_BgrSelected.SetActiveSafe(value);
		}
	}

	protected virtual void Awake()
	{
		m_BgrSelected.SetActiveSafe(m_Selected);
	}
}
