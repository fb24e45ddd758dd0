// Stand-in for Unity's text layout (UnityEngine: TextGenerator, TextGenerationSettings). Holds only what src/
// calls. There are no fonts: a character is half the font size wide and a line is the font size times the line
// spacing high, which is enough for the sizes src/ derives from it.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        internal int m_FontSize;
        internal float m_LineSpacing;
        internal Vector2 m_GenerationExtents;
    }

    public sealed class TextGenerator
    {
        public TextGenerator()
        {
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longest = 0;
            foreach (string line in Lines(str))
            {
                if (line.Length > longest)
                {
                    longest = line.Length;
                }
            }
            return longest * FontSize(settings) * 0.5f;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0f;
            }
            float spacing = settings.m_LineSpacing > 0f ? settings.m_LineSpacing : 1f;
            float width = settings.m_GenerationExtents.x;
            float charWidth = FontSize(settings) * 0.5f;
            int lines = 0;
            foreach (string line in Lines(str))
            {
                // Lines wider than the extents wrap.
                if (width > 0f && charWidth > 0f)
                {
                    int perLine = Mathf.Max(1, (int)(width / charWidth));
                    lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
                }
                else
                {
                    lines += 1;
                }
            }
            return lines * FontSize(settings) * spacing;
        }

        private static int FontSize(TextGenerationSettings settings)
        {
            return settings.m_FontSize > 0 ? settings.m_FontSize : 14;
        }

        private static string[] Lines(string str)
        {
            return (str ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        }
    }
}
