// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI (UI text) and TextMeshPro (world-space
// text). They hold the text and its settings; nothing is drawn or laid out.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        public float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public TMP_FontAsset font { get; set; }

        public FontStyles fontStyle { get; set; }

        public TextOverflowModes overflowMode { get; set; }

        public bool enableWordWrapping { get; set; } = true;

        /// <summary>
        /// Whether the laid-out text was cut off. Nothing is laid out here, so it stays false
        /// unless the host sets it.
        /// </summary>
        public bool isTextTruncated { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
