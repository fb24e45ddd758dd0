// Stand-in for UnityEngine (Unity engine): Behaviour. Holds only what src/ calls.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        /// <summary>Enabling or disabling calls OnEnable/OnDisable when the object is active, as Unity does.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                StandIn.Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken; }
        }

        internal override bool IsEnabledForLifecycle
        {
            get { return m_Enabled; }
        }
    }
}
