// Stand-in for the Unity engine: UnityEngine.JsonUtility. Follows the engine's serialization rules and hands
// the JSON work to Newtonsoft.Json through a contract resolver:
//  - fields only (no properties): public ones and [SerializeField] non-public ones; not static, const,
//    readonly or [NonSerialized]; base-class fields first;
//  - field types: primitives, string, enums (written as numbers), the engine's value types, [Serializable]
//    classes and structs, engine object references, and one-dimensional arrays / List<T> of those;
//    dictionaries, interfaces, object, delegates and other types are left out;
//  - null strings are written as "", null arrays and lists as [];
//  - attributes of Newtonsoft.Json on the classes are not honoured (the engine does not know them);
//  - an engine object reference is written as {"instanceID":n} and read back as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new EngineContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            TypeNameHandling = TypeNameHandling.None,
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            Type type = obj.GetType();
            if (type.IsPrimitive || type.IsEnum || obj is string || type.IsArray || obj is IList)
            {
                return "{}";
            }
            JsonSerializer serializer = JsonSerializer.Create(s_Settings);
            StringWriter text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                serializer.Serialize(writer, obj, type);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            JToken token;
            try
            {
                token = JToken.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (token.Type != JTokenType.Object)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            try
            {
                return token.ToObject(type, JsonSerializer.Create(s_Settings));
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        private sealed class EngineContractResolver : DefaultContractResolver
        {
            private static readonly EngineObjectConverter s_ObjectConverter = new EngineObjectConverter();

            public EngineContractResolver()
            {
                IgnoreSerializableAttribute = true;
                IgnoreSerializableInterface = true;
                IgnoreIsSpecifiedMembers = true;
                IgnoreShouldSerializeMembers = true;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsCustomClass(objectType) || IsEngineValueType(objectType) || typeof(Object).IsAssignableFrom(objectType))
                {
                    JsonObjectContract contract = CreateObjectContract(objectType);
                    contract.Converter = null;
                    return contract;
                }
                JsonContract other = base.CreateContract(objectType);
                other.Converter = null;
                return other;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.Converter = null;
                contract.ExtensionDataGetter = null;
                contract.ExtensionDataSetter = null;
                contract.OverrideCreator = null;
                contract.CreatorParameters.Clear();
                if (!objectType.IsAbstract && !objectType.IsInterface)
                {
                    ConstructorInfo constructor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (constructor != null || objectType.IsValueType)
                    {
                        contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                    }
                    else
                    {
                        contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    }
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<Type> chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineObjectBase(t); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                        {
                            continue;
                        }
                        if (!IsSupported(field.FieldType, true))
                        {
                            continue;
                        }
                        members.Add(field);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                FieldInfo field = (FieldInfo)member;
                property.PropertyName = field.Name;
                property.Ignored = false;
                property.Readable = true;
                property.Writable = true;
                property.Converter = null;
                property.ItemConverter = null;
                property.ShouldSerialize = null;
                property.ShouldDeserialize = null;
                property.GetIsSpecified = null;
                property.SetIsSpecified = null;
                property.NullValueHandling = null;
                property.DefaultValueHandling = null;
                property.TypeNameHandling = null;
                property.Required = Required.Default;
                property.ValueProvider = new FieldValueProvider(field);
                Type type = field.FieldType;
                if (typeof(Object).IsAssignableFrom(type))
                {
                    property.Converter = s_ObjectConverter;
                }
                else if (typeof(Object).IsAssignableFrom(ElementType(type) ?? typeof(int)))
                {
                    property.ItemConverter = s_ObjectConverter;
                }
                return property;
            }

            private static bool IsEngineObjectBase(Type t)
            {
                return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
            }
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsCustomClass(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && type != typeof(string) && !type.IsInterface && !type.IsAbstract
                && !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray && !typeof(Object).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(type)
                && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        private static bool IsEngineValueType(Type type)
        {
            return type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace == "UnityEngine";
        }

        /// <summary>Field types the engine serializes (a collection may not hold another collection).</summary>
        private static bool IsSupported(Type type, bool allowCollection)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return allowCollection && IsSupported(element, false);
            }
            return IsEngineValueType(type) || IsCustomClass(type);
        }

        /// <summary>Reads and writes the field; a null string is written as "", a null array or list as empty.</summary>
        private sealed class FieldValueProvider : IValueProvider
        {
            private readonly FieldInfo m_Field;

            public FieldValueProvider(FieldInfo field)
            {
                m_Field = field;
            }

            public object GetValue(object target)
            {
                object value = m_Field.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                Type type = m_Field.FieldType;
                if (type == typeof(string))
                {
                    return "";
                }
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                if (ElementType(type) != null)
                {
                    return Activator.CreateInstance(type);
                }
                // A null field of a [Serializable] class type is written as null here. Unity's
                // serializer has no null for such fields and writes an instance with default field
                // values instead.
                return null;
            }

            public void SetValue(object target, object value)
            {
                m_Field.SetValue(target, value);
            }
        }

        private sealed class EngineObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                Object obj = value as Object;
                writer.WriteValue(obj == null ? 0 : obj.GetInstanceID());
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken.Load(reader);
                return null;
            }
        }
    }
}
