/*
 * A button tied to a lab mode: SetMode stores the mode, a click passes it to
 * Action_OnClickSelectionBtn, and highlight changes show or hide HighlightFrame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class LabSelectionBtn : UIContent, INavigation
    {
        [SerializeField] private GameObject HighlightFrame;
        [SerializeField] private Button SelectionBtn;
        public UILab.LabMode Mode { get; private set; }
        protected override void Awake()
        {
            base.Awake();
            this.AddHighlightListener(OnSetHighlight);
            SelectionBtn.AddClickOp(OnClickSelectionBtn);
        }
        public void SetMode(UILab.LabMode mode)
        {
            Mode = mode;
        }
        private void OnSetHighlight(bool b)
        {
            HighlightFrame.SetActive(b);
        }
        /// <summary>
        /// Receives Mode as it is at click time. Until SetMode runs, that is the enum's default
        /// value.
        /// </summary>
        public Action<UILab.LabMode> Action_OnClickSelectionBtn;
        private void OnClickSelectionBtn()
        {
            Action_OnClickSelectionBtn?.Invoke(Mode);
        }
        public Navigation Navigation { get; set; }
    }
}
