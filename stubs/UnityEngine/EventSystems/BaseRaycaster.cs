// Stand-in for Unity's BaseRaycaster (UnityEngine.EventSystems). Holds only what src/ and GraphicRaycaster need.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }
    }
}
