/*
 * Forwards drag gestures on this layer to the Action_OnBeginDrag, Action_OnDrag and
 * Action_OnEndDrag callbacks, passing screen positions for begin and drag. Callbacks that are not
 * assigned are skipped, and the end callback gets no position.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    public class MapDragLayer : MonoBehaviour, IDrag
    {
        public Action<Vector2> Action_OnBeginDrag;
        public Action<Vector2> Action_OnDrag;
        public Action Action_OnEndDrag;

        public void OnBeginDrag(PointerEventData eventData)
        {
            Action_OnBeginDrag?.Invoke(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Action_OnDrag?.Invoke(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Action_OnEndDrag?.Invoke();
        }
    }
}
