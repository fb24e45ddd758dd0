// Stand-in for Unity's EventSystem (UnityEngine.EventSystems). Holds only what src/ calls. Nothing is drawn, so
// RaycastAll finds nothing under any point. EventSystem.current is the last event system to be enabled (or the
// one assigned to it). SetSelectedGameObject tells the Selectables on the old object OnDeselect and those on the
// new object OnSelect, as Unity's select/deselect events do.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Tracks enabled event systems in a static list and passes selection changes only to active,
    /// enabled Selectable components, whereas Unity tells every component on the object that
    /// handles select or deselect events.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_Selecting;

        /// <summary>
        /// Unity returns the first enabled system instead, and its setter logs an error for a
        /// system it does not know rather than adding it.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                for (int i = s_EventSystems.Count - 1; i >= 0; i--)
                {
                    if (s_EventSystems[i] == null)
                    {
                        s_EventSystems.RemoveAt(i);
                        continue;
                    }
                    return s_EventSystems[i];
                }
                return null;
            }
            set
            {
                s_EventSystems.Remove(value);
                if (value != null)
                {
                    s_EventSystems.Add(value);
                }
            }
        }

        internal override void StandInEnable()
        {
            s_EventSystems.Remove(this);
            s_EventSystems.Add(this);
            base.StandInEnable();
        }

        internal override void StandInDisable()
        {
            s_EventSystems.Remove(this);
            base.StandInDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + (selected == null ? "null" : selected.name) + "while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected)
            {
                return;
            }
            m_Selecting = true;
            try
            {
                var eventData = new BaseEventData(this);
                GameObject previous = m_CurrentSelected;
                if (previous != null)
                {
                    foreach (Selectable s in previous.GetComponents<Selectable>())
                    {
                        if (s.isActiveAndEnabled)
                        {
                            s.OnDeselect(eventData);
                        }
                    }
                }
                m_CurrentSelected = selected;
                if (selected != null)
                {
                    foreach (Selectable s in selected.GetComponents<Selectable>())
                    {
                        if (s.isActiveAndEnabled)
                        {
                            s.OnSelect(eventData);
                        }
                    }
                }
            }
            finally
            {
                m_Selecting = false;
            }
        }

        internal bool alreadySelecting
        {
            get { return m_Selecting; }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
