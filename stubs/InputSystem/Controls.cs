// Stand-in for Unity's Input System package (UnityEngine.InputSystem.Controls): axis, button, key,
// Vector2, stick and d-pad controls. Holds only what src/ calls; values are set by StandIn.InputDriver.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal override float Magnitude
        {
            get { return Math.Abs(m_Value); }
        }
    }

    public class ButtonControl : AxisControl
    {
        /// <summary>
        /// The press point is fixed here; the Input System uses a control's own pressPoint when
        /// set, else InputSettings.defaultButtonPressPoint, which is 0.5 by default.
        /// </summary>
        internal const float PressPoint = 0.5f;

        internal int m_PressedFrame = -1;
        internal int m_ReleasedFrame = -1;

        public bool isPressed
        {
            get { return m_Value >= PressPoint; }
        }

        public bool wasPressedThisFrame
        {
            get { return m_PressedFrame == StandInInputState.CurrentFrame; }
        }

        public bool wasReleasedThisFrame
        {
            get { return m_ReleasedFrame == StandInInputState.CurrentFrame; }
        }

        internal override void StoreValue(object value)
        {
            bool wasPressed = isPressed;
            base.StoreValue(value);
            if (!wasPressed && isPressed)
            {
                m_PressedFrame = StandInInputState.FrameOfNextChange;
            }
            else if (wasPressed && !isPressed)
            {
                m_ReleasedFrame = StandInInputState.FrameOfNextChange;
            }
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; protected set; }
        public AxisControl y { get; protected set; }

        // Sticks and d-pads also have up/down/left/right half-axes as buttons.
        internal ButtonControl m_Up;
        internal ButtonControl m_Down;
        internal ButtonControl m_Left;
        internal ButtonControl m_Right;

        public Vector2Control()
        {
            x = AddChild(new AxisControl(), "x");
            y = AddChild(new AxisControl(), "y");
        }

        internal void AddDirections()
        {
            m_Up = AddChild(new ButtonControl(), "up");
            m_Down = AddChild(new ButtonControl(), "down");
            m_Left = AddChild(new ButtonControl(), "left");
            m_Right = AddChild(new ButtonControl(), "right");
        }

        internal override float Magnitude
        {
            get { return m_Value.magnitude; }
        }

        internal override void PushToChildren()
        {
            x.StoreValue(m_Value.x);
            y.StoreValue(m_Value.y);
            if (m_Up != null)
            {
                m_Up.StoreValue(Math.Max(0f, m_Value.y));
                m_Down.StoreValue(Math.Max(0f, -m_Value.y));
                m_Left.StoreValue(Math.Max(0f, -m_Value.x));
                m_Right.StoreValue(Math.Max(0f, m_Value.x));
            }
        }

        internal override void PullFromChildren(InputControl changedChild)
        {
            if (changedChild == x || changedChild == y || m_Up == null)
            {
                m_Value = new Vector2(x.m_Value, y.m_Value);
            }
            else
            {
                // Pressing two adjacent directions gives a vector such as (1, 1) here, while the
                // Input System's DpadControl normalizes diagonals to length 1.
                m_Value = new Vector2(m_Right.m_Value - m_Left.m_Value, m_Up.m_Value - m_Down.m_Value);
            }
            PushToChildren();
        }
    }

    public class StickControl : Vector2Control
    {
        public ButtonControl up { get { return m_Up; } }
        public ButtonControl down { get { return m_Down; } }
        public ButtonControl left { get { return m_Left; } }
        public ButtonControl right { get { return m_Right; } }

        public StickControl()
        {
            AddDirections();
        }
    }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get { return m_Up; } }
        public ButtonControl down { get { return m_Down; } }
        public ButtonControl left { get { return m_Left; } }
        public ButtonControl right { get { return m_Right; } }

        public DpadControl()
        {
            AddDirections();
        }
    }
}
