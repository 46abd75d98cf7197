// Stand-in for the engine's UnityEngine.UI.Graphic and MaskableGraphic: the base of every drawn
// UI element, holding its colour, material and whether it takes pointer hits.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
