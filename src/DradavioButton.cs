/*
 * Extends the UI Button so that each selection and pointer event is also forwarded to an optional
 * callback. The callback receives the button itself plus the event data, so one handler can serve
 * many buttons, as VolumeBar does for its drag-to-set icons.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    public class DradavioButton : Button
    {
        /// <summary>
        /// These are public delegate fields, not events, so assigning one replaces any handler set
        /// before. Each is null until set and is skipped while null.
        /// </summary>
        public Action<DradavioButton, BaseEventData> Action_OnSelect;
        public Action<DradavioButton, BaseEventData> Action_OnDeselect;
        public Action<DradavioButton, PointerEventData> Action_OnPointerEnter;
        public Action<DradavioButton, PointerEventData> Action_OnPointerExit;
        public Action<DradavioButton, PointerEventData> Action_OnPointerDown;
        public Action<DradavioButton, PointerEventData> Action_OnPointerUp;
        public Action<DradavioButton, PointerEventData> Action_OnPointerClick;

        public override void OnSelect(BaseEventData eventData)
        {
            // Base handling runs first, so the button's selection state transition has already
            // happened when the callback fires.
            base.OnSelect(eventData);
            Action_OnSelect?.Invoke(this, eventData);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            Action_OnDeselect?.Invoke(this, eventData);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            Action_OnPointerEnter?.Invoke(this, eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            Action_OnPointerExit?.Invoke(this, eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            Action_OnPointerDown?.Invoke(this, eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            Action_OnPointerUp?.Invoke(this, eventData);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Base OnPointerClick raises onClick, so onClick listeners run before
            // Action_OnPointerClick.
            base.OnPointerClick(eventData);
            Action_OnPointerClick?.Invoke(this, eventData);
        }
    }
}
