/*
 * Lets other code reach one scene PrefabHolder's prefab fields through a static instance that is
 * found lazily and then cached.
 */
using UnityEngine;




	public class PrefabHolder : MonoBehaviour
	{



    //HOW TO USE --PrefabHolder.Instance.LightPrefab





    public GameObject LightPrefab;

    public GameObject HealPrefab;

    public GameObject SparkPrefab;

    public GameObject FireFlyPrefab;




    static PrefabHolder _instance;

    public static PrefabHolder Instance
    {
        get
        {
            if (_instance == null)
            {
                // The scene is searched only when nothing is cached, and this yields null if no
                // PrefabHolder exists.
                _instance = FindObjectOfType<PrefabHolder>();
            }

            return _instance;
        }
    }



    public void OnDestroy()
    {
        // Makes the next Instance access search the scene again.
        _instance = null;
    }
}
