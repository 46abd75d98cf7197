// Stand-in for the SteamManager script that comes with Steamworks.NET (global namespace), with the
// game's isNonSteamVersion field. It never connects: there is no Steam client here, so Initialized
// stays false unless a test's own call of StartSignedInForTest starts it.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    /// <summary>Set on builds that are not sold through Steam.</summary>
    public bool isNonSteamVersion;

    private bool m_bInitialized;

    /// <summary>The manager; one is made (and kept across scene loads) when none exists.</summary>
    public static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = (SteamManager)FindObjectOfType(typeof(SteamManager));
                if (s_instance == null)
                {
                    GameObject manager = new GameObject("SteamManager");
                    DontDestroyOnLoad(manager);
                    s_instance = manager.AddComponent<SteamManager>();
                }
            }
            return s_instance;
        }
    }

    /// <summary>Whether the Steam API is up. False unless a test started it: no Steam client to connect to.</summary>
    public static bool Initialized
    {
        get { return s_instance != null && s_instance.m_bInitialized; }
    }

    /// <summary>
    /// Test hook only: the manager runs as a client signed in to the store until it is destroyed (the
    /// engine loop's reset does that). DLC ownership is left as it is. Nothing in the game may call this.
    /// </summary>
    public static void StartSignedInForTest()
    {
        Instance.m_bInitialized = true;
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
