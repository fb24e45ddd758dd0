// Stand-in for Unity's Input System package: the internal state behind it (connected devices, enabled
// actions, frame count) and the code that applies StandIn.InputDriver's changes. Internal only.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    internal static class StandInInputState
    {
        private static Keyboard s_Keyboard;
        private static Mouse s_Mouse;
        private static Gamepad s_Gamepad;
        private static bool s_Initialized;
        private static readonly List<InputAction> s_Enabled = new List<InputAction>();

        private static void EnsureInit()
        {
            if (s_Initialized)
            {
                return;
            }
            s_Initialized = true;
            s_Keyboard = new Keyboard();
            s_Mouse = new Mouse();
        }

        internal static Keyboard Keyboard
        {
            get { EnsureInit(); return s_Keyboard; }
        }

        internal static Mouse Mouse
        {
            get { EnsureInit(); return s_Mouse; }
        }

        internal static Gamepad Gamepad
        {
            get { EnsureInit(); return s_Gamepad; }
        }

        /// <summary>The frame now running (Time.frameCount counts from each StandIn.Engine.Step's start).</summary>
        internal static int CurrentFrame
        {
            get { return Time.frameCount; }
        }

        internal static void AddEnabled(InputAction action)
        {
            EnsureInit();
            if (!s_Enabled.Contains(action))
            {
                s_Enabled.Add(action);
            }
        }

        internal static void RemoveEnabled(InputAction action)
        {
            s_Enabled.Remove(action);
        }

        /// <summary>Engine.Reset: a fresh process has no enabled actions (those of destroyed scripts hear nothing more).</summary>
        internal static void Reset()
        {
            foreach (InputAction action in s_Enabled)
            {
                action.DropOnReset();
            }
            s_Enabled.Clear();
        }

        internal static void SetConnected(string layout, bool connected)
        {
            EnsureInit();
            switch (DeviceKind(layout))
            {
                case "keyboard":
                    s_Keyboard = connected ? (s_Keyboard ?? new Keyboard()) : null;
                    break;
                case "mouse":
                    s_Mouse = connected ? (s_Mouse ?? new Mouse()) : null;
                    break;
                case "gamepad":
                    s_Gamepad = connected ? (s_Gamepad ?? new Gamepad()) : null;
                    break;
                default:
                    throw new ArgumentException("Unknown device layout: " + layout);
            }
        }

        private static string DeviceKind(string layout)
        {
            string l = (layout ?? string.Empty).Trim('<', '>', '/', ' ').ToLowerInvariant();
            if (l == "keyboard")
            {
                return "keyboard";
            }
            if (l == "mouse" || l == "pointer")
            {
                return "mouse";
            }
            // Here "<Joystick>" is mapped to the gamepad, but in Unity a Joystick is a separate
            // layout, so such a binding would not reach gamepad controls.
            if (l == "gamepad" || l == "joystick" || l.Contains("gamepad") || l.Contains("controller"))
            {
                return "gamepad";
            }
            return null;
        }

        private static bool Split(string path, out string device, out string control)
        {
            device = null;
            control = null;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            string p = path.Trim();
            if (p.StartsWith("/", StringComparison.Ordinal))
            {
                p = p.Substring(1);
            }
            int slash = p.IndexOf('/');
            if (slash <= 0 || slash == p.Length - 1)
            {
                return false;
            }
            device = DeviceKind(p.Substring(0, slash));
            control = p.Substring(slash + 1);
            return device != null;
        }

        private static InputDevice Device(string kind)
        {
            EnsureInit();
            switch (kind)
            {
                case "keyboard": return s_Keyboard;
                case "mouse": return s_Mouse;
                case "gamepad": return s_Gamepad;
                default: return null;
            }
        }

        /// <summary>The control a binding path names on a connected device, or null.</summary>
        internal static InputControl Resolve(string path)
        {
            string kind, control;
            if (!Split(path, out kind, out control))
            {
                return null;
            }
            InputDevice device = Device(kind);
            return device == null ? null : device.FindControl(control);
        }

        /// <summary>Like Resolve, but connects the device first when it is missing.</summary>
        internal static InputControl ResolveForDriver(string path)
        {
            string kind, control;
            if (!Split(path, out kind, out control))
            {
                throw new ArgumentException("Not a control path: " + path);
            }
            if (Device(kind) == null)
            {
                SetConnected(kind, true);
            }
            InputControl c = Device(kind).FindControl(control);
            if (c == null)
            {
                throw new ArgumentException("No such control: " + path);
            }
            return c;
        }

        /// <summary>A control set between frames belongs to the next frame's input (Unity reads input at frame start).</summary>
        internal static int FrameOfNextChange
        {
            get { return Time.frameCount + 1; }
        }

        /// <summary>Sets a control, keeps its parent/children in step, then lets every enabled action react.</summary>
        internal static void Set(InputControl control, object value)
        {
            var changed = new HashSet<InputControl>();
            control.StoreValue(value);
            control.PushToChildren();
            AddTree(control, changed);
            InputControl child = control;
            for (InputControl parent = control.m_Parent; parent != null && !(parent is InputDevice); parent = parent.m_Parent)
            {
                parent.PullFromChildren(child);
                AddTree(parent, changed);
                child = parent;
            }
            // Actions react synchronously inside Set, before it returns, while Unity queues device
            // events and processes them in the next input update.
            foreach (InputAction action in s_Enabled.ToArray())
            {
                action.OnControlsChanged(changed);
            }
        }

        private static void AddTree(InputControl control, HashSet<InputControl> into)
        {
            into.Add(control);
            foreach (InputControl child in control.m_Children)
            {
                AddTree(child, into);
            }
        }

        /// <summary>Puts every control of every connected device back at rest.</summary>
        internal static void ReleaseAll()
        {
            EnsureInit();
            foreach (InputDevice device in new InputDevice[] { s_Keyboard, s_Mouse, s_Gamepad })
            {
                if (device == null)
                {
                    continue;
                }
                foreach (InputControl control in new List<InputControl>(device.m_Children))
                {
                    if (control.Magnitude > 0f && !(control.ValueObject is Vector2 && control.m_Name == "position"))
                    {
                        Set(control, Activator.CreateInstance(control.ValueObject.GetType()));
                    }
                }
            }
        }
    }
}
