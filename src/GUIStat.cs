using UnityEngine;

/// <summary>
/// One row of a stat list: a name and a value label.
/// </summary>
public class GUIStat : MonoBehaviour
{
	[SerializeField] private UILabel m_Name;
	[SerializeField] private UILabel m_Value;

	public string Name
	{
		set { m_Name.text = value; }
	}

	public string Value
	{
		set { m_Value.text = value; }
	}
}
