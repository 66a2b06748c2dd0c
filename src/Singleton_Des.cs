/*
 * The same lazy find-or-create singleton as Singleton<T>, except that a created GameObject is not
 * kept across scene loads. It is destroyed with its scene, and the destroyed reference then
 * compares equal to null under Unity's equality. The next access therefore finds or creates a
 * fresh instance. After OnApplicationQuit, Instance returns null. Create is a static way to force
 * creation, and AfterDestroy tears the instance down at once.
 */
using UnityEngine;

/// <summary>
/// 更换单例类，防止起效率
/// <T> 类型
/// </summary>
public class Singleton_Des<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Each closed generic type gets its own _instance, lock and quitting flag.
    /// </summary>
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

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // Duplicates produce a warning, and one of the found objects is returned.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogWarning("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
 
                        // Without DontDestroyOnLoad, this object belongs to the active scene.
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "[singleton] " + typeof(T).ToString();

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
        applicationIsQuitting = true;
    }

    /// <summary>
    /// Being static, Create can force the instance into existence without a reference to one.
    /// </summary>
    public static T Create()
    {
        return Instance;
    }

    public void AfterDestroy()
    {
        Destroy(_instance.gameObject);
        _instance = null;
    }
}
