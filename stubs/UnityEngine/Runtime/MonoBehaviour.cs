// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, the base of game scripts.
// Lifecycle messages (Awake, OnEnable, Start, Update, ...) are found by name and sent by Lifecycle/EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;
        internal bool m_StartPending;
        internal MessageTable m_Messages;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_Destroyed || (object)m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return;
            }
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                if (ReferenceEquals(coroutine.m_Routine, routine))
                {
                    CoroutineScheduler.Stop(coroutine);
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
            {
                return;
            }
            if (ReferenceEquals(routine.m_Owner, this))
            {
                CoroutineScheduler.Stop(routine);
            }
        }

        /// <summary>
        /// The engine stops by name only the coroutines that were started by name
        /// (StartCoroutine(string)); every coroutine here is started from an IEnumerator, so none matches.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                if (coroutine.m_MethodName != null && coroutine.m_MethodName == methodName)
                {
                    CoroutineScheduler.Stop(coroutine);
                }
            }
        }

        public void StopAllCoroutines()
        {
            CoroutineScheduler.StopAll(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void OnEnabledChanged()
        {
            if ((object)m_GameObject != null && !m_Destroyed)
            {
                Lifecycle.Refresh(this);
            }
        }
    }
}
