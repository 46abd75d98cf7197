using UnityEngine;

/// <summary>
/// Carries the path of the save to load across the scene reload. It sits on an object named
/// "LoadData" kept with DontDestroyOnLoad, which the game session reads and then destroys.
/// </summary>
public class LoadData : MonoBehaviour
{
    public string path;
}
