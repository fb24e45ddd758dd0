// Stand-in for Unity's Camera and Ray (UnityEngine). Holds only what src/ calls. A camera is orthographic and
// looks along +z without rotation; the screen is Screen.width x Screen.height and the camera draws into its
// normalized viewport rect, so the world/viewport/screen conversions are the plain linear maps of such a camera.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        internal Vector3 m_Origin;
        internal Vector3 m_Direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }
    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> s_AllCameras = new List<Camera>();

        private float m_OrthographicSize = 5f;
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera on an active object, in the order the cameras woke.</summary>
        public static Camera main
        {
            // Unity returns the first enabled camera tagged MainCamera, but this stub ignores tags
            // and takes any active, enabled camera.
            get
            {
                lock (s_AllCameras)
                {
                    for (int i = 0; i < s_AllCameras.Count; i++)
                    {
                        Camera c = s_AllCameras[i];
                        if (c == null)
                        {
                            // Destroyed: forget it.
                            s_AllCameras.RemoveAt(i);
                            i--;
                            continue;
                        }
                        if (c.isActiveAndEnabled)
                        {
                            return c;
                        }
                    }
                    return null;
                }
            }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float halfHeight = m_OrthographicSize;
            float halfWidth = m_OrthographicSize * Aspect();
            float vx = halfWidth != 0f ? ((position.x - cam.x) / halfWidth + 1f) * 0.5f : 0.5f;
            float vy = halfHeight != 0f ? ((position.y - cam.y) / halfHeight + 1f) * 0.5f : 0.5f;
            return new Vector3(vx, vy, position.z - cam.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect px = PixelRect();
            return new Vector3(px.x + v.x * px.width, px.y + v.y * px.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            Rect px = PixelRect();
            float vx = px.width != 0f ? (position.x - px.x) / px.width : 0.5f;
            float vy = px.height != 0f ? (position.y - px.y) / px.height : 0.5f;
            float halfHeight = m_OrthographicSize;
            float halfWidth = m_OrthographicSize * Aspect();
            return new Vector3(cam.x + (vx * 2f - 1f) * halfWidth, cam.y + (vy * 2f - 1f) * halfHeight, cam.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            // The ray starts at the camera's own depth here, while Unity starts it on the camera's
            // near clip plane.
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f));
            return new Ray(origin, new Vector3(0f, 0f, 1f));
        }

        internal override void StandInAwake()
        {
            lock (s_AllCameras)
            {
                if (!s_AllCameras.Contains(this))
                {
                    s_AllCameras.Add(this);
                }
            }
        }

        internal override void StandInDestroy()
        {
            lock (s_AllCameras)
            {
                s_AllCameras.Remove(this);
            }
        }

        private Rect PixelRect()
        {
            float w = Screen.width;
            float h = Screen.height;
            return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
        }

        private float Aspect()
        {
            Rect px = PixelRect();
            return px.height != 0f ? px.width / px.height : 1f;
        }
    }
}
