// Stand-in for the Unity engine (internal): Object.Instantiate. A GameObject is copied with its children and
// components; the fields the engine serializes are copied (public or [SerializeField], not [NonSerialized], of a
// serializable type, base classes included; all settings of the engine's own components); the others keep what
// the copy's constructor gives them.
// References to objects inside the copied tree point at the copies, other engine objects are kept; arrays and
// lists are copied element by element the same way; [Serializable] plain classes are copied member by member;
// other plain objects are shared. Delegates (runtime listeners) are not copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                return original.CloneForInstantiate();
            }
            GameObject sourceObject = original as GameObject;
            if ((object)sourceObject == null)
            {
                sourceObject = ((Component)original).m_GameObject;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(sourceObject, map);
            copy.name = sourceObject.name + "(Clone)";
            Transform source = sourceObject.m_Transform;
            Transform target = copy.m_Transform;
            if (position.HasValue)
            {
                // Placed in world space, then hung under the parent keeping that place.
                target.m_LocalPosition = position.Value;
                target.m_LocalRotation = rotation.Value;
                target.m_LocalScale = source.m_LocalScale;
                if ((object)parent != null)
                {
                    AttachWithoutMessages(target, parent, true);
                }
            }
            else if ((object)parent != null)
            {
                if (worldSpace)
                {
                    target.m_LocalPosition = source.position;
                    target.m_LocalRotation = source.rotation;
                    target.m_LocalScale = source.lossyScale;
                }
                AttachWithoutMessages(target, parent, worldSpace);
            }
            else
            {
                target.m_LocalPosition = source.position;
                target.m_LocalRotation = source.rotation;
            }
            CopyFields(map);
            foreach (object value in map.Values)
            {
                MonoBehaviour behaviour = value as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    Lifecycle.Register(behaviour);
                }
            }
            Lifecycle.RefreshTree(copy);
            if (original is GameObject)
            {
                return copy;
            }
            return (Object)map[original];
        }

        private static void AttachWithoutMessages(Transform child, Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = child.m_LocalPosition;
            Quaternion worldRotation = child.m_LocalRotation;
            Vector3 worldScale = child.m_LocalScale;
            child.m_Parent = parent;
            parent.m_Children.Add(child);
            if (worldPositionStays)
            {
                child.rotation = worldRotation;
                child.position = worldPosition;
                Vector3 parentScale = parent.lossyScale;
                child.m_LocalScale = new Vector3(parentScale.x == 0f ? worldScale.x : worldScale.x / parentScale.x, parentScale.y == 0f ? worldScale.y : worldScale.y / parentScale.y, parentScale.z == 0f ? worldScale.z : worldScale.z / parentScale.z);
            }
        }

        /// <summary>Used by Component/GameObject.CloneForInstantiate (Instantiate without arguments).</summary>
        internal static Object CloneGameObjectTree(GameObject source, Object original)
        {
            return Instantiate(original, null, false, null, null);
        }

        /// <summary>New objects and components for a tree, registered in the map; nothing is sent yet.</summary>
        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            Transform sourceTransform = source.m_Transform;
            Transform transform = sourceTransform is RectTransform ? (Transform)new RectTransform() : new Transform();
            GameObject copy = new GameObject(source.name, transform);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            map[sourceTransform] = transform;
            transform.m_LocalPosition = sourceTransform.m_LocalPosition;
            transform.m_LocalRotation = sourceTransform.m_LocalRotation;
            transform.m_LocalScale = sourceTransform.m_LocalScale;
            if (sourceTransform is RectTransform)
            {
                ((RectTransform)transform).CopyLayoutFrom((RectTransform)sourceTransform);
            }
            foreach (Component component in source.m_Components)
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                Component clone = CreateComponentInstance(component.GetType());
                copy.AttachComponent(clone);
                map[component] = clone;
                Behaviour behaviour = component as Behaviour;
                if ((object)behaviour != null)
                {
                    ((Behaviour)clone).EnabledField = behaviour.EnabledField;
                }
            }
            foreach (Transform child in sourceTransform.m_Children)
            {
                if (child.m_GameObject.m_Destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyTree(child.m_GameObject, map);
                childCopy.m_Transform.m_Parent = transform;
                transform.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        /// <summary>An instance of a component class: its constructor and field initialisers run.</summary>
        internal static Component CreateComponentInstance(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        private static void CopyFields(Dictionary<object, object> map)
        {
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    foreach (FieldInfo field in FieldsOf(pair.Key.GetType()))
                    {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), field.FieldType, map));
                    }
                }
            }
        }

        /// <summary>Instance fields of the class and its bases, down to (not including) the engine's own classes.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (!s_Fields.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // The engine's own components (sources, lights, renderers) keep all their settings.
                        if (!field.IsInitOnly && (t.Assembly == typeof(Object).Assembly ? !typeof(Delegate).IsAssignableFrom(field.FieldType)
                            : !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && IsSerializable(field.FieldType)))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                s_Fields[type] = fields;
            }
            return fields;
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
                || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
        }

        private static object CopyValue(object value, Type declaredType, Dictionary<object, object> map)
        {
            // A null field stays null in the copy in this stub, unlike Unity, whose serializer
            // does not keep null for a field of a plain [Serializable] class type, so after
            // Instantiate such a field holds a new default instance there.
            if (value == null)
            {
                return null;
            }
            Object engineObject = value as Object;
            if ((object)engineObject != null)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                if (source.Rank != 1)
                {
                    return source.Clone();
                }
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), elementType, map), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(elementType))
                {
                    return Activator.CreateInstance(type);
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, elementType, map));
                }
                return list;
            }
            if (type.IsValueType)
            {
                if (type.IsDefined(typeof(SerializableAttribute), false) && !type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
                {
                    return DeepCopyMembers(value, type, map);
                }
                return value;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object mapped;
                // Through the map, a plain object reached from two fields becomes one shared copy
                // in this stub, unlike Unity, which serializes such objects inline (without
                // [SerializeReference]) so that each field gets its own copy.
                if (map.TryGetValue(value, out mapped))
                {
                    return mapped;
                }
                return DeepCopyMembers(value, type, map);
            }
            return value;
        }

        /// <summary>Member-wise copy of a [Serializable] object (each field copied by the same rules).</summary>
        private static object DeepCopyMembers(object value, Type type, Dictionary<object, object> map)
        {
            object copy = RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                map[value] = copy;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object fieldValue = field.GetValue(value);
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        // Runtime listeners are not copied.
                        if (fieldValue != null && !field.IsInitOnly)
                        {
                            fieldValue = null;
                        }
                        field.SetValue(copy, fieldValue);
                        continue;
                    }
                    field.SetValue(copy, CopyValue(fieldValue, field.FieldType, map));
                }
            }
            return copy;
        }
    }
}
