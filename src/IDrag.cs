using UnityEngine.EventSystems;

namespace Dradavio
{
    /// <summary>
    /// A UI object that can be dragged: it receives the begin, drag and end pointer events.
    /// </summary>
    public interface IDrag : IBeginDragHandler, IDragHandler, IEndDragHandler
    {
    }
}
