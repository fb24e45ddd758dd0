using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Dradavio
{
    public static class CustomInputManagerExtension
    {
        /// <summary>
        /// Binds a control path to the action in the binding group of the device ("keyboard" or
        /// "gamepad"). A null or empty path binds nothing, so a HotkeySet member the device lacks
        /// is skipped. The last argument is an extra control of the same device, written without
        /// the layout (e.g. "dpad/up" becomes "&lt;Gamepad&gt;/dpad/up").
        /// </summary>
        public static InputAction AddBinding(this InputAction action, string device, string path, string extraControl)
        {
            string layout = DeviceLayout(device);
            if (!string.IsNullOrEmpty(path))
            {
                action.AddBinding(path, groups: layout);
            }
            if (!string.IsNullOrEmpty(extraControl))
            {
                action.AddBinding("<" + layout + ">/" + extraControl, groups: layout);
            }
            return action;
        }

        /// <summary>
        /// The dominant axis wins; a tie goes to the vertical axis. Example: (0.6, -0.8) is Down,
        /// (-0.9, 0.3) is Left.
        /// </summary>
        public static InputDirection ToInputDirection(this Vector2 v)
        {
            if (Math.Abs(v.x) > Math.Abs(v.y))
            {
                return v.x > 0 ? InputDirection.Right : InputDirection.Left;
            }
            return v.y >= 0 ? InputDirection.Up : InputDirection.Down;
        }

        private static string DeviceLayout(string device)
        {
            if (string.Equals(device, "gamepad", StringComparison.OrdinalIgnoreCase))
            {
                return "Gamepad";
            }
            return "Keyboard";
        }
    }
}
