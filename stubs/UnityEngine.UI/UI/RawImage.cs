// Stand-in for the engine's UnityEngine.UI.RawImage: a UI graphic showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
