// Stand-in for NavMeshPlus's NavMeshCollectSources2d (NavMeshComponents.Extensions). src/ only adds it to a
// surface's object; there is no mesh to collect for, so it holds nothing.
using UnityEngine;

namespace NavMeshComponents.Extensions
{
    public class NavMeshCollectSources2d : MonoBehaviour
    {
    }
}
