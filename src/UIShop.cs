/*
 * Runs the shop screen: a scrolling list of the current character's purchases, the name,
 * description and optional term detail of the selected one, and buttons and hotkeys to buy, open
 * the skill workshop, toggle detail or return to the lobby. Assigning CurUnit drives every refresh
 * of the selection. Purchases go through PlayerManager, and EventHub events for cell count, detail
 * setting and completed purchases update the matching texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Swift;
using UnityEngine;
using UnityEngine.UI;
using static UIExt;

namespace Dradavio
{
    public class UIShop : UIMain
    {
        [SerializeField] RectTransform PurchaseListTrans;
        [SerializeField] ScrollRect UnitListScroll;
        [SerializeField] Text CellNumText;
        [SerializeField] Text CurPurchaseNameText;
        [SerializeField] Text CurPurchaseDescText;
        [SerializeField] GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] MoreHint MoreDetailHint;
        [SerializeField] ScrollRect DetailScroll;
        [SerializeField] Text PurchaseTermsDetail;

        PlayerManager PM;
        CsvBattlePurchase csv;
        PurchaseContentUnit curUnit;
        Player Player => Player.GetPlayer();

        protected override void Awake()
        {
            base.Awake();
            PM = PlayerManager.I;

            GeneralBottomBtns.Show(
                (BottomBtnType.Purchase, OnClickPurchaseBtn),
                (BottomBtnType.SkillNode, OnClickSkillNodeBtn),
                (BottomBtnType.Return, OnClickReturnBtn)
                );

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickPurchaseBtn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturnBtn);
            AddHotkeyButtonOp(HotkeyDefine.Detail, OnClickDetail);
            AddHotkeyButtonOp(HotkeyDefine.Inventory, OnClickSkillNodeBtn);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStick);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveUp, 0.1f, _ => OnHotkeyOpMoveUp());
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveDown, 0.1f, _ => OnHotkeyOpMoveDown());
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f, OnLongPressLeftStick);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnHotkeyOpMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnHotkeyOpMoveDown);


            EventHub.I.OnPlayerCellNumUpdated += OnCellNumUpdated;
            EventHub.I.OnNotifySetInfoDetail += OnNotifySetInfoDetail;
            EventHub.I.OnPurchasedContent += OnPurchaseContent;
            MoreDetailHint.SetWithR(true);
        }

        /// <summary>
        /// Entries are created on demand and reused across ShowUI calls; extra entries are hidden
        /// rather than destroyed.
        /// </summary>
        List<PurchaseContentUnit> purchaseContentUnits = new List<PurchaseContentUnit>();
        protected override void Update()
        {
            base.Update();
        }

        public PurchaseContentUnit CurUnit
        {
            get => curUnit;
            // The value must not be null, because its TID and transform are read. The csv row must
            // be loaded before TranslatableTextContentDisplay, which reads csv for the name,
            // description and term detail.
            private set
            {
                curUnit = value;
                foreach (var item in purchaseContentUnits)
                {
                    item.SetSelecte(item == curUnit);
                }
                csv = CsvManager.Instance.GetCsvBattlePurchase(curUnit.TID);
                TranslatableTextContentDisplay();
                UnitListScroll.MakeSureScrollShowContentVertical((RectTransform)curUnit.transform, 5);
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            // The "more" hint is shown only while the detail scroll's content overflows
            // vertically, and this is checked again every frame.
            MoreDetailHint.gameObject.SetActive(DetailScroll.VerticalOverflow());
        }

        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            CurPurchaseNameText.text = csv.name;
            // The description is built using how many times this purchase has been bought, so it
            // can change after each purchase.
            CurPurchaseDescText.text = TermExtract.ExtractTerm(csv.Desc(Player, Player.GetPurchasedCount(csv.tid)));
            RefreshTermDetail();
        }

        public void ShowUI()
        {
            CellNumText.text = Player.Cell.ToString();

            var pcCsv = CsvManager.Instance.GetCsvCharacter(Player.CharacterID);
            // Adds entries until there is one for each purchase the character offers. For example,
            // 3 existing entries and 5 purchases create 2 more.
            while (purchaseContentUnits.Count < pcCsv.AllPurchases(Player.GetPlayer()).Length)
            {
                var unit = UIManager.Instance.LoadUIContent<PurchaseContentUnit>("PurchaseContentUnit", PurchaseListTrans);
                unit.Action_OnClickUnitBtn = OnClickPurchaseContentUnit;
                purchaseContentUnits.Add(unit);
            }

            var purchases = pcCsv.AllPurchases(Player.GetPlayer());
            // The index decides visibility: entries beyond the purchase count are hidden, and the
            // rest show the purchase at the same index.
            purchaseContentUnits.ForEach((i, kv) =>
            {
                var unit = purchaseContentUnits[i];
                var has = i < purchases.Length;
                unit.gameObject.SetActive(has);
                if (has) unit.Show(purchases[i]);
            });

            // Selecting the first entry also loads its csv row and fills the texts, even if that
            // entry was already selected.
            CurUnit = purchaseContentUnits[0];
        }

        void OnClickPurchaseBtn()
        {
            // On failure, the two known error codes are mapped to localized tips, and any other
            // code is shown as is.
            if (!PM.PurchaseInShop(Player, CurUnit.TID, out var err))
            {
                var msg = err switch
                {
                    "maxcount" => CsvLocalizeMiscExt.Localize("满级提示"),
                    "lackofcell" => CsvLocalizeMiscExt.Localize("细胞不足提示"),
                    _ => err,
                };
                this.ShowGeneralTip(msg);
            }
        }

        void OnClickSkillNodeBtn()
        {
            // If the player owns no skill nodes, a tip is shown instead of opening the workshop.
            if (Player.AllSkillNodes.Count == 0)
            {
                this.ShowGeneralTip("没有拥有器官");
                return;
            }
            UIManager.Instance.ShowUIContent<UISkillWorkshop>("UISkillWorkshop").ShowUI();
        }

        void OnClickReturnBtn()
        {
            CloseUI();
            UIManager.Instance.ShowUIContent<UILobby>("UILobby").ShowUI();
        }

        /// <summary>
        /// The detail flag is stored in GameDataManager rather than on this screen, so
        /// OnClickDetail only changes that stored value.
        /// </summary>
        bool ShowDetail
        {
            get => GameDataManager.Instance.GetInfoDetail();
            set => GameDataManager.Instance.SetInfoDetail(value);
        }

        void OnClickDetail()
        {
            ShowDetail = !ShowDetail;
        }

        void OnNotifySetInfoDetail(bool b) => RefreshTermDetail();

        /// <summary>
        /// The term detail text is rebuilt only while detail is on; when it is off, the object is
        /// hidden and keeps its old text.
        /// </summary>
        void RefreshTermDetail()
        {
            PurchaseTermsDetail.gameObject.SetActive(ShowDetail);
            if (ShowDetail)
            {
                PurchaseTermsDetail.text = TermExtract.CombineTermDesc(csv.Desc(Player, Player.GetPurchasedCount(csv.tid)));
            }
        }

        /// <summary>
        /// The first click on an entry only selects it; clicking the entry that is already selected
        /// buys it.
        /// </summary>
        void OnClickPurchaseContentUnit(PurchaseContentUnit unit, int id)
        {
            if (unit != CurUnit)
            {
                CurUnit = unit;
                return;
            }
            OnClickPurchaseBtn();
        }

        void OnCellNumUpdated() => CellNumText.text = Player.Cell.ToString();

        /// <summary>
        /// Only the description is refreshed, and only when the bought id is the selected one; the
        /// name and term detail stay as they are.
        /// </summary>
        void OnPurchaseContent(int id)
        {
            if (CurUnit.TID == id)
                CurPurchaseDescText.text = TermExtract.ExtractTerm(csv.Desc(Player, Player.GetPurchasedCount(id)));
        }

        /// <summary>
        /// Stays on the first entry instead of wrapping; moving down likewise stops at the last
        /// entry of the list.
        /// </summary>
        void OnHotkeyOpMoveUp()
        {
            if (CurUnit == null) return;
            var curId = purchaseContentUnits.IndexOf(CurUnit);
            if (curId == 0) return;
            CurUnit = purchaseContentUnits[curId - 1];
        }
        void OnHotkeyOpMoveDown()
        {
            if (CurUnit == null) return;
            var curId = purchaseContentUnits.IndexOf(CurUnit);
            if (curId == purchaseContentUnits.Count - 1) return;
            CurUnit = purchaseContentUnits[curId + 1];
        }

        void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnHotkeyOpMoveUp();
                    break;
                case InputDirection.Down:
                    OnHotkeyOpMoveDown();
                    break;
                case InputDirection.Left:
                    break;
                case InputDirection.Right:
                    break;
            }
        }

        /// <summary>
        /// Tilts of 0.2 or less on the vertical axis are ignored, and horizontal tilt has no
        /// effect.
        /// </summary>
        void OnLongPressLeftStick(Vector2 v2)
        {
            if (v2.y > 0.2f)
            {
                OnHotkeyOpMoveUp();
            }
            else if (v2.y < -0.2f)
            {
                OnHotkeyOpMoveDown();
            }
        }

        /// <summary>
        /// Only the vertical axis scrolls the detail view, and zero input is skipped.
        /// </summary>
        void OnRightStick(Vector2 v2)
        {
            var v = v2.y;
            if (v == 0) return;
            DetailScroll.ManualScrollVertical(v);
        }

        /// <summary>
        /// Removes the EventHub handlers added in Awake, so the hub stops calling into a destroyed
        /// screen.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventHub.I.OnPlayerCellNumUpdated -= OnCellNumUpdated;
            EventHub.I.OnNotifySetInfoDetail -= OnNotifySetInfoDetail;
            EventHub.I.OnPurchasedContent -= OnPurchaseContent;
        }
    }
}
