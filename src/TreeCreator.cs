/*
 * Each frame may spawn a random tree variant at this position, layered by its variant index.
 */
using UnityEngine;

/// <summary>
/// Creates prefab with specific probability on current position
/// </summary>
public sealed class TreeCreator : MonoBehaviour
{
	public SingleTree[] singleTrees;
	public float probability;
	public int zIndex;
	
	void Update ()
	{
		// The roll runs from 0 up to the truncated 1/probability, exclusive, so 0.25 gives 1 in 4
		// per frame.
		int creationIndex = Random.Range(0, (int)(1f / probability));
		if(creationIndex == 0)
		{
			int i = Random.Range(0, singleTrees.Length);
			SingleTree tree = Instantiate(singleTrees[i], transform.position, Quaternion.identity);
			tree.GetComponent<SpriteRenderer>().sortingOrder = zIndex + i;
		}
	}
}
