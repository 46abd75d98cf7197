// Stand-in for the Unity engine: the frame loop. Not an engine name; the host program (game runner, tests)
// drives the stand-in through this class.
//
//   EngineLoop.RunFrame() / RunFrames(n) / RunUntil(condition, maxFrames)   run frames
//   EngineLoop.FrameDelta                    simulated seconds per frame (default 1/60)
//   EngineLoop.Reset()                       destroys everything, resets Time, Input, screen colour, scene and quit state
//   EngineLoop.Quit() / IsQuitting           Application.Quit(): sends OnApplicationQuit, frames stop running
//   EngineLoop.SetKey/SetMouseButton/SetMousePosition/SetMouseScrollDelta/SetAxis   input seen by Input
//   EngineLoop.SetFocus(bool)                Application.isFocused + OnApplicationFocus(bool)
//   EngineLoop.ScreenColor                   what the screen shows where it is read back (Texture2D.ReadPixels with no
//                                            render texture): nothing is drawn, so black unless the host sets it
//   EngineLoop.SceneLoader                   Action<string> the host registers; SceneManager.LoadScene calls it
//                                            with the scene name to build the scene's objects
//   EngineLoop.BeforeUpdate / AfterUpdate / AfterLateUpdate
//                                            hooks for other stand-ins (coroutine and tween libraries):
//                                            before the Update messages, after Update + coroutines, after LateUpdate
//
// One frame: Time advances; pending Start messages; FixedUpdate (once per fixed step, each followed by
// WaitForFixedUpdate coroutines); BeforeUpdate; Update; coroutines; AfterUpdate; LateUpdate; AfterLateUpdate;
// WaitForEndOfFrame coroutines; pending destroys; a scene load requested during the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const float MaximumDeltaTime = 1f / 3f;

        private static readonly List<Object> s_PendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<float, Object>> s_TimedDestroys = new List<KeyValuePair<float, Object>>();
        private static float s_FrameDelta = 1f / 60f;
        private static float s_FixedAccumulator;
        private static bool s_InFrame;
        private static bool s_QuitRequested;
        private static string s_PendingScene;

        public static event Action BeforeUpdate;
        public static event Action AfterUpdate;
        public static event Action AfterLateUpdate;

        /// <summary>Builds the objects of a scene by name (registered by the host).</summary>
        public static Action<string> SceneLoader { get; set; }

        /// <summary>Simulated seconds of one frame (unscaled).</summary>
        public static float FrameDelta
        {
            get { return s_FrameDelta; }
            set { s_FrameDelta = value > 0f ? value : 0f; }
        }

        public static bool IsQuitting { get; private set; }

        public static Color ScreenColor { get; set; } = Color.black;

        #region Frames

        public static void RunFrame()
        {
            if (IsQuitting || s_InFrame)
            {
                return;
            }
            s_InFrame = true;
            try
            {
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = s_FrameDelta;
                Time.s_UnscaledTime += s_FrameDelta;
                Time.s_DeltaTime = Math.Min(s_FrameDelta, MaximumDeltaTime) * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;
                Input.BeginFrame();

                Lifecycle.RunPendingStarts();

                s_FixedAccumulator += Time.s_DeltaTime;
                while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixedStep = true;
                    try
                    {
                        Lifecycle.SendFrameMessage(m => m.FixedUpdate);
                        CoroutineScheduler.Run(CoroutineScheduler.Phase.FixedUpdate);
                    }
                    finally
                    {
                        Time.s_InFixedStep = false;
                    }
                }

                Raise(BeforeUpdate);
                Lifecycle.SendFrameMessage(m => m.Update);
                CoroutineScheduler.Run(CoroutineScheduler.Phase.Update);
                Raise(AfterUpdate);
                Lifecycle.SendFrameMessage(m => m.LateUpdate);
                Raise(AfterLateUpdate);
                CoroutineScheduler.Run(CoroutineScheduler.Phase.EndOfFrame);
                ProcessDestroys();
            }
            finally
            {
                s_InFrame = false;
            }
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                SceneManagement.SceneManager.LoadNow(scene);
            }
            if (s_QuitRequested)
            {
                QuitNow();
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !IsQuitting; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                if (IsQuitting)
                {
                    return false;
                }
                RunFrame();
            }
            return condition();
        }

        private static void Raise(Action hook)
        {
            if (hook == null)
            {
                return;
            }
            foreach (Action handler in hook.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                s_TimedDestroys.Add(new KeyValuePair<float, Object>(Time.s_Time + delay, obj));
                return;
            }
            if (!obj.m_DestroyPending)
            {
                obj.m_DestroyPending = true;
                s_PendingDestroys.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_TimedDestroys[i].Key <= Time.s_Time)
                {
                    Object obj = s_TimedDestroys[i].Value;
                    s_TimedDestroys.RemoveAt(i);
                    if (!obj.m_Destroyed)
                    {
                        ScheduleDestroy(obj, 0f);
                    }
                }
            }
            while (s_PendingDestroys.Count > 0)
            {
                Object[] batch = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>Destroys at once: an object tree (OnDisable, OnDestroy, detached), a component, or any other object.</summary>
        internal static void DestroyNow(Object obj)
        {
            obj.m_DestroyPending = false;
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component component = obj as Component;
            if ((object)component != null)
            {
                DestroyComponent(component);
                return;
            }
            obj.DestroyInternal();
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = Lifecycle.Subtree(go);
            Lifecycle.SendDestroyMessages(tree);
            if (go.m_Destroyed)
            {
                return;
            }
            Transform parent = go.m_Transform.m_Parent;
            if ((object)parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
            }
            foreach (GameObject member in tree)
            {
                foreach (Component component in member.m_Components)
                {
                    component.DestroyInternal();
                }
                member.DestroyInternal();
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                if (behaviour.m_EnableCalled)
                {
                    behaviour.m_EnableCalled = false;
                    Lifecycle.Send(behaviour, behaviour.m_Messages.OnDisable, null);
                }
                CoroutineScheduler.StopAll(behaviour);
                if (behaviour.m_Awoken)
                {
                    behaviour.m_Awoken = false;
                    Lifecycle.Send(behaviour, behaviour.m_Messages.OnDestroy, null);
                }
            }
            if ((object)component.m_GameObject != null)
            {
                component.m_GameObject.m_Components.Remove(component);
            }
            component.DestroyInternal();
        }

        #endregion

        #region Scenes and quitting

        /// <summary>SceneManager.LoadScene: during a frame the load happens when the frame ends, otherwise at once.</summary>
        internal static void RequestSceneLoad(string sceneName)
        {
            if (s_InFrame)
            {
                s_PendingScene = sceneName;
            }
            else
            {
                SceneManagement.SceneManager.LoadNow(sceneName);
            }
        }

        /// <summary>Destroys every root object not marked DontDestroyOnLoad (used by scene loading).</summary>
        internal static void DestroySceneObjects()
        {
            foreach (GameObject root in ObjectRegistry.Roots())
            {
                if (!root.m_DontDestroyOnLoad && !root.m_Destroyed)
                {
                    DestroyNow(root);
                }
            }
        }

        /// <summary>Application.Quit: OnApplicationQuit to every active script, then no more frames run.</summary>
        public static void Quit()
        {
            if (IsQuitting)
            {
                return;
            }
            if (s_InFrame)
            {
                s_QuitRequested = true;
                return;
            }
            QuitNow();
        }

        private static void QuitNow()
        {
            s_QuitRequested = false;
            Lifecycle.SendToAll(m => m.OnApplicationQuit, null);
            IsQuitting = true;
        }

        #endregion

        #region Input and focus

        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        public static void SetMouseButton(int button, bool down)
        {
            Input.SetMouseButton(button, down);
        }

        public static void SetMousePosition(Vector3 position)
        {
            Input.SetMousePosition(position);
        }

        public static void SetMouseScrollDelta(Vector2 delta)
        {
            Input.SetMouseScrollDelta(delta);
        }

        public static void SetAxis(string axisName, float value)
        {
            Input.SetAxis(axisName, value);
        }

        public static void SetFocus(bool focused)
        {
            Application.s_IsFocused = focused;
            Lifecycle.SendToAll(m => m.OnApplicationFocus, new object[] { focused });
        }

        #endregion

        /// <summary>Destroys every object (OnDisable/OnDestroy are sent) and resets time, input, screen colour, scene and quit state.</summary>
        public static void Reset()
        {
            IsQuitting = false;
            s_QuitRequested = false;
            s_PendingScene = null;
            foreach (GameObject root in ObjectRegistry.Roots())
            {
                if (!root.m_Destroyed)
                {
                    DestroyNow(root);
                }
            }
            foreach (Object obj in ObjectRegistry.FindAll(typeof(Object), true))
            {
                obj.DestroyInternal();
            }
            CoroutineScheduler.Reset();
            Lifecycle.Reset();
            ObjectRegistry.Clear();
            s_PendingDestroys.Clear();
            s_TimedDestroys.Clear();
            s_FixedAccumulator = 0f;
            s_FrameDelta = 1f / 60f;
            ScreenColor = Color.black;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            SceneManagement.SceneManager.Reset();
        }
    }
}
