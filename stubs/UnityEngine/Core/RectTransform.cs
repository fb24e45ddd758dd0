// Stand-in for UnityEngine (Unity engine): RectTransform. Holds only what src/ calls.
namespace UnityEngine
{
    /// <summary>
    /// A transform with a rectangle. Its x/y position is kept as anchoredPosition: the offset of
    /// the pivot from the anchor reference point inside the parent's rect, as in Unity; the rect
    /// is sizeDelta plus the stretched share of the parent's size.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchoredPosition = Vector2.zero;
        private float m_LocalZ;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set
            {
                // Unity keeps the rect where it is and moves the pivot inside it.
                Vector2 size = rect.size;
                Vector2 delta = value - m_Pivot;
                m_Pivot = value;
                m_AnchoredPosition += new Vector2(delta.x * size.x * m_LocalScale.x, delta.y * size.y * m_LocalScale.y);
            }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        /// <summary>The rectangle in local space: its pivot at the origin.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                RectTransform p = m_Parent as RectTransform;
                if ((object)p != null)
                {
                    Vector2 ps = p.rect.size;
                    size += new Vector2(ps.x * (m_AnchorMax.x - m_AnchorMin.x), ps.y * (m_AnchorMax.y - m_AnchorMin.y));
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The anchor reference point in the parent's local space (origin without a RectTransform parent).</summary>
        private Vector2 AnchorReference()
        {
            RectTransform p = m_Parent as RectTransform;
            if ((object)p == null)
            {
                return Vector2.zero;
            }
            Rect pr = p.rect;
            float ax = Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x);
            float ay = Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 a = AnchorReference() + m_AnchoredPosition;
            return new Vector3(a.x, a.y, m_LocalZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
            m_LocalZ = value.z;
        }

        /// <summary>Stand-in: copies the rect values of another RectTransform (used by Instantiate).</summary>
        internal void CopyRectFrom(RectTransform other)
        {
            m_AnchoredPosition = other.m_AnchoredPosition;
            m_LocalZ = other.m_LocalZ;
            m_SizeDelta = other.m_SizeDelta;
            m_Pivot = other.m_Pivot;
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
        }
    }
}
