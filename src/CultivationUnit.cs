/*
 * A talent entry in a cultivation list. Show stores the character and talent ids, looks up the
 * talent's CSV row to set the name, then calls Refresh. Refresh is also called when the event hub
 * reports a talent level-up or a cell count change. A click passes this unit and its talent id to
 * Action_OnClickUnitBtn, and SetSelecte toggles the selection marker. Hub handlers are added in
 * Awake and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class CultivationUnit : UIContent
    {
        [SerializeField] private Button UnitBtn;
        [SerializeField] private GameObject SelectedObj;
        [SerializeField] private Text NameText;
        [SerializeField] private Text LevelText;
        [SerializeField] private Text CostText;
        [SerializeField] private Text CostNAText;
        [SerializeField] private GameObject CostObj;
        [SerializeField] private GameObject LevelMaxObj;
        public int CID { get; private set; }
        public int TID { get; private set; }
        /// <summary>
        /// Talent row cached by Show; it stays null until Show runs.
        /// </summary>
        CsvTalent csv;
        public Action<CultivationUnit, int> Action_OnClickUnitBtn;
        protected override void Awake()
        {
            base.Awake();
            UnitBtn.AddClickOp(OnClickUnitBtn);
            SingletonObj<EventHub>.I.OnLevelUpTalent += OnLevelUpTalent;
            SingletonObj<EventHub>.I.OnGameDataCellNumUpdated += OnCellNumUpdated;
        }

        public void Show(int character, int tid)
        {
            CID = character;
            TID = tid;
            csv = CsvManager.Instance.GetCsvTalent(tid);
            NameText.text = csv.name;
            Refresh();
        }

        public void Refresh()
        {
        }

        private void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this, TID);
        }

        public Button GetBtn() => UnitBtn;
        public void SetSelecte(bool sel)
        {
            SelectedObj.SetActive(sel);
        }

        /// <summary>
        /// Refreshes on any talent level-up, because the talent id passed in is not compared with
        /// TID.
        /// </summary>
        void OnLevelUpTalent(int t)
        {
            Refresh();
        }

        void OnCellNumUpdated()
        {
            Refresh();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnLevelUpTalent -= OnLevelUpTalent;
            SingletonObj<EventHub>.I.OnGameDataCellNumUpdated -= OnCellNumUpdated;
        }
    }
}
