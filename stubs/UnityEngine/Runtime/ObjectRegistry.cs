// Stand-in for the Unity engine (internal): the set of live scene objects, in creation order,
// used by Find/FindObjectOfType and by the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class ObjectRegistry
    {
        private static readonly SortedDictionary<int, GameObject> s_GameObjects = new SortedDictionary<int, GameObject>();
        private static readonly SortedDictionary<int, MonoBehaviour> s_Behaviours = new SortedDictionary<int, MonoBehaviour>();
        private static readonly SortedDictionary<int, Object> s_Others = new SortedDictionary<int, Object>();

        internal static void Add(Object obj)
        {
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                s_GameObjects[obj.m_InstanceID] = go;
                return;
            }
            MonoBehaviour behaviour = obj as MonoBehaviour;
            if ((object)behaviour != null)
            {
                s_Behaviours[obj.m_InstanceID] = behaviour;
                return;
            }
            if (!(obj is Component))
            {
                s_Others[obj.m_InstanceID] = obj;
            }
        }

        internal static void Remove(Object obj)
        {
            s_GameObjects.Remove(obj.m_InstanceID);
            s_Behaviours.Remove(obj.m_InstanceID);
            s_Others.Remove(obj.m_InstanceID);
        }

        internal static List<GameObject> GameObjects()
        {
            return new List<GameObject>(s_GameObjects.Values);
        }

        internal static MonoBehaviour[] Behaviours()
        {
            MonoBehaviour[] array = new MonoBehaviour[s_Behaviours.Count];
            s_Behaviours.Values.CopyTo(array, 0);
            return array;
        }

        internal static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_GameObjects.Values)
            {
                if ((object)go.m_Transform.m_Parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (GameObject go in GameObjects())
                {
                    if (!go.m_Destroyed && (includeInactive || go.activeInHierarchy))
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                foreach (GameObject go in GameObjects())
                {
                    if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
                    {
                        continue;
                    }
                    foreach (Component component in go.m_Components.ToArray())
                    {
                        if (!component.m_Destroyed && type.IsInstanceOfType(component))
                        {
                            yield return component;
                        }
                    }
                }
            }
            if (!typeof(Component).IsAssignableFrom(type))
            {
                foreach (Object obj in new List<Object>(s_Others.Values))
                {
                    if (!obj.m_Destroyed && type.IsInstanceOfType(obj))
                    {
                        yield return obj;
                    }
                }
            }
        }

        internal static void Clear()
        {
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Others.Clear();
        }
    }
}
