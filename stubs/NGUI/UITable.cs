// Stand-in for NGUI's UITable: Reposition lays the active children in a table, in order.
using UnityEngine;

/// <summary>
/// Lays its children out in a table whose cells fit the largest child widget.
/// </summary>
public class UITable : MonoBehaviour
{
	/// <summary>
	/// Cells per row; 0 keeps every child in one row.
	/// </summary>
	public int columns;

	/// <summary>
	/// Places the active children in cells, left to right and then downwards.
	/// </summary>
	public void Reposition()
	{
		float cellWidth = 0f;
		float cellHeight = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			UIWidget widget = transform.GetChild(i).GetComponent<UIWidget>();
			if (widget != null)
			{
				cellWidth = Mathf.Max(cellWidth, widget.width);
				cellHeight = Mathf.Max(cellHeight, widget.height);
			}
		}

		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;

			int x = columns > 0 ? index % columns : index;
			int y = columns > 0 ? index / columns : 0;
			child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, 0f);
			index++;
		}
	}
}
