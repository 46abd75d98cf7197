// The start program: the part of the engine that loads a scene and runs frames, on the engine stand-in.
// Scenes are not here; each scene is given the objects that hold its start classes, and the game's own
// scripts go on from there (what they would find in the scene's prefabs is missing and is logged).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_ROOT")))
        {
            Environment.SetEnvironmentVariable("UNITY_ROOT", AppContext.BaseDirectory);
        }

        EngineLoop.SceneLoader = BuildScene;
        SceneManager.LoadScene("MainMenuWorld");
        EngineLoop.RunUntil(() => EngineLoop.IsQuitting, frames);
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name + " after " + Time.frameCount + " frames");
        return 0;
    }

    private static void BuildScene(string sceneName)
    {
        switch (sceneName)
        {
            case "MainMenuWorld":
                new GameObject("PlayerSessionProfileDataObject").AddComponent<MainMenuWorldLoadHandler>();
                new GameObject("MainMenuWorldController").AddComponent<MainMenuWorldController>();
                break;
            case "GameWorld":
                new GameObject("GameController").AddComponent<GameController>();
                break;
        }
    }
}
