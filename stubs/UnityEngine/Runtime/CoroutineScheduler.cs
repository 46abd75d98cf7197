// Stand-in for the Unity engine (internal): runs coroutines. The first step runs inside StartCoroutine;
// afterwards a routine resumes, according to what it yielded:
//   null / anything else        next frame, after Update
//   WaitForSeconds              after Update, once scaled Time.time reaches the end of the wait
//   CustomYieldInstruction      after Update, once keepWaiting is false (WaitForSecondsRealtime, WaitUntil, WaitWhile)
//   WaitForEndOfFrame           at the end of the frame
//   WaitForFixedUpdate          after the next FixedUpdate
//   Coroutine / IEnumerator     when that (nested) routine ends
// A routine ends when its owner is destroyed or its object is deactivated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineScheduler
    {
        internal enum Phase
        {
            Update,
            FixedUpdate,
            EndOfFrame
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static int s_Pass;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.m_Owner = owner;
            coroutine.m_Routine = routine;
            owner.m_Coroutines.Add(coroutine);
            s_Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine.m_Finished)
            {
                return;
            }
            coroutine.m_Finished = true;
            coroutine.m_Owner.m_Coroutines.Remove(coroutine);
            s_Running.Remove(coroutine);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (owner.m_Coroutines.Count == 0)
            {
                return;
            }
            foreach (Coroutine coroutine in owner.m_Coroutines.ToArray())
            {
                Stop(coroutine);
            }
        }

        private static void Step(Coroutine coroutine)
        {
            if (coroutine.m_Finished)
            {
                return;
            }
            coroutine.m_Pass = s_Pass;
            bool more;
            try
            {
                more = coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, coroutine.m_Owner);
                more = false;
            }
            if (coroutine.m_Finished)
            {
                // Stopped from inside its own step.
                return;
            }
            if (!more)
            {
                Finish(coroutine);
                return;
            }
            Wait(coroutine, coroutine.m_Routine.Current);
        }

        private static void Wait(Coroutine coroutine, object yielded)
        {
            coroutine.m_Wait = yielded;
            coroutine.m_YieldFrame = Time.s_FrameCount;
            WaitForSeconds seconds = yielded as WaitForSeconds;
            if (seconds != null)
            {
                coroutine.m_ResumeTime = Time.s_Time + seconds.m_Seconds;
                return;
            }
            Coroutine child = yielded as Coroutine;
            if (child != null)
            {
                if (child.m_Finished)
                {
                    coroutine.m_Wait = null;
                }
                else
                {
                    child.m_Waiter = coroutine;
                }
                return;
            }
            IEnumerator nested = yielded as IEnumerator;
            if (nested != null && !(yielded is CustomYieldInstruction))
            {
                Coroutine nestedCoroutine = Start(coroutine.m_Owner, nested);
                if (nestedCoroutine.m_Finished)
                {
                    coroutine.m_Wait = null;
                }
                else
                {
                    coroutine.m_Wait = nestedCoroutine;
                    nestedCoroutine.m_Waiter = coroutine;
                }
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.m_Finished = true;
            coroutine.m_Owner.m_Coroutines.Remove(coroutine);
            s_Running.Remove(coroutine);
            Coroutine waiter = coroutine.m_Waiter;
            coroutine.m_Waiter = null;
            if (waiter != null && !waiter.m_Finished && ReferenceEquals(waiter.m_Wait, coroutine))
            {
                Step(waiter);
            }
        }

        /// <summary>Resumes every routine whose wait ends in this phase of the frame.</summary>
        internal static void Run(Phase phase)
        {
            if (s_Running.Count == 0)
            {
                return;
            }
            s_Pass++;
            int frame = Time.s_FrameCount;
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (coroutine.m_Finished || coroutine.m_Pass == s_Pass)
                {
                    continue;
                }
                object wait = coroutine.m_Wait;
                bool resume;
                switch (phase)
                {
                    case Phase.EndOfFrame:
                        resume = wait is WaitForEndOfFrame;
                        break;
                    case Phase.FixedUpdate:
                        resume = wait is WaitForFixedUpdate;
                        break;
                    default:
                        resume = ResumesAfterUpdate(coroutine, wait, frame);
                        break;
                }
                if (resume)
                {
                    Step(coroutine);
                }
            }
        }

        private static bool ResumesAfterUpdate(Coroutine coroutine, object wait, int frame)
        {
            if (wait is WaitForEndOfFrame || wait is WaitForFixedUpdate || wait is Coroutine)
            {
                return false;
            }
            if (coroutine.m_YieldFrame >= frame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.s_Time >= coroutine.m_ResumeTime;
            }
            CustomYieldInstruction custom = wait as CustomYieldInstruction;
            if (custom != null)
            {
                try
                {
                    return !custom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e, coroutine.m_Owner);
                    Stop(coroutine);
                    return false;
                }
            }
            return true;
        }

        internal static void Reset()
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                Stop(coroutine);
            }
            s_Running.Clear();
        }
    }
}
