// Stand-in for the Unity engine: UnityEngine.Time. Simulated time advanced by EngineLoop, one step of
// EngineLoop.FrameDelta seconds per frame (scaled by timeScale for the scaled values).
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_FixedTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;

        public static float time
        {
            get { return s_InFixedStep ? s_FixedTime : s_Time; }
        }

        /// <summary>Seconds of the frame (scaled); inside FixedUpdate the fixed step.</summary>
        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        /// <summary>Frames run so far.</summary>
        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        /// <summary>Unscaled simulated seconds since start (the stand-in has no wall clock of its own).</summary>
        public static float realtimeSinceStartup
        {
            get { return s_UnscaledTime; }
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_UnscaledTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FixedTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }
    }
}
