// Stand-in for the Unity engine: UnityEngine.Mesh and CombineInstance (geometry data kept in arrays, one sub-mesh).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];

        public Mesh() { }

        // Arrays are copied in and out, as the engine does.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                if (m_Normals.Length != 0 && m_Normals.Length != m_Vertices.Length) m_Normals = new Vector3[0];
                if (m_UV.Length != 0 && m_UV.Length != m_Vertices.Length) m_UV = new Vector2[0];
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                if (v.Length != 0 && v.Length != m_Vertices.Length)
                    throw new ArgumentException("Mesh.normals is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                m_Normals = (Vector3[])v.Clone();
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set
            {
                Vector2[] v = value ?? new Vector2[0];
                if (v.Length != 0 && v.Length != m_Vertices.Length)
                    throw new ArgumentException("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                m_UV = (Vector2[])v.Clone();
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0) throw new ArgumentException("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                foreach (int i in t)
                    if (i < 0 || i >= m_Vertices.Length)
                        throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                m_Triangles = (int[])t.Clone();
            }
        }

        /// <summary>
        /// Unlike Unity, where a mesh can hold several sub-meshes and a later one can start further
        /// into the index buffer, this stub has only sub-mesh 0, so the index count covers every
        /// triangle index and the start and base vertex are always 0.
        /// </summary>
        public uint GetIndexCount(int submesh) { CheckSubmesh(submesh); return (uint)m_Triangles.Length; }
        public uint GetIndexStart(int submesh) { CheckSubmesh(submesh); return 0u; }
        public uint GetBaseVertex(int submesh) { CheckSubmesh(submesh); return 0u; }

        private static void CheckSubmesh(int submesh)
        {
            if (submesh != 0) throw new IndexOutOfRangeException("Specified sub mesh is out of range. Must be greater or equal to 0 and less than subMeshCount.");
        }

        // Appends every instance's geometry, each moved by its matrix, into this mesh.
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> tris = new List<int>();
            bool allNormals = true, allUV = true;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                allNormals &= ci.mesh.m_Normals.Length == ci.mesh.m_Vertices.Length;
                allUV &= ci.mesh.m_UV.Length == ci.mesh.m_Vertices.Length;
            }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = verts.Count;
                foreach (Vector3 v in m.m_Vertices) verts.Add(ci.transform.MultiplyPoint3x4(v));
                if (allNormals)
                    foreach (Vector3 n in m.m_Normals) norms.Add(ci.transform.inverse.transpose.MultiplyVector(n).normalized);
                if (allUV) uvs.AddRange(m.m_UV);
                foreach (int t in m.m_Triangles) tris.Add(t + offset);
            }
            m_Vertices = verts.ToArray();
            m_Normals = allNormals ? norms.ToArray() : new Vector3[0];
            m_UV = allUV ? uvs.ToArray() : new Vector2[0];
            m_Triangles = tris.ToArray();
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.m_Vertices = (Vector3[])m_Vertices.Clone();
            copy.m_Normals = (Vector3[])m_Normals.Clone();
            copy.m_UV = (Vector2[])m_UV.Clone();
            copy.m_Triangles = (int[])m_Triangles.Clone();
            return copy;
        }
    }

    /// <summary>
    /// Unity's CombineInstance also has subMeshIndex, which picks one sub-mesh of the source mesh;
    /// this stub has no such field, so CombineMeshes takes every triangle of each source mesh.
    /// </summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
