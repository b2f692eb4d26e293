// Stand-in for TextMesh Pro's text components (plugin not available here): hold the text, size and alignment set; no mesh is built.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions
    {
        Left = 1,
        Center = 2,
        Right = 4,
        Justified = 8,
        Flush = 16,
        Geometry = 32
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516
    }

    public struct TMP_LinkInfo
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = string.Empty;
        private TextAlignmentOptions m_Alignment = TextAlignmentOptions.TopLeft;
        private TMP_TextInfo m_TextInfo = new TMP_TextInfo();

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public float fontSize { get; set; } = 36f;
        public float fontSizeMax { get; set; } = 72f;

        public TextAlignmentOptions alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        // The horizontal part of alignment, as in TextMesh Pro: its low byte.
        public HorizontalAlignmentOptions horizontalAlignment
        {
            get { return (HorizontalAlignmentOptions)((int)m_Alignment & 0xFF); }
            set { m_Alignment = (TextAlignmentOptions)(((int)m_Alignment & 0xFF00) | (int)value); }
        }

        public TMP_TextInfo textInfo
        {
            get { return m_TextInfo; }
        }

        // No layout is made, so textInfo stays without links.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        // No glyphs are laid out, so no link is ever under the pointer.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
