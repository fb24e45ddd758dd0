/*
 * Wraps a left and a right arrow button. Each click plays the matching animator trigger and then
 * calls the optional public callback for that side, and SetShow hides either arrow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class ArrowBtnSet : UIContent
    {
        [SerializeField]
        private Animator Ani;

        [SerializeField]
        private Button LeftArrow;

        [SerializeField]
        private Button RightArrow;

        public Action Action_ClickLeftArrow;
        public Action Action_ClickRightArrow;

        protected override void Awake()
        {
            base.Awake();
            LeftArrow.AddClickOp(OnClickLeftArrow);
            RightArrow.AddClickOp(OnClickRightArrow);
        }

        private void OnClickLeftArrow()
        {
            TriggerLeftAni();
            Action_ClickLeftArrow?.Invoke();
        }

        private void OnClickRightArrow()
        {
            TriggerRightAni();
            Action_ClickRightArrow?.Invoke();
        }

        /// <summary>
        /// Public so the slide animation can be played without a click. It does not invoke
        /// Action_ClickLeftArrow.
        /// </summary>
        public void TriggerLeftAni()
        {
            Ani.SetTrigger("left");
        }

        public void TriggerRightAni()
        {
            Ani.SetTrigger("right");
        }

        /// <summary>
        /// Toggles whole GameObjects, so a hidden arrow also stops receiving clicks.
        /// </summary>
        public void SetShow(bool left, bool right)
        {
            LeftArrow.gameObject.SetActive(left);
            RightArrow.gameObject.SetActive(right);
        }
    }
}
