// Stand-in for the Unity engine: UnityEngine.Renderer and its kinds (sprite, mesh, line, trail, particle renderers)
// and MeshFilter. They keep what is set on them and draw nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_SharedMaterial;
        private bool m_OwnsMaterial;
        private MaterialPropertyBlock m_PropertyBlock;
        private string m_SortingLayerName = "Default";
        private int m_SortingLayerID;
        private int m_SortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = false;
            }
        }

        // The first read gives the renderer its own copy of the shared material, as the engine does.
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial && m_SharedMaterial != null)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial);
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = true;
            }
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set
            {
                m_SortingLayerName = value;
                m_SortingLayerID = SortingLayer.NameToID(value);
            }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set
            {
                // If the ID does not match the current name, this stub leaves the name empty;
                // Unity instead reports the name of the layer that has this ID.
                if (SortingLayer.NameToID(m_SortingLayerName) != value) m_SortingLayerName = "";
                m_SortingLayerID = value;
            }
        }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        // Stores a copy of the block (null clears it).
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_PropertyBlock = properties != null ? properties.Copy() : null;
        }
    }

    /// <summary>
    /// Unity also has Sliced = 1, which is missing here.
    /// </summary>
    public enum SpriteDrawMode
    {
        Simple = 0,
        Tiled = 2
    }

    public enum SpriteTileMode
    {
        Continuous = 0,
        Adaptive = 1
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Vector2 m_Size;
        private bool m_SizeSet;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public SpriteTileMode tileMode { get; set; }
        public float adaptiveModeThreshold { get; set; } = 0.5f;

        // In simple mode the size follows the sprite; a size set by the caller is kept.
        public Vector2 size
        {
            get
            {
                if (!m_SizeSet && m_Sprite != null) return m_Sprite.bounds.size;
                return m_Size;
            }
            set
            {
                m_Size = value;
                m_SizeSet = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        private Mesh m_SharedMesh;
        private bool m_OwnsMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set
            {
                m_SharedMesh = value;
                m_OwnsMesh = false;
            }
        }

        // The first read gives the filter its own copy of a shared mesh, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (!m_OwnsMesh && m_SharedMesh != null)
                {
                    m_SharedMesh = m_SharedMesh.Copy();
                    m_OwnsMesh = true;
                }
                else if (m_SharedMesh == null)
                {
                    m_SharedMesh = new Mesh();
                    m_OwnsMesh = true;
                }
                return m_SharedMesh;
            }
            set
            {
                m_SharedMesh = value;
                m_OwnsMesh = true;
            }
        }
    }

    public enum LineTextureMode
    {
        /// <summary>
        /// Unity also has DistributePerSegment and RepeatPerSegment, which this stub lacks.
        /// </summary>
        Stretch = 0,
        Tile = 1
    }

    public class LineRenderer : Renderer
    {
        private List<Vector3> m_Positions = new List<Vector3>();

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public int numCapVertices { get; set; }
        public bool loop { get; set; }
        public LineTextureMode textureMode { get; set; }

        // Growing the count adds points at the origin; shrinking drops the last ones.
        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                if (value < 0) value = 0;
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }

        public void SetPositions(Vector3[] positions)
        {
            int n = System.Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) m_Positions[i] = positions[i];
        }
    }

    /// <summary>
    /// This stub has no members of its own, while Unity's TrailRenderer has time, widths, colors
    /// and Clear, among others.
    /// </summary>
    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity also has TwoSided and ShadowsOnly, which are missing here.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
