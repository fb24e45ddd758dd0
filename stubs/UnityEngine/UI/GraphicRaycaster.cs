// Stand-in for Unity's GraphicRaycaster (UnityEngine.UI). Holds only what src/ calls. Nothing is drawn, so a
// raycast hits no graphic and appends nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }

        /// <summary>None for a screen-space-overlay canvas, otherwise the main camera.</summary>
        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    return null;
                }
                return Camera.main;
            }
        }
    }
}
