/*
 * Inventory screen that lists every skill node the current player holds as a grid of icons, with
 * the selected node's details shown in a SkillNodeInfoUnit. ShowUI grows a pool of OrganIcons to
 * the node count, hides extras and selects the first. Every assignment to CurIcon updates all
 * highlights, refills the detail panel and scrolls the icon into view. Mouse clicks, move hotkeys
 * and direction input all change CurIcon: left and right step by one, up and down by
 * potionIconHorizenNum.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIAllNodeInventory : UIMain
    {
        [SerializeField]
        private ScrollRect IconScroll;
        [SerializeField]
        private RectTransform IconTrans;

        [SerializeField]
        private MoreHint MoreHint;

        [SerializeField]
        private GeneralBottomBtns GeneralBottomBtns;

        [SerializeField]
        private GridLayoutGroup GridLayoutGroup;

        [SerializeField]
        private SkillNodeInfoUnit SkillNodeInfoUnit;

        List<OrganIcon> organIcons = new List<OrganIcon>();
        OrganIcon curIcon;

        /// <summary>
        /// Icons per grid row, used as the step for up and down moves.
        /// </summary>
        const int potionIconHorizenNum = 4;

        /// <summary>
        /// Fetched again on every access rather than cached.
        /// </summary>
        private Player Player => Dradavio.Player.GetPlayer();

        protected override void Awake()
        {
            base.Awake();

            GeneralBottomBtns.Show(
                (BottomBtnType.Return, OnClickReturn)
            );

            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn, true);
            AddHotkeyButtonOp(HotkeyDefine.GiveUp, OnClickReturn, true);

            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickMoveLeft, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickMoveRight, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown, true);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
        }

        public void ShowUI()
        {
            while (organIcons.Count < Player.AllSkillNodes.Count)
            {
                var icon = UIManager.Instance.LoadUIContent<OrganIcon>(nameof(OrganIcon), IconTrans);
                // The click callback is attached once, when the icon is created.
                icon.Action_OnClickOrganIcon = OnClickOrganIcon;
                organIcons.Add(icon);
            }
            for (int i = 0; i < organIcons.Count; i++)
            {
                OrganIcon item = organIcons[i];
                bool b = i < Player.AllSkillNodes.Count;
                item.gameObject.SetActive(b);
                if (b)
                {
                    item.ShowData(Player.AllSkillNodes[i]);
                }
            }
            // Selects the first icon when the player owns any nodes.
            if (Player.AllSkillNodes.Count > 0)
            {
                // With no nodes, CurIcon keeps whatever it held before.
                CurIcon = organIcons[0];
            }
        }

        OrganIcon CurIcon
        {
            get
            {
                return curIcon;
            }
            set
            {
                // Every icon is updated, so exactly one stays highlighted after each change.
                curIcon = value;
                foreach (var icon in organIcons)
                {
                    icon.UpdateHighlight(icon == curIcon);
                }
                SkillNodeInfoUnit.SetSkillNode(curIcon.SkillNode);
                IconScroll.MakeSureScrollShowContentVertical(CurIcon.transform, 0);
            }
        }

        private void OnClickOrganIcon(OrganIcon icon)
        {
            // Re-clicking the selected icon does not rebuild the detail panel.
            if (CurIcon == icon)
            {
                return;
            }
            CurIcon = icon;
        }

        protected void MoveCurIconSel(int i)
        {
            if (CurIcon == null)
            {
                return;
            }
            // The sibling index under IconTrans serves as the position, since icons are created in
            // order under it. Example: from 5, up gives 5 - 4 = 1, and from 2, up gives -2, which
            // is rejected.
            int idx = CurIcon.transform.GetSiblingIndex() + i;
            // The bound uses the node count, so hidden pooled icons cannot be selected.
            if (idx < 0 || idx >= Player.AllSkillNodes.Count)
            {
                return;
            }
            CurIcon = organIcons[idx];
        }

        protected void OnClickMoveLeft()
        {
            MoveCurIconSel(-1);
        }

        protected void OnClickMoveRight()
        {
            MoveCurIconSel(1);
        }

        protected void OnClickMoveUp()
        {
            MoveCurIconSel(-potionIconHorizenNum);
        }

        protected void OnClickMoveDown()
        {
            MoveCurIconSel(potionIconHorizenNum);
        }


        /// <summary>
        /// Maps each direction to the matching hotkey handler. Any other direction is ignored.
        /// </summary>
        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnClickMoveUp();
                    break;
                case InputDirection.Right:
                    OnClickMoveRight();
                    break;
                case InputDirection.Down:
                    OnClickMoveDown();
                    break;
                case InputDirection.Left:
                    OnClickMoveLeft();
                    break;
            }
        }

        private void OnClickReturn()
        {
            CloseUI();
        }
    }
}
