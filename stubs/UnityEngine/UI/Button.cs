// Stand-in for Unity's Button (UnityEngine.UI). Holds only what src/ calls. A click (OnPointerClick, which a test
// or harness may call with `new PointerEventData(EventSystem.current)`) invokes onClick when the button is active,
// enabled and interactable, as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Listeners are added at run time, and Instantiate does not copy run-time listeners: a copy gets its own event.
        [NonSerialized]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !IsInteractableInternal())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }
}
