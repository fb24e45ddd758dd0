/*
 * Provides one modal message window with up to three choices (confirm, return and skip), each
 * gated by a flag and tied to a callback. Each Show variant sets the text, the bottom buttons, the
 * three flags and the callbacks together, which clears any setting left from an earlier show. The
 * hotkeys for all three choices are registered once, so the flags are what stop a choice that the
 * current variant does not offer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIGeneralConfirmWindow:UIMain
    {
        public UIGeneralConfirmWindow()
        {
        }

        private bool m_Confirm;
        private Action Action_OnConfirm;

        private bool m_Return;
        private Action Action_OnReturn;
        
        private bool m_Skip;
        private Action Action_OnClickSkip;

        [SerializeField] private Text ContentText;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;

        protected override void Awake()
        {
            base.Awake();
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirmBtn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturnBtn);
            // Skip is bound to two hotkeys; both reach OnClickSkip and both are ignored unless a
            // skip variant enabled it.
            AddHotkeyButtonOp(HotkeyDefine.GeneralKbX, OnClickSkip);
            AddHotkeyButtonOp(HotkeyDefine.GeneralLB, OnClickSkip);
        }

        /// <summary>
        /// Return stays enabled even when onReturn is null; in that case pressing it just closes
        /// the window.
        /// </summary>
        public void ShowUI(string content, Action onConfirm, Action onReturn = null)
        {
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirmBtn), (BottomBtnType.Return, OnClickReturnBtn));
            
            ContentText.text = content;
            m_Confirm = true;
            m_Return = true;
            m_Skip = false;
            Action_OnConfirm = onConfirm;
            Action_OnReturn = onReturn;
            Action_OnClickSkip = null;
        }

        public void ShowUIConfirm(string content, Action onConfirm)
        {
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirmBtn));
            
            ContentText.text = content;
            m_Confirm = true;
            m_Return = false;
            m_Skip = false;
            Action_OnConfirm = onConfirm;
            Action_OnReturn = null;
            Action_OnClickSkip = null;
        }

        public void ShowUIReturn(string content, Action onReturn)
        {
            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickReturnBtn));
            
            ContentText.text = content;
            m_Confirm = false;
            m_Return = true;
            m_Skip = false;
            Action_OnConfirm = null;
            Action_OnReturn = onReturn;
            Action_OnClickSkip = null;
        }
        
        public void ShowUIConfirmSkip(string content, Action onConfirm, Action onSkip)
        {
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirmBtn), (BottomBtnType.SkipUpload, OnClickSkip));
            
            ContentText.text = content;
            m_Confirm = true;
            m_Return = false;
            m_Skip = true;
            Action_OnConfirm = onConfirm;
            Action_OnReturn = null;
            Action_OnClickSkip = onSkip;
        }

        public void ShowUIReturnSkip(string content, Action onReturn, Action onSkip)
        {
            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickReturnBtn), (BottomBtnType.SkipUpload, OnClickSkip));
            
            ContentText.text = content;
            m_Confirm = false;
            m_Return = true;
            m_Skip = true;
            Action_OnConfirm = null;
            Action_OnReturn = onReturn;
            Action_OnClickSkip = onSkip;
        }
        
        /// <summary>
        /// The window is closed before the callback runs. A null callback still closes the window.
        /// </summary>
        private void OnClickConfirmBtn()
        {
            if(!m_Confirm) return;

            CloseUI();
            Action_OnConfirm?.Invoke();
        }
        
        private void OnClickReturnBtn()
        {
            if(!m_Return) return;

            CloseUI();
            Action_OnReturn?.Invoke();
        }

        private void OnClickSkip()
        {
            if (!m_Skip)
                return;
            CloseUI();
            Action_OnClickSkip?.Invoke();
        }
    }
}
