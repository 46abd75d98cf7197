// Stand-in for the GOG Galaxy sample scripts GogGalaxyManager and Listener (global namespace).
// There is no Galaxy client here: the manager is never initialized and nobody is signed in.
using UnityEngine;

public class GogGalaxyManager : MonoBehaviour
{
    private static GogGalaxyManager instance;

    private bool initialized;

    /// <summary>The manager; one is made (and kept across scene loads) when none exists.</summary>
    public static GogGalaxyManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (GogGalaxyManager)FindObjectOfType(typeof(GogGalaxyManager));
                if (instance == null)
                {
                    GameObject manager = new GameObject("GogGalaxyManager");
                    DontDestroyOnLoad(manager);
                    instance = manager.AddComponent<GogGalaxyManager>();
                }
            }
            return instance;
        }
    }

    /// <summary>Whether the Galaxy SDK is up. Always false: no Galaxy client to connect to.</summary>
    public static bool IsInitialized()
    {
        return instance != null && instance.initialized;
    }

    /// <summary>Whether a user is signed in (the flag is accepted and changes nothing here).</summary>
    public bool IsSignedIn(bool silent)
    {
        return initialized && Galaxy.Api.GalaxyInstance.User().IsLoggedOn();
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}

public static class Listener
{
    /// <summary>Makes the listener if the field is still empty; a Global... listener registers itself when made.</summary>
    public static void Create<T>(ref T listener) where T : new()
    {
        if (listener == null)
        {
            listener = new T();
        }
    }
}
