// Stand-in for Unity's 2D physics (UnityEngine: Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D,
// Physics2D, RaycastHit2D, Collision2D). Holds only what src/ calls. There is no physics world: colliders keep
// their shape values and report bounds around their transform, queries find nothing, and a Rigidbody2D moves its
// transform directly.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public Bounds bounds
        {
            get
            {
                Vector3 p = transform.position;
                Vector2 o = offset;
                Vector2 s = ShapeSize();
                return new Bounds(new Vector3(p.x + o.x, p.y + o.y, p.z), new Vector3(s.x, s.y, 0f));
            }
        }

        // Size of the collider's shape, unscaled; the base class has none.
        internal virtual Vector2 ShapeSize()
        {
            return Vector2.zero;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector2 ShapeSize()
        {
            return m_Size;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Vector2 ShapeSize()
        {
            return new Vector2(m_Radius * 2f, m_Radius * 2f);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 position
        {
            get { return transform.position; }
            set
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(value.x, value.y, p.z);
            }
        }

        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }
    }

    public struct RaycastHit2D
    {
        private Vector2 m_Point;
        internal Collider2D m_Collider;

        public Vector2 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }
    }

    public class Collision2D
    {
        internal GameObject m_GameObject;

        internal Collision2D()
        {
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }
    }

    public class Physics2D
    {
        /// <summary>Every layer collides with every layer, as in a new Unity project.</summary>
        public static int GetLayerCollisionMask(int layer)
        {
            return -1;
        }

        public static void SyncTransforms()
        {
        }

        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
        {
            return new RaycastHit2D[0];
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D[0];
        }
    }
}
