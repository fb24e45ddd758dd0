/*
 * Shows the end-of-level reward screen: one OrganIcon per entry in Player.LevelLooted, a skill
 * node panel for the selected icon, and the adjusted transfer cell count. ShowUI grows a reused
 * icon pool, hides the surplus icons and selects the first one. Movement steps through a grid
 * HORIZONTAL_COUNT icons wide without wraparound. Continue closes the screen, then either hands
 * pending skill node choices to PlayerManager or opens the lobby. Holding the right stick past
 * half deflection scrolls the node panel each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UILevelReward : UIMain
    {
        [SerializeField] private GameObject           ShowSkillNodeObj;
        [SerializeField] private ScrollRect           IconScroll;
        [SerializeField] private RectTransform        IconTrans;
        [SerializeField] private Text                 TransCellText;
        [SerializeField] private MoreHint             MoreHint;
        [SerializeField] private GeneralBottomBtns    GeneralBottomBtns;
        [SerializeField] private SkillNodeInfoUnit    SkillNodeInfoUnit;
        [SerializeField] private ParticleSystemRenderer PSR;
        [SerializeField] private Canvas               ChildCanvas;
        /// <summary>
        /// Looks the player up again on every access rather than storing it.
        /// </summary>
        private Player Player => Player.GetPlayer();
        /// <summary>
        /// Icons are reused across ShowUI calls; the pool only grows, and entries beyond the loot
        /// count are hidden.
        /// </summary>
        private List<OrganIcon> organIcons = new List<OrganIcon>();

        [SerializeField] int HORIZONTAL_COUNT = 4;

        protected override void Awake()
        {
            base.Awake();
            GeneralBottomBtns.Show((BottomBtnType.Continue, OnClickContinue));

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickContinue);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight,OnClickMoveRight);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);
            SkillNodeInfoUnit.SetWithR(true);
        }

        protected override void Update()
        {
            base.Update();
            // The orders are reapplied every frame relative to m_canvas, so the particles draw one
            // step above it and ChildCanvas two steps above, following any change to the canvas
            // order.
            PSR.sortingOrder = m_canvas.sortingOrder + 1;
            ChildCanvas.sortingOrder = m_canvas.sortingOrder + 2;
            // Scrolling happens only while the node panel is active: true passes 1 and false
            // passes -1.
            if (scrollDown.HasValue && SkillNodeInfoUnit.gameObject.activeInHierarchy)
            {
                SkillNodeInfoUnit.ManualScroll(scrollDown.Value ? 1 : -1);
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            MoreHint.gameObject.SetActive(IconScroll.VerticalOverflow());
        }

        public void ShowUI()
        {
            ShowSkillNodeObj.SetActive(Player.LevelLooted.Count > 0);
            // Only the missing icons are created. With 3 pooled and 5 looted, 2 are loaded; with 5
            // pooled and 2 looted, none are loaded and the last 3 are hidden.
            while (organIcons.Count < Player.LevelLooted.Count)
            {
                var newIcon = UIManager.Instance.LoadUIContent<OrganIcon>("OrganIcon", IconTrans);
                newIcon.Action_OnClickOrganIcon = OnClickOrganIcon;
                organIcons.Add(newIcon);
            }
            for (int i = 0; i < organIcons.Count; i++)
            {
                OrganIcon icon = organIcons[i];
                var b = i < Player.LevelLooted.Count;
                icon.gameObject.SetActive(b);
                if (b)
                {
                    icon.ShowData(Player.LevelLooted[i]);
                }
            }

            // When nothing was looted, CurIcon is not reset and keeps whatever it held before.
            if (Player.LevelLooted.Count > 0)
            {
                CurIcon = organIcons[0];
            }

            // Worked example: 20 remaining cells with a purchased value of 2500 gives 20 * 12500 /
            // 10000f = 25. With 7 cells, 8.75 is produced and the int cast truncates it to 8.
            float cellCount = Player.GetRemainedTransCell() * (10000 + Player.GetPurchasedValue(PurchaseType.GainCellNumIncrease)) / 10000f;
            TransCellText.text = ((int)cellCount).ToString();
            
            // Levels 1 and 2 each open their own tutorial entry automatically.
            if (Player.CurLevelCount == 1)
            {
                UITutorial.AutoShowUI(3);
            }
            if (Player.CurLevelCount == 2)
            {
                UITutorial.AutoShowUI(5);
            }
        }

        OrganIcon curIcon;
        /// <summary>
        /// The setter highlights only the chosen icon, loads its skill node into the panel and
        /// scrolls it into view; a null value would fail at the node step.
        /// </summary>
        OrganIcon CurIcon
        {
            get => curIcon;
            set
            {
                curIcon = value;
                
                foreach (var item in organIcons)
                {
                    item.UpdateHighlight(item == curIcon);
                }
                SkillNodeInfoUnit.SetSkillNode(CurIcon.SkillNode);
                IconScroll.MakeSureScrollShowContentVertical(CurIcon.transform, 0f);
            }
        }

        private void OnClickOrganIcon(OrganIcon icon)
        {
            if (CurIcon == icon)
            {
                return;
            }
            CurIcon = icon;
        }

        /// <summary>
        /// The sibling index is used as the organIcons index, which requires IconTrans to hold only
        /// these icons, in list order. Bounding by LevelLooted.Count keeps hidden pool entries
        /// unselectable. For example, with 4 per row and 6 looted, down from 1 gives 5, but down
        /// from 2 gives 6 and is ignored.
        /// </summary>
        protected void MoveCurIconSel(int i)
        {
            if (CurIcon == null)
            {
                return;
            }
            var idx = CurIcon.transform.GetSiblingIndex() + i;
            if (idx < 0 || idx >= Player.LevelLooted.Count)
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
            MoveCurIconSel(-HORIZONTAL_COUNT);
        }

        protected void OnClickMoveDown()
        {
            MoveCurIconSel(HORIZONTAL_COUNT);
        }

        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnClickMoveUp();
                    break;
                case InputDirection.Down:
                    OnClickMoveDown();
                    break;
                case InputDirection.Left:
                    OnClickMoveLeft();
                    break;
                case InputDirection.Right:
                    OnClickMoveRight();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// The screen closes first. Any remaining level-up or pass-level skill node chances are
        /// then routed to PlayerManager; otherwise the lobby opens.
        /// </summary>
        private void OnClickContinue()
        {
            CloseUI();
            if (Player.LevelUpSkillNodeSelectChance > 0 || Player.PassLevelSkillNodeSelectChance > 0)
            {
                PlayerManager.I.ProvideSkillNodeRewardRemainds();
            }
            else
            {
                UIManager.Instance.ShowUIContent<UILobby>("UILobby", UILayerType.General).ShowUI();
            }
        }


        /// <summary>
        /// null means idle, true means scrolling down and false means scrolling up.
        /// </summary>
        bool? scrollDown;

        /// <summary>
        /// A Y beyond ±0.5 starts scrolling; anything inside that range releases both directions.
        /// </summary>
        private void OnRightStickMovePersistent(Vector2 v2)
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

        /// <summary>
        /// A release clears the state only if it is currently scrolling down, so releasing down
        /// never cancels an up scroll that is in progress.
        /// </summary>
        private void OnScrollDown(bool b)
        {
            if (b)
            {
                scrollDown = true;
            }
            else if (scrollDown.HasValue && scrollDown.Value == true)
            {
                scrollDown = null;
            }
        }

        private void OnScrollUp(bool b)
        {
            if (b)
            {
                scrollDown = false;
            }
            else if (scrollDown.HasValue && scrollDown.Value == false)
            {
                scrollDown = null;
            }
        }
    }
}
