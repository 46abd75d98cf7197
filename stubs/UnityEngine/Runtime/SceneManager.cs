// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager, Scene). Scenes are not stored here:
// LoadScene destroys the root objects not kept by DontDestroyOnLoad and hands the scene name to
// EngineLoop.SceneLoader, which the host registers to build the scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name; }
        }
    }

    public static class SceneManager
    {
        private static string s_ActiveScene = "";

        public static Scene GetActiveScene()
        {
            return new Scene(s_ActiveScene);
        }

        /// <summary>Inside a frame the scene is switched when the frame ends (as the engine does on the next frame); outside, at once.</summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.RequestSceneLoad(sceneName);
        }

        internal static void LoadNow(string sceneName)
        {
            s_ActiveScene = sceneName;
            EngineLoop.DestroySceneObjects();
            Action<string> loader = EngineLoop.SceneLoader;
            if (loader != null)
            {
                loader(sceneName);
            }
        }

        internal static void Reset()
        {
            s_ActiveScene = "";
        }
    }
}
