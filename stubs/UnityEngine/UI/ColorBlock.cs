// Stand-in for Unity's ColorBlock (UnityEngine.UI). Holds only what src/ calls; a Selectable starts with Unity's
// default tints.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        private Color m_NormalColor;
        private Color m_HighlightedColor;
        private Color m_SelectedColor;

        /// <summary>
        /// Unity's defaults also set pressed and disabled tints, a multiplier of 1 and a fade of
        /// 0.1; only three tints exist here.
        /// </summary>
        internal static ColorBlock Default()
        {
            var block = new ColorBlock();
            block.m_NormalColor = new Color(1f, 1f, 1f, 1f);
            block.m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
            block.m_SelectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
            return block;
        }

        public Color normalColor
        {
            get { return m_NormalColor; }
            set { m_NormalColor = value; }
        }

        public Color highlightedColor
        {
            get { return m_HighlightedColor; }
            set { m_HighlightedColor = value; }
        }

        public Color selectedColor
        {
            get { return m_SelectedColor; }
            set { m_SelectedColor = value; }
        }
    }
}
