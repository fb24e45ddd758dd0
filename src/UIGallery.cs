/*
 * Drives a two-page gallery screen: one page lists organ (skill node) icons and the other lists
 * achievement icons, both built from CSV data the first time ShowUI runs. Three property setters
 * hold the state: CurType switches pages, CurOrganIcon and CurAchievementIcon move the selection,
 * and CurRarity picks the quality level whose node details are shown. Each setter does its own
 * refresh, so handlers only assign a property. Setting a property to its current value is the way
 * the code forces a redraw. Mouse clicks, keyboard hotkeys, gamepad directions and long-press
 * repeats all end up in the same move and page methods.
 */
using System;
using System.Collections.Generic;
using Dradavio.Achievement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIGallery : UIMain
    {
        [SerializeField] private SkillNodeInfoUnit SkillNodeInfoUnit;
        [SerializeField] private AchievementInfoUnit AchievementInfoUnit;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        
        [SerializeField] private GameObject OrganListObj;
        [SerializeField] private GameObject AchievementListObj;
        [SerializeField] private GameObject LBTipObj;
        [SerializeField] private GameObject RBTipObj;
        [SerializeField] private GameObject QTipObj;
        [SerializeField] private GameObject ETipObj;
        
        [SerializeField] private GameObject OrganPageSelObj;
        [SerializeField] private GameObject OrganPageUnselObj;
        [SerializeField] private GameObject AchievementPageSelObj;
        [SerializeField] private GameObject AchievementPageUnselObj;

        [SerializeField] protected RectTransform OrganIconTrans;
        [SerializeField] protected RectTransform AchievementIconTrans;
        
        [SerializeField] private Button OrganPageBtn;
        [SerializeField] private Button AchievementPageBtn;
        
        [SerializeField] protected ScrollRect AchievementScrollRect;
        [SerializeField] protected ScrollRect SkillNodeScrollRect;
        
        [SerializeField] private GameObject LTTipObj;
        [SerializeField] private GameObject RTTipObj;
        [SerializeField] private GameObject XTipObj;
        [SerializeField] private GameObject ZTipObj;
        [SerializeField] private Button SkillNodeLvDownBtn;
        [SerializeField] private Button SkillNodeLvUpBtn;
        [SerializeField] private GameObject SkillNodeLvCtrlObj;
        [SerializeField] private GameObject SkillNodeLvDownObj;
        [SerializeField] private GameObject SkillNodeLvUpObj;
        [SerializeField] private GameObject LockedInfoObj;

        /// <summary>
        /// Order of this array is the page cycle used by page left and right; TypeIndex is a
        /// position in it, not the enum value.
        /// </summary>
        private ContentType[] Pages = new ContentType[2]
        {
            ContentType.Organ,
            ContentType.Achievement
        };

        public enum ContentType
        {
            Organ = 0,
            Achievement = 1
        }

        protected ContentType curType;

        /// <summary>
        /// The setter first hides the skill info, level controls and locked panel. It then
        /// re-assigns the current selection of the new page, which redraws that page's detail panel
        /// and scroll position. On the Organ page, that re-assignment runs ShowOrganInfo, which
        /// brings back whichever of those panels apply.
        /// </summary>
        protected ContentType CurType
        {
            get { return curType; }
            set
            {
                curType = value;
                TypeIndex = Array.IndexOf(Pages, curType);
                
                OrganListObj.SetActive(curType == ContentType.Organ);
                OrganPageSelObj.SetActive(curType == ContentType.Organ);
                OrganPageUnselObj.SetActive(curType != ContentType.Organ);
                SkillNodeInfoUnit.gameObject.SetActive(false);
                SkillNodeLvCtrlObj.SetActive(false);
                LockedInfoObj.SetActive(false);
                 
                AchievementListObj.SetActive(curType == ContentType.Achievement);
                AchievementPageSelObj.SetActive(curType == ContentType.Achievement);
                AchievementPageUnselObj.SetActive(curType != ContentType.Achievement);
                AchievementInfoUnit.gameObject.SetActive(curType == ContentType.Achievement);

                switch (CurType)
                {
                    case ContentType.Organ:
                        // Self-assignment is deliberate: it re-runs the CurOrganIcon setter so the
                        // info panel and highlight match the page now shown.
                        CurOrganIcon = CurOrganIcon;
                        break;
                    case ContentType.Achievement:
                        CurAchievementIcon = curAchievementIcon;
                        break;
                }
            }
        }
        protected int TypeIndex;

        protected List<OrganIcon> OrganIcons = new List<OrganIcon>();
        protected OrganIcon curOrganIcon;
        protected int CurOrganIndex;
        protected SkillNodeRarity curRarity = SkillNodeRarity.Low;
        protected List<AchievementIcon> AchievementIcons = new List<AchievementIcon>();
        protected AchievementIcon curAchievementIcon;
        protected int CurAchievementIndex;

        /// <summary>
        /// Stores the icon and its list index, then refreshes the info panel, but only while the
        /// Organ page is shown. Highlight and scrolling always run, so a selection made on the
        /// other page is ready when the user switches back. A null value would fail at the
        /// transform cast.
        /// </summary>
        protected OrganIcon CurOrganIcon
        {
            get => curOrganIcon;
            set
            {
                curOrganIcon = value;
                CurOrganIndex = OrganIcons.IndexOf(curOrganIcon);

                if (CurType == ContentType.Organ)
                {
                    ShowOrganInfo();
                }

                foreach (var icon in OrganIcons)
                {
                    icon.UpdateHighlight(icon == curOrganIcon);
                }

                // Keeps the selected icon visible in the organ scroll view; the last argument is a
                // margin, 20 here and 10 for achievements.
                UIExt.MakeSureScrollShowContentVertical(SkillNodeScrollRect, (RectTransform)curOrganIcon.transform, 20);
            }
        }

        /// <summary>
        /// An undiscovered node shows only the locked panel. A discovered one maps its basic id to
        /// a rarity-specific id through QualityDic, then loads that node's CSV row into the info
        /// unit. That lookup needs an entry for CurRarity.
        /// </summary>
        private void ShowOrganInfo()
        {
            var nodeID = curOrganIcon.CsvSkillNodeBasic.id;
            
            var discovered = GameData.GetData().IsNodeDiscovered(nodeID);
            
            SkillNodeInfoUnit.gameObject.SetActive(discovered);
                    
            SkillNodeLvCtrlObj.SetActive(discovered);
            LockedInfoObj.SetActive(!discovered);
                    
            if (discovered)
            {
                var csvNode = CsvManager.Instance.GetCsvWeightSkillNode(nodeID);
                var newId = csvNode.QualityDic[CurRarity];
                    
                var csvData = CsvManager.Instance.GetCsvSkillNode(newId);
                
                SkillNodeInfoUnit.SetCsvSkillNode(csvData);
            }
        }
        
        /// <summary>
        /// Builds one icon per CSV entry under the two content transforms and wires each icon's
        /// click to the selection handlers. Index 0 is read from both lists, so at least one skill
        /// node and one achievement must exist.
        /// </summary>
        private void InitShow()
        {
            foreach (var kv in CsvManager.Instance.GetSKillNodeBasics)
            {
                var icon = UIManager.Instance.LoadUIContent<OrganIcon>("OrganIcon", OrganIconTrans);
                icon.ShowData(kv.Value, CurRarity);
                OrganIcons.Add(icon);
                icon.Action_OnClickOrganIcon = OnClickOrganIcon;
            }

            // Setting CurRarity after the icons exist pushes the rarity to every icon and sets the
            // level up/down buttons for the Low end.
            CurRarity = SkillNodeRarity.Low;
            
            foreach (var kvp in CsvManager.Instance.GetCsvAchievements())
            {
                var icon = UIManager.Instance.LoadUIContent<AchievementIcon>("AchievementIcon", AchievementIconTrans);
                icon.SetAchievement(kvp.Value);
                AchievementIcons.Add(icon);
                icon.Action_OnClickIconBtn = OnClickAchievementIcon;
            }
            
            // select the first icon
            CurOrganIcon = OrganIcons[0];
            CurAchievementIcon = AchievementIcons[0];
            CurType = ContentType.Organ;
            inited = true;
        }

        /// <summary>
        /// Set once by InitShow; ShowUI uses it so the icons are created only on the first show.
        /// </summary>
        private bool inited = false;

        /// <summary>
        /// Every change is pushed to all organ icons. The down arrow shows only above Low and the
        /// up arrow only below High, so at each end one arrow is hidden.
        /// </summary>
        protected SkillNodeRarity CurRarity
        {
            get
            {
                return curRarity;
            }
            set
            {
                curRarity = value;
                foreach (var icon in OrganIcons)
                {
                    icon.SetRarity(CurRarity);
                }
                
                SkillNodeLvDownObj.SetActive((int)CurRarity > (int)SkillNodeRarity.Low);
                SkillNodeLvUpObj.SetActive((int)CurRarity < (int)SkillNodeRarity.High);
            }
        }

        /// <summary>
        /// Unlike the organ setter, this always refreshes the achievement info unit, even while the
        /// Organ page is shown. CurAchievementIndex is computed after the highlight loop, before
        /// scrolling.
        /// </summary>
        protected AchievementIcon CurAchievementIcon
        {
            get => curAchievementIcon;
            set
            {
                curAchievementIcon = value;
                AchievementInfoUnit.ShowData(CurAchievementIcon.Csv);
                
                // 左右上下需要重置选中按钮状态
                foreach (var icon in AchievementIcons)
                {
                    icon.UpdateHighlight(icon == curAchievementIcon);
                }
                
                CurAchievementIndex = AchievementIcons.IndexOf(curAchievementIcon);
                UIExt.MakeSureScrollShowContentVertical(AchievementScrollRect, (RectTransform)curAchievementIcon.transform, 10);
            }
        }

        protected bool ShowDetail
        {
            get => GameDataManager.Instance.GetInfoDetail();
            set => GameDataManager.Instance.SetInfoDetail(value);
        }
        
        /// <summary>
        /// Single presses and long presses share the same handlers; long presses repeat them at a
        /// 0.1 interval. Both the page buttons and the gamepad/keyboard page hotkeys go through the
        /// CurType setter.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            AddHotkeyButtonOp(HotkeyDefine.PageLeft, OnClickPageLeft);
            AddHotkeyButtonOp(HotkeyDefine.PageRight, OnClickPageRight);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickEscape);
            
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickMoveRight);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown);
            
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveLeft, 0.1f, ps => OnClickMoveLeft());
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveRight, 0.1f, ps => OnClickMoveRight());
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveUp, 0.1f, ps => OnClickMoveUp());
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveDown, 0.1f, ps => OnClickMoveDown());
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f, OnDirectionMove);
            
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);

            AddHotkeyButtonOp(HotkeyDefine.GallerySkillLvDown, OnSkillLevelDown);
            AddHotkeyButtonOp(HotkeyDefine.GallerySkillLvUp, OnSkillLevelUp);
            AddLongPressV2InputRepeatOp(HotkeyDefine.GallerySkillLvDown, 0.1f, ps => OnSkillLevelDown());
            AddLongPressV2InputRepeatOp(HotkeyDefine.GallerySkillLvUp, 0.1f, ps => OnSkillLevelUp());
            
            OrganPageBtn.AddClickOp(OnClickSkillPageBtn);
            AchievementPageBtn.AddClickOp(OnClickAchievementPageBtn);
            SkillNodeLvDownBtn.AddClickOp(OnSkillLevelDown);
            SkillNodeLvUpBtn.AddClickOp(OnSkillLevelUp);
            
            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickEscape));
            SkillNodeInfoUnit.SetWithR(true);
        }

        /// <summary>
        /// Button hint objects are switched every frame to follow the current input mode: bumper
        /// and trigger hints for gamepad, letter-key hints for keyboard.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            LBTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            RBTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            LTTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            RTTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);

            QTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            ETipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            XTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            ZTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            
            // scrollDown is set by the right stick. While it is non-null and the skill info is
            // visible, the info scrolls one step each frame: 1 for down, -1 for up.
            if (scrollDown != null && SkillNodeInfoUnit.gameObject.activeSelf)
                SkillNodeInfoUnit.ManualScroll(scrollDown.Value ? 1 : -1);
        }
        
        /// <summary>
        /// Icons per row in both grids. Up and down move the selection by this many indices.
        /// </summary>
        private const int organIconHorizenNum = 5;
        private const int achievementIconHorizenNum = 5;

        protected void OnClickPageLeft()
        {
            // Adding Pages.Length before the modulo keeps the index non-negative: from index 0
            // this gives (0 - 1 + 2) % 2 = 1.
            CurType = Pages[(TypeIndex - 1 + Pages.Length) % Pages.Length];
        }

        protected void OnClickPageRight()
        {
            CurType = Pages[(TypeIndex + 1) % Pages.Length];
        }

        protected void OnClickEscape()
        {
            CloseUI();
        }

        protected void OnClickMoveLeft()
        {
            if (CurType == ContentType.Organ)
            {
                MoveCurOrganSel(-1);
            }
            else if (CurType == ContentType.Achievement)
            {
                MoveCurAchievementSel(-1);
            }
        }

        protected void OnClickMoveRight()
        {
            if (CurType == ContentType.Organ)
            {
                MoveCurOrganSel(1);
            }
            else if (CurType == ContentType.Achievement)
            {
                MoveCurAchievementSel(1);
            }
        }

        protected void OnClickMoveUp()
        {
            if (CurType == ContentType.Achievement)
            {
                MoveCurAchievementSel(-achievementIconHorizenNum);
            }
            else if (CurType == ContentType.Organ)
            {
                MoveCurOrganSel(-organIconHorizenNum);
            }
        }

        protected void OnClickMoveDown()
        {
            if (CurType == ContentType.Achievement)
            {
                MoveCurAchievementSel(achievementIconHorizenNum);
            }
            else if (CurType == ContentType.Organ)
            {
                MoveCurOrganSel(organIconHorizenNum);
            }
        }

        /// <summary>
        /// Maps a discrete direction onto the same four move handlers used by the hotkeys.
        /// </summary>
        protected void OnDirectionMove(InputDirection dir)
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
            }
        }

        protected void OnDirectionMove(Vector2 v2)
        {
            if (v2 == Vector2.zero)
                return;
            // The larger axis wins and a tie counts as horizontal, so (0.5, -0.5) moves right. A
            // zero vector is ignored before this check.
            if (Math.Abs(v2.x) >= Math.Abs(v2.y))
            {
                if (v2.x < 0)
                    OnClickMoveLeft();
                else
                    OnClickMoveRight();
            }
            else
            {
                if (v2.y < 0)
                    OnClickMoveDown();
                else
                    OnClickMoveUp();
            }
        }

        /// <summary>
        /// Moves within a grid of organIconHorizenNum columns stored as a flat list. An in-range
        /// target is selected directly. A downward move past the end jumps to the last icon only if
        /// the current row is above the last row. With 12 icons, moving down from index 7 gives 12;
        /// row 1 &lt; row 2, so index 11 is selected. From index 11, nothing changes. Moving left
        /// from 0 does nothing.
        /// </summary>
        protected void MoveCurOrganSel(int i)
        {
            var curIndex = CurOrganIndex;
            var nextIndex = curIndex + i;
            if (nextIndex >= 0 && nextIndex < OrganIcons.Count)
            {
                CurOrganIcon = OrganIcons[nextIndex];
            }
            else if (nextIndex >= OrganIcons.Count && curIndex / organIconHorizenNum < (OrganIcons.Count - 1) / organIconHorizenNum)
            {
                CurOrganIcon = OrganIcons[OrganIcons.Count - 1];
            }
        }
        
        /// <summary>
        /// Same grid rule as MoveCurOrganSel, applied to the achievement list and its own column
        /// count.
        /// </summary>
        protected void MoveCurAchievementSel(int i)
        {
            var curIndex = CurAchievementIndex;
            var nextIndex = curIndex + i;
            if (nextIndex >= 0 && nextIndex < AchievementIcons.Count)
            {
                CurAchievementIcon = AchievementIcons[nextIndex];
            }
            else if (nextIndex >= AchievementIcons.Count && curIndex / achievementIconHorizenNum < (AchievementIcons.Count - 1) / achievementIconHorizenNum)
            {
                CurAchievementIcon = AchievementIcons[AchievementIcons.Count - 1];
            }
        }

        /// <summary>
        /// Stick y beyond ±0.5 sets the scroll direction. Inside that band both clear calls run,
        /// and each clears only its own direction, so scrolling stops whichever way it was going.
        /// </summary>
        private void OnRightStickMovePersistent(Vector2 v2)
        {
            if (v2.y > 0.5f)
            {
                OnScrollUp(true);
            } else if (v2.y < -0.5f)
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
        /// Clearing with false only resets scrollDown when it currently means "down", so it cannot
        /// cancel an up scroll.
        /// </summary>
        private void OnScrollDown(bool b)
        {
            if (b)
            {
                scrollDown = true;
            }
            else if (scrollDown == true)
            {
                scrollDown = null;
            }
        }

        /// <summary>
        /// Three states: null means no scroll, true means scroll down, false means scroll up.
        /// </summary>
        private bool? scrollDown = null;

        /// <summary>
        /// Mirror of OnScrollDown: false clears only an active up scroll.
        /// </summary>
        private void OnScrollUp(bool b)
        {
            if (b)
            {
                scrollDown = false;
            } else if (scrollDown == false)
            {
                scrollDown = null;
            }
        }

        protected void OnClickSkillPageBtn()
        {
            CurType = ContentType.Organ;
        }
        
        protected void OnClickAchievementPageBtn()
        {
            CurType = ContentType.Achievement;
        }

        /// <summary>
        /// Clicking the already selected icon returns early, which skips a redundant refresh and
        /// scroll.
        /// </summary>
        protected void OnClickOrganIcon(OrganIcon icon)
        {
            if (icon == CurOrganIcon)
            {
                return;
            }
            CurOrganIcon = icon;
        }

        protected void OnClickAchievementIcon(AchievementIcon icon)
        {
            if (icon == CurAchievementIcon)
            {
                return;
            }
            CurAchievementIcon = icon;
        }

        /// <summary>
        /// Ignored off the Organ page and at High. The enum is stepped by one, and ShowOrganInfo is
        /// then called directly because the CurRarity setter does not refresh the info panel.
        /// </summary>
        protected void OnSkillLevelUp()
        {
            if (CurType != ContentType.Organ)
                return;
            if (CurRarity == SkillNodeRarity.High)
                return;
            CurRarity += 1;
            ShowOrganInfo();
        }

        /// <summary>
        /// Mirror of OnSkillLevelUp, clamped at Low.
        /// </summary>
        protected void OnSkillLevelDown()
        {
            if (CurType != ContentType.Organ)
                return;
            if (CurRarity == SkillNodeRarity.Low)
                return;
            CurRarity -= 1;
            ShowOrganInfo();
        }
        
        /// <summary>
        /// The first call builds the icons. Later calls re-assign both selections to refresh the
        /// detail panels and scroll positions. Lock states are recomputed on every show, from node
        /// discovery and achievement completion.
        /// </summary>
        public virtual void ShowUI()
        {
            if (!inited)
            {
                InitShow();
            }
            else
            {
                CurOrganIcon = CurOrganIcon;
                CurAchievementIcon = CurAchievementIcon;
            }
            
            foreach (var icon in OrganIcons)
            {
                icon.SetLocked(!GameData.GetData().IsNodeDiscovered(icon.CsvSkillNodeBasic.id));
            }
            
            foreach (var icon in AchievementIcons)
            {
                icon.SetLocked(!Achievement.AchievementManager.Instance.GetAchievement(icon.Csv.id).Finished);
            }
        }

        private void RefreshOrganIconLocked()
        {
            
        }
    }
}
