// Stand-in for UnityEngine (Unity engine): LayerMask. Holds only what src/ calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Layer names come from a small fixed table: Unity's built-in layers, then the project's own
    /// layers in the slots after them (the project's TagManager is not here).
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        private static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
            // The project's layers. 11 is pinned by ActorObj.EnterGhostLayer (it switches to 11
            // and compares names with "Ghost"); the others only need distinct slots.
            s_Names[8] = "Actor";
            s_Names[9] = "ActorPlayer";
            s_Names[10] = "Map";
            s_Names[11] = "Ghost";
            s_Names[12] = "Trap";
            s_Names[13] = "Summoned";
            s_Names[14] = "SummonedNoBullet";
            s_Names[15] = "MapItem";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.m_Mask = intVal;
            return m;
        }

        /// <summary>The layer index of a name, or -1 when the table has no such name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            for (int i = 0; i < s_Names.Length; i++)
            {
                if (s_Names[i] == layerName) return i;
            }
            return -1;
        }

        /// <summary>The name of a layer index, or "" when the slot is empty.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_Names.Length) return "";
            return s_Names[layer] ?? "";
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
