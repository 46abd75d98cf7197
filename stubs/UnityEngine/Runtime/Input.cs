// Stand-in for the Unity engine: UnityEngine.Input. Reads a key/mouse/axis state that the host sets through
// EngineLoop.SetKey/SetMouseButton/SetMousePosition/SetMouseScrollDelta/SetAxis. A press or release is seen
// by GetKeyDown/GetKeyUp (GetMouseButtonDown/Up) only in the first frame that runs after the change.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // State the host asked for, and the state seen by the current and the previous frame.
        private static readonly HashSet<KeyCode> s_HostKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_FrameKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_PreviousKeys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static Vector3 s_MousePosition = Vector3.zero;
        private static Vector2 s_MouseScrollDelta = Vector2.zero;

        public static bool GetKey(KeyCode key)
        {
            return s_FrameKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_FrameKeys.Contains(key) && !s_PreviousKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            KeyCode key = MouseKey(button);
            return !s_FrameKeys.Contains(key) && s_PreviousKeys.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis the host never set reads 0 here, and a set value comes back unchanged. Unity
            // throws an ArgumentException for an axis not defined in its input settings, and its
            // GetAxis applies the axis's sensitivity and gravity settings.
            if (s_Axes.TryGetValue(axisName, out value))
            {
                return value;
            }
            return 0f;
        }

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return s_MouseScrollDelta; }
        }

        private static KeyCode MouseKey(int button)
        {
            return (KeyCode)((int)KeyCode.Mouse0 + button);
        }

        #region Host side (EngineLoop)

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_HostKeys.Add(key);
            }
            else
            {
                s_HostKeys.Remove(key);
            }
        }

        internal static void SetMouseButton(int button, bool down)
        {
            SetKey(MouseKey(button), down);
        }

        internal static void SetMousePosition(Vector3 position)
        {
            s_MousePosition = position;
        }

        internal static void SetMouseScrollDelta(Vector2 delta)
        {
            s_MouseScrollDelta = delta;
        }

        internal static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        /// <summary>Start of a frame: the host state becomes the frame's state.</summary>
        internal static void BeginFrame()
        {
            HashSet<KeyCode> previous = s_PreviousKeys;
            s_PreviousKeys = s_FrameKeys;
            previous.Clear();
            previous.UnionWith(s_HostKeys);
            s_FrameKeys = previous;
        }

        internal static void Reset()
        {
            s_HostKeys.Clear();
            s_FrameKeys.Clear();
            s_PreviousKeys.Clear();
            s_Axes.Clear();
            s_MousePosition = Vector3.zero;
            s_MouseScrollDelta = Vector2.zero;
        }

        #endregion
    }
}
