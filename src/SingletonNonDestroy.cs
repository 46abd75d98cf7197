/*
 * The same lazy find-by-search singleton as the scene-bound one, but it has no destroy handling
 * and always logs when T is not found.
 */
using UnityEngine;

public abstract class SingletonNonDestroy<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    
    public static T Instance
    {
        get
        {
            if (!initialized) Initiate();
            return instance;
        }
    }

    private static bool initialized = false;

    protected virtual void Awake()
    {
        Initiate();
    }
    
    /// <summary>
    /// Static method that finds and sets the singleton
    /// </summary>
    private static void Initiate()
    {
        instance = (T)FindObjectOfType(typeof(T));

        // A failed search leaves initialized false, so the next Instance read retries the search.
        if (instance == null)
        {
            Debug.Log("Check singleton of " + typeof(T));
        }
        else
        {
            initialized = true;
        }
    }
}
