// Stand-in for Unity's Input System package (UnityEngine.InputSystem): InputControl, InputControl<T>,
// InputDevice. Holds only what src/ calls; values are set by StandIn.InputDriver, never by hardware.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal string m_Name;
        internal InputControl m_Parent;
        internal InputDevice m_Device;
        internal readonly List<InputControl> m_Children = new List<InputControl>();

        public string name
        {
            get { return m_Name; }
        }

        /// <summary>e.g. "/Gamepad/dpad/up".</summary>
        public string path
        {
            get
            {
                if (m_Parent == null)
                {
                    return "/" + m_Name;
                }
                return m_Parent.path + "/" + m_Name;
            }
        }

        internal abstract object ValueObject { get; }

        /// <summary>How far the control is actuated (0 = at rest).</summary>
        internal abstract float Magnitude { get; }

        /// <summary>Stores the value without touching parents or children.</summary>
        internal abstract void StoreValue(object value);

        /// <summary>After this control was set: pushes the value down to its children.</summary>
        internal virtual void PushToChildren()
        {
        }

        /// <summary>After a child was set: recomputes this control's value from its children.</summary>
        internal virtual void PullFromChildren(InputControl changedChild)
        {
        }

        internal T AddChild<T>(T child, string childName) where T : InputControl
        {
            child.m_Name = childName;
            child.m_Parent = this;
            child.m_Device = m_Device;
            m_Children.Add(child);
            return child;
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue m_Value;

        public TValue ReadValue()
        {
            return m_Value;
        }

        internal override object ValueObject
        {
            get { return m_Value; }
        }

        internal override void StoreValue(object value)
        {
            m_Value = value is TValue v ? v : default(TValue);
        }
    }

    public abstract class InputDevice : InputControl
    {
        internal readonly Dictionary<string, InputControl> m_Lookup = new Dictionary<string, InputControl>();

        internal InputDevice()
        {
            m_Device = this;
        }

        internal override object ValueObject
        {
            get { return null; }
        }

        internal override float Magnitude
        {
            get { return 0f; }
        }

        internal override void StoreValue(object value)
        {
        }

        /// <summary>Adds a direct control and registers it (and its children) under their paths.</summary>
        internal T AddControl<T>(T control, string controlName, params string[] aliases) where T : InputControl
        {
            control.m_Device = this;
            AddChild(control, controlName);
            Register(controlName, control);
            foreach (string alias in aliases)
            {
                Register(alias, control);
            }
            return control;
        }

        private void Register(string key, InputControl control)
        {
            m_Lookup[key.ToLowerInvariant()] = control;
            foreach (InputControl child in control.m_Children)
            {
                child.m_Device = this;
                Register(key + "/" + child.m_Name, child);
            }
        }

        /// <summary>Finds a control by its path below the device, e.g. "dpad/up" (case-insensitive).</summary>
        internal virtual InputControl FindControl(string controlPath)
        {
            InputControl control;
            m_Lookup.TryGetValue(controlPath.ToLowerInvariant(), out control);
            return control;
        }
    }
}
