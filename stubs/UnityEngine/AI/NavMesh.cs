// Stand-in for Unity's navigation (UnityEngine.AI: NavMesh, NavMeshBuildSettings, NavMeshHit,
// NavMeshCollectGeometry, ObstacleAvoidanceType). Holds only what src/ calls. There is no mesh: areas are Unity's
// built-in ones, and the agent types are the project's four (index 0 plus one per actor size, ids 0..3).
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0
    }

    public enum NavMeshCollectGeometry
    {
        PhysicsColliders = 1
    }

    public struct NavMeshBuildSettings
    {
        private int m_AgentTypeID;

        public int agentTypeID
        {
            get { return m_AgentTypeID; }
            set { m_AgentTypeID = value; }
        }
    }

    public struct NavMeshHit
    {
        internal Vector3 m_Position;
        internal float m_Distance;
        internal bool m_Hit;
    }

    public static class NavMesh
    {
        // Unity's built-in areas, by index.
        private static readonly string[] s_Areas = { "Walkable", "Not Walkable", "Jump" };

        // Agent-type settings: index 0 is the default agent, 1..3 one per ActorSize (Small, Medium, Big).
        private const int k_SettingsCount = 4;

        public static int GetAreaFromName(string areaName)
        {
            for (int i = 0; i < s_Areas.Length; i++)
            {
                if (string.Equals(s_Areas[i], areaName, StringComparison.Ordinal))
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetSettingsCount()
        {
            return k_SettingsCount;
        }

        public static NavMeshBuildSettings GetSettingsByIndex(int index)
        {
            var settings = new NavMeshBuildSettings();
            // Unity answers an out-of-range index with an agent type of -1.
            settings.agentTypeID = index >= 0 && index < k_SettingsCount ? index : -1;
            return settings;
        }
    }
}
