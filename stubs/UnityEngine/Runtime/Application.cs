// Stand-in for the Unity engine: UnityEngine.Application.
// Folders: a root from the environment variable UNITY_ROOT (default: the working directory);
// dataPath = root/Data, persistentDataPath = root/PersistentData (created on first use).
// version from UNITY_APP_VERSION (default "Alpha 1.0-1").
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static bool s_RunInBackground;
        private static int s_TargetFrameRate = -1;
        internal static bool s_IsFocused = true;
        private static bool s_InLogCallback;

        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    root = Directory.GetCurrentDirectory();
                }
                return Path.GetFullPath(root).Replace('\\', '/').TrimEnd('/');
            }
        }

        public static string dataPath
        {
            get { return Root + "/Data"; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Root + "/PersistentData";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version
        {
            get
            {
                string version = Environment.GetEnvironmentVariable("UNITY_APP_VERSION");
                return string.IsNullOrEmpty(version) ? "Alpha 1.0-1" : version;
            }
        }

        /// <summary>True while the frame loop has not been quit.</summary>
        public static bool isPlaying
        {
            get { return !EngineLoop.IsQuitting; }
        }

        public static bool isFocused
        {
            // Gives what EngineLoop.SetFocus last set (true after Reset), unlike Unity, where it
            // follows the player window's real focus.
            get { return s_IsFocused; }
        }

        public static bool runInBackground
        {
            get { return s_RunInBackground; }
            // Only stored; frames run whenever the host calls EngineLoop, so unlike Unity, losing
            // focus never pauses them.
            set { s_RunInBackground = value; }
        }

        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            // Only stored and read back; unlike Unity it sets no frame pace, as frames run only
            // when the host calls EngineLoop.
            set { s_TargetFrameRate = value; }
        }

        /// <summary>Opens nothing; the address is only logged.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application.OpenURL] " + url);
        }

        /// <summary>Stops the frame loop (see EngineLoop.Quit).</summary>
        public static void Quit()
        {
            EngineLoop.Quit();
        }

        internal static void WriteLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(condition);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            }
            LogCallback handler = logMessageReceived;
            if (handler == null || s_InLogCallback)
            {
                return;
            }
            s_InLogCallback = true;
            try
            {
                handler(condition, stackTrace ?? Environment.StackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a logMessageReceived handler: " + e);
            }
            finally
            {
                s_InLogCallback = false;
            }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            s_RunInBackground = false;
            s_TargetFrameRate = -1;
            s_IsFocused = true;
        }
    }
}
