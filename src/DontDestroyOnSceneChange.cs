using UnityEngine;

/// <summary>
/// The persistent object kept across scene changes; the store manager lives with it. Only one is
/// made, as GameController checks for the "DontDestroyOnSceneChange" tag before creating it.
/// </summary>
public class DontDestroyOnSceneChange : Singleton<DontDestroyOnSceneChange>
{
    protected override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Destroys the store manager so its connection is shut down before the game quits.
    /// </summary>
    public void DestroySteamManager()
    {
        SteamManager steamManager = FindObjectOfType<SteamManager>();
        if (steamManager != null)
        {
            Destroy(steamManager.gameObject);
        }
    }
}
