// Stand-in for the engine's UnityEngine.UI.Text: the legacy UI text label.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string content = "";

        /// <summary>The shown string; null is kept as "".</summary>
        public string text
        {
            get => content;
            set => content = value ?? "";
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }
}
