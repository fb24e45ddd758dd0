/*
 * Talent-upgrade screen. Awake builds one CultivationUnit per talent CSV entry under
 * TalentListTrans, chains their buttons into vertical navigation, and binds the bottom bar, the
 * hotkeys and the EventHub notifications. The selection lives in CurUnit, whose setter highlights
 * the chosen unit, loads its talent CSV row and scrolls the list to it; up/down keys and the left
 * stick walk the navigation chain to change it. Confirm, the Upgrade button or a second click on
 * the selected unit asks GameDataManager to level up that talent for characterID, and Reset asks
 * it to reset talents. The event subscriptions made in Awake are removed in OnDestroy.
 */
using System.Collections.Generic;
using Swift;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;


namespace Dradavio
{
    public class UICultivation : UIMain
    {
        private GameDataManager GDM;

        [SerializeField] private RectTransform TalentListTrans;
        [SerializeField] private ScrollRect UnitListScroll;
        [SerializeField] private Text CellNumText;
        [SerializeField] private Button ResetBtn;
        [SerializeField] private Text CurTalentNameText;
        [SerializeField] private Text CurTalentDescText;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private GameObject KeyboardResetObj;
        [SerializeField] private GameObject GamepadResetObj;
        [SerializeField] private MoreHint MoreDetailHint;
        [SerializeField] private ScrollRect DetailScroll;
        [SerializeField] private Text TalentTermsDetail;
        [SerializeField] private SelCharacterUnit CharacterUnit;
        bool pressed = false;
        CsvTalent csv;
        private List<CultivationUnit> cultivationUnits = new List<CultivationUnit>();

        protected override void Awake()
        {
            base.Awake();
            GDM = GameCore.I.Get<GameDataManager>();
            // The tuples pair each bottom button type with its handler. Upgrade and Return share
            // handlers with the Confirm and Escape hotkeys registered below.
            GeneralBottomBtns.Show(new (BottomBtnType, System.Action)[] {
                (BottomBtnType.Upgrade,  OnClickUpgradeBtn),
                (BottomBtnType.Return,  OnClickReturnBtn),
                (BottomBtnType.Detail,  OnClickDetail),
                });

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickUpgradeBtn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturnBtn);
            AddHotkeyButtonOp(HotkeyDefine.ResetOrReroll, OnClickResetBtn);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStick);
            // Holding up or down repeats the move every 0.1 seconds through UIMain's long-press
            // repeat timer. The Vector2 payload is ignored.
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveUp, 0.1f, (Vector2 ps) =>
            {
                OnHotkeyOpMoveUp();
            });
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveDown, 0.1f, (Vector2 ps) =>
            {
                OnHotkeyOpMoveDown();
            });

            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f, OnLongPressLeftStick);

            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnHotkeyOpMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnHotkeyOpMoveDown);
            ResetBtn.AddClickOp(OnClickResetBtn);

            // The count is read once from the talent CSV, so there are as many units as CSV
            // entries. Each unit reports its clicks to OnClickCultivationUnit.
            for (int i = 0, count = CsvManager.Instance.GetCsvTalents().Count; i < count; i++)
            {
                var obj = UIManager.Instance.LoadUIContent<CultivationUnit>("CultivationUnit", TalentListTrans);
                obj.Action_OnClickUnitBtn = OnClickCultivationUnit;
                cultivationUnits.Add(obj);
            }

            // Links the unit buttons in list order. OnHotkeyOpMoveUp and OnHotkeyOpMoveDown read
            // this chain back through selectOnUp and selectOnDown.
            UIUtils.SetButtonLinearNavigation(Navigation.Mode.Vertical, false, cultivationUnits.Map(u => u.GetBtn()).ToArray());
            SingletonObj<EventHub>.I.OnGameDataCellNumUpdated += OnCellNumUpdated;
            SingletonObj<EventHub>.I.OnResetTalent += OnResetTalent;
            SingletonObj<EventHub>.I.OnLevelUpTalent += OnLevelUpTalent;
            SingletonObj<EventHub>.I.OnNotifySetInfoDetail += OnNotifySetInfoDetail;

            MoreDetailHint.SetWithR(true);
        }

        Keyboard kb => UnityEngine.InputSystem.Keyboard.current;

        protected override void Update()
        {
            base.Update();
            // One reset hint shows for keyboard and the other for gamepad. In any other input mode
            // both are hidden.
            KeyboardResetObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            GamepadResetObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
        }

        public CultivationUnit CurUnit
        {
            get => curUnit;
            private set
            {
                curUnit = value;
                // Only the new unit is marked as selected; every other unit is cleared.
                foreach (var unit in cultivationUnits) unit.SetSelecte(unit == curUnit);
                csv = CsvManager.Instance.GetCsvTalent(curUnit.TID);
                TranslatableTextContentDisplay();
                // Scrolls UnitListScroll so the newly selected unit is in view.
                UIExt.MakeSureScrollShowContentVertical(UnitListScroll, (RectTransform)curUnit.transform, 5f);
            }
        }

        private CultivationUnit curUnit;

        protected override void LateUpdate()
        {
            base.LateUpdate();
            // The more-detail hint shows only while the detail text overflows its scroll view
            // vertically. This is rechecked every frame.
            MoreDetailHint.gameObject.SetActive(UIExt.VerticalOverflow(DetailScroll));
        }

        protected override void TranslatableTextContentDisplay()
        {
        }

        int characterID;
        CharacterData characterData;

        public void ShowUI(int character)
        {
        }

        void OnClickResetBtn()
        {
            GDM.ResetTalent(characterID);
        }

        void OnClickUpgradeBtn()
        {
            // On failure, the codes "maxlevel" and "lackofcell" become localized tips, and any
            // other code is shown as it is.
            if (!GDM.LevelUpTalent(characterID, CurUnit.TID, out var errMsg))
            {
                var msg = errMsg switch
                {
                    "maxlevel" => "满级提示".Localize(),
                    "lackofcell" => "细胞不足提示".Localize(),
                    _ => errMsg,
                };
                UIExt.ShowGeneralTip(this, msg);
            }
        }

        void OnClickReturnBtn()
        {
            CloseUI();
        }


        bool ShowDetail
        {
            // The flag is held by GameDataManager, not by this screen, so toggling it goes through
            // SetInfoDetail.
            get => GameDataManager.Instance.GetInfoDetail();
            set => GameDataManager.Instance.SetInfoDetail(value);
        }

        void OnClickDetail()
        {
            ShowDetail = !ShowDetail;
        }

        void OnNotifySetInfoDetail(bool b)
        {
            RefreshTermDetail();
        }

        void RefreshTermDetail()
        {
        }

        private void OnClickCultivationUnit(CultivationUnit unit, int id)
        {
            // The first click on a unit only selects it. Clicking the unit that is already
            // selected upgrades it.
            if (unit != CurUnit)
                CurUnit = unit;
            else
                OnClickUpgradeBtn();
        }

        void OnCellNumUpdated()
        {
        }

        void OnResetTalent()
        {
        }

        void OnLevelUpTalent(int id)
        {
        }

        void OnHotkeyOpMoveUp()
        {
            // Dereferences CurUnit, so a unit must already be selected. When selectOnUp is not a
            // Button, for example null at the end of the chain, the selection stays put.
            if (CurUnit.GetBtn().navigation.selectOnUp is Button btn)
                CurUnit = btn.GetComponentInParent<CultivationUnit>();
        }

        void OnHotkeyOpMoveDown()
        {
            if (CurUnit.GetBtn().navigation.selectOnDown is Button btn)
                CurUnit = btn.GetComponentInParent<CultivationUnit>();
        }

        private void OnDirectionMove(Vector2 v2)
        {
            if (v2.y > 0.2f)

                OnHotkeyOpMoveUp();

            else if (v2.y < -0.2f)
                OnHotkeyOpMoveDown();
        }

        private void OnLongPressLeftStick(Vector2 v2)
        {
            // Uses a 0.2 dead zone: y = 0.5 moves up, y = -0.1 does nothing, and y = -0.3 moves
            // down.
            if (v2.y > 0.2f)

                OnHotkeyOpMoveUp();

            else if (v2.y < -0.2f)
                OnHotkeyOpMoveDown();
        }

        void OnRightStick(Vector2 v2)
        {
            var targetNormalizedY = v2.y;
            // A zero y is skipped, so an idle stick never calls ManualScrollVertical. Any other y
            // is passed on unchanged.
            if (targetNormalizedY == 0) return;
            UIExt.ManualScrollVertical(DetailScroll, targetNormalizedY);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Mirrors the four EventHub subscriptions made in Awake.
            SingletonObj<EventHub>.I.OnGameDataCellNumUpdated -= OnCellNumUpdated;
            SingletonObj<EventHub>.I.OnResetTalent -= OnResetTalent;
            SingletonObj<EventHub>.I.OnLevelUpTalent -= OnLevelUpTalent;
            SingletonObj<EventHub>.I.OnNotifySetInfoDetail -= OnNotifySetInfoDetail;
        }
    }
}
