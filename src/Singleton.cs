/*
 * A scene-bound singleton that finds the live instance of T by searching the scene, either in
 * Awake or lazily on the first Instance read. OnDestroy clears it so the next read searches again.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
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
    private static bool debugLog = false;

    protected virtual void Awake()
    {
        // The log message for a missing instance is written in every scene except the main menu
        // one, and only after some Awake has run.
        debugLog = !SceneManager.GetActiveScene().name.Equals("MainMenuWorld");
        Initiate();
    }

    private static void Initiate()
    {
        instance = (T)FindObjectOfType(typeof(T));

        // When nothing is found, initialized stays false, so each later Instance read searches
        // again and may return null.
        if (instance == null)
        {
            if (debugLog) Debug.Log("Check singleton of " + typeof(T));
            return;
        }

        initialized = true;
    }

    public virtual void OnDestroy()
    {
        initialized = false;
        instance = null;
    }
}
