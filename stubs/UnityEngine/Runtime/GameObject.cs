// Stand-in for the Unity engine: UnityEngine.GameObject, a node of the scene holding a Transform and other components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        private string m_Tag = "Untagged";
        private int m_Layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            base.name = name;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            ObjectRegistry.Add(this);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    AddComponent(type);
                }
            }
        }

        /// <summary>Bare object for the cloner: a transform of the given kind and no messages sent.</summary>
        internal GameObject(string name, Transform transform)
        {
            base.name = name;
            m_Transform = transform;
            AttachComponent(transform);
            ObjectRegistry.Add(this);
        }

        internal void AttachComponent(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        /// <summary>
        /// Only transform, SetActive, AddComponent and the public GetComponent methods call this
        /// check. So tag, layer, activeSelf and CompareTag still answer on a destroyed object,
        /// whereas Unity throws when these are used on a destroyed object.
        /// </summary>
        private void ThrowIfDestroyed()
        {
            if (m_Destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
        }

        public Transform transform
        {
            get
            {
                ThrowIfDestroyed();
                return m_Transform;
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is kept as a tag here, and null or empty becomes "Untagged". Unity
            // instead throws a UnityException for a tag that is not defined in its tag manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer
        {
            get { return m_Layer; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_Layer = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf)
                {
                    return false;
                }
                Transform parent = m_Transform.m_Parent;
                return (object)parent == null || parent.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            ThrowIfDestroyed();
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Lifecycle.RefreshTree(this);
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            ThrowIfDestroyed();
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    m_Transform.ReplaceWith(new RectTransform());
                    return m_Transform;
                }
                return null;
            }
            // Only the first type named by each RequireComponent is added here. Unity's attribute
            // can name up to three types, and Unity adds every missing one.
            // DisallowMultipleComponent is not checked, so a second copy that Unity would refuse
            // is added.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type required = require.m_Type0;
                if (required != null && GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
            Component component = ObjectCloner.CreateComponentInstance(componentType);
            AttachComponent(component);
            Lifecycle.OnComponentAdded(component);
            return component;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            ThrowIfDestroyed();
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            ThrowIfDestroyed();
            return FindInChildren<T>(this, includeInactive);
        }

        private static T FindInChildren<T>(GameObject go, bool includeInactive)
        {
            if (includeInactive || go.activeInHierarchy)
            {
                foreach (Component component in go.m_Components)
                {
                    if (!component.m_Destroyed && component is T)
                    {
                        return (T)(object)component;
                    }
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                T found = FindInChildren<T>(child.m_GameObject, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            ThrowIfDestroyed();
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.m_Components)
            {
                if (!component.m_Destroyed && component is T)
                {
                    list.Add((T)(object)component);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectInChildren(child.m_GameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            ThrowIfDestroyed();
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in t.m_GameObject.m_Components)
                {
                    if (!component.m_Destroyed && component is T)
                    {
                        return (T)(object)component;
                    }
                }
            }
            return default(T);
        }

        #endregion

        #region Find

        /// <summary>Active object by name; a name with '/' is a path from a root object (a leading '/' forces a root).</summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.Contains("/"))
            {
                bool rootOnly = name.StartsWith("/");
                string path = rootOnly ? name.Substring(1) : name;
                int slash = path.IndexOf('/');
                string first = path.Substring(0, slash);
                string rest = path.Substring(slash + 1);
                foreach (GameObject go in ObjectRegistry.GameObjects())
                {
                    if (go.name != first || !go.activeInHierarchy || (rootOnly && (object)go.m_Transform.m_Parent != null))
                    {
                        continue;
                    }
                    Transform found = go.m_Transform.Find(rest);
                    if ((object)found != null && found.m_GameObject.activeInHierarchy)
                    {
                        return found.m_GameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in ObjectRegistry.GameObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just finds nothing here, whereas Unity throws a
            // UnityException for it.
            foreach (GameObject go in ObjectRegistry.GameObjects())
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        #endregion

        internal override Object CloneForInstantiate()
        {
            return ObjectCloner.CloneGameObjectTree(this, this);
        }

        internal override void DestroyInternal()
        {
            base.DestroyInternal();
        }
    }
}
