// Stand-in for UnityEngine.UI.Text (engine): a label's string, size and style; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize = 14;
        public FontStyle fontStyle = FontStyle.Normal;

        // Width of one line at half the font size per character, as no font is loaded.
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in (text ?? "").Split('\n'))
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * fontSize * 0.5f;
            }
        }
    }
}
