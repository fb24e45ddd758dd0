// Stand-in for Unity's Selectable (UnityEngine.UI). Holds only what src/ calls, with the public virtual pointer
// and selection handlers that DradavioButton overrides. Nothing is tinted; selection goes through
// EventSystem.current as in Unity (Select(), and a pointer press on an interactable selectable).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerEnterHandler
    {
        private Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
        private ColorBlock m_Colors = ColorBlock.Default();
        private Graphic m_TargetGraphic;
        private bool m_Interactable = true;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>The target graphic as an Image; unset, the Image on this object (what Unity's editor wires up).</summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Image>();
                }
                return m_TargetGraphic as Image;
            }
            set { m_TargetGraphic = value; }
        }

        // Unity's Selectable.IsInteractable: its own flag and every enabled CanvasGroup above it.
        internal bool IsInteractableInternal()
        {
            if (!m_Interactable)
            {
                return false;
            }
            Transform t = transform;
            while (t != null)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
                t = t.parent;
            }
            return true;
        }

        public void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting)
            {
                return;
            }
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            EventSystem es = EventSystem.current;
            if (IsInteractableInternal() && m_Navigation.mode != Navigation.Mode.None && es != null)
            {
                es.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
