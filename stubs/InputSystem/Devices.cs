// Stand-in for Unity's Input System package (UnityEngine.InputSystem): Pointer, Mouse, Keyboard, Gamepad.
// Holds only what src/ calls. A keyboard and a mouse are connected from the start, a gamepad only once
// StandIn.InputDriver connects one (or sets one of its controls).
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Pointer : InputDevice
    {
        public Vector2Control position { get; protected set; }
        public Vector2Control delta { get; protected set; }
        public ButtonControl press { get; protected set; }

        internal Pointer()
        {
            position = AddControl(new Vector2Control(), "position");
            delta = AddControl(new Vector2Control(), "delta");
        }
    }

    public class Mouse : Pointer
    {
        public static Mouse current
        {
            // Mouse.current is never null here until StandIn.InputDriver disconnects the mouse,
            // because a mouse is made on first access; in Unity it is null when no mouse is
            // present.
            get { return StandInInputState.Mouse; }
        }

        public Vector2Control scroll { get; protected set; }
        public ButtonControl leftButton { get; protected set; }
        public ButtonControl rightButton { get; protected set; }
        public ButtonControl middleButton { get; protected set; }

        internal Mouse()
        {
            m_Name = "Mouse";
            scroll = AddControl(new Vector2Control(), "scroll");
            leftButton = AddControl(new ButtonControl(), "leftButton", "press");
            rightButton = AddControl(new ButtonControl(), "rightButton");
            middleButton = AddControl(new ButtonControl(), "middleButton");
            press = leftButton;
        }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current
        {
            get { return StandInInputState.Keyboard; }
        }

        internal Keyboard()
        {
            m_Name = "Keyboard";
        }

        /// <summary>Keys are made on first use, under the name the path gives (e.g. "space", "w", "upArrow").</summary>
        internal override InputControl FindControl(string controlPath)
        {
            InputControl control = base.FindControl(controlPath);
            // Any name without a slash makes a new key here, so a misspelled key such as "spce"
            // resolves to a fresh control that never changes; Unity's keyboard has a fixed set of
            // keys and gives no control for an unknown name.
            if (control == null && controlPath.Length > 0 && controlPath.IndexOf('/') < 0)
            {
                control = AddControl(new KeyControl(), controlPath);
            }
            return control;
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current
        {
            get { return StandInInputState.Gamepad; }
        }

        public StickControl leftStick { get; protected set; }
        public StickControl rightStick { get; protected set; }
        public DpadControl dpad { get; protected set; }
        public ButtonControl buttonSouth { get; protected set; }
        public ButtonControl buttonEast { get; protected set; }
        public ButtonControl buttonWest { get; protected set; }
        public ButtonControl buttonNorth { get; protected set; }
        public ButtonControl leftShoulder { get; protected set; }
        public ButtonControl rightShoulder { get; protected set; }
        public ButtonControl leftTrigger { get; protected set; }
        public ButtonControl rightTrigger { get; protected set; }
        public ButtonControl startButton { get; protected set; }
        public ButtonControl selectButton { get; protected set; }
        public ButtonControl leftStickButton { get; protected set; }
        public ButtonControl rightStickButton { get; protected set; }

        internal Gamepad()
        {
            m_Name = "Gamepad";
            leftStick = AddControl(new StickControl(), "leftStick");
            rightStick = AddControl(new StickControl(), "rightStick");
            dpad = AddControl(new DpadControl(), "dpad");
            buttonSouth = AddControl(new ButtonControl(), "buttonSouth", "a", "cross");
            buttonEast = AddControl(new ButtonControl(), "buttonEast", "b", "circle");
            buttonWest = AddControl(new ButtonControl(), "buttonWest", "x", "square");
            buttonNorth = AddControl(new ButtonControl(), "buttonNorth", "y", "triangle");
            leftShoulder = AddControl(new ButtonControl(), "leftShoulder");
            rightShoulder = AddControl(new ButtonControl(), "rightShoulder");
            leftTrigger = AddControl(new ButtonControl(), "leftTrigger");
            rightTrigger = AddControl(new ButtonControl(), "rightTrigger");
            startButton = AddControl(new ButtonControl(), "start");
            selectButton = AddControl(new ButtonControl(), "select");
            leftStickButton = AddControl(new ButtonControl(), "leftStickPress");
            rightStickButton = AddControl(new ButtonControl(), "rightStickPress");
        }
    }
}
