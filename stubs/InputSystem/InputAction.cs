// Stand-in for Unity's Input System package (UnityEngine.InputSystem): InputAction, its bindings and
// callbacks. Holds only what src/ calls. An enabled action hears the controls its bindings name when
// StandIn.InputDriver changes them: it raises started+performed when a bound control is actuated,
// performed again when the value changes (Value/PassThrough actions), and canceled when every bound
// control is back at rest (or the action is disabled while in progress).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value = 0,
        Button = 1,
        PassThrough = 2,
    }

    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string interactions { get; set; }
        public string processors { get; set; }
        public string groups { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction m_Action;
            internal InputControl m_Control;
            internal object m_Value;

            public InputAction action
            {
                get { return m_Action; }
            }

            public InputControl control
            {
                get { return m_Control; }
            }

            /// <summary>The action's value; default when the value is of another type or the action was canceled.</summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                // A value of another type gives default here, whereas Unity throws
                // InvalidOperationException when TValue does not match the control's value type.
                if (m_Value is TValue v)
                {
                    return v;
                }
                return default(TValue);
            }
        }

        private readonly string m_Name;
        private readonly InputActionType m_Type;
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        private bool m_Enabled;
        private bool m_InProgress;
        private object m_Value;
        private InputControl m_ActiveControl;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = default(InputActionType), string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            m_Name = name;
            m_Type = type;
            if (!string.IsNullOrEmpty(binding))
            {
                // interactions and processors are stored but never applied when the action is
                // evaluated, so a "hold" interaction or a "normalize" processor has no effect
                // here, unlike Unity; expectedControlType is ignored, whereas Unity keeps it in
                // the action's expectedControlType.
                m_Bindings.Add(new InputBinding { path = binding, interactions = interactions, processors = processors });
            }
        }

        public string name
        {
            get { return m_Name; }
        }

        public InputActionType type
        {
            get { return m_Type; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
        }

        public ReadOnlyArray<InputBinding> bindings
        {
            get { return new ReadOnlyArray<InputBinding>(m_Bindings.ToArray()); }
        }

        public void Enable()
        {
            if (m_Enabled)
            {
                return;
            }
            m_Enabled = true;
            // Enabling only registers the action. Unity's Value actions also run an initial state
            // check, so a control that is already actuated at Enable triggers them. Here nothing
            // is raised until a bound control changes.
            StandInInputState.AddEnabled(this);
        }

        public void Disable()
        {
            if (!m_Enabled)
            {
                return;
            }
            m_Enabled = false;
            StandInInputState.RemoveEnabled(this);
            if (m_InProgress)
            {
                m_InProgress = false;
                Raise(canceled, "canceled", m_ActiveControl, null);
            }
            m_ActiveControl = null;
            m_Value = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            // A mismatched TValue gives default here rather than Unity's
            // InvalidOperationException; after a cancel the stored value is the type's default,
            // e.g. Vector2.zero, and after Disable it is null, which also reads as default.
            return m_Value is TValue v ? v : default(TValue);
        }

        /// <summary>Engine.Reset (a fresh process): the action is no longer enabled, and nothing is raised.</summary>
        internal void DropOnReset()
        {
            m_Enabled = false;
            m_InProgress = false;
            m_ActiveControl = null;
            m_Value = null;
        }

        // ---- evaluation (internal) ----

        private struct Reading
        {
            public object Value;
            public float Magnitude;
            public InputControl Control;
            public bool Touched;
        }

        /// <summary>Re-evaluates the action after the controls in changed were set.</summary>
        internal void OnControlsChanged(HashSet<InputControl> changed)
        {
            if (!m_Enabled)
            {
                return;
            }
            List<Reading> readings = Read(changed);
            bool touched = false;
            foreach (Reading r in readings)
            {
                touched |= r.Touched;
            }
            if (!touched)
            {
                return;
            }
            // The control just changed wins while actuated; otherwise the most actuated bound control.
            Reading? best = null;
            // In Unity, disambiguation lets the most actuated bound control drive the action. Here
            // a just-changed control that is actuated wins even when it is weaker: a stick moved
            // to 0.3 while a d-pad is held at 1 becomes the value. Magnitude decides only when no
            // changed control is actuated.
            foreach (Reading r in readings)
            {
                if (r.Magnitude > 0f && r.Touched)
                {
                    best = r;
                    break;
                }
            }
            if (best == null)
            {
                foreach (Reading r in readings)
                {
                    if (r.Magnitude > 0f && (best == null || r.Magnitude > best.Value.Magnitude))
                    {
                        best = r;
                    }
                }
            }
            if (m_Type == InputActionType.PassThrough)
            {
                Reading r = best ?? FirstTouched(readings);
                m_Value = r.Value;
                m_ActiveControl = r.Control;
                Raise(performed, "performed", r.Control, r.Value);
                return;
            }
            // The press point is fixed here at 0.5 for Button actions and 0 for Value actions;
            // Unity takes a button's press point from the control or from its settings, and a
            // configured press point is not consulted in this stub.
            float threshold = m_Type == InputActionType.Button ? 0.5f : 0f;
            if (best != null && best.Value.Magnitude > threshold)
            {
                Reading r = best.Value;
                bool changedValue = !Equals(r.Value, m_Value);
                m_ActiveControl = r.Control;
                m_Value = r.Value;
                if (!m_InProgress)
                {
                    m_InProgress = true;
                    Raise(started, "started", r.Control, r.Value);
                    Raise(performed, "performed", r.Control, r.Value);
                }
                else if (changedValue && m_Type == InputActionType.Value)
                {
                    Raise(performed, "performed", r.Control, r.Value);
                }
            }
            else if (m_InProgress)
            {
                m_InProgress = false;
                Reading r = FirstTouched(readings);
                object rest = r.Value == null ? null : Activator.CreateInstance(r.Value.GetType());
                m_Value = rest;
                Raise(canceled, "canceled", r.Control ?? m_ActiveControl, rest);
                m_ActiveControl = null;
            }
        }

        private static Reading FirstTouched(List<Reading> readings)
        {
            foreach (Reading r in readings)
            {
                if (r.Touched)
                {
                    return r;
                }
            }
            return readings.Count > 0 ? readings[0] : default(Reading);
        }

        private List<Reading> Read(HashSet<InputControl> changed)
        {
            var readings = new List<Reading>();
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                InputBinding binding = m_Bindings[i];
                if (binding.isPartOfComposite)
                {
                    continue;
                }
                if (binding.isComposite)
                {
                    var parts = new List<KeyValuePair<string, InputControl>>();
                    for (int j = i + 1; j < m_Bindings.Count && m_Bindings[j].isPartOfComposite; j++)
                    {
                        parts.Add(new KeyValuePair<string, InputControl>(m_Bindings[j].name ?? string.Empty, StandInInputState.Resolve(m_Bindings[j].path)));
                    }
                    readings.Add(ReadComposite(binding.path, parts, changed));
                    continue;
                }
                InputControl control = StandInInputState.Resolve(binding.path);
                if (control == null)
                {
                    continue;
                }
                readings.Add(new Reading
                {
                    Value = control.ValueObject,
                    Magnitude = control.Magnitude,
                    Control = control,
                    Touched = changed.Contains(control),
                });
            }
            return readings;
        }

        private static Reading ReadComposite(string composite, List<KeyValuePair<string, InputControl>> parts, HashSet<InputControl> changed)
        {
            var reading = new Reading();
            float up = 0f, down = 0f, left = 0f, right = 0f, negative = 0f, positive = 0f, button = 0f;
            bool modifiersHeld = true;
            foreach (KeyValuePair<string, InputControl> part in parts)
            {
                InputControl control = part.Value;
                if (control == null)
                {
                    continue;
                }
                if (changed.Contains(control))
                {
                    reading.Touched = true;
                    reading.Control = control;
                }
                float m = control.Magnitude;
                switch (part.Key.ToLowerInvariant())
                {
                    case "up": up = m; break;
                    case "down": down = m; break;
                    case "left": left = m; break;
                    case "right": right = m; break;
                    case "negative": negative = m; break;
                    case "positive": positive = m; break;
                    case "modifier":
                    case "modifier1":
                    case "modifier2":
                        modifiersHeld &= m >= 0.5f;
                        break;
                    default: button = Math.Max(button, m); break;
                }
            }
            string kind = (composite ?? string.Empty).ToLowerInvariant();
            if (kind.StartsWith("2dvector", StringComparison.Ordinal) || kind.StartsWith("dpad", StringComparison.Ordinal))
            {
                Vector2 v = new Vector2(right - left, up - down);
                if (v.magnitude > 1f)
                {
                    v = v.normalized;
                }
                reading.Value = v;
                reading.Magnitude = v.magnitude;
            }
            else if (kind.StartsWith("1daxis", StringComparison.Ordinal) || kind.StartsWith("axis", StringComparison.Ordinal))
            {
                float f = positive - negative;
                reading.Value = f;
                reading.Magnitude = Math.Abs(f);
            }
            else
            {
                float f = modifiersHeld ? button : 0f;
                reading.Value = f;
                reading.Magnitude = f;
            }
            return reading;
        }

        private void Raise(Action<CallbackContext> handlers, string phase, InputControl control, object value)
        {
            if (handlers == null)
            {
                return;
            }
            var context = new CallbackContext { m_Action = this, m_Control = control, m_Value = value };
            // As in Unity, a throwing callback is logged and the remaining callbacks still run.
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    ((Action<CallbackContext>)d)(context);
                }
                catch (Exception e)
                {
                    string where = control != null ? control.path : string.Empty;
                    Debug.LogError(string.Format("{0} while executing '{1}' callbacks of '{2}[{3}]'\n{4}", e.GetType().Name, phase, m_Name ?? "<Unnamed>", where, e));
                }
            }
        }

        public override string ToString()
        {
            return m_Name ?? "<Unnamed>";
        }
    }

    /// <summary>Adding bindings to an action.</summary>
    public static class InputActionSetupExtensions
    {
        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            action.m_Bindings.Add(new InputBinding { path = path, interactions = interactions, processors = processors, groups = groups });
            return new BindingSyntax(action, action.m_Bindings.Count - 1);
        }

        /// <summary>Composites: "2DVector"/"Dpad" (parts up/down/left/right), "1DAxis" (negative/positive), or a button with modifiers.</summary>
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            action.m_Bindings.Add(new InputBinding { path = composite, interactions = interactions, processors = processors, isComposite = true });
            return new CompositeSyntax(action, action.m_Bindings.Count - 1);
        }

        public struct BindingSyntax
        {
            private readonly InputAction m_Action;
            private readonly int m_Index;

            internal BindingSyntax(InputAction action, int index)
            {
                m_Action = action;
                m_Index = index;
            }

            public BindingSyntax WithGroup(string group)
            {
                InputBinding b = m_Action.m_Bindings[m_Index];
                b.groups = string.IsNullOrEmpty(b.groups) ? group : b.groups + ";" + group;
                m_Action.m_Bindings[m_Index] = b;
                return this;
            }

            public BindingSyntax WithGroups(string groups)
            {
                return WithGroup(groups);
            }

            public BindingSyntax WithName(string name)
            {
                InputBinding b = m_Action.m_Bindings[m_Index];
                b.name = name;
                m_Action.m_Bindings[m_Index] = b;
                return this;
            }
        }

        public struct CompositeSyntax
        {
            private readonly InputAction m_Action;
            private readonly int m_Index;

            internal CompositeSyntax(InputAction action, int index)
            {
                m_Action = action;
                m_Index = index;
            }

            /// <summary>Adds the part named name (e.g. "Up") bound to the control at binding.</summary>
            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                int insertAt = m_Index + 1;
                while (insertAt < m_Action.m_Bindings.Count && m_Action.m_Bindings[insertAt].isPartOfComposite)
                {
                    insertAt++;
                }
                m_Action.m_Bindings.Insert(insertAt, new InputBinding { name = name, path = binding, groups = groups, processors = processors, isPartOfComposite = true });
                return this;
            }
        }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        internal ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count
        {
            get { return m_Array == null ? 0 : m_Array.Length; }
        }

        public TValue this[int index]
        {
            get
            {
                if (m_Array == null)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return m_Array[index];
            }
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return ((IEnumerable<TValue>)(m_Array ?? new TValue[0])).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace UnityEngine.InputSystem.Layouts
{
    /// <summary>Placeholder so the namespace exists; src imports it but uses nothing from it.</summary>
    internal static class InputControlLayoutPlaceholder
    {
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>Placeholder so the namespace exists; src imports it but uses nothing from it.</summary>
    internal static class InputSystemUIPlaceholder
    {
    }
}
