// Stand-in for Unity's Sprite (UnityEngine). Holds only what src/ calls. A blank sprite is 100x100 pixels at
// 100 pixels per unit (one world unit); whoever creates a sprite inside the stand-in may set other values.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        private float m_PixelsPerUnit = 100f;

        public Rect rect
        {
            get { return m_Rect; }
            internal set { m_Rect = value; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
            internal set { m_PixelsPerUnit = value; }
        }
    }
}
