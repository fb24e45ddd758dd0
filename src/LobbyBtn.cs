/*
 * A lobby button that forwards clicks and pointer entry to its two public callbacks and shows a
 * highlight object through a lazily created Highlightable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    public class LobbyBtn : UIContent, IPointerEnterHandler
    {
        [SerializeField] private Button Button;
        [SerializeField] private GameObject HighlightObj;
        private Highlightable Highlightable;

        public Action Action_OnClickBtn;
        public Action Action_OnEnterLobbyBtn;
        protected override void Awake()
        {
            base.Awake();
            MakeSureHighlight();
            Button.AddClickOp(OnClickBtn);
        }
        private void OnClickBtn()
        {
            Action_OnClickBtn?.Invoke();
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            Action_OnEnterLobbyBtn?.Invoke();
        }
        /// <summary>
        /// Creating the Highlightable on first use lets UpdateHighlight work even when it is called
        /// before Awake.
        /// </summary>
        private void MakeSureHighlight()
        {
            if (this.Highlightable == null)
            {
                this.Highlightable = this.SetHighlightSignObj(HighlightObj);
            }
        }
        public void UpdateHighlight(bool b)
        {
            MakeSureHighlight();
            this.Highlightable.UpdateHighlight(b);
        }
    }
}
