// Stand-in for the MEC ("More Effective Coroutines") package: Timing runs IEnumerator<float>
// coroutines on the engine's frame loop. A yielded float is the local time at which the coroutine
// wants to run again; anything not in the future (float.NegativeInfinity, WaitForOneFrame) means
// "next frame".
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace MEC
{
    public class Timing : MonoBehaviour
    {
        /// <summary>Yield this to wait one frame.</summary>
        public const float WaitForOneFrame = float.NegativeInfinity;

        private static Timing instance;

        /// <summary>The thread the frame loop runs on (set when the runner is created).</summary>
        public static Thread MainThread { get; private set; }

        /// <summary>Seconds of game time this runner has advanced through its updates.</summary>
        public static float LocalTime { get; private set; }

        /// <summary>
        /// The runner. A Timing placed on an object is used; without one, an object carrying a
        /// Timing is made and kept across scene loads.
        /// </summary>
        public static Timing Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (Timing)FindObjectOfType(typeof(Timing));
                    if (instance == null)
                    {
                        GameObject runner = new GameObject("Timing Controller");
                        DontDestroyOnLoad(runner);
                        instance = runner.AddComponent<Timing>();
                    }
                    instance.Initialize();
                }
                return instance;
            }
        }

        /// <summary>Number of coroutines currently held by the runner (paused ones included).</summary>
        public int UpdateCoroutines { get { return coroutines.Count; } }

        private class Routine
        {
            public CoroutineHandle Handle;
            public IEnumerator<float> Enumerator;
            public float ResumeAt;
            public bool Paused;
            public bool Done;
        }

        private static int nextHandleId = 1;
        private readonly List<Routine> coroutines = new List<Routine>();
        private readonly List<Routine> started = new List<Routine>();
        private readonly Dictionary<CoroutineHandle, Routine> byHandle = new Dictionary<CoroutineHandle, Routine>();
        private bool updating;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            if (MainThread == null)
            {
                MainThread = Thread.CurrentThread;
            }
        }

        /// <summary>Makes this component the runner and records the main thread.</summary>
        public void Initialize()
        {
            instance = this;
            MainThread = Thread.CurrentThread;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Starts a coroutine. Its first step runs at once; later steps run in the runner's
        /// updates.
        /// </summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null)
            {
                return new CoroutineHandle();
            }
            return Instance.Start(coroutine);
        }

        /// <summary>Returns the local time at which a coroutine yielding it should resume.</summary>
        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime))
            {
                waitTime = 0f;
            }
            return LocalTime + waitTime;
        }

        /// <summary>Stops the coroutine from advancing until ResumeCoroutines. Returns how many were paused.</summary>
        public static int PauseCoroutines(CoroutineHandle handle)
        {
            Routine routine;
            if (instance == null || !instance.byHandle.TryGetValue(handle, out routine) || routine.Paused)
            {
                return 0;
            }
            routine.Paused = true;
            return 1;
        }

        /// <summary>Lets a paused coroutine advance again. Returns how many were resumed.</summary>
        public static int ResumeCoroutines(CoroutineHandle handle)
        {
            Routine routine;
            if (instance == null || !instance.byHandle.TryGetValue(handle, out routine) || !routine.Paused)
            {
                return 0;
            }
            routine.Paused = false;
            return 1;
        }

        private CoroutineHandle Start(IEnumerator<float> coroutine)
        {
            Routine routine = new Routine
            {
                Handle = new CoroutineHandle(nextHandleId++),
                Enumerator = coroutine,
                ResumeAt = float.NegativeInfinity
            };
            byHandle[routine.Handle] = routine;
            if (updating)
            {
                started.Add(routine);
            }
            else
            {
                coroutines.Add(routine);
            }
            Step(routine);
            return routine.Handle;
        }

        private void Update()
        {
            LocalTime += Time.deltaTime;
            updating = true;
            try
            {
                for (int i = 0; i < coroutines.Count; i++)
                {
                    Routine routine = coroutines[i];
                    if (routine.Done || routine.Paused || routine.ResumeAt > LocalTime)
                    {
                        continue;
                    }
                    Step(routine);
                }
            }
            finally
            {
                updating = false;
            }
            coroutines.AddRange(started);
            started.Clear();
            coroutines.RemoveAll(r => r.Done);
        }

        private void Step(Routine routine)
        {
            bool more;
            try
            {
                more = routine.Enumerator.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (more)
            {
                routine.ResumeAt = routine.Enumerator.Current;
            }
            else
            {
                routine.Done = true;
                byHandle.Remove(routine.Handle);
            }
        }
    }
}
