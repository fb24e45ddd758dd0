using System;
using UnityEngine;
using UnityEngine.Events;

namespace Dradavio
{
    /// <summary>
    /// Routes the hotkeys CustomInputManager recognises to whoever listens (screens, the player
    /// controller) and wires click operations onto UnityEvents. Plain C#, created on first access.
    /// </summary>
    public class OpManager
    {
        private static OpManager _instance;

        public static OpManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OpManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The name of the click operation being handled, null outside a click callback.
        /// </summary>
        public string CurOpName { get; private set; }

        /// <summary>
        /// Stick value each time a stick moves, and zero when it is released.
        /// </summary>
        public event Action<HotkeyDefine, Vector2> OnCustomInputV2;
        /// <summary>
        /// True when a button goes down, false when it comes up.
        /// </summary>
        public event Action<HotkeyDefine, bool> OnCustomInputBool;
        /// <summary>
        /// A quick stick flick, with the largest deflection per axis seen during it.
        /// </summary>
        public event Action<HotkeyDefine, Vector2> OnCustomV2ButtonInput;
        /// <summary>
        /// A button pressed and released within the long-press threshold.
        /// </summary>
        public event Action<HotkeyDefine> OnCustomButtonInput;
        /// <summary>
        /// Every frame a stick or button is held past the long-press threshold; the V2 form carries
        /// the latest stick value.
        /// </summary>
        public event Action<HotkeyDefine, Vector2> OnCustomLongPressV2PersistentInput;
        public event Action<HotkeyDefine> OnCustomLongPressPersistentInput;
        public event Action<HotkeyDefine> OnCustomLongPressStopInput;
        /// <summary>
        /// Once per stick engagement, with the direction it was pushed in.
        /// </summary>
        public event Action<HotkeyDefine, InputDirection> OnCustomV2DirectionInput;

        public void CustomHotkeyInput(HotkeyDefine hotkey, Vector2 v2)
        {
            OnCustomInputV2?.Invoke(hotkey, v2);
        }

        public void CustomHotkeyInput(HotkeyDefine hotkey, bool b)
        {
            OnCustomInputBool?.Invoke(hotkey, b);
        }

        public void CustomV2ButtonInput(HotkeyDefine hotkey, Vector2 v2)
        {
            OnCustomV2ButtonInput?.Invoke(hotkey, v2);
        }

        public void CustomButtonInput(HotkeyDefine hotkey)
        {
            OnCustomButtonInput?.Invoke(hotkey);
        }

        /// <summary>
        /// Sent for sticks and buttons alike; listeners keep their long-press handlers per hotkey,
        /// so both forms go out and each listener acts on the one it registered.
        /// </summary>
        public void CustomLongPressPersistentInput(HotkeyDefine hotkey, Vector2 v2)
        {
            OnCustomLongPressV2PersistentInput?.Invoke(hotkey, v2);
            OnCustomLongPressPersistentInput?.Invoke(hotkey);
        }

        public void CustomLongPressStopInput(HotkeyDefine hotkey)
        {
            OnCustomLongPressStopInput?.Invoke(hotkey);
        }

        public void CustomV2DirectionInput(HotkeyDefine hotkey, InputDirection dir)
        {
            OnCustomV2DirectionInput?.Invoke(hotkey, dir);
        }

        /// <summary>
        /// Adds the callback to the event as a named operation; with se the click sound plays
        /// first. Each call adds one more listener, so calling it twice runs the callback twice.
        /// </summary>
        public void AddClickOp(UnityEvent e, string opName, UnityAction callback, bool se = true)
        {
            e.AddListener(() =>
            {
                if (se && SoundManager.Instance != null)
                {
                    // A click sound that cannot play must not swallow the operation itself.
                    try
                    {
                        SoundManager.Instance.PlaySE("buttonclick", false);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
                CurOpName = opName;
                try
                {
                    callback?.Invoke();
                }
                finally
                {
                    CurOpName = null;
                }
            });
        }
    }
}
