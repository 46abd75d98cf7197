// Stand-in for the Unity engine: UnityEngine.RectTransform, the 2D layout rectangle of UI objects.
// Keeps anchors, pivot and size; the local position is the anchor reference point plus anchoredPosition.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        /// <summary>Anchors, pivot and size of another rectangle (used by Instantiate).</summary>
        internal void CopyLayoutFrom(RectTransform other)
        {
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
            m_Pivot = other.m_Pivot;
            m_SizeDelta = other.m_SizeDelta;
        }

        /// <summary>Size of the parent's rectangle (the screen for a canvas root, else its own size).</summary>
        private Rect ParentRect
        {
            get
            {
                RectTransform parentRect = m_Parent as RectTransform;
                if ((object)parentRect != null)
                {
                    return parentRect.rect;
                }
                return new Rect(0f, 0f, 0f, 0f);
            }
        }

        private Vector2 Size
        {
            get
            {
                RectTransform parentRect = m_Parent as RectTransform;
                if ((object)parentRect == null && (object)m_GameObject != null && m_GameObject.GetComponent<Canvas>() != null)
                {
                    return new Vector2(Screen.width, Screen.height);
                }
                Rect p = ParentRect;
                return new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
            }
        }

        /// <summary>Point of the parent (in its local space) that anchoredPosition is measured from.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(m_LocalPosition.x - reference.x, m_LocalPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                m_LocalPosition = new Vector3(reference.x + value.x, reference.y + value.y, m_LocalPosition.z);
            }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set
            {
                Vector2 a = anchoredPosition;
                m_AnchorMin = value;
                anchoredPosition = a;
            }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set
            {
                Vector2 a = anchoredPosition;
                m_AnchorMax = value;
                anchoredPosition = a;
            }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set
            {
                Vector2 a = anchoredPosition;
                m_Pivot = value;
                anchoredPosition = a;
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            // The stub only stores the value; Unity would also notify the object's components
            // through OnRectTransformDimensionsChange when the size changes, which this stub never
            // sends.
            set { m_SizeDelta = value; }
        }

        public Vector2 offsetMin
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y);
            }
            set
            {
                Vector2 current = offsetMin;
                float dx = value.x - current.x;
                float dy = value.y - current.y;
                Vector2 a = anchoredPosition;
                m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
                anchoredPosition = new Vector2(a.x + dx * (1f - m_Pivot.x), a.y + dy * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y));
            }
            set
            {
                Vector2 current = offsetMax;
                float dx = value.x - current.x;
                float dy = value.y - current.y;
                Vector2 a = anchoredPosition;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                anchoredPosition = new Vector2(a.x + dx * m_Pivot.x, a.y + dy * m_Pivot.y);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1f : 0f;
            Vector2 a = anchoredPosition;
            if (vertical)
            {
                m_AnchorMin = new Vector2(m_AnchorMin.x, anchorValue);
                m_AnchorMax = new Vector2(m_AnchorMax.x, anchorValue);
                m_SizeDelta = new Vector2(m_SizeDelta.x, size);
                a = new Vector2(a.x, end ? -inset - size * (1f - m_Pivot.y) : inset + size * m_Pivot.y);
            }
            else
            {
                m_AnchorMin = new Vector2(anchorValue, m_AnchorMin.y);
                m_AnchorMax = new Vector2(anchorValue, m_AnchorMax.y);
                m_SizeDelta = new Vector2(size, m_SizeDelta.y);
                a = new Vector2(end ? -inset - size * (1f - m_Pivot.x) : inset + size * m_Pivot.x, a.y);
            }
            anchoredPosition = a;
        }
    }
}
