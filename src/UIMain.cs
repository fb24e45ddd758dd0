/*
 * Base class for full screens. In Awake it subscribes to every OpManager input event and forwards
 * each event to the handler a subclass registered for that hotkey; OnDestroy removes the
 * subscriptions. Each forwarder is gated by ActiveInput, which by default passes only if the
 * screen was enabled and was UIManager's TopUI at its last LateUpdate. As a result, input reaches
 * only the top screen and is ignored until the screen has run LateUpdate once. Hold and repeat
 * timing uses elapsed-time fields shared by all hotkeys, and any stop event clears them all.
 * AddUICanvas and AjustCanvasSortingOrder give the screen its own sorted canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIMain : UIContent
    {
        //上一帧是否已启用（区分OnEnable和active)
        private bool EnabledLastFrame = false;

        //上帧是否为顶层UI
        private bool TopLastFrame = false;

        /// <summary>
        /// Created by AddUICanvas. AjustCanvasSortingOrder dereferences it, so AddUICanvas must run
        /// first.
        /// </summary>
        protected Canvas m_canvas;

        /// <summary>
        /// Set by AddAnykeyButtonOp. Only one callback is kept, and a later call replaces it.
        /// </summary>
        private CustomButtonInputCallback AnykeyButtonAction;

        //本帧输入是否生效
        protected virtual bool ActiveInput(HotkeyDefine hotkey) => EnabledLastFrame && TopLastFrame;

        protected override void Awake()
        {
            base.Awake();

            OpManager.Instance.OnCustomInputBool += OnCustomInputBool;
            OpManager.Instance.OnCustomInputV2 += OnCustomInputV2;
            OpManager.Instance.OnCustomV2ButtonInput += OnCustomV2ButtonInput;
            OpManager.Instance.OnCustomButtonInput += OnCustomButtonInput;
            OpManager.Instance.OnCustomLongPressV2PersistentInput += OnCustomLongPressV2PersistentInput;
            OpManager.Instance.OnCustomLongPressPersistentInput += OnCustomLongPressPersistentInput;
            OpManager.Instance.OnCustomLongPressStopInput += OnCustomLongPressStopInput;
            OpManager.Instance.OnCustomV2DirectionInput += OnCustomV2DirectionInput;
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Clearing this makes ActiveInput false until the next LateUpdate, so a re-enabled
            // screen ignores input events that arrive before that.
            EnabledLastFrame = false;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Both flags are written here and read by ActiveInput during later input events. A
            // screen that has just become TopUI accepts input only after this has run.
            EnabledLastFrame = true;
            TopLastFrame = (UIManager.Instance.TopUI == this);
        }

        public void AddUICanvas(Canvas parent)
        {
            // overrideSorting lets this canvas use its own sortingOrder while staying on the
            // parent's sorting layer. The GraphicRaycaster lets its UI elements receive pointer
            // raycasts.
            m_canvas = gameObject.AddComponent<Canvas>();
            m_canvas.overrideSorting = true;
            m_canvas.sortingLayerID = parent.sortingLayerID;
            gameObject.AddComponent<GraphicRaycaster>();
        }

        public void AjustCanvasSortingOrder(int i)
        {
            // The order is scaled by 10: position 3 gives sortingOrder 30, which leaves nine free
            // orders between consecutive screens.
            m_canvas.sortingOrder = i * 10;
        }

        /// <summary>
        /// All the forwarders follow this pattern: drop the event when ActiveInput fails, otherwise
        /// call the handler registered for that hotkey, if there is one.
        /// </summary>
        private void OnCustomInputV2(HotkeyDefine hotkey, Vector2 v2)
        {
            if (ActiveInput(hotkey) == false) return;
            if (CustomInputCallbackV2Dic.TryGetValue(hotkey, out var callback))
                callback?.Invoke(v2);
        }

        private void OnCustomInputBool(HotkeyDefine hotkey, bool b)
        {
            if (ActiveInput(hotkey) == false) return;
            if (CustomInputCallbackBoolDic.TryGetValue(hotkey, out var callback))
                callback?.Invoke(b);
        }

        private void OnCustomV2ButtonInput(HotkeyDefine hotkey, Vector2 v2)
        {
            if (ActiveInput(hotkey) == false) return;
            if (CustomV2ButtonInputActionDic.TryGetValue(hotkey, out var action))
                action?.Invoke(v2);
        }

        private void OnCustomButtonInput(HotkeyDefine hotkey)
        {
            if (ActiveInput(hotkey) == false) return;
            if (CustomButtonInputActionDic.TryGetValue(hotkey, out var action))
            {
                action.CustomButtonInputCallback?.Invoke();
                // The click sound plays when the handler was registered with se true, which is the
                // default in AddHotkeyButtonOp.
                if (action.SE) SoundManager.Instance.PlaySE("buttonclick", false);
            }

            // Runs for any button event that passes ActiveInput, whether or not this hotkey has
            // its own handler.
            AnykeyButtonAction?.Invoke();
        }

        /// <summary>
        /// Null means no repeat hold is in progress. Otherwise it holds the time carried since the
        /// last repeat.
        /// </summary>
        float? long_press_v2_repeat_elapsed;

        private void OnCustomLongPressV2PersistentInput(HotkeyDefine hotkey, Vector2 v2)
        {
            if (ActiveInput(hotkey) == false) return;
            if (CustomLongPressV2InputRepeatActionDic.TryGetValue(hotkey, out var action))
            {
                // The first event of a hold calls the handler at once and starts the timer without
                // adding that frame's deltaTime.
                if (long_press_v2_repeat_elapsed is null)
                {
                    long_press_v2_repeat_elapsed = 0f;
                    action.ButtonInputCallback?.Invoke(v2);
                    return;
                }

                // Example with interval 0.1 and 0.06 s frames: 0.06, then 0.12 fires and keeps
                // 0.02, then 0.08, then 0.14 fires and keeps 0.04. Subtracting the interval
                // instead of zeroing keeps the leftover time, so later repeats are not delayed by
                // it.
                long_press_v2_repeat_elapsed += Time.deltaTime;
                if (long_press_v2_repeat_elapsed > action.interval)
                {
                    long_press_v2_repeat_elapsed = long_press_v2_repeat_elapsed - action.interval;
                    action.ButtonInputCallback?.Invoke(v2);
                }
            }
        }

        /// <summary>
        /// Null until a hold starts. After that it is the hold time counted toward
        /// addtionalPressTime.
        /// </summary>
        float? long_press_elapsed;

        /// <summary>
        /// long_press_triggered stops the callback from firing again within the same hold.
        /// long_press_started makes onStart run only once per hold. The stop event resets both.
        /// </summary>
        bool long_press_triggered = false;
        bool long_press_started = false;

        float? long_press_button_repeat_elapsed;

        private void OnCustomLongPressPersistentInput(HotkeyDefine hotkey)
        {
            if (ActiveInput(hotkey) == false) return;
            if (CustomLongPressButtonActionDic.TryGetValue(hotkey, out var action))
            {
                // The first event only starts timing; onStart and counting begin with the second.
                // Example with addtionalPressTime 0.5 and 0.25 s frames: the second event reaches
                // 0.25, the third 0.5, which is not greater, and the fourth 0.75 fires the
                // callback once.
                if (long_press_elapsed is null)
                {
                    long_press_elapsed = 0f;
                }
                else if (long_press_triggered == false)
                {
                    if (long_press_started == false)
                    {
                        action.CustomButtonInputOnStart?.Invoke();
                        long_press_started = true;
                    }
                    
                    long_press_elapsed += Time.deltaTime;
                    if (long_press_elapsed > action.addtionalPressTime)
                    {
                        long_press_triggered = true;
                        action.CustomButtonInputCallback?.Invoke();
                    }
                }


            }
            // Checked separately from the long-press table, so one hotkey can have both a hold
            // action and a repeat action.
            if (CustomLongPressButtonRepeatActionDic.TryGetValue(hotkey, out var action2))
            {
                if (long_press_button_repeat_elapsed is null)
                {
                    long_press_button_repeat_elapsed = 0f;
                    action2.ButtonInputCallback?.Invoke();
                    return;
                }

                long_press_button_repeat_elapsed += Time.deltaTime;
                if (long_press_button_repeat_elapsed > action2.interval)
                {
                    long_press_button_repeat_elapsed = long_press_button_repeat_elapsed - action2.interval;
                    action2.ButtonInputCallback?.Invoke();
                }
            }
        }

        private void OnCustomLongPressStopInput(HotkeyDefine hotkey)
        {
            // The reset is not gated by ActiveInput, so a release always resets hold state, even on a
            // screen that is hidden or not on top.
            bool held = long_press_elapsed != null || long_press_button_repeat_elapsed != null || long_press_v2_repeat_elapsed != null;
            long_press_v2_repeat_elapsed = null;
            long_press_button_repeat_elapsed = null;
            long_press_elapsed = null;
            long_press_triggered = false;
            long_press_started = false;
            if ((ActiveInput(hotkey) || held) && CustomStopLongPressButtonActionDic.TryGetValue(hotkey, out var action))
                action?.Invoke();
        }

        private void OnCustomV2DirectionInput(HotkeyDefine hotkey, InputDirection dir)
        {
            if (ActiveInput(hotkey) == false) return;
            if (CustomV2DirectionInputActionDic.TryGetValue(hotkey, out var action))
                action?.Invoke(dir);
        }


        /// <summary>
        /// There is one table per input kind. Every Add method below assigns by key, so registering
        /// a hotkey again replaces its earlier handler for that kind.
        /// </summary>
        private Dictionary<HotkeyDefine, CustomInputCallbackV2> CustomInputCallbackV2Dic = new Dictionary<HotkeyDefine, CustomInputCallbackV2>();
        private Dictionary<HotkeyDefine, CustomInputCallbackBool> CustomInputCallbackBoolDic = new Dictionary<HotkeyDefine, CustomInputCallbackBool>();
        private Dictionary<HotkeyDefine, CustomInputCallbackV2> CustomV2ButtonInputActionDic = new Dictionary<HotkeyDefine, CustomInputCallbackV2>();
        private Dictionary<HotkeyDefine, (CustomButtonInputCallback CustomButtonInputCallback, bool SE)> CustomButtonInputActionDic = new Dictionary<HotkeyDefine, (CustomButtonInputCallback CustomButtonInputCallback, bool SE)>();
        private Dictionary<HotkeyDefine, (float interval, CustomInputCallbackV2 ButtonInputCallback)> CustomLongPressV2InputRepeatActionDic = new Dictionary<HotkeyDefine, (float interval, CustomInputCallbackV2 ButtonInputCallback)>();
        private Dictionary<HotkeyDefine, (float interval, CustomButtonInputCallback ButtonInputCallback)> CustomLongPressButtonRepeatActionDic = new Dictionary<HotkeyDefine, (float interval, CustomButtonInputCallback ButtonInputCallback)>();
        private Dictionary<HotkeyDefine, (float addtionalPressTime, CustomButtonInputCallback CustomButtonInputOnStart, CustomButtonInputCallback CustomButtonInputCallback)> CustomLongPressButtonActionDic = new Dictionary<HotkeyDefine, (float addtionalPressTime, CustomButtonInputCallback CustomButtonInputOnStart, CustomButtonInputCallback CustomButtonInputCallback)>();
        private Dictionary<HotkeyDefine, CustomButtonInputCallback> CustomStopLongPressButtonActionDic = new Dictionary<HotkeyDefine, CustomButtonInputCallback>();
        private Dictionary<HotkeyDefine, CustomInputCallbackDirection> CustomV2DirectionInputActionDic = new Dictionary<HotkeyDefine, CustomInputCallbackDirection>();
        public delegate void CustomButtonInputCallback();
        public delegate void CustomInputCallbackV2(Vector2 v2);
        public delegate void CustomInputCallbackBool(bool b);
        public delegate void CustomInputCallbackDirection(InputDirection dir);
        protected void AddHotkeyOp(HotkeyDefine hotkey, CustomInputCallbackV2 callback)
        {
            CustomInputCallbackV2Dic[hotkey] = callback;
        }

        protected void AddHotkeyOp(HotkeyDefine hotkey, CustomInputCallbackBool callback)
        {
            CustomInputCallbackBoolDic[hotkey] = callback;
        }

        protected void AddV2HotkeyButtonOp(HotkeyDefine hotkey, CustomInputCallbackV2 callback)
        {
            CustomV2ButtonInputActionDic[hotkey] = callback;
        }

        protected void AddHotkeyButtonOp(HotkeyDefine hotkey, CustomButtonInputCallback callback, bool se = true)
        {
            CustomButtonInputActionDic[hotkey] = (callback, se);
        }

        protected void AddLongPressV2InputRepeatOp(HotkeyDefine hotkey, float interval, CustomInputCallbackV2 callback)
        {
            CustomLongPressV2InputRepeatActionDic[hotkey] = (interval, callback);
        }

        protected void AddLongPressButtonOp(HotkeyDefine hotkey, float additionalPressTime, CustomButtonInputCallback callback)
        {
            // This overload stores no onStart callback, so the hold starts silently and only the
            // final callback runs.
            CustomLongPressButtonActionDic[hotkey] = (additionalPressTime, null, callback);
        }

        protected void AddLongPressButtonOp(HotkeyDefine hotkey, float additionalPressTime, CustomButtonInputCallback onStart, CustomButtonInputCallback callback)
        {
            CustomLongPressButtonActionDic[hotkey] = (additionalPressTime, onStart, callback);
        }

        protected void AddStopLongPressButtonOp(HotkeyDefine hotkey, CustomButtonInputCallback callback)
        {
            CustomStopLongPressButtonActionDic[hotkey] = callback;
        }

        protected void AddLongPressButtonRepeatOp(HotkeyDefine hotkey, float interval, CustomButtonInputCallback callback)
        {
            CustomLongPressButtonRepeatActionDic[hotkey] = (interval, callback);
        }


        protected void AddHotkeyDirctionInput(HotkeyDefine hotkey, CustomInputCallbackDirection callback)
        {
            CustomV2DirectionInputActionDic[hotkey] = callback;
        }

        protected void AddAnykeyButtonOp(CustomButtonInputCallback callback)
        {
            AnykeyButtonAction = callback;
        }
        public virtual void CloseUI()
        {
            // A screen already inactive in the hierarchy returns here, so closing a hidden screen
            // never calls HideUIContent.
            if (gameObject.activeInHierarchy == false) return;
            UIManager.Instance.HideUIContent(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes every OpManager subscription made in Awake, so a destroyed screen receives
            // no further input events.
            OpManager.Instance.OnCustomInputBool -= OnCustomInputBool;
            OpManager.Instance.OnCustomInputV2 -= OnCustomInputV2;
            OpManager.Instance.OnCustomV2ButtonInput -= OnCustomV2ButtonInput;
            OpManager.Instance.OnCustomButtonInput -= OnCustomButtonInput;
            OpManager.Instance.OnCustomLongPressV2PersistentInput -= OnCustomLongPressV2PersistentInput;
            OpManager.Instance.OnCustomLongPressPersistentInput -= OnCustomLongPressPersistentInput;
            OpManager.Instance.OnCustomLongPressStopInput -= OnCustomLongPressStopInput;
            OpManager.Instance.OnCustomV2DirectionInput -= OnCustomV2DirectionInput;
        }
    }
}
