// Stand-in for UnityEngine (Unity engine): Component. Holds only what src/ calls, plus the
// internal lifecycle hooks the stand-in's frame loop (StandIn.Engine) drives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // Lifecycle state kept by StandIn.Engine.
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;
        internal bool m_Registered;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return (object)m_GameObject == null ? null : m_GameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            return m_GameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInParent<T>(includeInactive);
        }

        // ---- Stand-in hooks (internal). StandIn.Engine calls these; stand-in components of the
        // same assembly (Animator, UI, navigation ...) override them instead of Unity messages.

        /// <summary>Whether the component counts as enabled (Behaviour.enabled; always true otherwise).</summary>
        internal virtual bool IsEnabledForLifecycle
        {
            get { return true; }
        }

        /// <summary>Called once, when the component first sits on an active scene object.</summary>
        internal virtual void StandInAwake()
        {
        }

        /// <summary>Called when the component becomes enabled and active.</summary>
        internal virtual void StandInEnable()
        {
        }

        /// <summary>Called when the component stops being enabled and active.</summary>
        internal virtual void StandInDisable()
        {
        }

        /// <summary>Called once when the component is destroyed (only if it was awoken).</summary>
        internal virtual void StandInDestroy()
        {
        }

        /// <summary>
        /// Per-frame work of a stand-in component (after Update and coroutines, before LateUpdate),
        /// called while the component is enabled and active. deltaTime is the scaled frame time.
        /// </summary>
        internal virtual void StandInFrame(float deltaTime)
        {
        }
    }
}
