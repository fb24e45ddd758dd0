/*
 * Grid of the player's skill nodes in which up to ReserveLimit nodes can be marked as reserved;
 * leaving the screen passes the reserved nodes to UISummary. ShowUI rebuilds the grid only when
 * the player has changed and then selects the first icon. Icons come from a pool that grows as
 * needed and is reused. The CurIcon setter drives highlight, CurIndex, the info panel, scrolling
 * and the bottom buttons, and every move handler goes through it. Right-stick input sets
 * scrollDown, which Update applies each frame to the info panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using static HotkeyDefine;
using static UnityEngine.UI.Navigation;
using DG.Tweening;

namespace Dradavio
{
    /// <summary>
    /// 预留器官。
    /// </summary>
    public class UIReserveOrgan : UIMain
    {
        /// <summary>
        /// Icon pool. It only grows, so icons past nodes.Count are hidden, and icon i shows
        /// nodes[i].
        /// </summary>
        List<SkillNodeIcon> skillNodeIcons = new List<SkillNodeIcon>();
        [SerializeField] RectTransform SkillNodeTrans;

        [SerializeField] Text ReserveCount;
        /// <summary>
        /// Reserved icons; the count is shown against ReserveLimit.
        /// </summary>
        List<SkillNodeIcon> reserves = new List<SkillNodeIcon>();

        [SerializeField] GeneralBottomBtns GeneralBottomBtns;

        [SerializeField] SkillNodeInfoUnit SkillNodeInfoUnit;

        [SerializeField] ScrollRect ScrollRect;

        [SerializeField] MoreHint MoreHint;

        protected override void Awake()
        {
            base.Awake();

            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDown);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRight);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionInput);
            AddHotkeyButtonOp(HotkeyDefine.ReserveOp, OnReserveOp);
            AddHotkeyButtonOp(HotkeyDefine.ResetOp, OnResetOp);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnEscape);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);
            // Holding a direction repeats the same move with a 0.1 interval, in addition to the
            // single press.
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveUp, 0.1f, OnMoveUp);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveDown, 0.1f, OnMoveDown);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveLeft, 0.1f, OnMoveLeft);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveRight, 0.1f, OnMoveRight);

            SkillNodeInfoUnit.SetWithR(true);
        }

        List<SkillNode> nodes;
        Player m_player;

        protected override void Update()
        {
            base.Update();
            // Each frame while a stick direction is held and the info panel is active, it scrolls
            // by 1 down or -1 up. MoreHint is shown only while the list overflows vertically.
            if (scrollDown != null && SkillNodeInfoUnit.gameObject.activeSelf)
            {
                SkillNodeInfoUnit.ManualScroll(scrollDown.Value ? 1 : -1);
            }
            MoreHint.gameObject.SetActive(ScrollRect.VerticalOverflow());
        }


        /// <summary>
        /// Reservations are cleared only when the player changes, so reopening for the same player
        /// keeps them. The first icon is always selected, so at least one icon has to exist.
        /// </summary>
        public void ShowUI()
        {
            var p = Player.GetPlayer();
            if (m_player != p)
            {
                m_player = p;
                InitList();
            }

            CurIcon = skillNodeIcons[0];
        }

        void InitList()
        {
            ClearReserve();
            //技能器官排序：基础-优质-稀有
            nodes = m_player.AllSkillNodes.SwiftSort(_node =>
            {
                return _node.CsvSkillNode.basic_id * 10 + 3 - (int)_node.CsvSkillNode.quality;
            });
            // New icons are loaded under SkillNodeTrans, and each one gets the click callback
            // once, when it is created.
            while (skillNodeIcons.Count < nodes.Count)
            {
                var icon = UIManager.Instance.LoadUIContent<SkillNodeIcon>("SkillNodeIcon", SkillNodeTrans);
                icon.Action_OnClickIconBtn = OnClickSkillNodeIcon;
                skillNodeIcons.Add(icon);
            }

            skillNodeIcons.ForEach((i, icon) =>
            {
                bool exist = i < nodes.Count;
                icon.gameObject.SetActive(exist);
                if (exist)
                {
                    var node = nodes[i];
                    // Reused icons are reset before new data is shown, which clears state left
                    // from an earlier use, such as the reserve mark.
                    icon.SetToDefault();
                    icon.ShowData(node, SkillNodeIcon.Mode.Inventory);
                }
            });
        }

        /// <summary>
        /// Number of columns in the grid. Up/down moves step by this amount, so it has to match the
        /// layout.
        /// </summary>
        [SerializeField] int HORIZONTAL_COUNT = 5;

        SkillNodeIcon curIcon;
        SkillNodeIcon CurIcon
        {
            get => curIcon;
            // There is no equality check, so the setter always refreshes everything; value must
            // not be null.
            set
            {
                curIcon = value;
                foreach (var icon in skillNodeIcons)
                {
                    icon.SetSelState(icon == curIcon ? NodeSelState.Selected : NodeSelState.UnSelected);
                }

                CurIndex = skillNodeIcons.IndexOf(curIcon);

                SkillNodeInfoUnit.SetSkillNode(curIcon.SkillNode);

                // Scrolls the list so the selected icon is visible, with a margin of 20.
                ScrollRect.MakeSureScrollShowContentVertical(CurIcon.transform, 20);

                RefreshBottomBtn();
            }
        }

        /// <summary>
        /// Read again on every use, so the counter and the limit check follow the current game
        /// data.
        /// </summary>
        int ReserveLimit => GameData.GetData().GetEndlessReservePoints();

        int CurIndex;

        void OnDirectionInput(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    {
                        OnMoveUp();
                        break;
                    }
                case InputDirection.Down:
                    {
                        OnMoveDown();
                        break;
                    }
                case InputDirection.Left:
                    {
                        OnMoveLeft();
                        break;
                    }
                case InputDirection.Right:
                    {
                        OnMoveRight();
                        break;
                    }
            }
        }
        void OnDirectionInput(Vector2 v2)
        {
            OnDirectionInput(v2.ToInputDirection());
        }
        void OnMoveUp()
        {
            var idx = CurIndex - HORIZONTAL_COUNT;
            if (idx >= 0)
            {
                CurIcon = skillNodeIcons[idx];
            }
        }

        void OnMoveDown()
        {
            // With 12 nodes, 5 per row and CurIndex 8: idx 13 is out of range, but the last row
            // ((12-1)/5 = 2) is below the current row (8/5 = 1), so the move goes to index 11.
            // From index 11 the rows are equal and nothing moves.
            var idx = CurIndex + HORIZONTAL_COUNT;
            if (idx < nodes.Count)
            {
                CurIcon = skillNodeIcons[idx];
            }
            else if (idx >= nodes.Count && (nodes.Count - 1) / HORIZONTAL_COUNT > CurIndex / HORIZONTAL_COUNT)
            {
                CurIcon = skillNodeIcons[nodes.Count - 1];
            }
        }

        void OnMoveLeft()
        {
            // Left and Right step through the flat order, so Left from index 5 goes to 4, the end
            // of the row above.
            var idx = CurIndex - 1;
            if (idx >= 0)
            {
                CurIcon = skillNodeIcons[idx];
            }
        }

        void OnMoveRight()
        {
            var idx = CurIndex + 1;
            if (idx < nodes.Count)
            {
                CurIcon = skillNodeIcons[idx];
            }
        }

        void OnRightStick(Vector2 v2)
        {
        }

        void OnClickSkillNodeIcon(SkillNodeIcon icon)
        {
            CurIcon = icon;
        }

        void OnReserveOp()
        {
            // Toggles the reservation of the selected icon. When the limit is reached a tip is
            // shown and nothing changes. SetReserveState runs before RefreshBottomBtn because the
            // button label is read from the icon's CurReserveState.
            if (reserves.Contains(CurIcon))
            {
                CurIcon.SetReserveState(false);
                RefreshBottomBtn();
                RemoveReserve(CurIcon);
            }
            else
            {
                if (reserves.Count >= ReserveLimit)
                {
                    this.ShowGeneralTip(("已达到最大数量提示").Localize());
                    return;
                }
                else
                {
                    CurIcon.SetReserveState(true);
                    RefreshBottomBtn();
                    AddReserve(CurIcon);
                }
            }
        }

        void ClearReserve()
        {
            reserves.Clear();
            RefreshReserve();
        }

        void AddReserve(SkillNodeIcon icon)
        {
            reserves.Add(icon);
            RefreshReserve();
        }

        void RemoveReserve(SkillNodeIcon icon)
        {
            reserves.Remove(icon);
            RefreshReserve();
        }

        void RefreshReserve()
        {
            ReserveCount.text = $"{reserves.Count}/{ReserveLimit}";
        }

        void RefreshBottomBtn()
        {
            GeneralBottomBtns.Show(
                (CurIcon.CurReserveState ? BottomBtnType.ReserveCancel : BottomBtnType.Reserve, OnReserveOp),
                (BottomBtnType.Reset, OnResetOp),
                (BottomBtnType.Return, OnEscape)
                );
        }

        void OnResetOp()
        {
            ClearReserve();
            // Clears the mark on every pooled icon, including hidden ones.
            foreach (var icon in skillNodeIcons)
            {
                icon.SetReserveState(false);
            }
        }

        void OnEscape()
        {
            // UISummary must already exist, since its result is used without a check; it receives
            // the reserved nodes before this screen closes.
            UIManager.Instance.GetUIContent<UISummary>().TempReserveSkillNode(reserves.Map(i => i.SkillNode));
            CloseUI();
        }

        /// <summary>
        /// 滚动null未操作 true向下 false向上
        /// </summary>
        private bool? scrollDown;
        /// <summary>
        /// The y axis is used with a 0.5 threshold: pushing up sets scrollDown to false, pushing
        /// down sets it to true, and inside the threshold both directions are released.
        /// </summary>
        void OnRightStickMovePersistent(Vector2 v2)
        {
            if (v2.y > 0.5f)
            {
                OnScrollUp(true);
            }
            else if (v2.y < -0.5f)
            {
                OnScrollDown(true);
            }
            else
            {
                OnScrollUp(false);
                OnScrollDown(false);
            }
        }

        void OnScrollDown(bool b)
        {
            // A release clears scrollDown only if it currently holds this direction, so releasing
            // one direction never cancels the other.
            if (b)
            {
                scrollDown = true;
            }
            else
            {
                if (scrollDown != null && scrollDown.Value)
                {
                    scrollDown = null;
                }
            }
        }

        void OnScrollUp(bool b)
        {
            if (b)
            {
                scrollDown = false;
            }
            else
            {
                if (scrollDown != null && !scrollDown.Value)
                {
                    scrollDown = null;
                }
            }
        }
    }
}
