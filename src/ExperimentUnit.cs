/*
 * An experiment entry in a list. A click passes this unit and its ID to Action_OnClickUnitBtn, and
 * highlight changes toggle HighlightObj. The hub's experiment switch event shows the on or off
 * visuals when the switched id matches this unit's ID. Handlers are registered in Awake, and the
 * hub handler is removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class ExperimentUnit : UIContent
    {
        [SerializeField] private Button UnitBtn;
        [SerializeField] private Text NameText;
        [SerializeField] private GameObject HighlightObj;
        [SerializeField] private GameObject OnObj;
        [SerializeField] private GameObject OffObj;
        public Action<ExperimentUnit, int> Action_OnClickUnitBtn;
        protected override void Awake()
        {
            base.Awake();
            UnitBtn.AddClickOp(OnClickUnitBtn);
            this.AddHighlightListener(OnSetHighlight);
            SingletonObj<EventHub>.I.OnSwitchExperiment += OnSwitchExperiment;
        }

        public int ID { get; private set; }
        public void SetExperiment(int id)
        {
        }

        public Button GetBtn() => UnitBtn;
        /// <summary>
        /// Events for other ids are ignored; when b is true, OnObj is shown and OffObj is hidden,
        /// and the reverse when b is false.
        /// </summary>
        void OnSwitchExperiment(int id, bool b)
        {
            if (id != ID) return;
            OnObj.SetActive(b);
            OffObj.SetActive(!b);
        }

        void OnSetHighlight(bool b)
        {
            HighlightObj.SetActive(b);
        }

        void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this, ID);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnSwitchExperiment -= OnSwitchExperiment;
        }
    }
}
