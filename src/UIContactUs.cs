/*
 * Contact screen that lets the player open a join link and, when the game language is Germany, a
 * list of support links, with keyboard navigation over them. Awake gathers the buttons into Btns
 * in display order, and the CurBtn setter keeps the highlights, click callbacks and btnIndex in
 * step. ShowUI must run first, because it selects the join button and decides whether the support
 * list is visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIContactUs : UIMain
    {
        [SerializeField] private Button JoinBtn;
        [SerializeField] private GameObject JoinBtnSelObj;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private GameObject GratitudeObj;

        private SupportLinkBtn[] SupportLinkBtns;

        private Highlightable JoinBtnHighlightable;

        protected override void Awake()
        {
            base.Awake();
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickJoinBtn), (BottomBtnType.Return, OnClickCloseBtn));
            JoinBtn.AddClickOp(OnClickJoinBtn);
            JoinBtnHighlightable = JoinBtn.SetHighlightSignObj(JoinBtnSelObj);

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickCloseBtn);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown);

            // The true argument includes inactive children, so the buttons are found even while
            // GratitudeObj is hidden. Btns holds JoinBtn at index 0 and the support buttons from
            // index 1, so three links give a length of 4.
            SupportLinkBtns = GratitudeObj.GetComponentsInChildren<SupportLinkBtn>(true);
            Btns = new Button[1 + SupportLinkBtns.Length];
            Btns[0] = JoinBtn;
            for (int i = 0; i < SupportLinkBtns.Length; i++)
            {
                Btns[i + 1] = SupportLinkBtns[i].GetBtn;
            }
        }

        private Button[] Btns;
        private Button curBtn;

        /// <summary>
        /// Every assignment refreshes all highlights, hooks each support button's click back to
        /// OnClickSupportLinkBtn, and recomputes btnIndex by searching Btns.
        /// </summary>
        private Button CurBtn
        {
            get => curBtn;
            set
            {
                curBtn = value;
                JoinBtnHighlightable.UpdateHighlight(curBtn == JoinBtn);
                foreach (var item in SupportLinkBtns)
                {
                    item.UpdateHighlight(item.GetBtn == curBtn);
                    item.Action_OnClick = OnClickSupportLinkBtn;
                }

                btnIndex = Array.IndexOf(Btns, curBtn);
            }
        }

        public void ShowUI()
        {
            CurBtn = JoinBtn;
            GratitudeObj.SetActive(GameData.GetData().GameLanguage == GameLanguage.Germany);
        }

        private int btnIndex;

        private void OnClickMoveUp()
        {
            // While the support list is hidden, navigation stays on the join button. The index
            // bounds stop movement at either end without wrapping.
            if (!GratitudeObj.activeInHierarchy || btnIndex == 0)
                return;

            CurBtn = Btns[btnIndex - 1];
        }

        private void OnClickMoveDown()
        {
            if (!GratitudeObj.activeInHierarchy || btnIndex == Btns.Length - 1)
                return;

            CurBtn = Btns[btnIndex + 1];
        }

        private void OnClickConfirm()
        {
            // After the join link opens, reassigning JoinBtn refreshes the highlights. For a
            // support button, its own click callback moves the selection instead.
            if (CurBtn == JoinBtn)
            {
                OnClickJoinBtn();
                CurBtn = JoinBtn;
            }
            else
            {
                CurBtn.GetComponent<SupportLinkBtn>().OnClickBtn();
            }
        }

        private void OnClickJoinBtn()
        {
            var lang = GameData.GetData().GameLanguage;
            switch (lang)
            {
                case GameLanguage.Chinese_Simplified:
                    Application.OpenURL("https://chat-group.example/join");
                    return;
            }

            Application.OpenURL("https://chat-invite.example/join");
        }

        private void OnClickSupportLinkBtn(SupportLinkBtn btn)
        {
            CurBtn = btn.GetBtn;
        }

        private void OnClickCloseBtn()
        {
            CloseUI();
        }
    }
}
