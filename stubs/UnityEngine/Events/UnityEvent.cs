// Stand-in for Unity's events (UnityEngine.Events: UnityEventBase, UnityEvent, UnityAction). Holds only what src/
// calls. Listeners are runtime listeners only; Invoke calls them in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // src/ reads this private field by reflection (UIExt.GetListenerNumber) and asks its Count.
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        internal void AddCall(Delegate call)
        {
            if (call != null)
            {
                m_Calls.Add(call);
            }
        }

        internal void RemoveCall(Delegate call)
        {
            // As in Unity, every registration of the same target and method goes.
            m_Calls.RemoveAll(d => d.Equals(call));
        }

        internal Delegate[] CallsSnapshot()
        {
            return m_Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            // Listeners added or removed while invoking take effect from the next Invoke.
            foreach (Delegate call in CallsSnapshot())
            {
                ((UnityAction)call)();
            }
        }
    }
}
