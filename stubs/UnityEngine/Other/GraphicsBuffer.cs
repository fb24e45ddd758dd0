// Stand-in for Unity's GraphicsBuffer (UnityEngine). src/ only names the type (a `using static`), so it is empty.
namespace UnityEngine
{
    public sealed class GraphicsBuffer
    {
        private GraphicsBuffer()
        {
        }
    }
}
