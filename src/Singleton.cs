/*
 * A generic base that gives each MonoBehaviour subclass one shared instance, found in the scene or
 * created on first access. Statics exist per closed generic type, so each T has its own cache and
 * quitting flag. When no instance exists, a new GameObject is created and kept across scene loads.
 * After OnApplicationQuit, Instance returns null and never recreates, so callers must null-check
 * during shutdown. AfterDestroy destroys the object and clears the cache, letting the next access
 * find or create another.
 */
using UnityEngine;

/// <summary>
/// USING THIS CLASS
/// put the <Singleton> onto your super-class
/// public class Manager : Singleton<Manager>
/// and access it where you want like
/// Manager.Instance.[...]
/// </summary>
/// <typeparam name="T"></typeparam>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new object();
    protected static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(T) + "' already destroyed on application quit." + " Won't create again - returning null.");
                return null;
            }

            // The lock makes the check-and-create a single step for each T.
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // When duplicates exist, one found object is returned with a warning. It stays
                    // cached, so later reads skip this check.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogWarning("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "[singleton] " + typeof(T).ToString();

                        // Keeping the object across scene loads preserves the cached reference.
                        DontDestroyOnLoad(singleton);

                        Debug.Log("[Singleton] " + typeof(T) +
                            " was created with DontDestroyOnLoad.");
                    }
                    else
                    {
                        Debug.Log("[Singleton] Using instance already created: " +
                            _instance.gameObject.name);
                    }
                }

                return _instance;
            }
        }
    }

    public static bool IsApplicationQuitting { get { return applicationIsQuitting; } }

    void OnApplicationQuit()
    {
        _instance = null;
        // From now on Instance returns null for this T, so objects destroyed late cannot spawn a
        // fresh singleton.
        applicationIsQuitting = true;
    }

    public T Init()
    {
        // Callers use Init to force the instance to exist early.
        return Instance;
    }

    public void AfterDestroy()
    {
        // Destroy runs at the end of the frame, but the cache is cleared at once, so an access in
        // the same frame can create a second instance.
        Destroy(_instance.gameObject);
        _instance = null;
    }
}
