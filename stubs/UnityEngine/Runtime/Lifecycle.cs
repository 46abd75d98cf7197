// Stand-in for the Unity engine (internal): sends the MonoBehaviour messages (Awake, OnEnable, Start,
// Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationFocus, OnApplicationQuit), found by
// name on the script's class or its base classes, public or private. An exception thrown by a message is
// logged (Debug.LogException) and does not stop the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageTable
    {
        private static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();

        internal MethodInfo Awake;
        internal MethodInfo OnEnable;
        internal MethodInfo Start;
        internal MethodInfo Update;
        internal MethodInfo LateUpdate;
        internal MethodInfo FixedUpdate;
        internal MethodInfo OnDisable;
        internal MethodInfo OnDestroy;
        internal MethodInfo OnApplicationFocus;
        internal MethodInfo OnApplicationQuit;

        internal static MessageTable For(Type type)
        {
            MessageTable table;
            if (!s_Tables.TryGetValue(type, out table))
            {
                table = new MessageTable();
                table.Awake = Find(type, "Awake", 0);
                table.OnEnable = Find(type, "OnEnable", 0);
                table.Start = Find(type, "Start", 0);
                table.Update = Find(type, "Update", 0);
                table.LateUpdate = Find(type, "LateUpdate", 0);
                table.FixedUpdate = Find(type, "FixedUpdate", 0);
                table.OnDisable = Find(type, "OnDisable", 0);
                table.OnDestroy = Find(type, "OnDestroy", 0);
                // Any one-parameter method of this name is taken, whatever the parameter's type,
                // while Unity calls OnApplicationFocus only when its parameter is a bool.
                table.OnApplicationFocus = Find(type, "OnApplicationFocus", 1);
                table.OnApplicationQuit = Find(type, "OnApplicationQuit", 0);
                s_Tables[type] = table;
            }
            return table;
        }

        private static MethodInfo Find(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length == parameterCount && !method.IsAbstract && !method.ContainsGenericParameters)
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }

    internal static class Lifecycle
    {
        private static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();

        internal static object Send(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, behaviour);
            }
            catch (Exception e)
            {
                Debug.LogException(e, behaviour);
            }
            return null;
        }

        /// <summary>A component was attached: register it and wake it if its object is active.</summary>
        internal static void OnComponentAdded(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour == null)
            {
                return;
            }
            Register(behaviour);
            Refresh(behaviour);
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviour.m_Messages = MessageTable.For(behaviour.GetType());
            ObjectRegistry.Add(behaviour);
        }

        /// <summary>
        /// Brings a script in line with its object's state: Awake the first time the object is active,
        /// OnEnable/OnDisable when "active and enabled" changes; coroutines end when the object goes inactive.
        /// </summary>
        internal static void Refresh(MonoBehaviour behaviour)
        {
            if (behaviour.m_Destroyed || (object)behaviour.m_GameObject == null)
            {
                return;
            }
            bool objectActive = behaviour.m_GameObject.activeInHierarchy;
            if (objectActive && !behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Send(behaviour, behaviour.m_Messages.Awake, null);
                if (behaviour.m_Destroyed)
                {
                    return;
                }
                objectActive = behaviour.m_GameObject.activeInHierarchy;
            }
            bool shouldBeEnabled = objectActive && behaviour.EnabledField;
            if (shouldBeEnabled && !behaviour.m_EnableCalled)
            {
                behaviour.m_EnableCalled = true;
                if (!behaviour.m_Started && !behaviour.m_StartPending)
                {
                    behaviour.m_StartPending = true;
                    s_PendingStarts.Add(behaviour);
                }
                Send(behaviour, behaviour.m_Messages.OnEnable, null);
            }
            else if (!shouldBeEnabled && behaviour.m_EnableCalled)
            {
                behaviour.m_EnableCalled = false;
                Send(behaviour, behaviour.m_Messages.OnDisable, null);
            }
            if (!objectActive)
            {
                CoroutineScheduler.StopAll(behaviour);
            }
        }

        /// <summary>Refresh every script of an object and its children (after SetActive or a parent change).</summary>
        internal static void RefreshTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null && !behaviour.m_Destroyed && ReferenceEquals(behaviour.m_GameObject, go))
                    {
                        Refresh(behaviour);
                    }
                }
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                AddSubtree(child.m_GameObject, list);
            }
        }

        /// <summary>Start for every enabled script that has not started yet.</summary>
        internal static void RunPendingStarts()
        {
            while (s_PendingStarts.Count > 0)
            {
                MonoBehaviour[] batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (MonoBehaviour behaviour in batch)
                {
                    behaviour.m_StartPending = false;
                    if (behaviour.m_Started || behaviour.m_Destroyed || !behaviour.m_EnableCalled)
                    {
                        continue;
                    }
                    StartNow(behaviour);
                }
            }
        }

        /// <summary>Start of one script; a Start that is a coroutine runs as one.</summary>
        internal static void StartNow(MonoBehaviour behaviour)
        {
            behaviour.m_Started = true;
            object result = Send(behaviour, behaviour.m_Messages.Start, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
            {
                CoroutineScheduler.Start(behaviour, routine);
            }
        }

        /// <summary>
        /// Sends a per-frame message to every active and enabled script that has started; one enabled during
        /// the frame starts at the beginning of the next frame.
        /// </summary>
        internal static void SendFrameMessage(Func<MessageTable, MethodInfo> select)
        {
            foreach (MonoBehaviour behaviour in ObjectRegistry.Behaviours())
            {
                MethodInfo method = select(behaviour.m_Messages);
                if (method == null || behaviour.m_Destroyed || !behaviour.m_EnableCalled || !behaviour.m_Started)
                {
                    continue;
                }
                Send(behaviour, method, null);
            }
        }

        internal static void SendToAll(Func<MessageTable, MethodInfo> select, object[] args)
        {
            foreach (MonoBehaviour behaviour in ObjectRegistry.Behaviours())
            {
                MethodInfo method = select(behaviour.m_Messages);
                if (method != null && !behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
                {
                    Send(behaviour, method, args);
                }
            }
        }

        /// <summary>OnDisable then OnDestroy for the scripts of a whole object tree.</summary>
        internal static void SendDestroyMessages(List<GameObject> tree)
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in tree)
            {
                foreach (Component component in go.m_Components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null && !behaviour.m_Destroyed)
                    {
                        behaviours.Add(behaviour);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_EnableCalled)
                {
                    behaviour.m_EnableCalled = false;
                    Send(behaviour, behaviour.m_Messages.OnDisable, null);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                CoroutineScheduler.StopAll(behaviour);
                if (behaviour.m_Awoken)
                {
                    behaviour.m_Awoken = false;
                    Send(behaviour, behaviour.m_Messages.OnDestroy, null);
                }
            }
        }

        internal static void Reset()
        {
            s_PendingStarts.Clear();
        }
    }
}
