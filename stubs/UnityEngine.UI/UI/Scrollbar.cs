// Stand-in for the engine's UnityEngine.UI.Scrollbar: a scroll position and handle size, both kept
// within 0..1.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        private float position;
        private float handleSize = 0.2f;

        /// <summary>Scroll position, clamped to 0..1.</summary>
        public float value
        {
            get => position;
            set => position = Clamp01(value);
        }

        /// <summary>Handle size as a fraction of the bar, clamped to 0..1.</summary>
        public float size
        {
            get => handleSize;
            set => handleSize = Clamp01(value);
        }

        private static float Clamp01(float v)
        {
            return v < 0f ? 0f : (v > 1f ? 1f : v);
        }
    }
}
