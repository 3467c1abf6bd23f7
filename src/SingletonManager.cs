/*
 * Lazily creates one instance per type T on first access to Instance or I. If T carries a
 * PrefabAttribute, the named Resources prefab is instantiated and its T component is used;
 * otherwise a new GameObject gets a fresh T. The object is renamed and kept across scene loads.
 * Once an instance is destroyed, access returns null until ResetStatics clears the flag.
 */
using UnityEngine;

public class SingletonManager<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance = null;
    /// <summary>
    /// Shorthand hack so we can replace most things with Manager.I 
    /// instead of Manager.Instance - the rest is legacy naming that
    /// is part of the code everywhere
    /// </summary>
    public static T I { 
        get {
            return Instance;
        }
    }

    #region Multithreading (avoid)

    private static object _lock = new object();

    public static T Instance {
        get {
            // After a destroy, this returns null rather than building a new singleton, so a lookup
            // after teardown does not create a fresh object.
            if (applicationIsQuitting) {
                return null;
            }

            lock (_lock) {
                if (_instance == null) { 
                    if (_instance == null)
                    { 
                        GameObject singleton = null;

                        if (System.Attribute.IsDefined(typeof(T), typeof(PrefabAttribute))) { 
                            var prefabAttribute = (PrefabAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));

                            var prefab = (GameObject)Resources.Load(prefabAttribute.PrefabName);
                            // Fails loudly with an exception when the resource is missing or the
                            // prefab lacks a T component, instead of returning null.
                            if(prefab == null) { 
                                throw new System.Exception($"the prefab based singleton {typeof(T)} was unable to load the resource at {prefabAttribute.PrefabName}");
                            }

                            singleton = Object.Instantiate(prefab);
                            _instance = singleton.GetComponent<T>();
                            if(_instance == null){
                                throw new System.Exception($"missing required component {typeof(T)} on prefab {prefabAttribute.PrefabName}");
                            }
                        }
                        else {
                            singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                        }

                        singleton.name = "(singleton) " + typeof(T).ToString();
                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            } 
             
        } 
    }
    #endregion
    /// <summary>
    /// Being static in a generic class, this flag is kept separately for each T.
    /// </summary>
    private static bool applicationIsQuitting = false;

    public virtual void OnDestroy() {
        applicationIsQuitting = true;
        _instance = null;
    }

    /// <summary>
    /// Clears the destroyed flag and the cached instance so the next access builds a new singleton.
    /// </summary>
    public static void ResetStatics()
    {
        applicationIsQuitting = false;
        _instance = null;
    }
}
