using UnityEngine;

/// <summary>
/// Tile showing an item: its image and, when it has more than one, its count.
/// </summary>
public class GUIItem : GUISelectable
{
	[SerializeField] private UI2DSprite m_Image;
	/// <summary>
	/// Optional; tiles without a count (shelf places, preview slots) leave it empty.
	/// </summary>
	[SerializeField] private UILabel m_Count;

	private Item m_Item;

	public Item Item
	{
		get { return m_Item; }
		set
		{
			m_Item = value;
			m_Image.sprite2D = m_Item != null ? m_Item.ItemSprite : null;
			if (m_Count != null)
			{
				m_Count.SetActiveSafe(m_Item != null && m_Item.Count > 1);
				m_Count.text = m_Item != null ? m_Item.Count.ToString() : string.Empty;
			}
		}
	}

	/// <summary>
	/// Colour of the item's image; screens change its alpha to dim a tile.
	/// </summary>
	public Color ImageColor
	{
		get { return m_Image.color; }
		set { m_Image.color = value; }
	}
}
