/*
 * Shows a list of terms beside a detail panel. Awake builds one list entry per row of the term
 * table, chains their buttons for vertical navigation, and binds clicks, keys and sticks. Every
 * selection path ends in the CurUnit setter, which highlights the unit, fills in the name and
 * description, and scrolls the list to it. The right stick scrolls the detail text instead.
 */
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using Swift;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using static UIExt;
using HD = HotkeyDefine;

namespace Dradavio
{
    public class UITerms : UIMain
    {
        [SerializeField] ScrollRect TermListScroll;
        [SerializeField] Transform TermListTrans;
        [SerializeField] MoreHint ListMoreHint;

        [SerializeField] ScrollRect DetailScroll;
        [SerializeField] MoreHint DetailMoreHint;

        [SerializeField] Text TermNameText;
        [SerializeField] Text TermDetailText;

        [SerializeField] GeneralBottomBtns GeneralBottomBtns;

        List<TermUnit> TermUnits = new List<TermUnit>();
        TermUnit curUnit;

        protected override void Awake()
        {
            base.Awake();

            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickBottomReturn));

            ListMoreHint.SetWithR(false);
            DetailMoreHint.SetWithR(true);

            foreach (var kv in CsvManager.Instance.GetCsvTerms())
            {
                var unit = AssetManager.LoadUIPrefabs<TermUnit>(UIContentDefine.TermUnit, true, TermListTrans);
                unit.Show(kv.Value);
                unit.Action_OnClickUnitBtn = OnClickUnitBtn;
                TermUnits.Add(unit);
            }

            // The up and down handlers follow these navigation links, so the order in which units
            // are built is also the key and stick order.
            UIUtils.SetButtonLinearNavigation(Navigation.Mode.Vertical, false, TermUnits.Map(u => u.GetBtn()).ToArray());

            AddHotkeyButtonOp(HD.Escape, OnClickBottomReturn);

            AddHotkeyOp(HD.RightStick, OnRightStick);

            // Holding up or down repeats the move at a 0.1 interval. Single presses are bound
            // below too, and the left stick is read both as a direction and, while held, as a
            // vector.
            AddLongPressV2InputRepeatOp(HD.MoveUp, 0.1f, v => OnHotkeyOpMoveUp());
            AddLongPressV2InputRepeatOp(HD.MoveDown, 0.1f, v => OnHotkeyOpMoveDown());

            AddHotkeyDirctionInput(HD.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HD.MoveUp, OnHotkeyOpMoveUp);
            AddHotkeyButtonOp(HD.MoveDown, OnHotkeyOpMoveDown);


            AddLongPressV2InputRepeatOp(HD.DirectionMove, 0.1f, OnLongPressLeftStick);

        }

        /// <summary>
        /// Each more-hint is shown only while its scroll content overflows vertically.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            ListMoreHint.gameObject.SetActive(TermListScroll.VerticalOverflow());
            DetailMoreHint.gameObject.SetActive(DetailScroll.VerticalOverflow());
        }

        /// <summary>
        /// The setter marks only the new unit as selected, writes its name and description, and
        /// scrolls the list so the unit stays in view.
        /// </summary>
        TermUnit CurUnit
        {
            get => curUnit;
            set
            {
                curUnit = value;
                foreach (var item in TermUnits)
                {
                    item.SetSelected(item == curUnit);
                }

                TermNameText.text = curUnit.Term.name;
                TermDetailText.text = curUnit.Term.desc;
                TermListScroll.MakeSureScrollShowContentVertical(curUnit.transform, 5f);
            }
        }

        /// <summary>
        /// Always starts on the first term. With an empty term table, TermUnits[0] throws.
        /// </summary>
        public void ShowUI()
        {
            CurUnit = TermUnits[0];
        }

        void OnClickUnitBtn(TermUnit unit)
        {
            // Clicking the current term does nothing, so the list does not scroll again.
            if (unit == CurUnit) return;
            CurUnit = unit;
        }

        void OnClickBottomReturn()
        {
            CloseUI();
        }

        void OnHotkeyOpMoveUp()
        {
            // If the neighbour is missing or is not a Button, the selection stays where it is.
            if (CurUnit.GetBtn().navigation.selectOnUp is Button b)
            {
                CurUnit = b.GetComponentInParent<TermUnit>();
            }
        }
        void OnHotkeyOpMoveDown()
        {
            if (CurUnit.GetBtn().navigation.selectOnDown is Button b)
            {
                CurUnit = b.GetComponentInParent<TermUnit>();
            }
        }

        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnHotkeyOpMoveUp();
                    break;
                case InputDirection.Left:
                    break;
                case InputDirection.Down:
                    OnHotkeyOpMoveDown();
                    break;
                case InputDirection.Right:
                    break;
            }
        }

        /// <summary>
        /// Applies a 0.2 dead zone on the y axis; the x axis is ignored.
        /// </summary>
        private void OnLongPressLeftStick(Vector2 v2)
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
        /// Only the y axis scrolls the detail panel, and a y of zero skips the call.
        /// </summary>
        private void OnRightStick(Vector2 v2)
        {
            float JoystickY = v2.y;
            if (JoystickY == 0) return;
            DetailScroll.ManualScrollVertical(JoystickY);
        }

    }

}
