// Stand-in for the engine's UnityEngine.UI.Image: a UI graphic showing a sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Tiled
        }

        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }

        public Type type { get; set; }
    }
}
