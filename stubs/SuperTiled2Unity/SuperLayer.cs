// Stand-in for SuperTiled2Unity. Holds only what src/ calls: the layer component types, no data.
using UnityEngine;

namespace SuperTiled2Unity
{
    public class SuperLayer : MonoBehaviour
    {
    }

    public class SuperTileLayer : SuperLayer
    {
    }
}
