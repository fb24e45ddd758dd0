/*
 * A button that opens its configured Link when clicked and then reports itself through
 * Action_OnClick. Its selection marker is built from SelObj.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SupportLinkBtn : UIContent
    {
        [SerializeField] private Button Btn;
        [SerializeField] private string Link;
        [SerializeField] private GameObject SelObj;
        private Highlightable Highlightable;
        public Button GetBtn => Btn;
        public Action<SupportLinkBtn> Action_OnClick;

        protected override void Awake()
        {
            base.Awake();
            Btn.AddClickOp(OnClickBtn);
            MakeSureHighlight();
        }

        public void OnClickBtn()
        {
            Application.OpenURL(Link);
            Action_OnClick?.Invoke(this);
        }

        /// <summary>
        /// Creates the highlight only once, and only when it is needed, so UpdateHighlight works
        /// even if it is called before Awake has run.
        /// </summary>
        private void MakeSureHighlight()
        {
            if (Highlightable == null)
            {
                Highlightable = this.SetHighlightSignObj(SelObj);
            }
        }

        public void UpdateHighlight(bool v)
        {
            MakeSureHighlight();
            Highlightable.UpdateHighlight(v);
        }
    }
}
