// Stand-in for the Unity engine: UnityEngine.Shader, Material, MaterialPropertyBlock, ComputeBuffer, Graphics and Gizmos.
// Materials and property blocks keep the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader() { }

        // One shader object per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_Shaders)
            {
                Shader shader;
                // Any name yields a shader, created on first request; Unity's Shader.Find returns
                // null when no shader of that name is available.
                if (!s_Shaders.TryGetValue(name, out shader))
                {
                    shader = new Shader();
                    shader.name = name;
                    s_Shaders[name] = shader;
                }
                return shader;
            }
        }
    }

    // Named values of any kind, shared by Material and MaterialPropertyBlock.
    internal sealed class PropertyStore
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void Set(string name, object value) { values[name] = value; }

        internal T Get<T>(string name, T fallback)
        {
            object v;
            if (values.TryGetValue(name, out v) && v is T) return (T)v;
            return fallback;
        }

        internal void CopyFrom(PropertyStore other)
        {
            values.Clear();
            if (other == null) return;
            foreach (KeyValuePair<string, object> kv in other.values) values[kv.Key] = kv.Value;
        }
    }

    public class Material : Object
    {
        private PropertyStore m_Properties = new PropertyStore();
        private HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        // For blank placeholder assets.
        private Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            if (shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            m_Properties.CopyFrom(source.m_Properties);
            foreach (string k in source.m_Keywords) m_Keywords.Add(k);
            m_RenderQueue = source.m_RenderQueue;
            enableInstancing = source.enableInstancing;
        }

        public Shader shader { get; set; }
        public bool enableInstancing { get; set; }

        // -1 means "as the shader says".
        public int renderQueue { get { return m_RenderQueue; } set { m_RenderQueue = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return m_Properties.Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale
        {
            get { return m_Properties.Get("_MainTex_ST_Scale", Vector2.one); }
            set { m_Properties.Set("_MainTex_ST_Scale", value); }
        }

        public void SetColor(string name, Color value) { m_Properties.Set(name, value); }
        public Color GetColor(string name) { return m_Properties.Get(name, Color.white); }
        public void SetFloat(string name, float value) { m_Properties.Set(name, value); }
        public void SetInt(string name, int value) { m_Properties.Set(name, (float)value); }
        public void SetVector(string name, Vector4 value) { m_Properties.Set(name, value); }
        /// <summary>
        /// Replaces the whole array with a copy; in Unity the first length set is kept, so a longer
        /// array is cut to it and a shorter one leaves later old elements in place.
        /// </summary>
        public void SetVectorArray(string name, Vector4[] values) { m_Properties.Set(name, (Vector4[])values.Clone()); }
        public void SetTexture(string name, Texture value) { m_Properties.Set(name, value); }
        public void SetBuffer(string name, ComputeBuffer value) { m_Properties.Set(name, value); }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

        internal override Object CloneForInstantiate()
        {
            Material copy = (Material)base.CloneForInstantiate();
            copy.m_Properties = new PropertyStore();
            copy.m_Properties.CopyFrom(m_Properties);
            copy.m_Keywords = new HashSet<string>(m_Keywords);
            return copy;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly PropertyStore m_Properties = new PropertyStore();

        public void SetColor(string name, Color value) { m_Properties.Set(name, value); }
        public void SetFloat(string name, float value) { m_Properties.Set(name, value); }
        public void SetInt(string name, int value) { m_Properties.Set(name, (float)value); }
        public void SetVector(string name, Vector4 value) { m_Properties.Set(name, value); }
        public void SetTexture(string name, Texture value) { m_Properties.Set(name, value); }
        /// <summary>
        /// Replaced whole here too, unlike Unity's fixed first length; SetFloatArray below is the
        /// same.
        /// </summary>
        public void SetVectorArray(string name, Vector4[] values) { m_Properties.Set(name, (Vector4[])values.Clone()); }
        public void SetFloatArray(string name, float[] values) { m_Properties.Set(name, (float[])values.Clone()); }

        internal MaterialPropertyBlock Copy()
        {
            MaterialPropertyBlock copy = new MaterialPropertyBlock();
            copy.m_Properties.CopyFrom(m_Properties);
            return copy;
        }
    }

    [Flags]
    public enum ComputeBufferType
    {
        Default = 0,
        DrawIndirect = 256,
        IndirectArguments = 256
    }

    // Holds a copy of the data given to it.
    public sealed class ComputeBuffer : IDisposable
    {
        private Array m_Data;

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }

        /// <summary>
        /// The type is neither kept nor checked and only non-positive strides are refused; Unity
        /// uses the type to pick the buffer kind and also rejects a stride that is not a multiple
        /// of 4.
        /// </summary>
        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length compute buffer", "count");
            if (stride <= 0) throw new ArgumentException("Attempting to create a compute buffer with a non-positive stride", "stride");
            this.count = count;
            this.stride = stride;
        }

        public int count { get; private set; }
        public int stride { get; private set; }

        public void SetData(Array data)
        {
            if (data == null) throw new ArgumentNullException("data");
            SetData(data, 0, 0, Math.Min(data.Length, count));
        }

        public void SetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (managedBufferStartIndex < 0 || computeBufferStartIndex < 0 || count < 0
                || managedBufferStartIndex + count > data.Length || computeBufferStartIndex + count > this.count)
                throw new ArgumentOutOfRangeException("count", "Bad indices/count arguments (managedBufferStartIndex:" + managedBufferStartIndex
                    + " computeBufferStartIndex:" + computeBufferStartIndex + " count:" + count + ")");
            Type elementType = data.GetType().GetElementType();
            // Data of another element type replaces all stored data; in Unity the buffer holds
            // bytes, and a partial SetData leaves the others as they were.
            if (m_Data == null || m_Data.GetType().GetElementType() != elementType) m_Data = Array.CreateInstance(elementType, this.count);
            Array.Copy(data, managedBufferStartIndex, m_Data, computeBufferStartIndex, count);
        }

        public void Release()
        {
            m_Data = null;
            count = 0;
        }

        public void Dispose() { Release(); }
    }

    // Draw calls: the stand-in has no screen, so they only check their arguments.
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
            DrawMesh(mesh, matrix, material, layer, null, 0, null);
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
        {
            if (mesh == null) throw new ArgumentNullException("mesh");
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count = -1,
            MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0)
        {
            // Unity also throws when count is above 1023 or the material has enableInstancing off;
            // neither is checked here.
            if (mesh == null) throw new ArgumentNullException("mesh");
            if (material == null) throw new ArgumentNullException("material");
            if (matrices == null) throw new ArgumentNullException("matrices");
        }

        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds, ComputeBuffer bufferWithArgs,
            int argsOffset = 0, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true)
        {
            if (mesh == null) throw new ArgumentNullException("mesh");
            if (material == null) throw new ArgumentNullException("material");
            if (bufferWithArgs == null) throw new ArgumentNullException("bufferWithArgs");
        }
    }

    // Editor scene-view drawing: nothing is shown.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
