// Stand-in for URP's Light2D (UnityEngine.Rendering.Universal). Holds only what src/ calls: intensity and colour
// are kept, nothing is lit.
namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : MonoBehaviour
    {
        private float m_Intensity = 1f;
        private Color m_Color = new Color(1f, 1f, 1f, 1f);

        public float intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
