/*
 * Shows a short text tip that closes itself when its animator leaves a state, then runs an
 * optional callback on close. ShowUI(tip) clears any earlier callback, so an old callback cannot
 * fire for a new tip.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIGeneralTip : UIMain
    {
        [SerializeField] private Text TipText;
        [SerializeField] private Animator Ani;

        private Action Action_OnClose;

        protected override void Awake()
        {
            base.Awake();
            // The state-exit callback calls CloseUI, so the tip's lifetime follows its animation.
            AnimatorStateBehaviour.Regist(Ani, AnimatorStateBehaviour.StateType.OnStateExit,
                new UnityAction<AnimatorStateInfo, int>((s, i) =>
                {
                    CloseUI();
                }));
        }

        public void ShowUI(string tip)
        {
            TipText.text = tip;
            Action_OnClose = null;
        }
        
        public void ShowUI(string tip, Action onEnd)
        {
            TipText.text = tip;
            Action_OnClose = onEnd;
        }

        public override void CloseUI()
        {
            base.CloseUI();
            Action_OnClose?.Invoke();
        }
    }
}
