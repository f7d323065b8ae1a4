// Stand-in for NGUI's UITable: a layout that draws nothing here, so Reposition has nothing to do.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public void Reposition()
	{
	}
}
