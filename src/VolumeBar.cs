/*
 * Volume control made of a row of icon buttons. Clicking icon i, or dragging across the icons with
 * the left mouse button held, sets Value to i + 1, redraws the icons and reports the value through
 * Action_OnSetValue. The left and right buttons are shown only in keyboard mode, and they only
 * pass this bar's SelState to their callbacks without changing Value.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Dradavio
{
    public class VolumeBar : UIContent
    {
        [SerializeField]
        private UISetting.SelState SelState;

        [SerializeField]
        private Transform IconsTrans;

        [SerializeField]
        private Sprite FullHighlight;

        [SerializeField]
        private Sprite FullNormal;

        [SerializeField]
        private Sprite EmptyHighlight;

        [SerializeField]
        private Sprite EmptyNormal;

        [SerializeField]
        private Button LeftBtn;

        [SerializeField]
        private Button RightBtn;

        private DradavioButton[] Btns;

        public int Value { get; private set; }

        public int Total { get; private set; }

        public Action<UISetting.SelState> Action_OnClickLeftBtn;

        public Action<UISetting.SelState> Action_OnClickRightBtn;

        public Action<int> Action_OnSetValue;

        bool Highlight;

        protected override void Awake()
        {
            base.Awake();
            // Icon order in the hierarchy defines the value scale, and Total is the icon count.
            Btns = IconsTrans.GetComponentsInChildren<DradavioButton>();

            for (int i = 0; i < Btns.Length; i++)
            {
                // Copied per iteration so that each click lambda keeps its own index.
                var i1 = i;
                var btn = Btns[i];
                btn.AddClickOp(() => OnClickBtn(i1));
                btn.Action_OnPointerEnter = OnPointerEnterBtn;
                btn.Action_OnPointerExit = OnPointerExitBtn;
            }

            Total = Btns.Length;

            LeftBtn.AddClickOp(OnClickLeftBtn);
            RightBtn.AddClickOp(OnClickRightBtn);
        }

        protected override void Update()
        {
            base.Update();
            // Checked every frame, so the arrows follow changes of input mode.
            LeftBtn.gameObject.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            RightBtn.gameObject.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
        }

        private void OnClickLeftBtn()
        {
            Action_OnClickLeftBtn?.Invoke(SelState);
        }

        private void OnClickRightBtn()
        {
            Action_OnClickRightBtn?.Invoke(SelState);
        }

        private void OnPointerEnterBtn(DradavioButton btn, PointerEventData eventData)
        {
            if (Mouse.current == null)
                return;

            // A pointer entering an icon with the left button held counts as a click, which gives
            // drag-to-set.
            if (Mouse.current.leftButton.ReadValue() > 0)
            {
                var index = Array.IndexOf(Btns, btn);
                OnClickBtn(index);
            }
        }

        private void OnPointerExitBtn(DradavioButton btn, PointerEventData eventData)
        {
            if (Mouse.current == null)
                return;

            if (Mouse.current.leftButton.ReadValue() > 0)
            {
                var index = Array.IndexOf(Btns, btn);
                var x = Camera.main.WorldToScreenPoint(Btns[index].transform.position).x;
                // If the pointer leaves to the left of the icon's screen centre, the value drops
                // to index, otherwise it is index + 1. Example: dragging left out of the third
                // icon (index 2) sets 2.
                OnClickBtn(eventData.position.x < x ? index - 1 : index);
            }
        }

        private void OnClickBtn(int index)
        {
            Highlight = true;
            SetValue(index + 1);
            Action_OnSetValue?.Invoke(index + 1);
        }

        public void SetValue(int v)
        {
            Value = v;
            for (int i = 0; i < Btns.Length; i++)
            {
                // Icons below v are drawn full and the rest empty, and Highlight picks the sprite
                // set. v is not clamped, so 0 empties all icons.
                Btns[i].GetComponent<Image>().sprite = i < v ? (Highlight ? FullHighlight : FullNormal) : (Highlight ? EmptyHighlight : EmptyNormal);
            }
        }

        public void SetHighlight(bool b)
        {
            Highlight = b;
            SetValue(Value);
        }
    }
}
