// Harness/test side of the Input System stand-in (not part of Unity): sets device controls, and every
// enabled InputAction bound to a changed control raises its callbacks at once (synchronously).
using UnityEngine;
using UnityEngine.InputSystem;

namespace StandIn
{
    /// <summary>
    /// Drives the stand-in input devices. Paths are binding paths, case-insensitive:
    /// "&lt;Keyboard&gt;/space", "&lt;Keyboard&gt;/w", "&lt;Mouse&gt;/leftButton", "&lt;Mouse&gt;/position",
    /// "&lt;Gamepad&gt;/buttonSouth", "&lt;Gamepad&gt;/dpad/up", "&lt;Gamepad&gt;/leftStick".
    /// A keyboard and a mouse are connected from the start; setting a gamepad control connects a gamepad.
    /// </summary>
    public static class InputDriver
    {
        /// <summary>Sets a button/key/axis control to 1.</summary>
        public static void Press(string path)
        {
            SetValue(path, 1f);
        }

        /// <summary>Sets a button/key/axis control back to 0.</summary>
        public static void Release(string path)
        {
            SetValue(path, 0f);
        }

        /// <summary>Sets a button/key/axis control (float) to value.</summary>
        public static void SetValue(string path, float value)
        {
            InputControl control = StandInInputState.ResolveForDriver(path);
            if (!(control is InputControl<float>))
            {
                throw new System.ArgumentException(path + " is not a float control; use SetVector2");
            }
            StandInInputState.Set(control, value);
        }

        /// <summary>Sets a Vector2 control (stick, d-pad, mouse position/delta/scroll).</summary>
        public static void SetVector2(string path, Vector2 value)
        {
            InputControl control = StandInInputState.ResolveForDriver(path);
            if (!(control is InputControl<Vector2>))
            {
                throw new System.ArgumentException(path + " is not a Vector2 control; use SetValue/Press");
            }
            StandInInputState.Set(control, value);
        }

        /// <summary>Connects or disconnects a device: "Keyboard", "Mouse" or "Gamepad" (X.current turns null when disconnected).</summary>
        public static void SetConnected(string device, bool connected)
        {
            StandInInputState.SetConnected(device, connected);
        }

        /// <summary>Puts every button, key, stick and axis back at rest (mouse position stays), raising canceled where due.</summary>
        public static void ReleaseAll()
        {
            StandInInputState.ReleaseAll();
        }
    }
}
