/*
 * A shop entry for one purchasable item. Show loads the item's row and calls Refresh, which shows
 * the purchased count against the limit, or a max marker, or the cost colored by whether the
 * player's Cell covers it. It subscribes in Awake to purchase and Cell-count events, which call
 * Refresh again, so Show must run before either event fires. A click reports the unit and its TID
 * through Action_OnClickUnitBtn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class PurchaseContentUnit : UIContent
    {
        [SerializeField] private Button UnitBtn;
        [SerializeField] private GameObject SelectedObj;
        [SerializeField] private Text NameText;
        [SerializeField] private Text CostText;
        [SerializeField] private Text CostNAText;
        [SerializeField] private Text PurchasedInfo;
        [SerializeField] private GameObject CostObj;
        [SerializeField] private GameObject LevelMaxObj;

        private CsvBattlePurchase csv;
        public int TID { get; private set; } 
        private Player Player => Player.GetPlayer();

        protected override void Awake()
        {
            base.Awake();
            UnitBtn.AddClickOp(OnClickUnitBtn);
            SingletonObj<EventHub>.I.OnPurchasedContent += OnPurchasedContent;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated += OnPlayerCellNumUpdated;
        }
        public void Show(int tid)
        {
            TID = tid;
            csv = CsvManager.Instance.GetCsvBattlePurchase(tid);
            NameText.text = csv.name;
            Refresh();
        }
        public void Refresh()
        {
            int purchased = Player.GetPurchasedCount(TID);

            // A limit of int.MaxValue counts as unlimited, so the counter is hidden.
            bool visibleLimit = csv.MaxCount < int.MaxValue;
            PurchasedInfo.gameObject.SetActive(visibleLimit);
            if (visibleLimit)
            {
                PurchasedInfo.text = $"{purchased}/{csv.MaxCount}";
            }

            // Once the count reaches the limit, the cost is replaced by the max marker.
            bool reachLevelMax = purchased >= csv.MaxCount;
            CostObj.SetActive(!reachLevelMax);
            LevelMaxObj.SetActive(reachLevelMax);

            if(!reachLevelMax)
            {
                int cost = PlayerManager.I.GetPurchaseCost(Player, TID);
                // The cost goes into whichever text is shown: with 30 Cell, a cost of 25 uses
                // CostText and a cost of 40 uses CostNAText.
                bool enought = cost <= Dradavio.Player.GetPlayer().Cell;
                (enought ? CostText : CostNAText).text = cost.ToString();
                CostText.gameObject.SetActive(enought);
                CostNAText.gameObject.SetActive(!enought);
            }
        }
        public Action<PurchaseContentUnit,int> Action_OnClickUnitBtn;
        private void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this,this.TID);
        }
        public Button GetBtn()
        {
            return UnitBtn;
        }
        /// <summary>
        /// Shows or hides the selected marker.
        /// </summary>
        public void SetSelecte(bool sel)
        {
            SelectedObj.SetActive(sel);
        }
        private void OnPurchasedContent(int t)
        {
            this.Refresh();
        }
        private void OnPlayerCellNumUpdated()
        {
            this.Refresh();
        }
        /// <summary>
        /// Unsubscribes from both hub events so they stop calling Refresh on a destroyed unit.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnPurchasedContent -= OnPurchasedContent;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated -= OnPlayerCellNumUpdated;
        }
    }
}
