// Stand-in for the NavMeshComponents package's NavMeshSurface and NavMeshModifier (UnityEngine.AI). Holds only
// what src/ calls. BuildNavMesh builds nothing; it marks the surface as carrying a mesh for its agent type, which
// is what lets a NavMeshAgent of that type sit on it (NavMeshAgent.navMeshOwner).
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
        private static readonly List<NavMeshSurface> s_Built = new List<NavMeshSurface>();

        public int agentTypeID { get; set; }

        public int defaultArea { get; set; }

        public NavMeshCollectGeometry useGeometry { get; set; }

        public bool hideEditorLogs { get; set; }

        public void BuildNavMesh()
        {
            s_Built.Remove(this);
            s_Built.Add(this);
        }

        // The most recently built live, enabled surface for this agent type, or null.
        internal static NavMeshSurface FindFor(int agentTypeID)
        {
            for (int i = s_Built.Count - 1; i >= 0; i--)
            {
                NavMeshSurface s = s_Built[i];
                if (s == null)
                {
                    s_Built.RemoveAt(i);
                    continue;
                }
                if (s.agentTypeID == agentTypeID && s.isActiveAndEnabled)
                {
                    return s;
                }
            }
            return null;
        }
    }

    public class NavMeshModifier : MonoBehaviour
    {
        public bool overrideArea { get; set; }

        public int area { get; set; }
    }
}
