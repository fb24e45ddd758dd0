// Stand-in for Unity's renderers (UnityEngine: Renderer, SpriteRenderer, LineRenderer, ParticleSystemRenderer).
// Holds only what src/ calls. Nothing is drawn: the values set are kept and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private int m_SortingLayerID;
        private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// This stub keeps any int, whereas Unity limits a renderer's sorting order to the range
        /// -32768 through 32767.
        /// </summary>
        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return SortingLayers.IdToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayers.NameToId(value); }
        }

        public Material sharedMaterial { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        private Color m_Color = new Color(1f, 1f, 1f, 1f);

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool flipX { get; set; }
    }

    public enum LineTextureMode
    {
        Tile = 1
    }

    public class LineRenderer : Renderer
    {
        private List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };
        private Color m_StartColor = new Color(1f, 1f, 1f, 1f);
        private Color m_EndColor = new Color(1f, 1f, 1f, 1f);

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                int count = value < 0 ? 0 : value;
                while (m_Positions.Count > count)
                {
                    m_Positions.RemoveAt(m_Positions.Count - 1);
                }
                while (m_Positions.Count < count)
                {
                    m_Positions.Add(Vector3.zero);
                }
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // Unity logs and ignores an index outside positionCount.
            if (index < 0 || index >= m_Positions.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public Color endColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }

        public LineTextureMode textureMode { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    // Sorting layers are project settings in Unity; here "Default" is id 0 and any other name gets the next id
    // the first time it is named, so sortingLayerName and sortingLayerID stay consistent with each other.
    internal static class SortingLayers
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, int> s_NameToId = new Dictionary<string, int> { { "Default", 0 } };
        private static readonly Dictionary<int, string> s_IdToName = new Dictionary<int, string> { { 0, "Default" } };

        internal static int NameToId(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            lock (s_Lock)
            {
                int id;
                if (!s_NameToId.TryGetValue(name, out id))
                {
                    id = s_NameToId.Count;
                    s_NameToId[name] = id;
                    s_IdToName[id] = name;
                }
                return id;
            }
        }

        internal static string IdToName(int id)
        {
            lock (s_Lock)
            {
                string name;
                return s_IdToName.TryGetValue(id, out name) ? name : string.Empty;
            }
        }
    }
}
