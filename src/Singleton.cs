/*
 * Lazy per-type singleton for MonoBehaviours. Instance returns the scene's existing T if there is
 * one; otherwise it creates a GameObject carrying T and keeps it across scene loads. Once the
 * cached instance has been destroyed, Instance returns null.
 */
using UnityEngine;

/// <summary>
/// Generic singleton pattern: http://wiki.unity3d.com/index.php/Singleton
/// </summary>
/// <typeparam name="T">The type of the component you want to make a singleton.</typeparam>
public class Singleton<T> : MonoBehaviour 
       where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting) {
                return null;
            }

            lock(_lock)
            {
                if (_instance == null)
                {
                    _instance = (T) FindObjectOfType(typeof(T));

                    // With more than one T in the scene, it logs an error and returns the first
                    // one found without creating anything.
                    if ( FindObjectsOfType(typeof(T)).Length > 1 )
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopenning the scene might fix it.");
                        return _instance;
                    }
                    
                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) "+ typeof(T).ToString();
                        
                        // Only a created instance is marked DontDestroyOnLoad; one found in the
                        // scene keeps its normal lifetime.
                        DontDestroyOnLoad(singleton);
                    }
                }
                
                return _instance;
            }
        }
    }

    protected virtual void OnDestroy()
    {
        // Any destruction of the cached instance, not only at application quit, sets the flag, and
        // from then on Instance returns null.
        if (this == _instance)
        {
            applicationIsQuitting = true;
        }
    }
}
