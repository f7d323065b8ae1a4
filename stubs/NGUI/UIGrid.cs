// Stand-in for NGUI's UIGrid: Reposition lays the active children in cells, in order.
using UnityEngine;

/// <summary>
/// Lays its children out in fixed-size cells.
/// </summary>
public class UIGrid : MonoBehaviour
{
	/// <summary>
	/// Size of one cell.
	/// </summary>
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Cells per row; 0 keeps every child in one row.
	/// </summary>
	public int maxPerLine;

	/// <summary>
	/// Places the active children in cells, left to right and then downwards.
	/// </summary>
	public void Reposition()
	{
		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;

			int x = maxPerLine > 0 ? index % maxPerLine : index;
			int y = maxPerLine > 0 ? index / maxPerLine : 0;
			child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, 0f);
			index++;
		}
	}
}
