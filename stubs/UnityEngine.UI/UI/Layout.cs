// Stand-in for the engine's UnityEngine.UI layout components: LayoutElement, GridLayoutGroup and
// AspectRatioFitter. They only hold their settings; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }

        /// <summary>-1 means not set.</summary>
        public float minWidth { get; set; } = -1f;

        /// <summary>-1 means not set.</summary>
        public float minHeight { get; set; } = -1f;

        /// <summary>-1 means not set.</summary>
        public float preferredWidth { get; set; } = -1f;

        /// <summary>-1 means not set.</summary>
        public float preferredHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Corner
        {
            UpperLeft = 0
        }

        public enum Axis
        {
            Horizontal = 0
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1
        }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }

        public Corner startCorner { get; set; }

        public Axis startAxis { get; set; }

        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;

        public Constraint constraint { get; set; }

        private int count = 2;

        /// <summary>Rows or columns the constraint fixes; at least 1.</summary>
        public int constraintCount
        {
            get => count;
            set => count = value < 1 ? 1 : value;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
    }
}
